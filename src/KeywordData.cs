using System;
using UnityEngine;

/// <summary>
/// What the tools show for a keyword: its icon and the keyword it belongs under.
/// </summary>
[Serializable]
public class KeywordData
{
    public string EditorIcon;
    public Color EditorIconColour = Color.white;
    public Keyword Parent;
}
