using System.Collections.Generic;

/// <summary>
/// A bug report: what the player or the game wrote about it, the files that go with it (log,
/// save, screenshot) and, for a known issue, where it is tracked and the build that fixes it.
/// </summary>
public class BugReport
{
    public BugReportType Type;
    public string Title;
    public string Description;
    public string Email;

    /// <summary>
    /// Extra values collected with the report, by name.
    /// </summary>
    public Dictionary<string, string> UserData = new Dictionary<string, string>();

    public string LogPath;
    public string SaveFilePath;
    public string ScreenshotPath;

    public string Link;

    /// <summary>
    /// The build that fixes the issue, -1 while it is not fixed.
    /// </summary>
    public int FixedInVersion = -1;

    public BugReport()
    {
    }
}
