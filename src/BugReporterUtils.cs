using System;
using System.Collections.Generic;

/// <summary>
/// What the game adds to a bug report: each subscriber gives values by name describing its state.
/// </summary>
public static class BugReporterUtils
{
    public static event Func<Dictionary<string, string>> OnAdditionalDataCollectionEvent;
}
