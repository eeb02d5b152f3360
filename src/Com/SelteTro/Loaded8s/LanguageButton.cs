/*
 * One entry of the language menu: Populate fills its label and flag, and a click switches the
 * active language and saves the code to persistent data on disk.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

namespace Com.SelteTro.Loaded8s {
    public class LanguageButton : MonoBehaviour
    {
        public Text textObj;
        public Image flag;
        public string languageCode = "en";

        public void Populate(string _languageCode, string languageNameEnglish, string languageNameNative, Sprite flagSprite)
        {
            textObj.text = languageNameNative;
            languageCode = _languageCode;
            // The GameObject is renamed to the English name while the label shows the native one;
            // a null flag keeps whatever sprite the Image already has.
            name = languageNameEnglish;
            if (flagSprite != null)
            {
                flag.sprite = flagSprite;
            }
        }

        public void LanguageClick()
        {
            Debug.Log("Change to " + languageCode);
            LanguageManager.Instance.ChangeLanguage(languageCode);
            GameController.Instance.persistentData.language = languageCode;
            GameController.Instance.persistentData.Commit();
            Debug.Log(GameController.Instance.persistentData);
            Debug.Log(PersistentData.instance);
        }
    }
}
