using System;

namespace Renbevan.LocalizationTool
{
    /// <summary>
    /// A serialized localization key that reads as its phrase in the current language.
    /// </summary>
    [Serializable]
    public class LocalizedString
    {
        public string key;

        public LocalizedString()
        {
        }

        public LocalizedString(string key)
        {
            this.key = key;
        }

        public string value => LocalizationService.GetString(key);

        public override string ToString() => value;
    }
}
