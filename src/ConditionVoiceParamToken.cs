using UnityEngine;

//================================================================================

public class ConditionVoiceParamToken : Condition
{
	[SerializeField]
	private string m_tokenId = null;
	
	/// <summary>
	/// Passes when the single parameter is a token owner whose id equals m_tokenId.
	/// </summary>
	public override bool Check()
	{
		// check that we have 1 parameter
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 1)
		{
			return false;
		}
		
		// check if parameter is a token
		TokenOwner a_tokenOwner = a_params[0] as TokenOwner;
		if (a_tokenOwner == null)
		{
			return false;
		}
		
		// pass?
		return a_tokenOwner.Id == m_tokenId;
	}
}
