/*
 * Keeps one persistent manager that loads a language's key/value table from a JSON resource and
 * hands out strings by key. SetLanguage must run before GetLocalizedText returns anything, and it
 * pushes the new texts to every active object tagged as a localized text element.
 */
using System.Collections.Generic;
using UnityEngine;

/**
 * Creates a singleton that maintains and provides localization strings
 */
namespace Localization
{
    public class LocalizationManager : MonoBehaviour
    {
        public static LocalizationManager Instance;
        private bool _textLoaded;

        private Dictionary<string, string> _localizedTexts;
        private Dictionary<string, string> _fileNames = new Dictionary<string, string>()
        {
            {"en", "localized_text_en"},
            {"de", "localized_text_de"}
        };

        private string _currentlyLoadedFile;


        void Awake()
        {
            // A second manager destroys itself, so the first stays the only Instance across scene
            // loads.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }

            Instance = this;

            DontDestroyOnLoad(gameObject);
        }

        public void SetLanguage(string language)
        {
            if (language == _currentlyLoadedFile)
            {
                return;
            }

            _currentlyLoadedFile = language;

            _localizedTexts = new Dictionary<string, string>();
            // Only "en" and "de" have file names, so any other code throws here; e.g. "de" loads
            // "de/localized_text_de" from Resources.
            TextAsset assetFile = (TextAsset) Resources.Load(language + "/" + _fileNames[language]);

            if (assetFile == null)
            {
                Debug.Log("cannot find file");
            }
            else
            {
                LocalizationData locData = JsonUtility.FromJson<LocalizationData>(assetFile.text);

                foreach (LocalizationItem locItem in locData.Items)
                {
                    // Dictionary.Add throws on a duplicate key, so each key may appear only once
                    // in the file.
                    _localizedTexts.Add(locItem.Key, locItem.Value);
                }
            }

            GameObject[] localizedTexts = GameObject.FindGameObjectsWithTag("localized text element");
            // Set even when the file is missing, so lookups then return empty strings with a log.
            _textLoaded = true;

            foreach (GameObject o in localizedTexts)
            {
                o.GetComponent<LocalizedTextElement>().UpdateText();
            }
        }

        public string GetLocalizedText(string key)
        {
            string txt = string.Empty;

            // Before any language is loaded this returns an empty string without logging.
            if (!_textLoaded)
            {
                return txt;
            }


            if (_localizedTexts.ContainsKey(key))
            {
                txt = _localizedTexts[key];
            }

            if (txt == string.Empty)
            {
                Debug.Log("cannot find text for " + key);
            }

            return txt;
        }
    }
}
