/*
 * Maps flag names to sprites in Awake. SwitchLanguage passes this object to GameControl, and
 * SetLanguageFlag sets this object's Image to the flag stored for a language name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSwitch : MonoBehaviour
{
    
    public LanguageFlag[] LanguageFlags;
    private Dictionary<string, Sprite> _languageFlags = new Dictionary<string, Sprite>();
    
    private void Awake()
    {
        foreach (var languageFlag in LanguageFlags)
        {
            // A repeated flag name makes Dictionary.Add throw ArgumentException.
            _languageFlags.Add(languageFlag.name, languageFlag.sprite);
        }
    }

    public void SwitchLanguage()
    {
        GameControl.Instance.SwitchLanguage(this);
    }

    public void SetLanguageFlag(string language)
    {
        // A language with no flag throws KeyNotFoundException.
        this.GetComponent<Image>().sprite = _languageFlags[language];
    }
    
    [Serializable]
    public class LanguageFlag
    {
        public string name;
        public Sprite sprite;
    }
}
