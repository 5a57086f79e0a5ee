/*
 * Turns the active InControl device's right stick into smoothed "HeadX" and "HeadY" Animator
 * floats, so a character's head follows the stick. The component enables itself only while an
 * Animator is assigned.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using InControl;

public class CustomisedModelHeadMover : MonoBehaviour
{
	private Animator m_animator = null;

	[SerializeField]
	private float m_deltaPercentPerSection = 5.0f;

	private Vector2 m_smoothStick = Vector2.zero;

	private void Awake()
	{
		RefreshState();
	}

	private void RefreshState()
	{
		// When there is no Animator, the component is disabled and Update stops running; Awake
		// therefore starts it disabled until SetAnimator is called.
		enabled = m_animator != null;
	}

	public void SetAnimator(Animator a_animator)
	{
		m_animator = a_animator;
		RefreshState();
	}

	public void ClearHeadMovement()
	{
		m_smoothStick = Vector2.zero;
		if (m_animator != null)
		{
			m_animator.SetFloat("HeadX", 0);
			m_animator.SetFloat("HeadY", 0);
		}
		// The floats are zeroed before the Animator is detached, so the head is left facing
		// forward.
		SetAnimator(null);
	}

	// Update is called once per frame
	void Update ()
	{
		if (m_animator == null)
		{
			return;
		}
		bool _animatorIsActiveAndEnabled = m_animator.isActiveAndEnabled;
		if ( _animatorIsActiveAndEnabled )
		{
			var _activeDevice = InputManager.ActiveDevice;

			Vector2 _currentStick = new Vector2(_activeDevice.RightStickX, _activeDevice.RightStickY);
			Vector2 _deltaStick = _currentStick - m_smoothStick;
			// Moves the smoothed value a fraction of the gap each frame. With a rate of 5 and a
			// frame time of 0.02, it covers 10%, so a stick at 1 from rest gives 0.1.
			Vector2 _deltaStickPerFrame = _deltaStick * Time.deltaTime * m_deltaPercentPerSection;
			m_smoothStick += _deltaStickPerFrame;

			m_animator.SetFloat("HeadX", m_smoothStick.x);
			m_animator.SetFloat("HeadY", m_smoothStick.y);
		}
    }
}
