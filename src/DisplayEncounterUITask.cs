/*
 * Shows the encounter detail panel of the chosen type, or hides it, based on m_visible, then ends
 * the action right away.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Display Encounter UI")]
[Category("UI")]
public class DisplayEncounterUITask : ActionTask
{
	[SerializeField, HideInInspector]
	public BBParameter<EncounterDetailUI.EncounterDetailType> m_encounterDetailType = new BBParameter<EncounterDetailUI.EncounterDetailType>();
	[SerializeField, HideInInspector]
	public BBParameter<bool> m_visible = new BBParameter<bool>();

	protected override void OnExecute()
	{
		base.OnExecute();
		
		if(m_visible.value == true)
		{
			EncounterDetailUI.Instance.Show(m_encounterDetailType);
		}
		else
		{
			EncounterDetailUI.Instance.Hide();
		}
		
		// Nothing here waits for Show or Hide, so the node ends in the same call.
		EndAction();
	}
}
