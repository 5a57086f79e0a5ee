using System.Collections.Generic;

/// <summary>
/// Counts kept by id, such as how often each encounter has been met.
/// </summary>
public static class HistoryUtils
{
    /// <summary>
    /// The count of a_id, 0 when it has none.
    /// </summary>
    public static int GetHistoryCount(Dictionary<string, int> a_history, string a_id)
    {
        int count;
        return a_history.TryGetValue(a_id, out count) ? count : 0;
    }

    public static void SetHistoryCount(Dictionary<string, int> a_history, string a_id, int a_count)
    {
        a_history[a_id] = a_count;
    }
}
