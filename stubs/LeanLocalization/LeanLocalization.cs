// Stand-in for Lean Localization (Lean.Localization): the current language's phrases, read from a file of "NAME = text" lines.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Lean.Localization
{
    public class LeanLocalization : MonoBehaviour
    {
        /// <summary>The phrase file, one "NAME = text" a line; the start sets it.</summary>
        public string PhrasesFile;

        static Dictionary<string, string> phrases = new Dictionary<string, string>();

        void OnEnable()
        {
            phrases.Clear();
            if (string.IsNullOrEmpty(PhrasesFile) || !File.Exists(PhrasesFile))
            {
                Debug.LogError("[LeanLocalization] no phrase file: " + PhrasesFile);
                return;
            }
            foreach (string line in File.ReadAllLines(PhrasesFile))
            {
                int split = line.IndexOf(" = ");
                if (split > 0)
                    phrases[line.Substring(0, split).Trim()] = line.Substring(split + 3);
            }
        }

        /// <summary>The phrase's text in the current language, or null when there is none.</summary>
        public static string GetTranslationText(string name)
        {
            string text;
            return phrases.TryGetValue(name, out text) ? text : null;
        }
    }
}
