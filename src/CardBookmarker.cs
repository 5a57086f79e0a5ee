using System.Collections.Generic;

/// <summary>
/// Splits a browsed list of cards into bookmarks: a new bookmark starts wherever the kind of card
/// changes (equipment by its category, other cards by their card type), named by that kind.
/// </summary>
public static class CardBookmarker
{
	private class CardBookmark : ICardBookmark
	{
		public string Group;

		public IStringLibraryReader Title { get; set; }

		public int Index { get; set; }

		public bool Evaluate(Card a_card)
		{
			return a_card != null && GetGroup(a_card) == Group;
		}
	}

	public static List<ICardBookmark> GetBookmarks(List<Card> a_cards)
	{
		List<ICardBookmark> bookmarks = new List<ICardBookmark>();
		// Null equals no group, so the first card always opens a bookmark.
		string lastGroup = null;
		for (int i = 0; i < a_cards.Count; i++)
		{
			Card card = a_cards[i];
			string group = GetGroup(card);
			// Only neighbouring cards share a bookmark; a kind that comes back later gets another.
			// Example: Monster, Monster, Curse, Monster gives bookmarks at 0, 2 and 3.
			if (group != lastGroup)
			{
				bookmarks.Add(new CardBookmark
				{
					Group = group,
					Title = GetTitle(card),
					Index = i
				});
				lastGroup = group;
			}
		}
		return bookmarks;
	}

	private static string GetGroup(Card a_card)
	{
		EquipmentCard equipmentCard = a_card as EquipmentCard;
		if (equipmentCard != null)
		{
			// Equipment is split by category, so weapons and shields get separate bookmarks.
			return "equipment_" + equipmentCard.EquipmentCategory;
		}
		return a_card.CardType.ToString();
	}

	private static IStringLibraryReader GetTitle(Card a_card)
	{
		GlobalStrings strings = GlobalStrings.Instance;
		EquipmentCard equipmentCard = a_card as EquipmentCard;
		if (equipmentCard != null)
		{
			switch (equipmentCard.EquipmentCategory)
			{
			case Equipment.EquipmentType.Weapon:
				return strings.WeaponPlural;
			case Equipment.EquipmentType.Shield:
				return strings.ShieldPlural;
			case Equipment.EquipmentType.Armour:
				return strings.ArmourPlural;
			case Equipment.EquipmentType.Helm:
				return strings.HelmPlural;
			case Equipment.EquipmentType.Ring:
				return strings.RingPlural;
			case Equipment.EquipmentType.Artifact:
				return strings.ArtifactPlural;
			// An equipment category without its own title falls back to the general equipment
			// title.
			default:
				return strings.Equipment;
			}
		}
		switch (a_card.CardType)
		{
		case CardType.Companion:
			return strings.Companion;
		case CardType.Blessing:
			return strings.Blessing;
		case CardType.Curse:
			return strings.Curse;
		case CardType.Monster:
			return strings.Monster;
		case CardType.Equipment:
			return strings.Equipment;
		case CardType.Trial:
			return strings.Trial;
		case CardType.Adventure:
			return strings.Adventure;
		default:
			return strings.Special;
		}
	}
}
