using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
	/// <summary>
	/// Gives the game's texts in the chosen language. The texts come from the text asset
	/// Resources/Localization, one a line: language, key and text, split by tabs. The keys @english
	/// and @native name the language; the first language in the file is the default.
	/// </summary>
	public class LanguageManager
	{
		static LanguageManager instance;

		public static LanguageManager Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new LanguageManager();
				}
				return instance;
			}
		}

		/// <summary>
		/// Raised after the language has changed.
		/// </summary>
		public ChangeLanguageEventHandler OnChangeLanguage;

		readonly Dictionary<string, Dictionary<string, string>> texts = new Dictionary<string, Dictionary<string, string>>();
		readonly List<string> languages = new List<string>();
		string defaultLanguage;
		string currentLanguage;

		LanguageManager()
		{
			TextAsset asset = Resources.Load<TextAsset>("Localization");
			if (asset == null)
			{
				Debug.LogError("LanguageManager: the text asset Localization was not found");
				return;
			}

			foreach (string rawLine in asset.text.Split('\n'))
			{
				string line = rawLine.TrimEnd('\r');
				if (line.Length == 0 || line[0] == '#')
				{
					continue;
				}
				string[] parts = line.Split(new char[] {'\t'}, 3);
				if (parts.Length < 3)
				{
					continue;
				}
				if (!texts.ContainsKey(parts[0]))
				{
					texts[parts[0]] = new Dictionary<string, string>();
					languages.Add(parts[0]);
				}
				texts[parts[0]][parts[1]] = parts[2];
			}

			if (languages.Count > 0)
			{
				defaultLanguage = languages[0];
				currentLanguage = defaultLanguage;
			}
		}

		/// <summary>
		/// The text of the key in the current language, else in the default one; null when the key
		/// is unknown.
		/// </summary>
		public string GetTextValue(string key)
		{
			string value;
			if (key == null || currentLanguage == null)
			{
				return null;
			}
			if (texts[currentLanguage].TryGetValue(key, out value) || texts[defaultLanguage].TryGetValue(key, out value))
			{
				return value;
			}
			return null;
		}

		/// <summary>
		/// Switches to the language of the code; an unsupported code leaves the language as it is.
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			if (languageCode == null || !texts.ContainsKey(languageCode))
			{
				Debug.Log("LanguageManager: language " + languageCode + " is not supported");
				return;
			}
			currentLanguage = languageCode;
			if (OnChangeLanguage != null)
			{
				OnChangeLanguage(this);
			}
		}

		public List<SmartCultureInfo> GetSupportedLanguages()
		{
			List<SmartCultureInfo> result = new List<SmartCultureInfo>();
			foreach (string code in languages)
			{
				string englishName, nativeName;
				texts[code].TryGetValue("@english", out englishName);
				texts[code].TryGetValue("@native", out nativeName);
				result.Add(new SmartCultureInfo(code, englishName ?? code, nativeName ?? englishName ?? code));
			}
			return result;
		}
	}
}
