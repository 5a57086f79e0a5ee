using System.Collections.Generic;
using NodeCanvas.Framework;

/// <summary>
/// The Knight's Helm check on an equipped card: it is defence equipment and not one of the cards
/// to leave alone.
/// </summary>
public static class ConditionTaskKnightsHelm
{
	public static bool CheckCard(EquipmentCard a_card, BBParameter<List<CardLink>> a_ignore)
	{
		if (!(a_card.Equipment is DefenceEquipmentRef))
		{
			return false;
		}

		List<CardLink> ignore = a_ignore.value;
		if (ignore != null)
		{
			for (int i = 0; i < ignore.Count; i++)
			{
				if (ignore[i] != null && !ignore[i].IsNull && ignore[i].Id == a_card.CardData.Id)
				{
					return false;
				}
			}
		}
		return true;
	}
}
