using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.Cameras
{
    /// <summary>
    /// The camera of the level. It renders one view: the top override camera when there is one
    /// (animated and glory shots), else the gameplay view built from the top camera added (its
    /// rotation, field of view and distance range), which keeps the camera targets in frame, inside
    /// the camera volume the player is in and in front of the restriction planes. A change of view
    /// blends from the view shown to the new one over EaseDuration, at once with InstantBlend.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class PlayerCamera : MonoBehaviour
    {
        /// <summary>
        /// The gameplay view as a camera to blend with: the pose the player camera works out from
        /// the top camera added.
        /// </summary>
        private class GameplayView : ICameraProperties
        {
            private readonly PlayerCamera m_owner;

            public GameplayView(PlayerCamera a_owner)
            {
                m_owner = a_owner;
            }

            private ICameraProperties Base
            {
                get { return m_owner.m_cameras.Count > 0 ? m_owner.m_cameras[m_owner.m_cameras.Count - 1] : null; }
            }

            public Vector3 Position { get { return m_owner.m_gameplayPosition; } }
            public Quaternion Rotation { get { return m_owner.m_gameplayRotation; } }
            public Vector2 Distance { get { return Base != null ? Base.Distance : Vector2.zero; } }
            public float ListenerDistance { get { return Base != null ? Base.ListenerDistance : 0f; } }
            public float FOV { get { return Base != null ? Base.FOV : m_owner.Camera.fieldOfView; } }
            public GoEaseType PositionEaseType { get { return Base != null ? Base.PositionEaseType : GoEaseType.SineInOut; } }
            public GoEaseType RotationEaseType { get { return Base != null ? Base.RotationEaseType : GoEaseType.SineInOut; } }
            public GoEaseType FOVEaseType { get { return Base != null ? Base.FOVEaseType : GoEaseType.SineInOut; } }
            public float EaseDuration { get { return Base != null ? Base.EaseDuration : m_owner.m_easeDuration; } }

            public void Refresh()
            {
                if (Base != null)
                {
                    Base.Refresh();
                }
            }
        }

        private static PlayerCamera s_instance;

        [SerializeField] private float m_easeDuration = 1f;
        [SerializeField] private Transform m_focalPointFar;
        [SerializeField] private AudioListener m_listener;
        [SerializeField] private CameraFade m_cameraFade;

        private Camera m_camera;
        private readonly List<ICameraProperties> m_cameras = new List<ICameraProperties>();
        private readonly List<ICameraProperties> m_overrideCameras = new List<ICameraProperties>();
        private readonly List<CameraVolume> m_cameraVolumes = new List<CameraVolume>();
        private readonly List<CameraBoundingBoxRestrictionPlane> m_restrictionPlanes = new List<CameraBoundingBoxRestrictionPlane>();

        private GameplayView m_gameplayView;
        private Vector3 m_gameplayPosition;
        private Quaternion m_gameplayRotation;

        private ICameraProperties m_activeCamera;
        private ICameraProperties m_targetCamera;
        private ICameraProperties m_blendFrom;
        private Coroutine m_blendCoroutine;
        private bool m_isBlending;
        private bool m_instantBlend;
        private Transform m_focalPointTransformOverride;

        public static PlayerCamera Instance
        {
            get { return s_instance; }
        }

        public Camera Camera
        {
            get { return m_camera; }
        }

        public CameraFade CameraFadeComponent
        {
            get { return m_cameraFade; }
        }

        public AudioListener Listener
        {
            get { return m_listener; }
        }

        /// <summary>
        /// The view shown now: a blend while one runs, else the view blended to.
        /// </summary>
        public ICameraProperties ActiveCamera
        {
            get { return m_activeCamera; }
        }

        /// <summary>
        /// The camera volumes the player is in; the last one entered shapes the gameplay view.
        /// </summary>
        public List<CameraVolume> CameraVolumes
        {
            get { return m_cameraVolumes; }
        }

        public float EaseDuration
        {
            get { return m_easeDuration; }
            set { m_easeDuration = value; }
        }

        /// <summary>
        /// While set, changes of view cut instead of blending.
        /// </summary>
        public bool InstantBlend
        {
            get { return m_instantBlend; }
            set { m_instantBlend = value; }
        }

        public bool IsActiveCameraBlending
        {
            get { return m_isBlending; }
        }

        /// <summary>
        /// What the camera is focused on instead of the gameplay focus; the listener sits on the
        /// line toward it.
        /// </summary>
        public Transform FocalPointTransformOverride
        {
            get { return m_focalPointTransformOverride; }
            set { m_focalPointTransformOverride = value; }
        }

        /// <summary>
        /// A focal point far beyond the action, for shots that should keep nothing near in focus.
        /// </summary>
        public Transform FocalPointFarTransform
        {
            get { return m_focalPointFar; }
        }

        /// <summary>
        /// The gameplay view's position, whatever override shot is shown.
        /// </summary>
        public Vector3 CurrentCameraPosition
        {
            get { return m_gameplayPosition; }
        }

        public Quaternion CurrentCameraRotation
        {
            get { return m_gameplayRotation; }
        }

        private void Awake()
        {
            s_instance = this;
            m_camera = GetComponent<Camera>();
            if (m_cameraFade == null)
            {
                m_cameraFade = GetComponent<CameraFade>();
            }
            if (m_listener == null)
            {
                m_listener = GetComponentInChildren<AudioListener>();
            }

            m_gameplayView = new GameplayView(this);
            m_gameplayPosition = transform.position;
            m_gameplayRotation = transform.rotation;
            m_activeCamera = m_gameplayView;
            m_targetCamera = m_gameplayView;

            // The level's default camera is the base of the gameplay view; it goes with the level.
            Level level = Level.Instance;
            if (level != null && level.DefaultCameraPrefab != null)
            {
                Add(Instantiate(level.DefaultCameraPrefab, level.transform, false));
            }
        }

        private void OnDestroy()
        {
            if (s_instance == this)
            {
                s_instance = null;
            }
        }

        #region Cameras

        /// <summary>
        /// Adds a view: an override shot goes over everything, any other view becomes the base of
        /// the gameplay view.
        /// </summary>
        public void Add(ICameraProperties a_camera, bool a_override = false)
        {
            List<ICameraProperties> cameras = a_override ? m_overrideCameras : m_cameras;
            cameras.Remove(a_camera);
            cameras.Add(a_camera);
        }

        public void Remove(ICameraProperties a_camera, bool a_override)
        {
            List<ICameraProperties> cameras = a_override ? m_overrideCameras : m_cameras;
            cameras.Remove(a_camera);
        }

        /// <summary>
        /// Takes the view out, whichever list it is in.
        /// </summary>
        public void Remove(ICameraProperties a_camera)
        {
            m_overrideCameras.Remove(a_camera);
            m_cameras.Remove(a_camera);
        }

        public bool IsOverrideCamera(ICameraProperties a_camera)
        {
            return m_overrideCameras.Contains(a_camera);
        }

        /// <summary>
        /// The next change of view (or the one under way) blends from this view instead of from
        /// the one shown.
        /// </summary>
        public void SetBlendFrom(ICameraProperties a_camera)
        {
            m_blendFrom = a_camera;
            if (m_isBlending)
            {
                StartBlend(m_targetCamera);
            }
        }

        /// <summary>
        /// Keeps gameplay framing in front of the plane while it is enabled.
        /// </summary>
        public void Add(CameraBoundingBoxRestrictionPlane a_plane)
        {
            if (!m_restrictionPlanes.Contains(a_plane))
            {
                m_restrictionPlanes.Add(a_plane);
            }
        }

        public void Remove(CameraBoundingBoxRestrictionPlane a_plane)
        {
            m_restrictionPlanes.Remove(a_plane);
        }

        #endregion

        /// <summary>
        /// Whether any part of the bounds is in view.
        /// </summary>
        public bool IsWithinFrustum(Bounds a_bounds)
        {
            Vector3 min = a_bounds.min;
            Vector3 max = a_bounds.max;
            for (int i = 0; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) == 0 ? min.x : max.x, (i & 2) == 0 ? min.y : max.y, (i & 4) == 0 ? min.z : max.z);
                if (IsInView(corner))
                {
                    return true;
                }
            }
            return IsInView(a_bounds.center);
        }

        private bool IsInView(Vector3 a_point)
        {
            Vector3 viewport = m_camera.WorldToViewportPoint(a_point);
            return viewport.z > 0f && viewport.x >= 0f && viewport.x <= 1f && viewport.y >= 0f && viewport.y <= 1f;
        }

        private void LateUpdate()
        {
            UpdateGameplayView();

            ICameraProperties target = m_overrideCameras.Count > 0 ? m_overrideCameras[m_overrideCameras.Count - 1] : m_gameplayView;
            if (target != m_targetCamera)
            {
                StartBlend(target);
            }

            ICameraProperties active = m_activeCamera;
            transform.position = active.Position + CameraShake.Offset;
            transform.rotation = active.Rotation;
            m_camera.fieldOfView = active.FOV;

            if (m_listener != null)
            {
                Vector3 towardFocus = m_focalPointTransformOverride != null
                    ? (m_focalPointTransformOverride.position - transform.position).normalized
                    : transform.forward;
                m_listener.transform.position = transform.position + towardFocus * active.ListenerDistance;
            }
        }

        private void StartBlend(ICameraProperties a_target)
        {
            if (m_blendCoroutine != null)
            {
                StopCoroutine(m_blendCoroutine);
                m_blendCoroutine = null;
            }

            ICameraProperties from = m_blendFrom != null ? m_blendFrom : m_activeCamera;
            m_blendFrom = null;
            m_targetCamera = a_target;

            float duration = m_instantBlend ? 0f : m_easeDuration;
            if (duration <= 0f)
            {
                a_target.Refresh();
                m_activeCamera = a_target;
                m_isBlending = false;
                return;
            }

            m_blendCoroutine = StartCoroutine(Blend(from, a_target, duration));
        }

        private IEnumerator Blend(ICameraProperties a_from, ICameraProperties a_to, float a_duration)
        {
            m_isBlending = true;
            a_to.Refresh();

            CameraBlend blend = new CameraBlend();
            m_activeCamera = blend;
            IEnumerator steps = blend.Do(a_from, a_to, a_duration, a_to.PositionEaseType, a_to.RotationEaseType, a_to.FOVEaseType);
            while (steps.MoveNext())
            {
                yield return steps.Current;
            }

            m_activeCamera = a_to;
            m_isBlending = false;
            m_blendCoroutine = null;
        }

        /// <summary>
        /// Frames the camera targets (the primary ones when there are any) from the base view's
        /// direction, as close as the base view's distance range and the camera volume allow.
        /// </summary>
        private void UpdateGameplayView()
        {
            if (m_cameras.Count == 0)
            {
                return;
            }

            ICameraProperties baseCamera = m_cameras[m_cameras.Count - 1];
            Quaternion rotation = baseCamera.Rotation;
            Vector2 distanceRange = baseCamera.Distance;

            CameraVolume volume = m_cameraVolumes.Count > 0 ? m_cameraVolumes[m_cameraVolumes.Count - 1] : null;
            if (volume != null)
            {
                rotation = ClampToVolume(rotation, volume);
                distanceRange = new Vector2(volume.MinDistance, volume.MaxDistance);
            }

            Bounds focus;
            if (!GetTargetBounds(out focus))
            {
                // Nothing to frame: the view stays where the base view puts it.
                m_gameplayPosition = baseCamera.Position;
                m_gameplayRotation = rotation;
                return;
            }

            for (int i = 0; i < m_restrictionPlanes.Count; i++)
            {
                if (m_restrictionPlanes[i] != null && m_restrictionPlanes[i].isActiveAndEnabled)
                {
                    m_restrictionPlanes[i].Constrain(ref focus);
                }
            }

            // The distance at which the focus sphere fills the field of view.
            float halfFov = Mathf.Max(1f, baseCamera.FOV) * 0.5f * Mathf.Deg2Rad;
            float fitDistance = focus.extents.magnitude / Mathf.Tan(halfFov);
            float distance = Mathf.Clamp(fitDistance, distanceRange.x, Mathf.Max(distanceRange.x, distanceRange.y));

            m_gameplayRotation = rotation;
            m_gameplayPosition = focus.center - (rotation * Vector3.forward) * distance;
        }

        private static bool GetTargetBounds(out Bounds a_bounds)
        {
            a_bounds = new Bounds();
            bool anyPrimary = false;
            foreach (CameraTarget target in CameraTarget.Targets)
            {
                anyPrimary |= target.IsPrimaryTarget;
            }

            bool found = false;
            Vector3 min = Vector3.zero;
            Vector3 max = Vector3.zero;
            foreach (CameraTarget target in CameraTarget.Targets)
            {
                if (anyPrimary && !target.IsPrimaryTarget)
                {
                    continue;
                }

                Vector3 radius = Vector3.one * target.Radius;
                Vector3 targetMin = target.transform.position - radius;
                Vector3 targetMax = target.transform.position + radius;
                if (!found)
                {
                    min = targetMin;
                    max = targetMax;
                    found = true;
                }
                else
                {
                    min = new Vector3(Mathf.Min(min.x, targetMin.x), Mathf.Min(min.y, targetMin.y), Mathf.Min(min.z, targetMin.z));
                    max = new Vector3(Mathf.Max(max.x, targetMax.x), Mathf.Max(max.y, targetMax.y), Mathf.Max(max.z, targetMax.z));
                }
            }

            if (found)
            {
                a_bounds = new Bounds((min + max) * 0.5f, max - min);
            }
            return found;
        }

        /// <summary>
        /// Keeps the view direction within the volume's horizontal and vertical angles of its
        /// forward direction.
        /// </summary>
        private static Quaternion ClampToVolume(Quaternion a_rotation, CameraVolume a_volume)
        {
            Quaternion volumeRotation = Quaternion.LookRotation(a_volume.Forward);
            Vector3 angles = (Quaternion.Inverse(volumeRotation) * a_rotation).eulerAngles;
            // Euler angles read back in 0..360; 350 is -10 here.
            float pitch = Mathf.Clamp(angles.x > 180f ? angles.x - 360f : angles.x, a_volume.MinVerticalDegrees, a_volume.MaxVerticalDegrees);
            float yaw = Mathf.Clamp(angles.y > 180f ? angles.y - 360f : angles.y, a_volume.MinHorizontalDegrees, a_volume.MaxHorizontalDegrees);
            return volumeRotation * Quaternion.Euler(pitch, yaw, 0f);
        }
    }
}
