/*
 * Shows the player's fame as a stat card. It picks a combat or non-combat effect name for each
 * change and tags floating text with the fame category. It can also fill the card art toward an
 * equipment card's fame requirement.
 */
using UnityEngine;

public class FameStatCard : IntStatCard
{
	public override IStat<int> Stat																		{ get { return Player.Instance.Fame; } }

	protected override string GetGainEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "fame_gain_combat";

		return "fame_gain";
	}

	protected override string GetLoseEffect( int a_diff )
	{
		if ( CombatEncounter.Instance != null )
			return "fame_lose_combat";

		return "fame_lose";
	}

	protected override StatCard<int>.Change GetChange( int a_diff )
	{
		var change = base.GetChange( a_diff );

		if ( change != null )
		{
			change.Category = FloatingText.Category.FameStat;
		}

		return change;
	}

	public void ShowFameRequirement( EquipmentCard a_equipmentCard )
	{
		if ( a_equipmentCard != null )
		{
			// The fill is current fame over the card's required fame, so 30 fame against a
			// requirement of 60 fills half the art.
			UpdateArtFill( (float)LastStatValue / (float)a_equipmentCard.RequiredFame );
			DeckManager.Instance.StatHand.FameNotification.GetComponent<LightIntensityTween>().Show( 0f );
		}
		else
		{
			// With no equipment card, the fill is cleared and the notification light is hidden.
			UpdateArtFill( 0 );
			DeckManager.Instance.StatHand.FameNotification.GetComponent<LightIntensityTween>().Hide();
		}
	}
}
