/*
 * Sets or clears the challenge-wide campfire access block according to the serialized mode, then
 * ends the action at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Block Campfire Access")]
public class BlockCampfireAccessTask : ActionTask
{
	public enum Mode
	{
		Block,
		Unblock,
	}

	[SerializeField]
	[HideInInspector]
	public Mode	m_mode;

	protected override string info
	{
		get
		{
			string nodeName = base.info + "\nMode: " + m_mode;
			return nodeName;
		}
	}

	protected override void OnExecute()
	{
		// A mode value outside both cases changes nothing, but the action still ends.
		switch (m_mode)
		{
			case Mode.Block:
			{
				Challenge.Instance.BlockCampfireAccess = true;
				break;
			}
			case Mode.Unblock:
			{
				Challenge.Instance.BlockCampfireAccess = false;
				break;
			}
		}
		
		EndAction();
	}
}
