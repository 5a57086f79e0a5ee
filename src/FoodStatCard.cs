/*
 * Shows the player's food as a stat card, with combat-dependent effect names and food-category
 * floating text. It reacts to the player's starve event with a "starve" effect and a jump
 * animation.
 */
using UnityEngine;

public class FoodStatCard : IntStatCard
{
	public override IStat<int> Stat																		{ get { return Player.Instance.Food; } }

	public override void InitStat()
	{
		base.InitStat();

		if ( Player.Instance != null )
		{
			// This pairs with the removal in OnDestroy so the handler does not outlive the card.
			// The handler is only attached once InitStat runs.
			Player.Instance.OnStarve += OnStarve;
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if ( Player.Instance != null )
		{
			Player.Instance.OnStarve -= OnStarve;
		}
	}

	protected override string GetGainEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "food_gain_combat";

		return "food_gain";
	}

	protected override string GetLoseEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "food_use_combat";

		return "food_use";
	}

	protected override StatCard<int>.Change GetChange( int a_diff )
	{
		var change = base.GetChange( a_diff );

		if ( change != null )
		{
			change.Category = FloatingText.Category.FoodStat;
		}

		return change;
	}

	private void OnStarve()
	{
		// Without a card template there is nothing to play on, so starvation shows nothing.
		if ( CardTemplate != null )
		{
			TriggerEffect( "starve" );
			CardTemplate.TriggerAnimation( global::CardTemplate.Animation.Jump );
		}
	}
}
