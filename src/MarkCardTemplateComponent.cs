/*
 * Shows a card's mark material on a mesh renderer and refreshes it whenever the card raises
 * OnMarkSet, until the card is freed.
 */
using UnityEngine;

public class MarkCardTemplateComponent : CardTemplateComponent
{
	public override void SetCard(Card a_card)
	{
		this.OnMarkSet(a_card);
		a_card.OnMarkSet += this.OnMarkSet;
	}

	protected override void OnFree(Card a_card)
	{
		a_card.OnMarkSet -= this.OnMarkSet;
	}

	private void OnMarkSet(Card a_card)
	{
		Material material = null;
		// A companion requirement takes precedence: the mark comes from the first companion
		// prefab's encounter chain mark, and the card's own mark is ignored. With no material, the
		// renderer is hidden.
		if (a_card.CompanionCardRequirement != null)
		{
			CompanionCard companionCard = a_card.CompanionCardRequirement.CompanionCardPrefabs[0].Resolve() as CompanionCard;
			CardMark cardMark = companionCard.EncounterChainMark.Resolve();
			if (cardMark != null)
			{
				material = cardMark.Material;
			}
		}
		else if (a_card.Mark != null)
		{
			material = a_card.Mark.Material;
		}
		this.m_meshRenderer.material = material;
		this.m_meshRenderer.enabled = (material != null);
	}

	[SerializeField]
	private MeshRenderer m_meshRenderer;
}
