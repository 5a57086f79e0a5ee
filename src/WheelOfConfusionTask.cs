/*
 * Adds one to the wheel's backwards-spin counter in Apply mode and subtracts one in Revert mode,
 * so paired calls cancel out. Any other mode value throws before the wheel is touched.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Bespoke")]
[Name("Wheel of Confusion")]
[System.Serializable]
public class WheelOfConfusionTask : ActionTask
{
    public enum Mode
    {
        Apply,
        Revert
    }

	[SerializeField]
	[HideInInspector]
	public Mode	m_mode;

	protected override void OnExecute()
	{
		int mul;
		switch(m_mode)
		{
		    case Mode.Apply: mul = 1; break;
		    case Mode.Revert: mul = -1; break;
		    default: throw new System.NotSupportedException();
		}
		
		WheelOfFortune wheel = DeckManager.Instance.WheelSpinContainer.GetComponent<WheelOfFortune>();
		wheel.SpinBackwards += mul;
		
		EndAction();
	}
}
