/*
 * Holds one language's name, code and phrase array. TryGet finds the first phrase with a matching
 * key by linear search, and gives null and false when none matches.
 */
using System;

namespace Renbevan.LocalizationTool
{
    /// <summary>
    /// One language's table of phrases, looked up by key.
    /// </summary>
    [Serializable]
    public class Language
    {
        [Serializable]
        public class Phrase
        {
            public string key;
            public string value;
        }

        public string name;
        public string code;
        public Phrase[] phases;

        public bool TryGet(string key, out string value)
        {
            var phrase = Array.Find(phases, p => p.key == key);
            value = phrase?.value;
            return phrase != null;
        }
    }
}
