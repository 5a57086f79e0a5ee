using System.Collections.Generic;

/// <summary>
/// Holds one UISelection per SelectionCategory, created the first time it is asked for.
/// </summary>
public static class UISelectionManager
{
    private static readonly SortedDictionary<SelectionCategory, UISelection> s_selections = new SortedDictionary<SelectionCategory, UISelection>();

    /// <summary>
    /// The selection that takes the input: that of the highest category with a selected group.
    /// </summary>
    internal static UISelection InputSelection
    {
        get
        {
            UISelection input = null;
            foreach (UISelection selection in s_selections.Values)
            {
                if (selection.SelectedGroup != null)
                    input = selection;
            }
            return input;
        }
    }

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
