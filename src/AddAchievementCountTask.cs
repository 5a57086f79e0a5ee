/*
 * Graph action that raises a static achievement event with a blackboard id and amount, then
 * finishes at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Add Achievement Count")]
public class AddAchievementCountTask : ActionTask
{
	public delegate void AchievementCountDelegate(string a_id, int a_value);

	[SerializeField]
	[HideInInspector]
	public BBParameter<string> m_id = new BBParameter<string>();

	/// <summary>
	/// Static and shared by every instance; with no subscriber, executing the task only ends it.
	/// </summary>
	public static AchievementCountDelegate OnAchievementCount;

	protected override string info
	{
		get
		{
			return "Add Achievement Count : " + m_id.value;
		}
	}

	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_value = new BBParameter<int>();

	protected override void OnExecute()
	{
		if (OnAchievementCount != null)
		{
			// Both values are read from their blackboard parameters at execution time, so the same
			// task can report different ids or amounts per run.
			OnAchievementCount(m_id.value, m_value.value);
		}
		EndAction();
	}
}
