/// <summary>
/// Who made a bug report: the player through the report form, or the game on its own. Automatic
/// reports are uploaded into their own folder and headed as such.
/// </summary>
public enum BugReportType
{
    UserGenerated,
    AutomaticallyGenerated
}
