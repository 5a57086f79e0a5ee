/*
 * Runs every change to a stat value through an asynchronous chain of events. Set turns a target
 * value into a diff and creates a modification component, then applies it at once or queues it,
 * depending on the mode. Applying a modification goes through the modify event, ApplyDiff, the
 * modified event and the simple event. Each step continues from the callback of the one before.
 * The last step invokes the caller's callback and destroys the modification. Subclasses supply
 * diff arithmetic, clamping or final values, and the events.
 */
using UnityEngine;

using NodeCanvas.Framework;

public abstract class Stat<T> : MonoBehaviour, IStat<T>
{
	public enum ChangeType
	{
		None = 0,
		Increase,
		Decrease,
	}

	public delegate void DiffHandler( StatModification a_mod, T a_diff );

	public DiffHandler OnUpdated
	{
		get;
		set;
	}

	/// <summary>
	/// Init and the default SetValue write this field directly, so no events fire.
	/// </summary>
	private T m_value;
	protected virtual T Value
	{
		get { return m_value; }
		set { m_value = value; }
	}

	private StatMode m_mode;

	/// <summary>
	/// Static fields are separate for each closed generic type, so Stat&lt;int&gt; and
	/// Stat&lt;float&gt; subscribers are different lists.
	/// </summary>
	public static StatDiffHandler OnStatUpdated;

	public DiffHandler OnQueueUpdated
	{
		get;
		set;
	}

	public DiffHandler OnIncreased
	{
		get;
		set;
	}

	public DiffHandler OnDecreased
	{
		get;
		set;
	}

	public virtual bool Active
	{
		get { return true; }
	}

	public virtual string IconName
	{
		get { return string.Empty; }
	}

	protected abstract T GetDiff( T a_in );
	protected abstract ChangeType GetChangeType( T a_diff );
	protected abstract T GetFinalValue( T a_diff );
	protected abstract StatModification<T> CreateModification( T a_diff, IStatModSource a_source );

	protected abstract void TriggerModifyEvent( StatModification<T> a_mod, System.Action<Agent> a_callback );
	protected abstract void TriggerModifiedEvent( StatModification<T> a_mod, System.Action<Agent> a_callback );
	protected abstract void TriggerSimpleEvent( StatModification<T> a_mod, System.Action<Agent> a_callback );

	public void SetMode( StatMode a_mode )
	{
		m_mode = a_mode;
	}

	public virtual T Get()
	{
		return m_value;
	}

	private void Set( StatModification<T> a_mod, System.Action<Agent> a_callback )
	{
		// ApplyDiff runs only when the modify event calls its continuation, so nothing changes
		// until then.
		TriggerModifyEvent( a_mod, ( m ) =>
		{
			ApplyDiff( m.Component as StatModification<T>, a_callback );
		} );
	}

	public void Set( T a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		// The diff is taken against the current value when Set is called, not when a queued
		// modification is later applied.
		StatModification<T> mod = CreateModification( GetDiff( a_value ), a_source );

		switch ( m_mode )
		{
			case StatMode.Instant:
			{
				Set( mod, a_callback );
				break;
			}
			case StatMode.Queue:
			{
				Queue( mod, a_callback );
				break;
			}
			// Any other mode leaves the created modification unapplied.
			default:
			{
				break;
			}
		}
	}

	public void Set( T a_value )
	{
		Set( a_value, null, null );
	}

	/// <summary>
	/// Sets the starting value with no modification, events or callback.
	/// </summary>
	public void Init( T a_value )
	{
		m_value = a_value;
	}

	/// <summary>
	/// The caller's callback fires as soon as the modification is queued, not when it is applied.
	/// </summary>
	private void Queue( StatModification<T> a_mod, System.Action<Agent> a_callback )
	{
		m_modificationQueue.Enqueue( a_mod );

		if ( OnQueueUpdated != null )
		{
			OnQueueUpdated( a_mod, a_mod.Diff );
		}

		if ( a_callback != null )
		{
			a_callback( Agent.Make( a_mod.Source ) );
		}
	}

	public void ApplyQueue( System.Action a_callback )
	{
		ApplyNextModification( a_callback );
	}

	/// <summary>
	/// Applies queued modifications one at a time, starting the next only after the previous chain
	/// completes. With an empty queue, the callback runs at once.
	/// </summary>
	private void ApplyNextModification( System.Action a_callback )
	{
		if ( m_modificationQueue.Count > 0 )
		{
			StatModification<T> mod = m_modificationQueue.Dequeue();
			Set( mod, ( a ) =>
			{
				ApplyNextModification( a_callback );
			} );
		}
		else if ( a_callback != null )
		{
			a_callback();
		}
	}

	protected void ApplyDiff( StatModification<T> a_mod, System.Action<Agent> a_callback )
	{
		ChangeType diffType = GetChangeType( a_mod.Diff );

		switch( diffType )
		{
			case ChangeType.Increase:
			{
				OnIncrease( a_mod, a_mod.Diff );
				break;
			}

			case ChangeType.Decrease:
			{
				OnDecrease( a_mod, a_mod.Diff );
				break;
			}
		}

		// The final value may differ from current plus diff, so the diff is measured again before
		// storing. For example, a value of 10 with a final value of 15 reports 5. This order is
		// needed: measuring after SetValue would always report zero.
		T finalValue = GetFinalValue( a_mod.Diff );
		T diff = GetDiff( finalValue );
		SetValue( finalValue );

		if ( this.OnUpdated != null )
		{
			this.OnUpdated( a_mod, diff );
		}

		if ( OnStatUpdated != null )
		{
			OnStatUpdated( this, a_mod, diff );
		}

		TriggerModifiedEvent( a_mod, ( c ) =>
		{
			ContinueModification( c.Component as StatModification<T>, a_callback );
		} );
	}

	private void ContinueModification( StatModification<T> a_mod, System.Action<Agent> a_callback )
	{
		TriggerSimpleEvent( a_mod, ( c ) =>
		{
			CompleteModification( c.Component as StatModification<T>, a_callback );
		} );
	}

	private void CompleteModification( StatModification<T> a_mod, System.Action<Agent> a_callback )
	{
		if ( a_callback != null )
		{
			a_callback( Agent.Make( a_mod.Source ) );
		}

		// Each modification is destroyed once its chain finishes, so it must not be reused after
		// its callback.
		GameObject.Destroy( a_mod );
	}

	protected virtual void SetValue( T a_value )
	{
		m_value = a_value;
	}

	protected virtual void OnIncrease( StatModification a_mod, T a_diff )
	{
		if ( OnIncreased != null )
		{
			OnIncreased( a_mod, a_diff );
		}
	}

	protected virtual void OnDecrease( StatModification a_mod, T a_diff )
	{
		if ( OnDecreased != null )
		{
			OnDecreased( a_mod, a_diff );
		}
	}

	public delegate void StatDiffHandler( Stat<T> a_stat, StatModification a_mod, T a_diff );

	/// <summary>
	/// An initial capacity of 100 is only preallocated space; the queue grows past it.
	/// </summary>
	private System.Collections.Generic.Queue<StatModification<T>> m_modificationQueue = new System.Collections.Generic.Queue<StatModification<T>>(100);
}
