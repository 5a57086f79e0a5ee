/*
 * Overwrites the current encounter card's modified score with the configured value and ends at
 * once; the value replaces the score rather than adding to it.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card")]
[Name("Card Score")]
public class CardScoreTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public int	m_newScore;

	public int	NewScore
	{
		get { return m_newScore; }
	}

	protected override void OnExecute()
	{
		base.OnExecute();
		Encounter.Instance.Card.CardData.ModifiedScoreValue = m_newScore;
		EndAction();
	}

	protected override string info
	{
		get
		{
			return "Set Encounter Card Score to " + m_newScore;
		}
	}
}
