/*
 * Base nav bar types and the button control. Each frame, NavBar shows or hides itself through its
 * Transition according to IsNeeded. NavBar<T> keeps one control set for controllers and one for
 * keyboard and mouse, and swaps the active set when InputManager reports a new device class. It
 * counts the bar as needed when any control in the active set is active. NavBarButton holds an
 * action and input bindings set through Data, and runs the action when selected or when a matching
 * input is pressed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public abstract class NavBar : MonoBehaviour
{
	#region Variables

	public delegate void ButtonVisibilityDelegate(NavBar a_navBar);

	[SerializeField] UILabel m_title;
	[SerializeField] Transition m_transition;
	[SerializeField] bool m_autoHide = true;

	ButtonVisibilityDelegate m_onButtonVisibilityChanged;
	/// <summary>
	/// Checked and cleared in every Update, so the callback fires at most once per frame.
	/// </summary>
	bool m_buttonVisibilityChanged;

	#endregion

	protected NavBar()
	{
	}

	protected Transition Transition
	{
		get { return m_transition; }
	}

	public ButtonVisibilityDelegate OnButtonVisibilityChanged
	{
		get { return m_onButtonVisibilityChanged; }
		set { m_onButtonVisibilityChanged = value; }
	}

	protected bool IsVisible
	{
		// Reads the transition directly, so a bar without an assigned Transition cannot answer
		// this.
		get { return m_transition.IsShowing; }
	}

	protected virtual bool IsNeeded
	{
		get
		{
			// I need to remain visible regardless of buttons
			if (m_title != null && string.IsNullOrEmpty(m_title.text) == false)
				return true;

			return false;
		}
	}

	protected virtual void OnEnable()
	{
	}

	protected virtual void Start()
	{
	}

	protected virtual void OnDisable()
	{
	}

	protected virtual void OnDestroy()
	{
	}

	protected virtual void Update()
	{
		if (m_buttonVisibilityChanged && m_onButtonVisibilityChanged != null)
			m_onButtonVisibilityChanged(this);

		// Cleared every frame whether or not a callback is assigned, so a change with no listener
		// is dropped.
		m_buttonVisibilityChanged = false;
		UpdateVisibility();
	}

	private void UpdateVisibility()
	{
		// Hiding happens only with auto-hide on, but showing happens whenever the bar is needed,
		// regardless of m_autoHide.
		if (m_autoHide == true && m_transition.IsShowing == true && IsNeeded == false)
			m_transition.SetAutoHide(false);
		else if (m_transition.IsShowing == false && IsNeeded == true)
			m_transition.SetAutoShow();
	}

	public void SetTitle(IStringLibraryReader a_reader, StringLibrary a_lib, params object[] a_parameters)
	{
		UIUtils.SetLabelText(m_title, a_reader, a_lib, a_parameters);
	}
}

public abstract class NavBar<T> : NavBar where T : NavBarControlSet
{
	#region Variables

	[SerializeField] T m_controllerControlSet;
	[SerializeField] T m_kmControlSet;
	T m_currentControlSet; // this holds the current set

	#endregion

	protected NavBar()
	{
	}

	public T ControlSet
	{
		get { return m_currentControlSet; }
	}

	/// <summary>
	/// Yields the controller set first, then the keyboard/mouse set, skipping any that are
	/// unassigned.
	/// </summary>
	public IEnumerable<T> ControlSets
	{
		get
		{
			if (m_controllerControlSet != null)
				yield return m_controllerControlSet;

			if (m_kmControlSet != null)
				yield return m_kmControlSet;
		}
	}

	/// <summary>
	/// True when there is no active set or none of its controls is active itself. activeSelf
	/// ignores the state of parent objects.
	/// </summary>
	public bool AllControlsHidden
	{
		get
		{
			if (ControlSet == null)
				return true;
			foreach (NavBarControl control in ControlSet.AllControls)
			{
				if (control.gameObject.activeSelf == true)
					return false;
			}
			return true;
		}
	}
	/// <summary>
	/// Needed when the title has text or any control in the active set has an active GameObject.
	/// </summary>
	protected override bool IsNeeded
	{
		get
		{
			// I need to remain visible regardless of buttons
			if (base.IsNeeded == true)
				return true;

			if (ControlSet != null)
			{
				foreach (NavBarControl control in ControlSet.AllControls)
				{
					if (control.gameObject.activeSelf == true)
						return true;
				}
			}
			return false;
		}
	}

	protected override void Start()
	{
		// Picks the set for the current device first. Then every control in both sets, including
		// the inactive one, gets this bar as Parent and is refreshed.
		Fentera.InputManager.OnInputDeviceClassChanged += OnControlSchemeChanged;
		ChangeControlSet(Fentera.InputManager.ActiveDeviceClass);
		base.Start();

		foreach (T set in ControlSets)
		{
			foreach (NavBarControl control in set.AllControls)
			{
				control.Parent = this;
				control.Refresh();
			}
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Fentera.InputManager.OnInputDeviceClassChanged -= OnControlSchemeChanged;
	}

	private void OnControlSchemeChanged(InControl.InputDeviceClass a_deviceClass)
	{
		ChangeControlSet(a_deviceClass);
	}

	/// <summary>
	/// Controller maps to the controller set, and any other device class falls to the
	/// keyboard/mouse set. Only the chosen set's GameObject stays active, and only its controls are
	/// refreshed.
	/// </summary>
	private void ChangeControlSet(InControl.InputDeviceClass a_deviceClass)
	{
		switch (a_deviceClass)
		{
			case InControl.InputDeviceClass.Controller:
				m_currentControlSet = m_controllerControlSet;
				break;

			default:
				m_currentControlSet = m_kmControlSet;
				break;
		}

		foreach (T set in ControlSets)
			set.gameObject.SetActive(set == ControlSet);

		if (ControlSet != null)
		{
			foreach (NavBarControl control in ControlSet.AllControls)
				control.Refresh();
		}
	}
}

public class NavBarButton : NavBarControl
{
	#region Variables

	public class Data
	{
		public System.Action<UISelectable> Action;
		public IStringLibraryReader Text;
		public bool AllowKMInput;
		public StringLibrary StringLibrary;
		public NavElementTag Element;
		/// <summary>
		/// InputButton.Count means no alternate input, both here and in the fields below.
		/// </summary>
		public InputButton AlternateInputButton = InputButton.Count;
	}

	System.Action<UISelectable> m_action;
	UISelectable m_selectable;
	[SerializeField]
	InputButton m_inputButton = InputButton.Count;
	InputButton m_alternateInputButton = InputButton.Count;
	bool m_allowKMInput;

	#endregion

	public NavBarButton()
	{
	}

	public System.Action<UISelectable> Action
	{
		get { return m_action; }
	}

	protected bool AllowKMInput
	{
		get { return m_allowKMInput; }
	}

	protected InputButton CurrentInputButton
	{
		get
		{
			// A set alternate input overrides the serialized one.
			if (m_alternateInputButton != InputButton.Count)
				return m_alternateInputButton;
			return m_inputButton;
		}
	}

	/// <summary>
	/// Yields the alternate input first when it is set, then the serialized input, so either one
	/// can trigger the button.
	/// </summary>
	private IEnumerable<InputButton> AllInputButtons
	{
		get
		{
			if (m_alternateInputButton != InputButton.Count)
				yield return m_alternateInputButton;

			yield return m_inputButton;
		}
	}

	/// <summary>
	/// Needed only while an action is set, so a button emptied with null data counts as not needed.
	/// </summary>
	protected override bool IsNeeded
	{
		get
		{
			if (base.IsNeeded == false)
				return false;

			return m_action != null;
		}
	}

	protected override void Awake()
	{
		base.Awake();
		m_selectable = GetComponent<UISelectable>();
	}

	protected override void Start()
	{
		base.Start();
		// Clicks are routed through OnSelected, the same path an input press takes.
		if (m_selectable != null)
			m_selectable.SelectAction = OnSelected;
	}

	/// <summary>
	/// Null data resets the action, KM permission, alternate input and text. In both cases Refresh
	/// updates the control.
	/// </summary>
	public void Set(NavBarButton.Data a_data)
	{
		if (a_data != null)
		{
			m_action = a_data.Action;
			m_allowKMInput = a_data.AllowKMInput;
			m_alternateInputButton = a_data.AlternateInputButton;
			SetText(a_data.Text, a_data.StringLibrary, a_data.Element);
		}
		else
		{
			m_action = null;
			m_allowKMInput = false;
			m_alternateInputButton = InputButton.Count;
			SetText(null, null, NavElementTag.none);
		}
		Refresh();
	}

	public void OnSelected(UISelectable a_selectable)
	{
		if (m_elementTag != NavElementTag.none && IsNavButtonHighlighted(m_elementTag) == true)
			UI2D.Instance.HighlightNavBarElement(m_elementTag, false);

		if (m_selectable != null)
			UISelection.TryClearGroup(m_selectable);

		if (m_action != null)
		{
			var selectable = a_selectable;
			// Inside a SelectionNavBar, the last hovered object replaces the selectable that was
			// passed in.
			var navbar = Parent as SelectionNavBar;
			if (navbar != null)
				selectable = navbar.LastHoveredObject;

			m_action(selectable);
		}
	}

	public bool CanPress(InputButton a_inputButton)
	{
		// With a controller, any bound input matches. Keyboard/mouse presses count only when the
		// Data allowed them. The card browser's page and bookmark Data leave AllowKMInput false,
		// so those buttons answer only controller inputs.
		if ((Fentera.InputManager.ActiveDeviceClass == InControl.InputDeviceClass.Controller || m_allowKMInput == true))
		{
			foreach (var button in AllInputButtons)
			{
				if (button == a_inputButton)
					return true;
			}
		}
		return false;
	}
}
