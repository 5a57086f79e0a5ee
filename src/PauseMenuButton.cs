/*
 * Wraps the UISelectable on the same object so callers can attach click and cancel handlers that
 * receive this button. Each button also carries an inspector-set pause-menu state name. An
 * override click action always wins over OnClick, whichever is assigned first.
 */
using System;
using UnityEngine;

public class PauseMenuButton : MonoBehaviour
{
	[SerializeField]
	private PauseMenuManager.State.StateName m_targetStateName;

	private Action<PauseMenuButton> m_overrideClickAction;

	public UISelectable Selectable
	{
		get
		{
			return GetComponent<UISelectable>();
		}
	}

	public PauseMenuManager.State.StateName TargetStateName
	{
		get
		{
			return m_targetStateName;
		}
	}

	public Action<PauseMenuButton> OnCancel
	{
		set
		{
			Selectable.CancelAction = delegate
			{
				value(this);
			};
		}
	}

	public Action<PauseMenuButton> OnClick
	{
		set
		{
			// Once an override exists, plain click assignments are ignored.
			if (m_overrideClickAction == null)
			{
				Selectable.SelectAction = delegate
				{
					value(this);
				};
			}
		}
	}

	public Action<PauseMenuButton> OverrideOnClick
	{
		set
		{
			m_overrideClickAction = value;
			Selectable.SelectAction = delegate
			{
				m_overrideClickAction(this);
			};
		}
	}
}
