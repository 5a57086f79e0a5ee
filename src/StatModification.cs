/*
 * Stores the source and diff of one stat change as a component. Init on the generic subclass sets
 * both, and the stat classes destroy the component once the change is applied.
 */
using UnityEngine;

public abstract class StatModification : MonoBehaviour
{
	private IStatModSource m_source;
	public IStatModSource Source
	{
		get{ return m_source; }
	}

	protected void Init( IStatModSource a_source )
	{
		m_source = a_source;
	}
}

public abstract class StatModification<T> : StatModification
{
	private T m_diff;
	public T Diff
	{
		get { return m_diff; }
		set { m_diff = value; }
	}

	public void Init( T a_diff, IStatModSource a_source )
	{
		Init( a_source );
		m_diff = a_diff;
	}
}
