/*
 * Adds the configured amount, one by default, to the dungeon's chance difficulty offset and ends
 * with success; a negative amount lowers the difficulty offset.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Chance Cards")]
[Name("Card Shuffle Difficulty Offset")]
public class CardShuffleDifficultyTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_amount = new BBParameter<int>(1);

	protected override void OnExecute()
	{
		base.OnExecute();

		Challenge.Instance.Dungeon.ChanceDifficultyOffset += m_amount;
		EndAction(true);
	}
	
	protected override string info
	{
		get
		{
			return "Offset Shuffle Difficulty " + m_amount;
		}
	}
}
