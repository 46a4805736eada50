using TMPro;
using UnityEngine;
using UnityEngine.UI;

/**
 * Simple Script that checks Localization manager for a correct Text via the given key
 */
namespace Localization
{
    public class LocalizedTextElement : MonoBehaviour
    {
        public string key;
        private Text _text;
        private TMP_Text _tmpText;
        
        private void Awake()
        {
            // The tag lets LocalizationManager find and refresh this element when the language
            // changes.
            gameObject.tag = "localized text element";
            _text = GetComponent<Text>();
            _tmpText = GetComponent<TMP_Text>();
        }
        
        public void OnEnable()
        {
            // Runs each time the element shows, since SetLanguage refreshes only active elements.
            // Without a manager the text stays as it is until SetLanguage refreshes it.
            if (LocalizationManager.Instance != null)
            {
                UpdateText();
            }
        }

        public void UpdateText()
        {
            string textToDisplay = LocalizationManager.Instance.GetLocalizedText(key);
            
            // Either or both text components may be present.
            if (_text != null)
            {
                _text.text = textToDisplay;
            }
            
            if (_tmpText != null)
            {
                _tmpText.text = textToDisplay;
            }
            
        }
    }
}
