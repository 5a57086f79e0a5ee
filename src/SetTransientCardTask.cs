/*
 * Marks the agent card's data as instantiated on demand or not, following m_transient, which
 * defaults to true; with no card, nothing changes but the task still ends.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Set Transient Card")]
[Category("Card")]
public class SetTransientCardTask : ActionTaskCard
{
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_transient = new BBParameter<bool>(true);

	protected override string info
	{
		get
		{
			return string.Format("Set {0} to be {1}", agentInfo, ((m_transient.value == false) ? "Not Transient" : "Transient"));
		}
	}

	protected override void OnExecute()
	{
		var card = Card;
		if (card != null)
		{
			card.CardData.InstantiatedOnDemand = m_transient.value;
		}

		EndAction();
	}
}
