/*
 * Records which object should consume each button's press, release and repeat, then lets that
 * object claim them. Process clears those input states in the input manager for the buttons
 * registered to the given object, then wipes every registration.
 */
using UnityEngine;

public class ButtonConsumer
{
	/// <summary>
	/// Each array has one slot per button, indexed by the enum's integer value; a button whose
	/// value is above 41 would throw on indexing.
	/// </summary>
	private Object[] m_objectToConsumeButtonPress = new Object[42];
	private Object[] m_objectToConsumeButtonRelease = new Object[42];
	private Object[] m_objectToConsumeButtonRepeat = new Object[42];

	public ButtonConsumer()
	{
	}

	public void SetObjectToConsumeButtonPress(InputButton a_button, Object a_object)
	{
		m_objectToConsumeButtonPress[(int)(a_button)] = a_object;
	}

	public void SetObjectToConsumeButtonRelease(InputButton a_button, Object a_object)
	{
		m_objectToConsumeButtonRelease[(int)(a_button)] = a_object;
	}

	public void SetObjectToConsumeButtonRepeat(InputButton a_button, Object a_object)
	{
		m_objectToConsumeButtonRepeat[(int)(a_button)] = a_object;
	}

	public void Process(Object a_object)
	{
		for (int i = 0; i < 42; ++i)
		{
			InputButton button = (InputButton)(i);
			if (object.ReferenceEquals(m_objectToConsumeButtonPress[i], a_object))
			{
				Fentera.InputManager.Instance.ClearButtonPressed(button);
			}
			if (object.ReferenceEquals(m_objectToConsumeButtonRelease[i], a_object))
			{
				Fentera.InputManager.Instance.ClearButtonReleased(button);
			}
			if (object.ReferenceEquals(m_objectToConsumeButtonRepeat[i], a_object))
			{
				Fentera.InputManager.Instance.ResetHold(button);
			}

			// All three slots are reset on every pass whether or not they matched, so a
			// registration lasts only until the next Process call by any object.
			m_objectToConsumeButtonPress[i] = null;
			m_objectToConsumeButtonRelease[i] = null;
			m_objectToConsumeButtonRepeat[i] = null;
		}
	}
}
