using System;
using UnityEngine;

/// <summary>
/// A page of an encounter: the text shown to the player (named by its summary key) and the choice
/// of one of its options, which is passed to whoever listens.
/// </summary>
[Serializable]
public class Page
{
    [SerializeField] private string m_summaryKey;

    /// <summary>
    /// Runs with the index of the option chosen.
    /// </summary>
    public Action<int> OnExecuteOption { get; set; }

    public string SummaryKey
    {
        get { return m_summaryKey; }
    }

    public void ExecuteOption(int a_index)
    {
        if (OnExecuteOption != null)
            OnExecuteOption(a_index);
    }
}
