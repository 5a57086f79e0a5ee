/*
 * Exposes an inspector-assigned array of pause-menu buttons and the UIPanel component on the same
 * object.
 */
using UnityEngine;

public class PauseMenuButtonSet : MonoBehaviour
{
	[SerializeField]
	private PauseMenuButton[] m_buttons;

	public PauseMenuButton[] Buttons
	{
		get
		{
			return m_buttons;
		}
	}

	public UIPanel Panel
	{
		get
		{
			return GetComponent<UIPanel>();
		}
	}
}
