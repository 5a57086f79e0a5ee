/// <summary>
/// A stat that announces its changes: the icon, the text to read for a change of a_diff, the
/// parameters for that text, and the announcement built from them.
/// </summary>
public interface IAnnouncementStat<T>
{
    string AnnouncementIcon { get; }

    Announcement GetAnnouncement(T a_diff);

    IStringLibraryReader GetAnnouncementReader(T a_diff);

    object[] GetAnnouncementParams(T a_diff);
}
