// Stand-in for SmartLocalization's LanguageManager: texts by key from one JSON file per language.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace SmartLocalization
{
	/// <summary>
	/// The texts of the current language: the flat JSON object (key → text) in
	/// Localization/&lt;language code&gt;.json under <see cref="UnityEngine.Engine.DataPath"/>. English ("en") at first.
	/// </summary>
	public class LanguageManager
	{
		private const string DEFAULT_LANGUAGE = "en";

		private static LanguageManager m_Instance;

		private Dictionary<string, string> m_Texts;

		public static LanguageManager Instance
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = new LanguageManager();
					m_Instance.ChangeLanguage(DEFAULT_LANGUAGE);
				}
				return m_Instance;
			}
		}

		/// <summary>
		/// Keeps the manager across scene loads; this one is no scene object, so it always is.
		/// </summary>
		public static void SetDontDestroyOnLoad()
		{
		}

		/// <summary>
		/// The text of the key in the current language, or the key itself when the language lacks it.
		/// </summary>
		public string GetTextValue(string key)
		{
			string text;
			if (key != null && m_Texts.TryGetValue(key, out text))
				return text;
			return key;
		}

		public bool HasKey(string key)
		{
			return key != null && m_Texts.ContainsKey(key);
		}

		/// <summary>
		/// Loads the texts of the language with this code, e.g. "en" or "cs-CZ".
		/// </summary>
		public void ChangeLanguage(string languageCode)
		{
			string file = Path.Combine(UnityEngine.Engine.DataPath, "Localization", languageCode + ".json");
			m_Texts = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
		}
	}
}
