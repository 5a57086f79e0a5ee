/*
 * Sets a sprite to a stat card's icon name, and other card types leave it unchanged.
 */
using UnityEngine;

public class StatIconCardTemplateComponent : CardTemplateComponent
{
	[SerializeField] private UISprite m_sprite;
	
	public override void SetCard(Card a_card)
	{		
		StatCard statCard = a_card as StatCard;
		if (statCard != null)
		{
			m_sprite.spriteName = statCard.IconName;
		}
	}
}
