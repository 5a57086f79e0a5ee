/*
 * Sets one float stat supplied by a concrete subclass, applying the inherited Operate step to its
 * base value, its offset or its multiplier as the Modifiable choice says. OnExecute picks the path
 * and hands the stat's setter a callback that calls OnSetComplete; an inactive stat goes straight
 * to OnSetComplete. The stat-mod source passed to the setter comes from the owning system when it
 * implements IStatModSource. When m_announce is set, the change in the stat's Get value becomes an
 * announcement queued on the owning EncounterTree.
 */
using UnityEngine;
using System;
using NodeCanvas.Framework;

public abstract class SetStatModifiableFloatTask : SetModifiableFloatTaskTemplate
{
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_announce = new BBParameter<bool>();
	/// <summary>
	/// Icon override for the announcement, applied only when its sprite name is set and differs
	/// from the default icon.
	/// </summary>
	[SerializeField, HideInInspector, IncludeParseVariables]
	public Announcement.IconData m_announceIconData = new Announcement.IconData();

	/// <summary>
	/// Subclasses supply the stat to modify and the name shown by ValueAString.
	/// </summary>
	protected abstract IModifiableFloatStat Stat { get; }
	protected abstract string StatName { get; }
	/// <summary>
	/// Display label, e.g. a StatName of "Speed" with ModifiableType.Offset gives "Speed Offset";
	/// Base adds no suffix.
	/// </summary>
	public override string ValueAString
	{
		get
		{
			string value = StatName;

			if (Modifiable == ModifiableType.Offset)
			{
				value += " Offset";
			}
			else if (Modifiable == ModifiableType.Multiplier)
			{
				value += " Multiplier";
			}

			return value;
		}
	}

	protected override void OnExecute()
	{
		// An inactive stat is left untouched, but the task still completes.
		if (Stat.Active)
		{
			switch (Modifiable)
			{
				case ModifiableType.Base:
					ExecuteOnBase(Stat, (c) => OnSetComplete());
					break;
				case ModifiableType.Offset:
					ExecuteOnOffset(Stat, (c) => OnSetComplete());
					break;
				case ModifiableType.Multiplier:
					ExecuteOnMultiplier(Stat, (c) => OnSetComplete());
					break;
				default:
					// Any ModifiableType value other than the three handled ones is rejected.
					throw new System.NotSupportedException();
			}
		}
		else
		{
			OnSetComplete();
		}
	}

	public void ExecuteOnBase(IModifiableFloatStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		// If the owning system is not an IStatModSource, the setter receives a null source.
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}


		// Use base stat for announcement calculation
		var baseExisting = a_stat.Get();
		// Old and new base values are both known before the write, so the announcement is raised
		// before Set is called.
		var value = Operate(baseExisting);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, value, baseExisting);
		}
		a_stat.Set(value, a_callback, source);
	}
	public void ExecuteOnOffset(IModifiableFloatStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}


		// Use base stat for announcement calculation
		var before = a_stat.Get();
		// Operate works on the current offset, not on the whole stat value; the announcement
		// compares Get read before and after this call.
		a_stat.SetOffset(value: Operate(a_stat.GetOffset()), a_callback: a_callback, a_statModSource: source);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, a_stat.Get(), before);
		}
	}
	public void ExecuteOnMultiplier(IModifiableFloatStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}

		// Use base stat for announcement calculation
		var before = a_stat.Get();
		// Operate works on the current multiplier alone; the announced change is the difference in
		// Get across this call.
		a_stat.SetMultiplier(value: Operate(a_stat.GetMultiplier()), a_callback: a_callback, a_statModSource: source);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, a_stat.Get(), before);
		}
	}

	/// <summary>
	/// Stats that are not IAnnouncementStat&lt;float&gt;, or owners that are not an EncounterTree,
	/// produce no announcement.
	/// </summary>
	private void Announce(IModifiableFloatStat a_stat, float a_newValue, float a_oldValue)
	{
		var announcementStat = a_stat as IAnnouncementStat<float>;
		if (announcementStat != null)
		{
			var encounterTree = ownerSystem as EncounterTree;
			if (encounterTree != null)
			{
				// Positive when the stat rose, e.g. 5.5 to 8 gives 2.5.
				var diff = a_newValue - a_oldValue;
				var announcement = announcementStat.GetAnnouncement(diff);

				// Change icons of announcement
				if (!m_announceIconData.SpriteName.isNull && !m_announceIconData.SpriteName.isNone &&
					!string.IsNullOrEmpty(m_announceIconData.SpriteName) && m_announceIconData.SpriteName != Announcement.IconData.defaultIcon)
				{
					announcement.Icon = m_announceIconData;
				}

				encounterTree.Announcements.Page.Enqueue(announcement);
			}
		}
	}
}
