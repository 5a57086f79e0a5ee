/*
 * Sets one sprite to a monster card's suit icon name. Other card types leave the sprite unchanged,
 * and the same sprite doubles as the rarity material and wear sprite.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterSuitIconCardTemplateComponent : CardTemplateComponent
{
	public UISprite Sprite
	{
		get
		{
			return this.m_sprite;
		}
	}

	public override IEnumerable<UISprite> RarityVariableSpritesMaterial
	{
		get
		{
			yield return this.m_sprite;
		}
	}

	public override IEnumerable<UISprite> WearSprites
	{
		get
		{
			yield return this.m_sprite;
		}
	}

	public override void SetCard(Card a_card)
	{
		MonsterCard monsterCard = a_card as MonsterCard;
		if (monsterCard != null)
		{
			this.m_sprite.spriteName = monsterCard.SuitIcon;
		}
	}

	[SerializeField]
	private UISprite m_sprite;
}
