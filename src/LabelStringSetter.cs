/*
 * Lets other components fill UI labels by key instead of holding label references. A serialized
 * list pairs each key with a label, and the int and float overloads convert their value with
 * ToString before passing it to the string version.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class LabelStringSetter : MonoBehaviour
{
    [SerializeField]
    public List<LabelItem> labelItems;

    /// <summary>
    /// Scans the whole list without stopping at the first match, so every entry with the same key
    /// gets the same text. A key with no entry changes nothing.
    /// </summary>
    public void SetLabelValue(string key, string value)
    {
        for (int x = 0; x < labelItems.Count; x++)
        {
            if (labelItems[x].key == key)
            {
                labelItems[x].label.text = value;
            }
        }    
    }

    public void SetLabelValue(string key, int value)
    {
        SetLabelValue(key, value.ToString());
    }

    public void SetLabelValue(string key, float value)
    {
        // float.ToString uses the current culture, so the decimal separator can differ by device
        // locale.
        SetLabelValue(key, value.ToString());
    }


    /// <summary>
    /// Marked Serializable so key/label pairs can be edited in the Unity inspector.
    /// </summary>
    [Serializable]
    public class LabelItem
    {
        public string key;
        public UILabel label;
    }

    /// <summary>
    /// Keys are compared by exact, case-sensitive string equality, so inspector entries must match
    /// these values character for character.
    /// </summary>
    public class Keys
    {
        public static readonly string NAME = "NAME";
        public static readonly string POWER = "POWER";
        public static readonly string CONTACT = "CONTACT";
        public static readonly string LEVEL = "LEVEL";
        public static readonly string LEVEL_PROGRESS = "LEVEL_PROGRESS";
        public static readonly string DESCRIPTION = "DESCRIPTION";
        public static readonly string YEAR = "YEAR";
        public static readonly string BIRTHDATE = "BIRTHDATE";
        public static readonly string DEBUT = "DEBUT";
        public static readonly string HEIGHT = "HEIGHT";
        public static readonly string WEIGHT = "WEIGHT";
        public static readonly string HANDEDNESS = "HANDEDNESS";
        public static readonly string BIRTHPLACE = "BIRTHPLACE";
        public static readonly string NUMBER = "NUMBER";
        public static readonly string POSITION = "POSITION";
        public static readonly string COST = "COST";
        public static readonly string AVERAGE = "AVERAGE";
        public static readonly string RBI = "RBI";
        public static readonly string HR = "HR";
        public static readonly string RARITY = "RARITY";
    }
}
