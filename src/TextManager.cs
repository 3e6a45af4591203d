using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's strings by key: the data file Resources/Config/Text.json, read on first use.
/// </summary>
public class TextManager
{
    private static TextManager _instance;

    public static TextManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TextManager();
            }
            return _instance;
        }
    }

    Dictionary<string, string> _texts = new Dictionary<string, string>();

    TextManager()
    {
        TextTable table = JsonUtility.FromJson<TextTable>(Resources.Load<TextAsset>("Config/Text").text);
        foreach (var entry in table.texts)
        {
            _texts.Add(entry.key, entry.value);
        }
    }

    /// <summary>
    /// A key the table lacks is shown as itself.
    /// </summary>
    public string getString(string key)
    {
        string text;
        return _texts.TryGetValue(key, out text) ? text : key;
    }

    [Serializable]
    public class TextTable
    {
        public TextEntry[] texts;
    }

    [Serializable]
    public class TextEntry
    {
        public string key;
        public string value;
    }
}
