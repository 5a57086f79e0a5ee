/*
 * Queues announcements onto one of two shared queues and then ends straight away. Subclasses
 * supply the announcements through GetAnnoucements. The serialized m_queueType decides, through
 * Queue, whether they go to the default collection's Page queue or its End queue. The action
 * always finishes in the same frame, whether or not a queue was found.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class QueueAnnouncementTask : ActionTask
{
    [SerializeField, HideInInspector]
    public QueueType m_queueType;
    public enum QueueType
    {
        Default,
        EndOfEncounter,
    }

    protected abstract IEnumerable<Announcement> GetAnnoucements();

    [SerializeField, HideInInspector, IncludeParseVariables]
    public Announcement.IconData m_iconData = new Announcement.IconData();
    [SerializeField, HideInInspector]
    public string m_colourSchemeKey = Announcement.DefaultColourSchemeKey;

    protected Announcement.IconData IconData
    {
        get { return m_iconData; }
    }

    protected string ColourSchemeKey
    {
        get { return m_colourSchemeKey; }
    }

    /// <summary>
    /// Resolves to null when there is no default announcements collection or the queue type matches
    /// neither enum value, so callers must null-check.
    /// </summary>
    private AnnouncementQueue Queue
    {
        get
        {
            AnnouncementsCollection anns = Announcement.DefaultAnnouncementsCollection;
            if (anns != null)
            {
                if (m_queueType == QueueType.Default)
                {
                    return anns.Page;
                }
                else if (m_queueType == QueueType.EndOfEncounter)
                {
                    return anns.End;
                }
            }
            return null;
        }
    }

    protected override void OnExecute()
    {
        AnnouncementQueue queue = Queue;

        // The announcements are only enumerated when a queue exists, so a lazy subclass iterator
        // does no work when there is nowhere to put its results.
        if(queue != null)
        {
            foreach (Announcement ann in GetAnnoucements())
            {
                queue.Enqueue(ann);
            }
        }

        // Reached on every path, so a missing queue never leaves the task running.
        EndAction();
    }
}
