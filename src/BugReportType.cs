/// <summary>
/// Who made a bug report: the player through the report form.
/// </summary>
public enum BugReportType
{
    UserGenerated
}
