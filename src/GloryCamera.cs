/*
 * Drives a temporary cinematic camera that frames a target for a set duration, optionally
 * reshaping the game time scale and the player camera's vignette and depth of field. Play runs as
 * a coroutine: it positions and aims the camera from the player camera's current pose and
 * registers itself with PlayerCamera. It then drives the time scale along a curve until the
 * duration elapses and calls ForceRemove. Each LateUpdate re-aims the camera and blends
 * post-processing using the progress value m_currentDelta that Play writes. ForceRemove restores
 * the captured originals and unregisters the camera.
 */
using UnityEngine;
using Fentera.Cameras;
using System.Collections;
using System.Collections.Generic;
using UnityStandardAssets.CinematicEffects;
using Sapphire.PostProcess;

[RequireComponent(typeof(Camera))]
public class GloryCamera : MonoBehaviour, ICameraProperties
{
	#region unity editor
	[SerializeField]
	[Range(0.0f, 4.0f)]
	private float m_lookForwardOfTarget = 0f;

	[SerializeField]
	[Range(-1.0f, 1.0f)]
	private float m_moveTowardsTarget = 0f;

	[SerializeField]
	private bool m_adjustFOVToFitTarget = false;

	[SerializeField]
	private bool m_lockCameraToTarget = false;

	[SerializeField]
	private bool m_useNoise = false;

	[SerializeField]
	[Range(0, 10f)]
	private float m_maxRandomVerticalOffset = 0f;

	[SerializeField]
	private bool m_modifyPostProcessing = false;

	[SerializeField]
	private bool m_focusDOFOnTarget = false;
	#endregion

	private Transform m_target;

	[SerializeField]
	private float m_duration = 5f;

	[SerializeField]
	private AnimationCurve m_timeScale = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField]
	private bool m_useTimeScale = true;

	#region ICameraProperties
	[SerializeField]
	private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
	[SerializeField]
	private float m_easeDuration = 1f;
	#endregion

	private Vector3 m_targetForward;

	/// <summary>
	/// Falls back to 1 when there is no target, so FOV fitting, Distance and ListenerDistance stay
	/// finite and nonzero without one.
	/// </summary>
	private float DistanceToTarget
	{
		get
		{
			if (m_target == null)
			{
				return 1f;
			}
			return Vector3.Distance(transform.position, m_target.position);
		}
	}

	[SerializeField]
	[Range(0.0f, 10.0f)]
	private float m_minDistanceToTarget = 2f;

	/// <summary>
	/// Duration used by the most recent Play, including any override; Start seeds it from
	/// m_duration.
	/// </summary>
	private float m_lastDuration;
	public float LastDuration
	{
		get
		{
			return m_lastDuration;
		}
	}

	[SerializeField]
	private float m_maxTargetTravel = 3f;

	[SerializeField]
	[Range(0.0f, 10.0f)]
	private float m_targetHeight = 2f;

	[SerializeField]
	[Range(0.0f, 10.0f)]
	private float m_distanceFromTarget = 1.5f;

	[SerializeField]
	[Range(0f, 100f)]
	private float m_noiseStrength = 20f;

	[SerializeField]
	[Range(0f, 10f)]
	private float m_noiseSpeed = 1.5f;

	[SerializeField]
	private AnimationCurve m_noiseScale = AnimationCurve.Linear(0f, 1f, 1f, 1f);

	[SerializeField]
	[Range(0f, 20f)]
	private float m_DOFFStop = 7f;

	[SerializeField]
	[Range(0f, 20f)]
	private float m_DOFFarRadius = 10f;

	private bool m_overrideTimeScale;

	[SerializeField]
	[Range(0f, 5f)]
	private float m_vignettingRadius = 1.4f;

	[SerializeField]
	private AnimationCurve m_postProcessCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

	private float m_currentDelta;

	void Start()
	{
		// The Camera component is disabled at start, so it does not render by itself; its pose is
		// still exposed through ICameraProperties.
		GetComponent<Camera>().enabled = false;

		m_lastDuration = m_duration;
	}

	void LateUpdate()
	{
		UpdateCameraTransform();
		UpdatePostProcessing();
	}

	private bool m_removeCamera = false;

	public IEnumerator Play(Transform a_target, float? a_overrideDuration, bool a_overrideTimeScale = false)
	{
		// Reset on each play so that a target lost during the previous shot is tracked again.
		m_hasLostTarget = false;

		m_overrideTimeScale = a_overrideTimeScale;

		m_target = a_target;
		m_targetForward = m_target.forward * m_lookForwardOfTarget;

		// Both reference points start at the target's raw position, and the travel limit in
		// UpdateCameraTransform is measured from m_initialTargetPosition.
		m_initialTargetPosition = m_lastValidTargetPosition = m_target.position;

		if (PlayerCamera.Instance)
		{
			m_initialPosition = PlayerCamera.Instance.ActiveCamera.Position;

			// work out the position of the camera
			if (m_lockCameraToTarget)
			{
				// find the position based on the last camera direction
				m_targetToCameraDirection = PlayerCamera.Instance.transform.forward;
				m_targetToCameraDirection.Normalize();

				// Places the camera m_distanceFromTarget back along the player camera's forward
				// direction and 0.5 units up, the same offset that UpdateCameraTransform reapplies
				// each frame.
				transform.position = m_target.position - m_targetToCameraDirection * m_distanceFromTarget + Vector3.up * 0.5f;
			}
			else
			{
				transform.position = Vector3.Lerp(m_initialPosition, m_target.position, m_moveTowardsTarget);
			}

			// check that the camera isn't too close to the target
			if (Vector3.Distance(transform.position, m_target.position) < m_minDistanceToTarget)
			{
				// Pushes the camera out along the target-to-camera line to exactly the minimum.
				// For example, with a minimum of 2 and the camera 1 unit away, it moves to 2 units
				// away on the same line.
				var normal = (transform.position - m_target.position).normalized;

				transform.position = m_target.position + normal * m_minDistanceToTarget;
			}

			if (m_focusDOFOnTarget)
			{
				PlayerCamera.Instance.FocalPointTransformOverride = m_target;
			}

			if (m_modifyPostProcessing)
			{
				// Originals are captured here so UpdatePostProcessing can blend from them and
				// ForceRemove can restore them.
				m_hoFUberPostProcessing = PlayerCamera.Instance.GetComponent<HoFUberPostProcessing>();
				m_depthOfField = PlayerCamera.Instance.GetComponent<DepthOfField>();

				if (m_hoFUberPostProcessing)
				{
					m_originalVignettingRadius = m_hoFUberPostProcessing.VignetteRadius;
				}

				if (m_depthOfField)
				{
					m_originalDOFFStop = m_depthOfField.focus.fStops;
					m_originalDOFFarRadius = m_depthOfField.blur.farRadius;
				}
			}
		}

		// look at the target
		transform.LookAt(m_target.position + m_targetForward, Vector3.up);
		// The random upward offset is applied after LookAt, so the UpdateCameraTransform call
		// below re-aims the camera from its raised position.
		transform.position += transform.up * Random.Range(0f, m_maxRandomVerticalOffset);

		if (m_adjustFOVToFitTarget)
		{
			// adjust the FOV
			Camera camera = GetComponent<Camera>();

			if (camera)
			{
				// Vertical FOV that fits m_targetHeight at the current distance, computed as
				// 2·atan((h/2)/d) in degrees. For example, height 2 at distance 1.5 gives about
				// 67.4, and at distance 4 about 28.1; the result is then clamped to 10–70.
				camera.fieldOfView = 2 * Mathf.Atan(m_targetHeight * 0.5f / DistanceToTarget) * Mathf.Rad2Deg;
				camera.fieldOfView = Mathf.Clamp(camera.fieldOfView, 10f, 70f);
			}
		}

		UpdateCameraTransform();

		// Tells ForceRemove that this camera must be unregistered; ForceRemove clears it so a
		// second call does not remove the camera twice.
		m_removeCamera = true;

		if (PlayerCamera.Instance)
		{
			PlayerCamera.Instance.Add(this, true);
		}

		// m_currentDelta runs from 0 toward 1 over the duration. For example, 1.25 s into a 5 s
		// shot it is 0.25, which samples the time scale, noise and post-process curves.
		float startTime = Game.RealTime;
		float duration = (a_overrideDuration != null) ? a_overrideDuration.Value : m_duration;

		m_lastDuration = duration;

		// ease into the time scale
		while (Game.RealTime - startTime < duration)
		{
			m_currentDelta = ((Game.RealTime - startTime) / duration);

			if (m_useTimeScale)
			{
				if (m_overrideTimeScale)
				{
					Game.Instance.OverrideTimeScale = m_timeScale.Evaluate(m_currentDelta);
				}
				else
				{
					Game.Instance.TimeScale = m_timeScale.Evaluate(m_currentDelta);
				}
			}

			yield return null;
		}

		// Cleanup once the duration elapses; m_currentDelta is left at its last sampled value,
		// just under 1.
		ForceRemove();
	}

	private HoFUberPostProcessing m_hoFUberPostProcessing;
	private DepthOfField m_depthOfField;

	private float m_originalDOFFStop;
	private float m_originalDOFFarRadius;
	private float m_originalVignettingRadius;

	private void UpdatePostProcessing()
	{
		if (m_modifyPostProcessing)
		{
			// vignetting
			if (m_hoFUberPostProcessing)
			{
				// All three blends use the clamped curve value at the current progress. With the
				// default flat curve at 1, the configured values apply fully from the first frame.
				m_hoFUberPostProcessing.VignetteRadius = Mathf.Lerp(m_originalVignettingRadius,
					m_vignettingRadius, Mathf.Clamp01(m_postProcessCurve.Evaluate(m_currentDelta)));
			}

			//DOF
			if (m_depthOfField)
			{
				m_depthOfField.focus.fStops = Mathf.Lerp(m_originalDOFFStop, m_DOFFStop, 
					Mathf.Clamp01(m_postProcessCurve.Evaluate(m_currentDelta)));

				m_depthOfField.blur.farRadius = Mathf.Lerp(m_originalDOFFarRadius, m_DOFFarRadius, 
					Mathf.Clamp01(m_postProcessCurve.Evaluate(m_currentDelta)));
			}
		}
	}

	public void ForceRemove()
	{
		// restore the post processing
		if (m_focusDOFOnTarget && PlayerCamera.Instance)
		{
			PlayerCamera.Instance.FocalPointTransformOverride = null;
		}

		if (m_modifyPostProcessing)
		{
			// restore post processing
			if (m_hoFUberPostProcessing)
			{
				m_hoFUberPostProcessing.VignetteRadius = m_originalVignettingRadius;
			}

			//DOF
			if (m_depthOfField)
			{
				m_depthOfField.focus.fStops = m_originalDOFFStop;
				m_depthOfField.blur.farRadius = m_originalDOFFarRadius;
			}

			m_hoFUberPostProcessing = null;
			m_depthOfField = null;
		}

		// restore the camera
		if (PlayerCamera.Instance != null)
		{
			// When this is not the current override camera, cleanup stops here. The time scale is
			// left untouched and m_removeCamera stays set.
			if (PlayerCamera.Instance.IsOverrideCamera(this) == false)
			{
				return;
			}
		}

		if (m_useTimeScale)
		{
			if (m_overrideTimeScale)
			{
				Game.Instance.ClearOverrideTimeScale();
				Game.Instance.TimeScale = 1f;
			}
			else
			{
				// Leaves the time scale at the curve's end value, which is 1 for the default
				// ease-in-out curve.
				Game.Instance.TimeScale = m_timeScale.Evaluate(1);
			}
		}

		if (m_removeCamera)
		{
			if (PlayerCamera.Instance)
			{
				PlayerCamera.Instance.Remove(this, true);
			}

			m_removeCamera = false;
		}
	}

	private Vector3 m_initialPosition;

	private Vector3 m_initialTargetPosition;
	private Vector3 m_lastValidTargetPosition;
	private Vector3 m_targetToCameraDirection;

	private bool m_hasLostTarget;

	private void UpdateCameraTransform()
	{
		if (m_target == null)
		{
			return;
		}

		// Once the target has moved m_maxTargetTravel or more from where it started,
		// m_hasLostTarget latches. The camera then keeps looking at the last valid point until the
		// next Play.
		if ((Vector3.Distance(m_initialTargetPosition, m_target.position) < m_maxTargetTravel) && !m_hasLostTarget)
		{
			m_lastValidTargetPosition = m_target.position + m_targetForward;
		}
		else
		{
			m_hasLostTarget = true;
		}

		if (m_lockCameraToTarget)
		{
			// position the camera at a fixed height above the target and a fixed distance away from it
			transform.position = m_lastValidTargetPosition - m_targetToCameraDirection * m_distanceFromTarget
				+ Vector3.up * 0.5f;
		}

		// LookAt resets the rotation every frame, so the noise rotation below does not accumulate.
		transform.LookAt(m_lastValidTargetPosition, Vector3.up);

		// Each axis samples Perlin noise over unscaled time at a different row. Only the Z sample
		// is multiplied by m_noiseStrength and the m_noiseScale curve.
		if (m_useNoise)
		{
			// add noise to the rotation

			transform.Rotate(new Vector3(
				Mathf.PerlinNoise(Time.unscaledTime * m_noiseSpeed, 0f),
				Mathf.PerlinNoise(Time.unscaledTime * m_noiseSpeed, 10f),
				Mathf.PerlinNoise(Time.unscaledTime * m_noiseSpeed, 100) * m_noiseStrength * m_noiseScale.Evaluate(m_currentDelta)));
		}
	}

	#region ICameraProperties
	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
	}

	public Quaternion Rotation
	{
		get
		{
			return transform.rotation;
		}
	}

	public Vector2 Distance
	{
		get
		{
			return new Vector2(DistanceToTarget, DistanceToTarget);
		}
	}

	public float ListenerDistance
	{
		get
		{
			return DistanceToTarget;
		}
	}

	public float FOV
	{
		get
		{
			return GetComponent<Camera>().fieldOfView;
		}
	}

	public void Refresh()
	{
	}

	public GoEaseType PositionEaseType
	{
		get
		{
			return m_positionEaseType;
		}
	}

	public GoEaseType RotationEaseType
	{
		get
		{
			return m_rotationEaseType;
		}
	}

	public GoEaseType FOVEaseType
	{
		get
		{
			return m_fovEaseType;
		}
	}

	public float EaseDuration
	{
		get
		{
			return m_easeDuration;
		}
	}
	#endregion
} // class GloryCamera
