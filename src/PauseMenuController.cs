/*
 * Abstract base for pause-menu screens. Subclasses supply the selectable group and item-selected
 * callbacks, and the button set comes from the inspector.
 */
using System;
using UnityEngine;

public abstract class PauseMenuController : MonoBehaviour
{
	[SerializeField]
	protected PauseMenuButtonSet m_buttonSet;

	public abstract UISelectableGroup SelectableGroup { get; }

	public abstract Action<UISelectable, bool> OnPauseMenuItemSelected { get; set; }

	public abstract Action<UISelectable, bool> OnControlItemSelected { get; set; }

	public PauseMenuButtonSet ButtonSet
	{
		get
		{
			return m_buttonSet;
		}
	}
}
