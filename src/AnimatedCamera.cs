/*
 * Plays a baked Animation clip on a disabled camera and gives the animated camera's pose to the
 * player camera through ICameraProperties. The Play coroutine registers this object with
 * Fentera.Cameras.PlayerCamera and runs the clip. It then waits for the transition, can snap to
 * the player camera's pose, and removes itself. While the clip runs, Position and Rotation blend
 * from the animated pose toward the player camera's pose, weighted by a curve over clip progress.
 * IsAnimating and AnimationClipPlaying report which phase of Play is active.
 */
using UnityEngine;

using System.Collections;

public class AnimatedCamera : MonoBehaviour, ICameraProperties
{
    /// <summary>
    /// Camera that the clip animates. It is disabled in Start, and only its transform and field of
    /// view are read.
    /// </summary>
    [UnityEngine.SerializeField] private Camera m_camera;

    /// <summary>
    /// When set, Play hands this transform to the player camera as its focal point override.
    /// Afterwards it clears the override, but only if this transform is still the active one.
    /// </summary>
    [UnityEngine.SerializeField] private Transform m_dofTargetOverride;

    [UnityEngine.SerializeField] private float m_listenerDistance = 4f;

    /// <summary>
    /// Extra seconds Play waits after the clip ends and the transition allows it to go on; a value
    /// of zero or less skips the wait.
    /// </summary>
    [UnityEngine.SerializeField] private float m_waitAfterDuration;
    /// <summary>
    /// When true, Play leaves this camera registered with the player camera after it finishes.
    /// </summary>
    [UnityEngine.SerializeField] private bool m_dontRemove;
    /// <summary>
    /// When true, Play waits the player camera's EaseDuration after Remove, so IsAnimating stays
    /// true through the blend back.
    /// </summary>
    [UnityEngine.SerializeField] private bool m_waitForBlendAfterRemove;
    /// <summary>
    /// When true, the animated camera is moved to the player camera's current pose before removal,
    /// so the blend back starts where the player camera already is.
    /// </summary>
    [UnityEngine.SerializeField] private bool m_snapToPlayerCameraLocationOnFinish;

    [UnityEngine.SerializeField] private float m_unitAnimationStartTime;
    [UnityEngine.SerializeField] private float m_showTitleTime;
    [UnityEngine.SerializeField] private float m_showLightRigTime;

    /// <summary>
    /// Maps clip progress (0..1) to the weight toward the player camera's pose in Position and
    /// Rotation. The default curve is flat at zero, so the animated pose is used unchanged for the
    /// whole clip.
    /// </summary>
    [UnityEngine.SerializeField] private AnimationCurve m_cameraBlendCurve = AnimationCurve.Linear(0, 0, 1, 0);

    [UnityEngine.SerializeField] private GoEaseType m_positionEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_rotationEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private GoEaseType m_fovEaseType = GoEaseType.SineInOut;
    [UnityEngine.SerializeField] private float m_easeDuration = 1f;

    private AnimatedCamera.AnimationEventDelegate m_onAnimationEvent;
    /// <summary>
    /// Set in Play; Position and Rotation derive clip progress from this value and
    /// m_animationLength.
    /// </summary>
    private float m_animationStartTime;
    private float m_animationLength;

    public AnimatedCamera.AnimationEventDelegate OnAnimationEvent
    {
        get
        {
            return m_onAnimationEvent;
        }
        set
        {
            m_onAnimationEvent = value;
        }
    }

    /// <summary>
    /// True from the start of Play until its last step, including the waits after the clip.
    /// </summary>
    public bool IsAnimating { get; set; }
    /// <summary>
    /// True only while the clip length is being waited out.
    /// </summary>
    public bool AnimationClipPlaying { get; set; }

    public float UnitAnimationStartTime
    {
        get
        {
            return m_unitAnimationStartTime;
        }
    }

    public float ShowTitleTime
    {
        get
        {
            return m_showTitleTime;
        }
    }

    public float ShowLightRigTime
    {
        get
        {
            return m_showLightRigTime;
        }
    }

    public bool DontRemove
    {
        get
        {
            return m_dontRemove;
        }
    }

    public bool HasFocalOverride
    {
        get
        {
            return m_dofTargetOverride != null;
        }
    }

    private void Start()
    {
        // Keeps the camera from rendering; its transform only supplies pose data.
        m_camera.enabled = false;
    }

    /// <summary>
    /// Run as a coroutine. Every timed wait goes through a_transition.WaitForSeconds, so the
    /// transition controls how time passes, and CanProceed gates every step after the clip.
    /// </summary>
    public IEnumerator Play(ITransition a_transition)
    {
        IsAnimating = true;
        AnimationClipPlaying = true;

        if (Fentera.Cameras.PlayerCamera.Instance)
        {
            Fentera.Cameras.PlayerCamera.Instance.Add(this, true);
        }

        // Requires an Animation component with a clip on this object.
        m_animationLength = GetComponent<Animation>().clip.length;
        m_animationStartTime = Time.time;

        if (m_dofTargetOverride)
        {
            Fentera.Cameras.PlayerCamera.Instance.FocalPointTransformOverride = m_dofTargetOverride;
        }

        GetComponent<Animation>().Play();

        // Waits out the clip length through the transition instead of checking whether the
        // Animation is still playing.
        yield return StartCoroutine(a_transition.WaitForSeconds(GetComponent<Animation>().clip.length));

        AnimationClipPlaying = false;

        // Polls once per frame until the transition lets the camera finish.
        while (!a_transition.CanProceed) { yield return null; }

        if (m_waitAfterDuration > 0f)
        {
            yield return StartCoroutine(a_transition.WaitForSeconds(m_waitAfterDuration));
        }

        // Clears the override only if nothing replaced it during playback.
        if (m_dofTargetOverride && Fentera.Cameras.PlayerCamera.Instance.FocalPointTransformOverride == m_dofTargetOverride)
        {
            Fentera.Cameras.PlayerCamera.Instance.FocalPointTransformOverride = null;
        }

        if (m_snapToPlayerCameraLocationOnFinish)
        {
            m_camera.transform.position = Fentera.Cameras.PlayerCamera.Instance.CurrentCameraPosition;
            m_camera.transform.rotation = Fentera.Cameras.PlayerCamera.Instance.CurrentCameraRotation;

            // Lets one frame pass with the snapped pose in place before Remove.
            yield return null;
        }

        if (!m_dontRemove && Fentera.Cameras.PlayerCamera.Instance)
        {
            Fentera.Cameras.PlayerCamera.Instance.Remove(this, true);

            if (m_waitForBlendAfterRemove)
            {
                yield return StartCoroutine(a_transition.WaitForSeconds(Fentera.Cameras.PlayerCamera.Instance.EaseDuration));
            }
        }

        IsAnimating = false;
    }

    /// <summary>
    /// Forwards an animation event to the OnAnimationEvent subscriber when one is set. Nothing in
    /// this class calls it directly; Unity animation events reach methods by name.
    /// </summary>
    private void TriggerAnimationEvent(AnimationEvent a_animationEvent)
    {
        if (m_onAnimationEvent != null)
        {
            m_onAnimationEvent(a_animationEvent);
        }
    }

    #region CameraProperties
    public Vector3 Position
    {
        get
        {
            // (start + length - now) / length is the fraction of the clip still left, so one minus
            // it is the fraction elapsed. For a 4 s clip 1 s in, t = 1 - 3/4 = 0.25. Before the
            // start t clamps to 0, and after the end it clamps to 1.
            float t = Mathf.Clamp01(1f - (m_animationStartTime + m_animationLength - Time.time) / m_animationLength);
            t = Mathf.Clamp01(m_cameraBlendCurve.Evaluate(t));

            // A weight of 0 gives the animated camera's position; a weight of 1 gives the player
            // camera's current position.
            return Vector3.Lerp(m_camera.transform.position, Fentera.Cameras.PlayerCamera.Instance.CurrentCameraPosition, t);
        }
    }

    public Quaternion Rotation
    {
        get
        {
            // Uses the same progress and curve weight as Position.
            float t = Mathf.Clamp01(1f - (m_animationStartTime + m_animationLength - Time.time) / m_animationLength);
            t = Mathf.Clamp01(m_cameraBlendCurve.Evaluate(t));

            return Quaternion.Slerp(m_camera.transform.rotation, Fentera.Cameras.PlayerCamera.Instance.CurrentCameraRotation, t);
        }
    }

    public Vector2 Distance
    {
        get
        {
            // Depth of the parent along the view direction: the camera-to-parent vector projected
            // onto the camera's forward axis. A parent 5 units straight ahead gives 5, and one
            // directly beside the camera gives 0. Both components get this value.
            float distance = Vector3.Dot(m_camera.transform.forward, transform.parent.position - m_camera.transform.position);
            return new Vector2(distance, distance);
        }
    }

    public float ListenerDistance
    {
        get
        {
            return m_listenerDistance;
        }
    }

    public float FOV
    {
        get
        {
            return m_camera.fieldOfView;
        }
    }

    /// <summary>
    /// Empty because the pose is read live from the animated transform.
    /// </summary>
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

    public delegate void AnimationEventDelegate(AnimationEvent a_animationEvent);
}
