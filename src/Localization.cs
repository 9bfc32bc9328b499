/*
 * Loads a star-separated CSV text asset from Resources and keeps one dictionary per column, keyed
 * by each row's first field. It serves strings for the current language and falls back to the
 * default language. Loading is lazy and happens once: every lookup calls LoadLocalization, which
 * returns early after a successful parse. SetCsvName and SetAvailableLanguages therefore only take
 * effect if they are called before the first load. The header row names the columns, and each
 * language column holds its own display name under the row key "LANGUAGE", which the language-list
 * and language-selection methods read.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace SpaceCraft
{
    public static class Localization
    {
        static string defaultLanguage = "english";
        static string currentLangage = defaultLanguage;
        static string csvFileName = "Localization";

        /// <summary>
        /// Stays null until the first load fills in the default list. Language columns missing from
        /// this list are left out of the lists returned to menus.
        /// </summary>
        static List<string> availableLanguages = null;
        static Dictionary<string, Dictionary<string, string>> localizationDictionary;
        /// <summary>
        /// Stays true after the first full parse, so later calls, SetLangage included, skip
        /// reloading because every language is already in memory.
        /// </summary>
        static bool hasLoadedSuccesfully = false;

        /// <summary>
        /// SubsystemRegistration runs on entering play mode, so nulling the dictionary forces a
        /// fresh parse even if static state survived the previous session; currentLangage is kept.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ReInitOnEnterPlayMode()
        {
            localizationDictionary = null;
        }

        private static void InitDefaultAvailableLanguages()
        {
            // Keeps any list that was given earlier through SetAvailableLanguages.
            if (availableLanguages != null)
            {
                return;
            }

            availableLanguages = new List<string>();
            availableLanguages.Add("english");
            availableLanguages.Add("french");
            availableLanguages.Add("russian");
            availableLanguages.Add("schinese");
            availableLanguages.Add("tchinese");
            availableLanguages.Add("german");
            availableLanguages.Add("portuguese");
            availableLanguages.Add("spanish");
            availableLanguages.Add("koreana");
            availableLanguages.Add("japanese");
            availableLanguages.Add("turk");
        }

        public static void SetAvailableLanguages(List<string> _availableLanguages)
        {
            availableLanguages = _availableLanguages;
        }

        public static void SetCsvName(string _csvFileName)
        {
            csvFileName = _csvFileName;
        }

        /// <summary>
        /// Only changes which column lookups read; LoadLocalization returns at once if the file was
        /// already parsed.
        /// </summary>
        public static void SetLangage(string langage)
        {
            currentLangage = langage;
            LoadLocalization();
        }

        // doing a DictionaryLoad into memory is most likely the best
        // at this scale
        private static void LoadLocalization()
        {
            if (localizationDictionary != null && hasLoadedSuccesfully)
            {
                return;
            }

            if (Application.isEditor)
                Debug.Log("Localization load : " + currentLangage + " (" + csvFileName + ".csv)");

            InitDefaultAvailableLanguages();

            // Cleared before parsing, so a missing file or a bad format leaves lookups returning
            // empty strings.
            hasLoadedSuccesfully = false;

            localizationDictionary = new Dictionary<string, Dictionary<string, string>>();

            TextAsset allText = (TextAsset)Resources.Load(csvFileName);

            if (allText == null)
            {
                if (Application.isEditor)
                    Debug.Log("! Alert ! Localization : Cant find the file " + csvFileName);
                return;
            }

            // A file with no '*' cannot hold separate columns, so it is rejected.
            if (!allText.text.Contains("*"))
            {
                if (Application.isEditor)
                    Debug.Log("! Alert ! Localization : There is no * in file, there must be a formating problem");
                return;
            }

            // Splits on '\n'; the Trim calls below strip a trailing '\r' from Windows line endings
            // as well as outer spaces.
            string[] lines = allText.text.Split("\n"[0]);

            // load header with all the languages
            foreach (string headerCode in lines[0].Trim().Split("*"[0]))
            {
                localizationDictionary[headerCode] = new Dictionary<string, string>();
            }

            string[] headersIds = lines[0].Trim().Split("*"[0]);

            // Includes the header row itself, so each column also maps the first header field to
            // its own column name. Field i of every row goes to the dictionary of header i: under
            // the header "id*english*french", the row "hello*Hello*Bonjour" sets
            // english["hello"]="Hello" and french["hello"]="Bonjour".
            foreach (string line in lines)
            {
                string[] texts = line.Trim().Split("*"[0]);
                int i = 0;
                foreach (string text in texts)
                {
                    string currentLangageCode = headersIds[i];
                    localizationDictionary[currentLangageCode][texts[0]] = text;
                    i++;
                }
            }

            hasLoadedSuccesfully = true;
        }

        public static string GetLocalizedString(string stringCode)
        {
            LoadLocalization();

            // Returns an empty string when the file was missing or malformed.
            if (!hasLoadedSuccesfully)
            {
                return "";
            }

            // An entry that exists but is empty counts as untranslated and falls through to the
            // default language.
            if (stringCode != null
                && localizationDictionary.TryGetValue(currentLangage, out Dictionary<string, string> _localized)
                && _localized.TryGetValue(stringCode, out string _text)
                && !string.IsNullOrEmpty(_text))
            {
                return _text;
            }
            else if (stringCode != null
                && localizationDictionary[defaultLanguage].TryGetValue(stringCode, out string _defaultText))
            {
                return _defaultText;
            }

            // Reached when stringCode is null or the key is in neither language; the result is
            // then "".
            if (Application.isEditor)
                Debug.Log("/!\\ LOCALIZED STRING NOT FOUND ! : " + stringCode);

            return "";
        }

        public static void SetLangageFromLocalizedString(string langageLocalized)
        {
            // Uses the default language if no column's "LANGUAGE" entry matches. It reads
            // localizationDictionary directly, so a load must already have happened.
            string configLanguage = defaultLanguage;

            foreach (var pair in localizationDictionary)
            {
                if (localizationDictionary[pair.Key]["LANGUAGE"] == langageLocalized)
                {
                    configLanguage = pair.Key;
                    break;
                }
            }

            SetLangage(configLanguage);
        }

        public static string GetLangageFromLocalizedString(string langageLocalized)
        {

            // Also reads the dictionary without loading it first, and returns null when no
            // column's display name matches.
            foreach (var pair in localizationDictionary)
            {
                if (localizationDictionary[pair.Key]["LANGUAGE"] == langageLocalized)
                {
                    return pair.Key;
                }
            }

            return null;
        }

        public static List<string> GetLangagesLocalized()
        {
            LoadLocalization();

            List<string> localized = new List<string>();

            // Follows the dictionary's enumeration order and keeps only the columns in
            // availableLanguages, which skips the key column. GetLangagesIdentifiers filters the
            // same way, so index n of both lists refers to the same language.
            foreach (var pair in localizationDictionary)
            {
                if (availableLanguages.Contains(pair.Key))
                {
                    localized.Add(localizationDictionary[pair.Key]["LANGUAGE"]);
                }
            }

            return localized;
        }

        public static List<string> GetLangagesIdentifiers()
        {
            LoadLocalization();

            List<string> localized = new List<string>();

            foreach (var pair in localizationDictionary)
            {
                if (availableLanguages.Contains(pair.Key))
                {
                    localized.Add(pair.Key);
                }
            }

            return localized;
        }

        public static string GetDefaultLangageCode()
        {
            return defaultLanguage;
        }
    }
}
