using UnityEngine;

//================================================================================

public class ConditionVoiceCompanion : Condition
{
	/// <summary>
	/// Passes when the single voice parameter is the very companion this condition sits under.
	/// </summary>
	public override bool Check()
	{
		// check that we have 1 parameter
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 1)
		{
			return false;
		}

		// check if parameter is a companion
		Companion a_companion = a_params[0] as Companion;
		if (ReferenceEquals(a_companion, null))
		{
			return false;
		}

		// check if parent is companion too
		Companion a_parentCompanion = GetComponentInParent<Companion>();
		// Searched from this object upward, so a Companion on this object itself also counts.
		if (ReferenceEquals(a_parentCompanion, null))
		{
			return false;
		}

		// pass?
		return ReferenceEquals(a_parentCompanion, a_companion);
	}
}
