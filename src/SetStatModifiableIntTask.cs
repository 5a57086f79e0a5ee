/*
 * Integer counterpart of the float stat task: a subclass supplies one int stat, and Modifiable
 * chooses whether Operate is applied to its base, its offset or its multiplier. OnExecute routes
 * to the matching Execute method and passes a callback that finishes the task through
 * OnSetComplete, while an inactive stat finishes at once. Each Execute method takes its stat-mod
 * source from the owning system if that system is an IStatModSource. With m_announce on, Announce
 * turns the before/after difference into an announcement and enqueues it on the EncounterTree that
 * owns the task.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System;
using ParadoxNotion;

public abstract class SetStatModifiableIntTask : SetModifiableIntTaskTemplate
{
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_announce = new BBParameter<bool>();
	/// <summary>
	/// Optional icon that replaces the announcement's own icon when a non-default sprite name is
	/// given.
	/// </summary>
	[SerializeField, HideInInspector, IncludeParseVariables]
	public Announcement.IconData m_announceIconData = new Announcement.IconData();

	/// <summary>
	/// Provided by subclasses; StatName feeds only the ValueAString label.
	/// </summary>
	protected abstract IModifiableIntStat Stat { get; }
	protected abstract string StatName { get; }

	/// <summary>
	/// Base shows just StatName; Offset and Multiplier append a word, e.g. "Armor Multiplier".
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
		// Skipping an inactive stat still ends the task, so the graph never stalls here.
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
					// Reached only for a ModifiableType value outside Base, Offset and Multiplier.
					throw new System.NotSupportedException();
			}
		}
		else
		{
			OnSetComplete();
		}
	}

	public void ExecuteOnBase(IModifiableIntStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		// A null source is passed on when the owner does not implement IStatModSource.
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}


		// Use base stat for announcement calculation
		var baseExisting = a_stat.Get();
		// Base path: announcement uses the computed value directly, before Set writes it.
		var value = Operate(baseExisting);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, value, baseExisting);
		}
		a_stat.Set(value, a_callback, source);
	}
	public void ExecuteOnOffset(IModifiableIntStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}


		// Use base stat for announcement calculation
		var before = a_stat.Get();
		// Operate sees only the stored offset; the announced change is measured on Get, read
		// before and after this call.
		a_stat.SetOffset(value: Operate(a_stat.GetOffset()), a_callback: a_callback, a_statModSource: source);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, a_stat.Get(), before);
		}
	}
	public void ExecuteOnMultiplier(IModifiableIntStat a_stat, Action<Agent> a_callback = null)
	{
		IStatModSource source = null;
		IStatModSource encounter = ownerSystem as IStatModSource;
		if (encounter != null)
		{
			source = encounter.StatModSource;
		}

		// Use base stat for announcement calculation
		var before = a_stat.Get();
		// Only the multiplier is passed through Operate; Get before and after this call gives the
		// announced change.
		a_stat.SetMultiplier(value: Operate(a_stat.GetMultiplier()), a_callback: a_callback, a_statModSource: source);

		// Check for announcements
		if (m_announce)
		{
			Announce(a_stat, a_stat.Get(), before);
		}
	}

	/// <summary>
	/// Requires both an IAnnouncementStat&lt;int&gt; stat and an EncounterTree owner; otherwise
	/// nothing is announced.
	/// </summary>
	private void Announce(IModifiableIntStat a_stat, int a_newValue, int a_oldValue)
	{
		var announcementStat = a_stat as IAnnouncementStat<int>;
		if (announcementStat != null)
		{
			var encounterTree = ownerSystem as EncounterTree;
			if (encounterTree != null)
			{
				// Integer difference, e.g. 3 to 7 gives 4 and 7 to 3 gives -4.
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
