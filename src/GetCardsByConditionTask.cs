/*
 * Condition-based card query whose card type is read from a blackboard parameter.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Get Card(s) By Condition")]
[Category("Card")]
public class GetCardsByConditionTask : GetCardsByConditionBaseTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<CardType> m_cardType = new BBParameter<CardType>();

	protected override CardType CardType => m_cardType.value;
}
