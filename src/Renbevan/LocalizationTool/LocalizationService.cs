using System;
using UnityEngine;

namespace Renbevan.LocalizationTool
{
    /// <summary>
    /// The game's languages and the one in use. A single asset, loaded from Resources as
    /// "LocalizationService"; the chosen language is kept in PlayerPrefs.
    /// </summary>
    public class LocalizationService : ScriptableObject
    {
        const string LANGUAGE_PREFS_KEY = "language";

        static LocalizationService m_instance;

        public Language defaultLanguage;
        public Language[] languages;

        Language m_currentLanguage;

        public event Action<Language> OnCurrentLanguageChange;

        public static LocalizationService instance =>
            m_instance ? m_instance : m_instance = Resources.Load<LocalizationService>("LocalizationService");

        public Language currentLanguage
        {
            get
            {
                if (m_currentLanguage == null)
                {
                    var code = PlayerPrefs.GetString(LANGUAGE_PREFS_KEY, defaultLanguage.code);
                    m_currentLanguage = Array.Find(languages, l => l.code == code) ?? defaultLanguage;
                }

                return m_currentLanguage;
            }
        }

        public void SetCurrentLanguage(Language language)
        {
            m_currentLanguage = language;
            PlayerPrefs.SetString(LANGUAGE_PREFS_KEY, language.code);
            OnCurrentLanguageChange?.Invoke(language);
        }

        /// <summary>
        /// The phrase for key in the current language, else the key itself.
        /// </summary>
        public static string GetString(string key)
        {
            return instance.currentLanguage.TryGet(key, out var value) ? value : key;
        }
    }
}
