using System.Collections.Generic;

/// <summary>
/// Holds one UISelection per SelectionCategory, created the first time it is asked for.
/// </summary>
public static class UISelectionManager
{
    private static readonly Dictionary<SelectionCategory, UISelection> s_selections = new Dictionary<SelectionCategory, UISelection>();

    public static UISelection GetSelection(SelectionCategory a_category)
    {
        UISelection selection;
        if (!s_selections.TryGetValue(a_category, out selection))
        {
            selection = new UISelection();
            s_selections.Add(a_category, selection);
        }
        return selection;
    }

    /// <summary>
    /// Drops every selection with its groups, hover and locks; the next GetSelection starts afresh.
    /// </summary>
    public static void Reset()
    {
        foreach (UISelection selection in s_selections.Values)
        {
            selection.Release();
        }
        s_selections.Clear();
    }
}
