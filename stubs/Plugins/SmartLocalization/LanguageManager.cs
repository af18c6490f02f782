// Stand-in for SmartLocalization's LanguageManager. The game takes LanguageManager.Instance and
// asks it for the subtitle texts of its voice lines by key (GetTextValue). The texts come from the
// game's language file, the text resource "Localization/<language>" (src/Resources/Localization/
// en.txt for English, the only language the game loads):
//   # a comment line; blank lines are skipped
//   key = text
// Key and text are trimmed; the key ends at the first '='. In the text, \n stands for a line break
// and \\ for a backslash. A key that the file does not have gives the key itself.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SmartLocalization {
    public class LanguageManager {
        const string DefaultLanguage = "en";
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        /// <summary>The manager, loading the default language's file on first use.</summary>
        public static LanguageManager Instance {
            get { return instance ?? (instance = new LanguageManager(DefaultLanguage)); }
        }

        LanguageManager(string language) {
            TextAsset file = Resources.Load("Localization/" + language, typeof(TextAsset)) as TextAsset;
            if (file == null || string.IsNullOrEmpty(file.text)) {
                Debug.LogWarning("SmartLocalization: no language file Localization/" + language);
                return;
            }
            foreach (string raw in file.text.Split('\n')) {
                string line = raw.Trim();
                int eq = line.IndexOf('=');
                if (line.Length == 0 || line[0] == '#' || eq <= 0) continue;
                texts[line.Substring(0, eq).Trim()] = Unescape(line.Substring(eq + 1).Trim());
            }
        }

        /// <summary>The text of key in the current language, or the key itself when it has none.</summary>
        public string GetTextValue(string key) {
            string text;
            return key != null && texts.TryGetValue(key, out text) ? text : key;
        }

        static string Unescape(string s) {
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++) {
                if (s[i] == '\\' && i + 1 < s.Length && (s[i + 1] == 'n' || s[i + 1] == '\\')) sb.Append(s[++i] == 'n' ? '\n' : '\\');
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
