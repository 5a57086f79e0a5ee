using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named whole numbers kept with a profile or a card's data (flags, counts, markers). Keys and
/// values are kept in two parallel lists so the data saves as it is.
/// </summary>
[Serializable]
public class KeyData
{
    [SerializeField] private List<string> m_keys = new List<string>();
    [SerializeField] private List<int> m_values = new List<int>();

    public int GetInt(string a_key, int a_default = 0)
    {
        int index = m_keys.IndexOf(a_key);
        return index >= 0 ? m_values[index] : a_default;
    }

    public void SetInt(string a_key, int a_value)
    {
        int index = m_keys.IndexOf(a_key);
        if (index >= 0)
        {
            m_values[index] = a_value;
        }
        else
        {
            m_keys.Add(a_key);
            m_values.Add(a_value);
        }
    }
}
