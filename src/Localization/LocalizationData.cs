/*
 * Serializable containers for localization entries: a list of key/value items that compare by Key
 * through string.CompareTo, so the list can be sorted by key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/**
 * Local storage container for localization data instances
 * 
 * @see LocalizationItem
 */
namespace Localization
{
    [Serializable]
    public class LocalizationData
    {
        public List<LocalizationItem> Items;
    }

    [Serializable]
    public class LocalizationItem : IComparable<LocalizationItem>
    {
        public string Key;
        public string Value;


        public int CompareTo(LocalizationItem item)
        {
            return Key.CompareTo(item.Key);
        }
    }
}
