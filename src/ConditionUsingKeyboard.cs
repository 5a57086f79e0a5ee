/*
 * Keeps a cached flag for keyboard use, refreshed by the InputManager's device-class event.
 */
using UnityEngine;
using InControl;

//================================================================================

public class ConditionUsingKeyboard : Condition
{
	private bool m_usingKeyboard = false;

	/// <summary>
	/// Subscribing and then seeding from the active class makes Check correct before any change
	/// event fires.
	/// </summary>
	private void Awake()
	{
		// subscribe to input changed
		Fentera.InputManager.OnInputDeviceClassChanged += OnInputChanged;

		// initialize parameters
		OnInputChanged(Fentera.InputManager.ActiveDeviceClass);
	}

	private void OnDestroy()
	{
		// unsubscribe from input changed
		Fentera.InputManager.OnInputDeviceClassChanged -= OnInputChanged;
	}
	
	private void OnInputChanged(InputDeviceClass a_deviceClass)
	{
		// Any device class other than Controller counts as keyboard.
		m_usingKeyboard = a_deviceClass != InputDeviceClass.Controller;
	}

	public override bool Check()
	{
		return m_usingKeyboard;
	}
}
