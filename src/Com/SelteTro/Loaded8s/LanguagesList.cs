/*
 * Builds the language menu once at start: for each language the localization manager supports it
 * clones the template under parent and fills the clone with that language's code, names and a flag
 * matched by language code.
 */
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;
using System;

namespace Com.SelteTro.Loaded8s
{
    public class LanguagesList : MonoBehaviour
    {
        [Serializable]
        public class LanguageFlag
        {
            public string id;
            public Sprite sprite;
        }

        private List<SmartCultureInfo> availableLanguages;
        public GameObject template;
        public Transform parent;
        public LanguageFlag[] flagsArray;
        // Use this for initialization
        void Start()
        {
            availableLanguages = LanguageManager.Instance.GetSupportedLanguages();
            for (int i = 0; i < availableLanguages.Count; i++)
            {
                SmartCultureInfo lang = availableLanguages[i];
                GameObject langButton = Instantiate(template, parent, false);
                langButton.GetComponent<LanguageButton>().Populate(lang.languageCode, lang.englishName, lang.nativeName, GetSpriteById(lang.languageCode));
                // Each clone is activated explicitly, whatever the template's own active state.
                langButton.SetActive(true);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on id; with no match it returns null, and the button keeps
        /// its default flag.
        /// </summary>
        private Sprite GetSpriteById(string id)
        {
            for (int i = 0; i < flagsArray.Length; i++)
            {
                if (flagsArray[i].id == id)
                {
                    return flagsArray[i].sprite;
                }
            }
            return null;
        }

    }
}
