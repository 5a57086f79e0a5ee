/*
 * Adds the configured amount, one by default, to the dungeon's chance shuffle count offset and
 * ends with success; a negative amount lowers the offset.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Chance Cards")]
[Name("Card Shuffle Count Offset")]
public class CardShuffleCountTask : ActionTask
{
	[SerializeField]
	[HideInInspector]
	public BBParameter<int> m_amount = new BBParameter<int>(1);

	protected override void OnExecute()
	{
		base.OnExecute();
		
		Challenge.Instance.Dungeon.ChanceShuffleCountOffset += m_amount;
		EndAction(true);
	}
	
	protected override string info
	{
		get
		{
			return "Offset Shuffle Count " + m_amount;
		}
	}
}
