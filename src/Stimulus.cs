/*
 * Base class for stimulus objects; each has a priority, 50 unless overridden, and the class offers
 * a helper that combines two modes.
 */
using UnityEngine;

//================================================================================

[System.Serializable]
public abstract class Stimulus
{
	public enum Mode
	{
		None,
		Exclusive,
		Mixed
	}

	protected Stimulus()
	{
	}
	
	public virtual int Priority { get { return 50; } }

	/// <summary>
	/// Two equal None or Exclusive modes stay as they are; any other pair, including None with
	/// Exclusive, gives Mixed.
	/// </summary>
	public static Mode CombineModes(Mode a_lhs, Mode a_rhs)
	{
		if (a_lhs == Mode.None && a_rhs == Mode.None)
		{
			return Mode.None;
		}

		if (a_lhs == Mode.Exclusive && a_rhs == Mode.Exclusive)
		{
			return Mode.Exclusive;
		}

		return Mode.Mixed;
	}
}
