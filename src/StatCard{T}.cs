/*
 * Generic stat card that polls its stat each frame and turns each change in the displayed integer
 * into a queued Change. Queued changes are shown one at a time, more than a second apart. Each
 * shown change triggers an effect and a jump, and after a delay spawns floating text such as "+3"
 * and raises events. InitStat should run first, so that polling starts from the real value rather
 * than zero.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Fentera;
using Data = Fentera.Data;

public abstract class StatCard<T> : StatCard
{
	protected class Change
	{
		public float			Time								= 0f;
		public int				Diff								= 0;
		public string			Text								= null;
		public string			Effect								= null;
		public FloatingText.Category Category;
	}

	[SerializeField]
	private float					m_statTextDelay				= 0.7f;

	private float					m_lastChangeTime				= 0;

	private const float				ShowChangeInterval				= 1f;

	private List<Change>			m_changes = new List<Change>();						
	public abstract IStat<T> Stat																		{ get; }

	public override bool IsStatActive																	{ get { return Stat.Active; } }

	public override void InitStat()
	{
		LastStatValue = GetStatValue( Stat );
		RefreshStatCard();
	}

	protected virtual void Update()
	{
		var statvalue = GetStatValue( Stat );

		if ( LastStatValue != statvalue )
		{
			int diff = statvalue - LastStatValue;
			LastStatValue = statvalue;

			var change = GetChange( diff );
			// With no card template, GetChange returns null, and ShowStatUpdate treats that as a
			// plain refresh.
			ShowStatUpdate( change );
		}

		ProcessChanges();
	}	

	private void AddChange( Change a_change )
	{
		a_change.Time = Game.RealTime;

		// This walks back through changes stamped with the same time and folds a same-signed diff
		// into one of them. For example, +2 then +3 in one frame queue a single +5, while +2 then
		// -1 stay separate.
		for ( int i = m_changes.Count - 1; i >= 0; i-- )
		{
			var change = m_changes[ i ];

			// Only merge with changes made at the same time
			if ( change.Time != a_change.Time )
				break;

			// If the change is both positive or both negative
			if ( (change.Diff > 0 && a_change.Diff > 0) ||
				 (change.Diff < 0 && a_change.Diff < 0) )
			{
				change.Diff += a_change.Diff;
				return;
			}
		}

		m_changes.Add( a_change );
	}

	protected void ProcessChanges()
	{
		// At most one change leaves the queue per call, oldest first. This happens only once more
		// than ShowChangeInterval seconds have passed since the last shown change.
		if ( m_changes.Count > 0 && Time.time - m_lastChangeTime > ShowChangeInterval )
		{
			var change = m_changes[ 0 ];
			m_changes.RemoveAt( 0 );

			ShowChange( change );
		}
	}

	public void RefreshStatCard()
	{
		ShowStatUpdate( null );
	}

	protected virtual void ShowStatUpdate( Change a_change )
	{
		//This is to prevent existing cards
		//during load showing stat changes
		if (a_change != null)
		{
			AddChange( a_change );
		}
		else
		{
			if (OnStatUpdated != null)
				OnStatUpdated( this );
		}
	}

	private void ShowChange( Change a_change )
	{
		// In silent mode a change is consumed with no effect, text or timestamp, so the queue
		// drains one change per call.
		if ( EventManager.Silent )
		{
			if ( OnStatUpdated != null )
			{
				OnStatUpdated( this );
			}

			return;
		}

		m_lastChangeTime = Time.time;
		StartCoroutine( DisplayTextChange( a_change ) );

		if ( !string.IsNullOrEmpty( a_change.Effect ) )
		{
			TriggerEffect( a_change.Effect );
		}

		if ( CardTemplate != null )
		{
			CardTemplate.TriggerAnimation( global::CardTemplate.Animation.Jump );
		}
	}

	private IEnumerator DisplayTextChange( Change a_change )
	{
		yield return new WaitForSeconds( m_statTextDelay );

		// If the template is gone after the delay, no text appears and neither event is raised.
		if ( CardTemplate != null )
		{
			var position = CardTemplate.AnimatedProp.Model.FindAttachNode( "stat" ).transform.position;
			var text = FloatingTextManager.Instance.Create( a_change.Category, position, false );

			if ( text != null )
			{
				// Negative diffs carry their own sign and zero gets none, so -4 shows "-4", 0
				// shows "0" and 5 shows "+5".
				string diffSign = a_change.Diff <= 0 ? string.Empty : "+";
				text.Text = a_change.Text + diffSign + a_change.Diff;

				if ( OnStatChangeShown != null )
				{
					OnStatChangeShown( this );
				}

				if ( OnStatUpdated != null )
				{
					OnStatUpdated( this );
				}
			}
		}
	}

	protected virtual Change GetChange( int a_diff )
	{
		if ( CardTemplate == null )
			return null;

		Change change = new Change();
		change.Diff = a_diff;
		// A zero diff is routed to the lose effect.
		change.Effect = a_diff <= 0 ? GetLoseEffect( a_diff ) : GetGainEffect( a_diff );
		return change;
	}

	public abstract int GetStatValue( IStat<T> a_stat );

	protected virtual string GetGainEffect( int a_diff )
	{
		return string.Empty;
	}

	protected virtual string GetLoseEffect( int a_diff )
	{
		return string.Empty;
	}
}
