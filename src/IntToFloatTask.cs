/*
 * Copies an integer blackboard value into a float one through C#'s implicit conversion. Values
 * beyond 2^24 may round, for example 16777217 becomes 16777216.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard"), Name("Int to Float")]
public class IntToFloatTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<int> m_source = new BBParameter<int>();

	[SerializeField, HideInInspector]
	public BBParameter<float> m_target = new BBParameter<float>();

	protected override void OnExecute()
	{
		m_target.value = m_source.value;
		EndAction();
	}
}
