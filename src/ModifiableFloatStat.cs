/*
 * Adapts the stat pipeline to a ModifiableFloat made of a base value, an offset and a multiplier.
 * Plain sets go through the inherited modification pipeline and then store a total by rewriting
 * only the base value. Offset and multiplier changes take a shorter route. Each one builds a float
 * modification, hands it to TriggerFloatEvent, and in the continuation applies it to the existing
 * ModifiableFloat, reports the real change in the total, and destroys the modification. Int
 * overloads and interface members convert by casting.
 */
using UnityEngine;

using NodeCanvas.Framework;

public abstract class ModifiableFloatStat : Stat<ModifiableFloat>, IModifiableFloatStat, IModifiableIntStat, IStat<float>, IStat<int>
{
	protected override ModifiableFloat Value
	{
		get { return base.Value; }
		set
		{
			// The first assignment stores the object itself. Later assignments keep the same
			// instance and work out the base value that produces the requested total.
			if ( Value != null )
			{
				float baseValue = 1f;
				float multi = GetMultiplier();
				if ( multi != 0f )
				{
					// Example: with a total of 10, multiplier 2 and offset 1, the base becomes 10
					// / 2 - 1 = 4. With a multiplier of 0, the division is skipped and the base
					// starts from 1 instead.
					baseValue = (float)value / multi;
				}
				baseValue -= GetOffset();
				Value.BaseValue = baseValue;
				OnChanged();
			}
			else
			{
				base.Value = value;
			}
		}
	}

	public float BaseValue
	{
		get { return Value.BaseValue; }
	}

	protected virtual void OnChanged()
	{
	}

	protected override ModifiableFloat GetDiff( ModifiableFloat a_in )
	{
		return (ModifiableFloat)((float)a_in - (float)Value);
	}

	protected override ChangeType GetChangeType( ModifiableFloat a_diff )
	{
		if ( (float)a_diff > 0f )
		{
			return ChangeType.Increase;
		}
		else if ( (float)a_diff < 0f )
		{
			return ChangeType.Decrease;
		}
		return ChangeType.None;
	}

	protected override StatModification<ModifiableFloat> CreateModification( ModifiableFloat a_diff, IStatModSource a_source )
	{
		ModifiableFloatStatModification mod = this.gameObject.AddComponent<ModifiableFloatStatModification>();
		mod.Init( a_diff, a_source );
		return mod;
	}

	/// <summary>
	/// The pipeline's final value is routed through the Value setter, so only BaseValue changes and
	/// offset and multiplier are kept.
	/// </summary>
	protected override void SetValue( ModifiableFloat a_value )
	{
		this.Value = a_value;
	}

	protected abstract void TriggerFloatEvent( StatModification<float> a_mod, System.Action<Agent> a_callback );

	/// <summary>
	/// Increase and decrease events get the requested offset change. The updated events get the
	/// change the total actually showed, measured before and after AddOffset.
	/// </summary>
	private void ApplyOffsetDiff( StatModification<float> a_mod, System.Action<Agent> a_callback )
	{
		ChangeType diffType = GetChangeType( (ModifiableFloat)a_mod.Diff );

		switch ( diffType )
		{
			case ChangeType.Increase:
			{
				OnIncrease( a_mod, (ModifiableFloat)a_mod.Diff );
				break;
			}

			case ChangeType.Decrease:
			{
				OnDecrease( a_mod, (ModifiableFloat)a_mod.Diff );
				break;
			}
		}

		float lastValue = (float)Get();

		Value.AddOffset( a_mod.Diff );
		OnChanged();

		// Example: with multiplier 2, an offset diff of 3 moves the total by 6 if the total scales
		// with the multiplier.
		float diff = (float)Get() - lastValue;

		if ( this.OnUpdated != null )
		{
			this.OnUpdated( a_mod, (ModifiableFloat)diff );
		}

		if ( OnStatUpdated != null )
		{
			OnStatUpdated( this, a_mod, (ModifiableFloat)diff );
		}

		if ( a_callback != null )
		{
			a_callback( Agent.Make( a_mod.Source ) );
		}

		GameObject.Destroy( a_mod );
	}

	private void ApplyMultiplierDiff( StatModification<float> a_mod, System.Action<Agent> a_callback )
	{
		// A diff of exactly zero takes the else branch and is reported through OnDecrease.
		if ( a_mod.Diff > 0f )
		{
			OnIncrease( a_mod, (ModifiableFloat)a_mod.Diff );
		}
		else
		{
			OnDecrease( a_mod, (ModifiableFloat)a_mod.Diff );
		}

		float lastValue = (float)Get();
		Value.AddMultiplier( a_mod.Diff );
		OnChanged();

		float diff = (float)Get() - lastValue;

		if ( this.OnUpdated != null )
		{
			this.OnUpdated( a_mod, (ModifiableFloat)diff );
		}

		if ( OnStatUpdated != null )
		{
			OnStatUpdated( this, a_mod, (ModifiableFloat)diff );
		}

		if ( a_callback != null )
		{
			a_callback( Agent.Make( a_mod.Source ) );
		}

		GameObject.Destroy( a_mod );
	}

	/// <summary>
	/// The diff is measured against the current offset, so moving an offset of 2 to a target of 5
	/// creates a modification of +3.
	/// </summary>
	public void SetOffset( float a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		FloatStatModification mod = this.gameObject.AddComponent<FloatStatModification>();
		float diff = a_value - GetOffset();
		mod.Init( diff, a_source );

		// The continuation gets the modification back from the agent's Component, so
		// TriggerFloatEvent must pass along an agent built from this modification.
		TriggerFloatEvent( mod, ( m ) =>
		{
			ApplyOffsetDiff( m.Component as StatModification<float>, a_callback );
		} );
	}

	public void SetMultiplier( float a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		FloatStatModification mod = this.gameObject.AddComponent<FloatStatModification>();
		// The diff is relative to the current multiplier; for example, going from 1 to 1.5 gives
		// +0.5.
		float diff = a_value - GetMultiplier();
		mod.Init( diff, a_source );

		TriggerFloatEvent( mod, ( m ) =>
		{
			ApplyMultiplierDiff( m.Component as StatModification<float>, a_callback );
		} );
	}

	public override ModifiableFloat Get()
	{
		return Value;
	}

	public float GetOffset()
	{
		return Value.Offset;
	}

	public float GetMultiplier()
	{
		return Value.Multiplier;
	}

	public void SetOffset( int a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		this.SetOffset( (float)a_value, a_callback, a_source );
	}

	public void SetMultiplier( int a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		this.SetMultiplier( (float)a_value, a_callback, a_source );
	}

	int IModifiableIntStat.GetOffset()
	{
		// Truncates toward zero, so an offset of 1.9 reads as 1.
		return (int)GetOffset();
	}

	int IModifiableIntStat.GetMultiplier()
	{
		return (int)GetMultiplier();
	}
	


	public void Set( float a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		base.Set( (ModifiableFloat)a_value, a_callback, a_source );
	}

	float IStat<float>.Get()
	{
		return (float)this.Get();
	}

	public void Set( int a_value, System.Action<Agent> a_callback, IStatModSource a_source )
	{
		// The int is widened to float first, because ModifiableFloat is only converted from float
		// here.
		base.Set( (ModifiableFloat)(float)a_value, a_callback, a_source );
	}

	int IStat<int>.Get()
	{
		// The total is read as a float, then truncated toward zero.
		return (int)(float)this.Get();
	}

	/// <summary>
	/// Wraps an offset change as a sequence step. It is always valid, and it continues the sequence
	/// only after the offset has been applied.
	/// </summary>
	public class SetOffsetSequencable : ISequencable
	{
		private ModifiableFloatStat m_stat;
		private float m_value;
		private IStatModSource m_source;

		public SetOffsetSequencable( ModifiableFloatStat a_stat, float a_value, IStatModSource a_source )
		{
			m_stat = a_stat;
			m_value = a_value;
			m_source = a_source;
		}

		public void Begin( System.Action a_callback )
		{
			// The agent passed to the stat's callback is discarded, because the sequence callback
			// takes no arguments.
			m_stat.SetOffset( m_value, ( a ) => { a_callback(); }, m_source );
		}

		public bool IsValid()
		{
			return true;
		}
	}
}
