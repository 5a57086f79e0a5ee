/*
 * Lays out a monster card's icons. Monsters with a goal spawner use the single infinite layout.
 * All others use the standard layout whose index equals the icon count minus one, and every other
 * layout is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterIconsCardTemplateComponent : CardTemplateComponent
{
	public List<CardIconLayout> StandardLayouts
	{
		get
		{
			return this.m_standardLayouts;
		}
	}

	public CardIconLayout InfiniteLayout
	{
		get
		{
			return this.m_infiniteLayout;
		}
	}

	public override IEnumerable<UISprite> RarityVariableSpritesMaterial
	{
		get
		{
			// Collected on each call. Sprites under currently inactive layouts are left out,
			// because inactive children are skipped by default.
			return base.GetComponentsInChildren<UISprite>();
		}
	}

	public override IEnumerable<UISprite> WearSprites
	{
		get
		{
			return base.GetComponentsInChildren<UISprite>();
		}
	}

	public override void SetCard(Card a_card)
	{
		// Expects a MonsterCard, since the cast result is used directly.
		MonsterCard monsterCard = a_card as MonsterCard;
		bool isGoalSpawner = monsterCard.AISpawnerPrefab is AISpawnerGoal;
		if (isGoalSpawner)
		{
			foreach (CardIconLayout cardIconLayout in this.m_standardLayouts)
			{
				cardIconLayout.gameObject.SetActive(false);
			}
			this.m_infiniteLayout.gameObject.SetActive(true);
			this.m_infiniteLayout.Set(monsterCard.Icons);
		}
		else
		{
			this.m_infiniteLayout.gameObject.SetActive(false);
			string[] icons = monsterCard.Icons;
			for (int i = 0; i < this.m_standardLayouts.Count; i++)
			{
				CardIconLayout standardLayout = this.m_standardLayouts[i];
				// Example: three icons select m_standardLayouts[2]. With null icons, zero icons,
				// or more icons than there are layouts, all standard layouts stay hidden.
				if (icons != null && i == icons.Length - 1)
				{
					standardLayout.Set(icons);
					standardLayout.gameObject.SetActive(true);
				}
				else
				{
					standardLayout.gameObject.SetActive(false);
				}
			}
		}
	}

	[SerializeField]
	private CardIconLayout m_infiniteLayout;

	[SerializeField]
	private List<CardIconLayout> m_standardLayouts = new List<CardIconLayout>();
}
