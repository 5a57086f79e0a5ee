/*
 * Base for tasks that change an int stat. OnExecute skips an inactive stat; otherwise ExecuteOn
 * reads the stat, applies the template's Operate, may queue an announcement of the difference on
 * the owning EncounterTree, and then writes the result. OnSetComplete runs either at once or
 * through the callback handed to Set.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

public abstract class SetStatIntTask : SetIntTaskTemplate
{
    protected abstract IStat<int> Stat
    {
        get;
    }

    [SerializeField, HideInInspector]
    public BBParameter<bool> m_announce = new BBParameter<bool>(true);

    [SerializeField, HideInInspector, IncludeParseVariables]
    public Announcement.IconData m_announceIconData = new Announcement.IconData();

    protected SetStatIntTask() : base()
    {

    }

    protected override void OnExecute()
    {
        // An inactive stat is left unchanged, but OnSetComplete is still called.
        if (Stat.Active)
        {
            ExecuteOn(Stat, (Agent a) => { OnSetComplete(); });
        }
        else
        {
            OnSetComplete();
        }
    }

    public void ExecuteOn(IStat<int> a_stat, System.Action<Agent> a_callback = null)
    {
        // The mod source stays null unless the owning graph implements IStatModSource.
        IStatModSource modSource = null;
        IStatModSource modSourceAble = ownerSystem as IStatModSource;
        if (modSourceAble != null)
        {
            modSource = modSourceAble.StatModSource;
        }
        int value = a_stat.Get();
        int newValue = Operate(value);
        if (m_announce)
        {
            IAnnouncementStat<int> announceStat = a_stat as IAnnouncementStat<int>;
            if (announceStat != null)
            {
                EncounterTree encounter = ownerSystem as EncounterTree;
                if (encounter != null)
                {
                    // Taken from the old value before Set runs, so going from 5 to 8 gives 3.
                    int change = newValue - value;
                    Announcement newAnn = announceStat.GetAnnouncement(change);
                    // The custom icon replaces the announcement's own only when a sprite name is
                    // set, is not none or empty, and differs from the default icon.
                    if (m_announceIconData.SpriteName.isNull == false && m_announceIconData.SpriteName.isNone == false && 
                        string.IsNullOrEmpty(m_announceIconData.SpriteName) == false && m_announceIconData.SpriteName != Announcement.IconData.defaultIcon)
                    {
                        newAnn.Icon = m_announceIconData;
                    }
                    encounter.Announcements.Page.Enqueue(newAnn);
                }

            }
        }
        // The write comes after the announcement is queued, and the callback goes to Set, so
        // OnSetComplete fires wherever Set invokes it.
        a_stat.Set(newValue, a_callback, modSource);
    }
}
