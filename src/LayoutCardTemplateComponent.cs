/*
 * Acts as a composite component. On Awake it instantiates one child component per serialized
 * binding under that binding's parent. It then forwards SetCard and freeing to every child in list
 * order, and exposes all the children's rarity sprites and labels as one flattened sequence.
 */
using System.Collections.Generic;
using UnityEngine;

public class LayoutCardTemplateComponent : CardTemplateComponent
{
	/// <summary>
	/// Children exist only after Awake, so a SetCard call before then finds an empty list and does
	/// nothing.
	/// </summary>
	private void Awake()
	{
		this.CreateComponents();
	}

	public override IEnumerable<UISprite> RarityVariableSprites
	{
		get
		{
			for (int i = 0; i < this.m_components.Count; i++)
			{
				foreach (UISprite sprite in this.m_components[i].RarityVariableSprites)
				{
					yield return sprite;
				}
			}
			yield break;
		}
	}

	public override IEnumerable<UILabel> RarityVariableLabels
	{
		get
		{
			for (int i = 0; i < this.m_components.Count; i++)
			{
				foreach (UILabel label in this.m_components[i].RarityVariableLabels)
				{
					yield return label;
				}
			}
			yield break;
		}
	}

	public override void SetCard(Card a_card)
	{
		for (int i = 0; i < this.m_components.Count; i++)
		{
			this.m_components[i].SetCard(a_card);
		}
	}

	protected override void OnFree(Card a_card)
	{
		for (int i = 0; i < this.m_components.Count; i++)
		{
			this.m_components[i].Free(a_card);
		}
	}

	private void CreateComponents()
	{
		foreach (CardTemplate.ComponentBinding componentBinding in this.m_componentBindings)
		{
			// Each binding yields its own instance, so duplicate bindings produce duplicate
			// children that all receive the card.
			CardTemplateComponent cardTemplateComponent = ObjectUtils.Instantiate<CardTemplateComponent>(componentBinding.Prefab, componentBinding.Parent, true);
			this.m_components.Add(cardTemplateComponent);
		}
	}

	[SerializeField]
	private List<CardTemplate.ComponentBinding> m_componentBindings = new List<CardTemplate.ComponentBinding>();

	private List<CardTemplateComponent> m_components = new List<CardTemplateComponent>();
}
