using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Texts by key from the Localization table in Resources (key=value lines).
/// </summary>
public static class XLocalization
{
    private static Dictionary<string, string> _table;

    /// <summary>
    /// The key itself when the table has no text for it.
    /// </summary>
    public static string Get(string key)
    {
        if (_table == null)
        {
            _table = new Dictionary<string, string>();
            foreach (string line in Resources.Load<TextAsset>("Localization").text.Split('\n'))
            {
                int separator = line.IndexOf('=');
                if (separator > 0)
                {
                    _table[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
                }
            }
        }
        string text;
        return key != null && _table.TryGetValue(key, out text) ? text : key;
    }
}
