/*
 * Passes when the last activated card exists and has a shard type; voice parameters are not read.
 */
using UnityEngine;

//================================================================================

public class ConditionVoiceCardHasShard : Condition
{
	public override bool Check()
	{
		// check last card period
		if (Card.LastActivatedCard == null)
		{
			return false;
		}

		if (Card.LastActivatedCard.ShardType == null)
		{
			return false;
		}

		return true;
	}
}
