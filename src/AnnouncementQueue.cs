using System.Collections.Generic;

/// <summary>
/// Class that represents a queue of announcements.
/// </summary>
public class AnnouncementQueue
{
	#region VARIABLES
	List<Announcement> m_announcements = new List<Announcement>();
	#endregion

	#region INITIALIZE
	public AnnouncementQueue() { }

	public AnnouncementQueue(AnnouncementQueue a_queue)
	{
		// The list is copied, so later Enqueue or Clear on one queue leaves the other unchanged;
		// the announcements themselves are shared.
		m_announcements = new List<Announcement>(a_queue.m_announcements);
	}
	#endregion

	#region PROPERTIES
	public bool Any
	{
		get { return m_announcements.Count > 0; }
	}

	public IEnumerable<Announcement> Announcements
	{
		get
		{
			for (int i = 0; i < m_announcements.Count; i++)
			{
				yield return m_announcements[i];
			}
		}
	}
	#endregion

	#region METHODS
	/// <summary>
	/// Passes all announcements in one queue to another and clears the originating queue if it was successful.
	/// </summary>
	public static void Pass(AnnouncementQueue a_from, AnnouncementQueue a_to)
	{
		foreach (Announcement item in a_from.Announcements)
		{
			a_to.Enqueue(item);
		}

		// The source is cleared only after every item has been appended to the target, in the
		// original order.
		a_from.Clear();
	}

	/// <summary>
	/// Add an announcement information to the end of the queue.
	/// </summary>
	public void Enqueue(Announcement a_announcement)
	{
		m_announcements.Add(a_announcement);
	}

	/// <summary>
	/// Removes all announcements from the queue.
	/// </summary>
	public void Clear()
	{
		m_announcements.Clear();
	}
	#endregion
}
