/*
 * Loads one locale's translation table from Resources by trying three sources in turn: a
 * Cocoa-style .strings file, a per-locale JSON file, then a shared JSON file keyed by locale. A
 * later source is tried only while no table has been built. The constructor throws if none of them
 * builds one. The resulting table can be enumerated as key/value pairs or read as a dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;
using System.Text;

namespace Garvetra.Unity.Localization {

    public class TranslationLoader : IEnumerable<KeyValuePair<string, string>> {
        
        Dictionary<string, string> transTable = null;

        public TranslationLoader(string locale) {

            // For locale "fr" the paths tried are translations/fr.strings, translations/fr, then
            // translations/ALL.
            string stringsPath = "translations/" + locale + ".strings";
            TextAsset stringsAsset = Resources.Load<TextAsset>(stringsPath);
            if(stringsAsset != null) {
                loadStrings(stringsAsset.text);
            }

            // A .strings asset that parses to zero entries still counts as loaded, so the JSON
            // sources are skipped.
            if(transTable == null) {
                string jsonPath = "translations/" + locale;
                TextAsset jsonAsset = Resources.Load<TextAsset>(jsonPath);
                if(jsonAsset != null) {
                    JSONObject toplevel = JSONObject.Parse(jsonAsset.text);
                    loadJson(toplevel);
                }
            }

            if(transTable == null) {
                string multilangPath = "translations/ALL";
                TextAsset multilangAsset = Resources.Load<TextAsset>(multilangPath);
                if(multilangAsset != null) {
                    JSONObject toplevel = JSONObject.Parse(multilangAsset.text);
                    loadJsonMultilang(toplevel, locale);
                }
            } 

            // Also reached when ALL exists but has no key for this locale.
            if(transTable == null) {
                throw new System.Exception("Translation loader couldn't load given locale: " + locale);
            }
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return transTable.GetEnumerator();
        }

        int loadJson(JSONObject toplevel) {
            int count = 0;
            // Two JSON layouts are accepted. One is an object with a "translations" array of
            // objects that each hold "original" and "translation". The other is a flat object
            // mapping each source string to its translation.
            if(toplevel.ContainsKey("translations")) {
                JSONArray translations = toplevel.GetArray("translations");
                transTable = new Dictionary<string, string>(translations.Length);

                foreach (JSONValue v in translations) {
                    JSONObject obj = v.Obj;
                    // Add throws if an original string appears twice. The two-character sequence
                    // backslash-n becomes a real newline.
                    transTable.Add(obj.GetString("original"), obj.GetString("translation").Replace("\\n", "\n"));
                    count++;
                }
            } else {
                transTable = new Dictionary<string, string>(1000);

                foreach (KeyValuePair<string, JSONValue> entry in toplevel) {
                    transTable.Add(entry.Key, entry.Value.Str.Replace("\\n", "\n"));
                    count++;
                }
            }
            return count;
        }

        int loadJsonMultilang(JSONObject toplevel, string locale) {
            int count = 0;
            // If the locale key is absent, the table stays null and the constructor throws.
            if(toplevel.ContainsKey(locale)) {
                transTable = new Dictionary<string, string>(1000);
                
                foreach(KeyValuePair<string, JSONValue> entry in toplevel.GetObject(locale)) {
                    transTable.Add(entry.Key, entry.Value.Str.Replace("\\n", "\n"));
                    count++;
                }
            }
            return count;
        }


        // Cocoa .strings format
        int loadStrings(string stringsText) {

            // Remove commented text /* ... */
            int count = 0;

            var sb = new StringBuilder(stringsText.Length);
            bool comment = false;
            for(int i = 0; i < stringsText.Length; i++) {
                var char1 = stringsText[i];

                if(i < stringsText.Length-1) {
                    var char2 = stringsText[i+1];

                    if(char1 == '/' && char2 == '*') {
                        comment = true;
                    }
                    if(char1 == '*' && char2 == '/') {
                        comment = false;
                        i++;
                        continue;
                    }
                }

                if(!comment) {
                    sb.Append(char1);
                }
            }

            // Splitting on both \n and \r leaves empty entries for CRLF endings. Those have no '='
            // and are skipped below.
            string[] lines = sb.ToString().Split(new char[] { '\n', '\r' });
            transTable = new Dictionary<string, string>(lines.Length);

            for(int i = 0; i < lines.Length; i++) {
                // Trimming spaces first lets the trailing semicolon be removed, leaving the quoted
                // key = quoted value.
                string line = lines[i].Trim().TrimEnd(new char[] { ';' });

                // counting only lines with '=' in them
                int separatorIdx = line.IndexOf("=");
                if(separatorIdx == -1) {
                    continue;
                }

                // Only the first '=' splits the line, so a value may itself contain '='.
                string key = line.Substring(0, separatorIdx);
                string val = line.Substring(separatorIdx + 1, line.Length - (separatorIdx+1));

                key = key.Trim();
                val = val.Trim();

                // Drops the first and last character of each trimmed side, the quotes. For
                // example, "Hello" = "Hallo"; yields key Hello and value Hallo.
                key = key.Substring(1, key.Length-2);
                val = val.Substring(1, val.Length-2);

                // Indexer assignment means a later duplicate key overwrites an earlier one, unlike
                // the JSON loaders.
                transTable[key] = val.Replace("\\n", "\n");
                count++;
            }

            return count;
        }
        

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() {
            return transTable.GetEnumerator();
        }


        /// <summary>
        /// Returns the same dictionary instance the loader holds.
        /// </summary>
        public IDictionary<string,string> Translations {
            get { return transTable; }
        }
    }
}
