using UnityEngine;

//================================================================================

public class ConditionVoiceCardAdventureDeckBuilder : Condition
{
	[SerializeField]
	private int m_historyCount = 6;
	
	/// <summary>
	/// Passes on every m_historyCount-th sighting of a card. With 6, counts 6, 12 and 18 pass, and
	/// 7 does not.
	/// </summary>
	public override bool Check()
	{
		// check that we have 1 parameter
		object[] a_params = Voice.Instance.ActiveParams;
		if (a_params == null || a_params.Length != 1)
		{
			return false;
		}
		
		// check if parameter is a card
		Card a_card = a_params[0] as Card;
		if (a_card == null)
		{
			return false;
		}
		
		// check if it wasn't there the first time
		int a_historyCount = ProfileManager.Instance.Profile.AdventureDeckbuilderHistory[a_card.AssetId];
		// A count of zero or less fails.
		if (a_historyCount <= 0)
		{
			return false;
		}

		// pass
		return (a_historyCount % m_historyCount) == 0;
	}
}
