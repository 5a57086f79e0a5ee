/*
 * A graph action that adds m_amount to the current dungeon's wheel turn duration offset and
 * finishes immediately with success.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Wheel")]
[Name("Wheel Spin Turn Duration Offset")]
public class WheelSpinTurnDurationTask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<float> m_amount = 1.0f;

	#region OVERRIDES
	#region ACTION_TASK IMPLEMENTATION

	protected override void OnExecute()
	{
		base.OnExecute();
		
		// This adds rather than assigns, so each execution stacks another offset onto the running
		// total.
		Challenge.Instance.Dungeon.WheelTurnDurationOffset += m_amount;

		EndAction(true);
	}

	#endregion // ACTION_TASK IMPLEMENTATION

	protected override string info
	{
		get { return "Offset Spin Turn Duration " + m_amount;}
	}
	#endregion // OVERRIDES
}
