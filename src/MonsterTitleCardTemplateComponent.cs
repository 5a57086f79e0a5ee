/*
 * Fills a monster card's title labels. All five labels are cleared first. A named title is then
 * split into a leading letter and the rest; without one, the letter label shows the card's count.
 * Unless the suit name is hidden, an "of" string and the creature's label are added.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterTitleCardTemplateComponent : CardTemplateComponent
{
	public override IEnumerable<UILabel> RarityVariableLabels
	{
		get
		{
			yield return this.m_title;
			yield return this.m_letter;
			yield return this.m_of;
			yield return this.m_suit;
			yield return this.m_specialTitle;
		}
	}

	public override IEnumerable<UILabel> WearLabels
	{
		get
		{
			return this.RarityVariableLabels;
		}
	}

	public UILabel Letter
	{
		get
		{
			return this.m_letter;
		}
	}

	public override void SetCard(Card a_card)
	{
		MonsterCard monsterCard = a_card as MonsterCard;
		this.m_infinite.enabled = false;
		this.m_title.text = string.Empty;
		this.m_specialTitle.text = string.Empty;
		this.m_letter.text = string.Empty;
		this.m_of.text = string.Empty;
		this.m_suit.text = string.Empty;
		if (!this.TrySetNamed(monsterCard))
		{
			this.SetBasic(monsterCard);
		}
		if (!monsterCard.HideSuitName)
		{
			UIUtils.SetLabelText(this.m_of, this.m_ofStringLink, new object[0]);
			UIUtils.SetLabelText(this.m_suit, monsterCard.PrimaryAIRef.CreatureRef.Label, new object[0]);
		}
	}

	private bool TrySetNamed(MonsterCard a_card)
	{
		if (a_card.Title == null || !a_card.Title.HasKey)
		{
			return false;
		}
		string value = a_card.Title.GetValue(a_card.StringLibrary);
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}
		// Example: a title value of "Ghoul" puts "G" in the letter label and "houl" in the title
		// label.
		this.m_letter.text = value[0].ToString();
		UILabel uilabel = this.m_title;
		// When the suit name is hidden, the rest of the title goes to the special-title label
		// instead, because the of and suit labels stay empty.
		if (a_card.HideSuitName)
		{
			uilabel = this.m_specialTitle;
		}
		uilabel.text = value.Substring(1);
		return true;
	}

	private void SetBasic(MonsterCard a_card)
	{
		this.m_letter.text = a_card.Count.ToString();
	}

	[SerializeField]
	private UILabel m_title;

	[SerializeField]
	private UILabel m_specialTitle;

	[SerializeField]
	private UILabel m_letter;

	[SerializeField]
	private UILabel m_of;

	[SerializeField]
	private UILabel m_suit;

	[SerializeField]
	private UISprite m_infinite;

	[SerializeField]
	private StringLink m_ofStringLink;
}
