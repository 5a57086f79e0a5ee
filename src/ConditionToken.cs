/*
 * Passes when the current profile's TokenOwners contains the configured owner's Id; a missing
 * owner, manager or profile fails.
 */
using UnityEngine;

//================================================================================

public class ConditionToken : Condition
{
	[SerializeField]
	private TokenOwner m_tokenOwner = null;

	public override bool Check()
	{
		if (m_tokenOwner == null)
		{
			return false;
		}

		var profileManager = ProfileManager.Instance;

		if (profileManager == null || profileManager.Profile == null)
		{
			return false;
		}

		return profileManager.Profile.TokenOwners.Contains(m_tokenOwner.Id);
	}
}
