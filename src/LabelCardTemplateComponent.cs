/*
 * Binds one label to a card: subclasses supply the string through GetText, and SetCard writes it
 * into that label using the card's string library and optional format parameters. The same label
 * is also reported as the rarity and wear label.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class LabelCardTemplateComponent : CardTemplateComponent
{
	protected abstract IStringLibraryReader GetText(Card a_card);

	[SerializeField]
	private UILabel m_label;

	public override IEnumerable<UILabel> RarityVariableLabels
	{
		get
		{
			yield return this.m_label;
		}
	}

	public override IEnumerable<UILabel> WearLabels
	{
		get
		{
			yield return this.m_label;
		}
	}

	public UILabel Label
	{
		get
		{
			return this.m_label;
		}
	}

	public override void SetCard(Card a_card)
	{
		if (this.m_label == null)
		{
			return;
		}
		this.UpdateText(a_card);
	}

	protected virtual StringLibrary GetStringLibrary(Card a_card)
	{
		return a_card.StringLibrary;
	}

	/// <summary>
	/// Null means no format arguments. Subclasses override this to supply them.
	/// </summary>
	protected virtual object[] GetParameters(Card a_card)
	{
		return null;
	}

	protected void UpdateText(Card a_card)
	{
		UIUtils.SetLabelText(this.m_label, this.GetText(a_card), this.GetStringLibrary(a_card), this.GetParameters(a_card));
	}
}
