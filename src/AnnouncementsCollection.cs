/// <summary>
/// Class that holds the page and end queues of announcements.
/// </summary>
public class AnnouncementsCollection
{
	#region VARIABLES
	AnnouncementQueue m_page = new AnnouncementQueue();
	AnnouncementQueue m_end = new AnnouncementQueue();
	#endregion

	#region INITIALIZE
	public AnnouncementsCollection() { }

	/// <summary>
	/// The new queues hold the same Announcement references, so later enqueues or clears on either
	/// collection leave the other's queues unchanged.
	/// </summary>
	public AnnouncementsCollection(AnnouncementsCollection a_collection)
	{
		m_page = new AnnouncementQueue(a_collection.m_page);
		m_end = new AnnouncementQueue(a_collection.m_end);
	}
	#endregion

	#region PROPERTIES
	public AnnouncementQueue Page 
	{
		get { return m_page; }
	}

	public AnnouncementQueue End
	{
		get { return m_end; }
	}
	#endregion

	#region METHODS

	/// <summary>
	/// This moves page and end announcements into the matching target queues and empties the source
	/// queues. With a null target nothing moves, and the source keeps its announcements.
	/// </summary>
	public static void Pass(AnnouncementsCollection a_from, AnnouncementsCollection a_target)
	{
		if (a_target != null)
		{
			AnnouncementQueue.Pass(a_from.m_page, a_target.m_page);
			AnnouncementQueue.Pass(a_from.m_end, a_target.m_end);
		}
	}

	#endregion
}
