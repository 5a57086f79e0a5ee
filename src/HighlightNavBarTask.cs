/*
 * Turns the highlight effect on the chosen navigation bar button on or off through the 2D UI
 * singleton, then ends at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Highlight Nav Bar Button")]
public class HighlightNavBarTask : ActionTask
{
	[SerializeField, HideInInspector]
	public NavBarControl.NavElementTag m_buttonType;

	[SerializeField, HideInInspector]
	public BBParameter<bool> m_highlight = new BBParameter<bool>();

	protected override string info
	{
		// The label reads the highlight parameter's current value, so it reflects the blackboard
		// at display time.
		get { return (m_highlight.value ? "show" : "hide") + " highlight effect on " + m_buttonType + " button"; }
	}

	protected override void OnExecute()
	{
		UI2D.Instance.HighlightNavBarElement(m_buttonType, m_highlight.value);
		EndAction();
	}
}
