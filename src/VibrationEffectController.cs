/*
 * Effect controller that rumbles the active input device along a curve for a set duration. Init
 * resets the timer and decides once whether to vibrate, based on the device class and the
 * vibration setting. Update then moves through the curve, sends zero intensity while the menu is
 * paused, and stops the motor once the duration is passed.
 */
using Fentera.Settings;
using InControl;
using UnityEngine;

public class VibrationEffectController : EffectController
{
	[SerializeField]
	private AnimationCurve m_curve;

	private float m_progress;

	private float m_time;

	private bool m_vibrate;

	[SerializeField]
	private float m_duration = 0.3f;

	[SerializeField]
	private float m_intensity = 1f;

	private bool m_isDone = true;

	public override bool IsDone
	{
		get
		{
			return m_isDone && base.IsDone;
		}
	}

	public override void Init(EffectInstance a_effectInstance, Effect.Attachment a_attachment, Model a_model, EffectContext? a_context)
	{
		base.Init(a_effectInstance, a_attachment, a_model, a_context);
		m_time = 0f;
		m_progress = 0f;
		m_isDone = false;
		// Without a settings manager the earlier vibrate flag is kept.
		if (SettingsManager.Instance)
		{
			m_vibrate = Fentera.InputManager.ActiveDeviceClass == InputDeviceClass.Controller && SettingsManager.Instance.ControlSettings.Vibration;
		}
	}

	public override EffectController.EffectChannel Channel()
	{
		return EffectController.EffectChannel.Visual;
	}

	private void Update()
	{
		if (!m_isDone)
		{
			m_time += Time.deltaTime;
			// With a 0.3 s duration, after 0.15 s progress is 0.5 and intensity is the curve at
			// 0.5 times m_intensity.
			m_progress = m_time / m_duration;
			if (m_time > m_duration)
			{
				m_isDone = true;
				// Zero is sent even when vibration was never enabled, so the motor is always
				// stopped at the end.
				InControl.InputManager.ActiveDevice.Vibrate(0f);
			}
			else
			{
				ApplyVibration();
			}
		}
	}

	private void ApplyVibration()
	{
		if (m_vibrate)
		{
			float intensity = m_curve.Evaluate(m_progress) * m_intensity;
			if (MenuManager.Instance && MenuManager.Instance.Paused)
			{
				intensity = 0f;
			}
			InControl.InputManager.ActiveDevice.Vibrate(intensity);
		}
	}
}
