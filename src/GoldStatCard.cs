/*
 * Shows the player's gold as a stat card, tagging floating text with the gold category.
 */
using UnityEngine;

public class GoldStatCard : IntStatCard
{
	public override IStat<int> Stat																		{ get { return Player.Instance.Gold; } }

	protected override string GetGainEffect( int a_diff )
	{
		string effect = "gold_gain";

		if ( CombatEncounter.Instance != null )
		{
			effect += "_combat";
		}

		// Effect names are built by suffix. A gain of 3 in combat gives "gold_gain_combat_small",
		// and a gain of 10 outside combat gives "gold_gain".
		if ( a_diff < 5 )
		{
			effect += "_small";
		}

		return effect;
	}

	protected override string GetLoseEffect( int a_diff )
	{
		string effect = "gold_lose";

		if ( CombatEncounter.Instance != null )
		{
			effect += "_combat";
		}

		if ( a_diff < 5 )
		{
			effect += "_small";
		}

		return effect;
	}

	protected override StatCard<int>.Change GetChange( int a_diff )
	{
		var change = base.GetChange( a_diff );

		if ( change != null )
		{
			change.Category = FloatingText.Category.GoldStat;
		}

		return change;
	}
}
