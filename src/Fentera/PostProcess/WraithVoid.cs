/*
 * A camera image effect that passes each rendered frame through a material built from a serialized
 * shader. It feeds the material camera frustum data, tint, saturation and brightness values, and
 * up to four point lights. Light components register and unregister WraithVoidLightSource objects
 * through the static Instance with AddLight and RemoveLight, and OnRenderImage copies the first
 * four of them into per-index shader properties every frame. Start caches the camera and the light
 * property IDs that rendering reads, and CheckResources rebuilds the material when needed, falling
 * back to a plain copy when image effects are unsupported. Enabling forces a depth texture on the
 * camera, and disabling destroys the material and removes that depth mode.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.PostProcess
{
    using Graphics = UnityEngine.Graphics;
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class WraithVoid : MonoBehaviour
    {
        #region Private Shader Stuff
        /// <summary>
        /// Shader used to build m_material; when it is unassigned, the resource check logs this and
        /// disables the component.
        /// </summary>
        [SerializeField]
        private Shader m_shader;
        /// <summary>
        /// Runtime-only material made from m_shader with DontSave flags; OnDisable destroys it and
        /// the next resource check rebuilds it.
        /// </summary>
        private Material m_material;
        #endregion

        #region Properties
        /// <summary>
        /// The Range attributes only limit inspector editing; the public setters below pass any
        /// value straight through to the shader.
        /// </summary>
        [SerializeField, Range(0.0f, 1.0f)]
        private float m_generalIntensity;

        [SerializeField, Range(0.0f, 1.0f)]
        private float m_foregroundSaturation = 1.0f;

        [SerializeField, Range(0.0f, 1.0f)]
        private float m_backgroundSaturation;

        [SerializeField, Range(0.0f, 1.0f)]
        private float m_backgroundBrightnessScale = 0.25f;

        [SerializeField, Range(0.0f, 3.0f)]
        private float m_backgroundBrightnessExponent = 1.0f;

        [SerializeField]
        private Color m_backgroundTint = Color.clear;

        [SerializeField]
        private Color m_foregroundTint = Color.clear;
        #endregion
        #region Lights

        /// <summary>
        /// Number of lights the shader receives, and also the highest pass index OnRenderImage can
        /// select.
        /// </summary>
        private const int k_maxLights = 4;

        /// <summary>
        /// IDs for _LightPosition0 to _LightPosition3, filled by CachePropertyIDs so rendering does
        /// not look up names per light; the radius and strength arrays follow the same pattern.
        /// </summary>
        private int[] m_lightPositionShaderPropertyIDs;
        private int[] m_lightRadiusShaderPropertyIDs;
        private int[] m_lightStrengthShaderPropertyIDs;

        /// <summary>
        /// Lights in registration order; it may hold more than four entries, but only the first
        /// four reach the shader.
        /// </summary>
        private List<WraithVoidLightSource> m_lights = new List<WraithVoidLightSource>(k_maxLights + 1);
        #endregion
        #region Supporting Vars
        /// <summary>
        /// Set back to true by OnEnable and CheckSupport, and cleared by NotSupported.
        /// </summary>
        private bool m_isSupported = true;
        private Camera m_camera;
        #endregion

        #region Public Properties
        /// <summary>
        /// Assigned in Awake and cleared in OnDestroy of whichever component runs them, so with
        /// several components the last one to wake is used, and destroying any of them clears it.
        /// </summary>
        public static WraithVoid Instance { get; private set; }
        public float GeneralIntensity { 
            get
            {
                return m_generalIntensity;
            }
            set
            {
                m_generalIntensity = value;
            } 
        }

        public float ForegroundSaturation {
            get
            {
                return m_foregroundSaturation;
            }
            set
            {
                m_foregroundSaturation = value;
            }
        }


        public float BackgroundSaturation
        {
            get
            {
                return m_backgroundSaturation;
            }
            set
            {
                m_backgroundSaturation = value;
            }
        }


        public float BackgroundBrightnessScale
        {
            get
            {
                return m_backgroundBrightnessScale;
            }
            set
            {
                m_backgroundBrightnessScale = value;
            }
        }

        public float BackgroundBrightnessExponent
        {
            get
            {
                return m_backgroundBrightnessExponent;
            }
            set
            {
                m_backgroundBrightnessExponent = value;
            }
        }


        public Color BackgroundTint
        {
            get
            {
                return m_backgroundTint;
            }
            set
            {
                m_backgroundTint = value;
            }
        }

        public Color ForegroundTint
        {
            get
            {
                return m_foregroundTint;
            }
            set
            {
                m_foregroundTint = value;
            }
        }
        #endregion


        #region Public Methods

        /// <summary>
        /// When four lights are already registered this logs an error but still appends the light,
        /// which stays unrendered until earlier entries are removed and it moves into the first
        /// four. Duplicate adds are not filtered.
        /// </summary>
        public void AddLight(WraithVoidLightSource a_light)
        {
            if (m_lights.Count >= k_maxLights)
            {
                Debug.LogError("Attempting to add light when there are already " + k_maxLights + " lights. Light will not render until other lights are removed");
            }

            m_lights.Add(a_light);
        }

        /// <summary>
        /// Removes the first matching entry; removing a light that was never added changes nothing.
        /// </summary>
        public void RemoveLight(WraithVoidLightSource a_light)
        {
            m_lights.Remove(a_light);
        }

        /// <summary>
        /// Coroutine the caller must start; it moves GeneralIntensity from its current value toward
        /// 1 over a_time seconds, then optionally disables the component. Example: start 0.2 and
        /// a_time 2 give Lerp(0.2, 1, 0.5) = 0.6 after one second. With a_time of zero or less the
        /// loop is skipped and only the disable step runs.
        /// </summary>
        public IEnumerator FadeOut(float a_time, bool a_disableOnFinish = true)
        {
            float timer = 0.0f;
            float start = m_generalIntensity;

            while (timer < a_time)
            {
                m_generalIntensity = Mathf.Lerp(start, 1.0f, timer / a_time);

                timer += Time.deltaTime;
                yield return null;
            }

            if (a_disableOnFinish)
            {
                enabled = false;
            }
        }

        #endregion
        #region Unity Events

        /// <summary>
        /// When the resource check fails, the frame is still copied to the destination, just
        /// without the effect.
        /// </summary>
        private void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            if (!CheckResources())
            {
                Graphics.Blit(source, destination);
                return;
            }

            m_material.SetMatrix("_CameraToWorldMatrix", m_camera.cameraToWorldMatrix);
            m_material.SetVector("_CameraPosition", new Vector4(transform.position.x, transform.position.y, transform.position.z, 1.0f));
            // The tangent of half the vertical field of view and the aspect ratio give the frustum
            // extents at unit distance; a 60 degree field of view gives tan(30°) ≈ 0.577.
            m_material.SetFloat("_TanHalfFOV", Mathf.Tan(m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
            m_material.SetFloat("_ViewAspect", m_camera.aspect);
            m_material.SetFloat("_GeneralIntensity", m_generalIntensity);
            m_material.SetFloat("_ForegroundSaturation", m_foregroundSaturation);
            m_material.SetFloat("_BackgroundSaturation", m_backgroundSaturation);
            m_material.SetFloat("_BackgroundBrightnessScale", m_backgroundBrightnessScale);
            m_material.SetFloat("_BackgroundBrightnessExponent", m_backgroundBrightnessExponent);
            m_material.SetColor("_BackgroundTint", m_backgroundTint);
            m_material.SetColor("_ForegroundTint", m_foregroundTint);

            // Clamped so the four-element ID arrays are never indexed past their end when more
            // than four lights are registered.
            int numLights = Mathf.Min(m_lights.Count, k_maxLights);

            for (int i = 0; i < numLights; i++)
            {
                m_material.SetVector(m_lightPositionShaderPropertyIDs[i], m_lights[i].Position);
                m_material.SetFloat(m_lightRadiusShaderPropertyIDs[i], m_lights[i].Radius);
                m_material.SetFloat(m_lightStrengthShaderPropertyIDs[i], m_lights[i].Strength);
            }
            // The pass index equals the number of lights sent, from 0 to 4: two registered lights
            // select pass 2, and six select pass 4.
            int pass = Mathf.Min(m_lights.Count, k_maxLights);

            Graphics.Blit(source, destination, m_material, pass);
        }

        /// <summary>
        /// OnRenderImage indexes these arrays, so this has to run before the first render; Start
        /// calls it.
        /// </summary>
        private void CachePropertyIDs()
        {
            m_lightPositionShaderPropertyIDs = new int[k_maxLights];
            m_lightRadiusShaderPropertyIDs = new int[k_maxLights];
            m_lightStrengthShaderPropertyIDs = new int[k_maxLights];

            for (int i = 0; i < k_maxLights; i++)
            {
                m_lightPositionShaderPropertyIDs[i] = Shader.PropertyToID("_LightPosition" + i);
                m_lightRadiusShaderPropertyIDs[i] = Shader.PropertyToID("_LightRadius" + i);
                m_lightStrengthShaderPropertyIDs[i] = Shader.PropertyToID("_LightStrength" + i);
            }
        }

        /// <summary>
        /// CheckSupport resets m_isSupported and clears it when image effects are unsupported, and
        /// the material check can also clear it; only a cleared flag logs the auto-disable warning.
        /// </summary>
        private bool CheckResources()
        {
            CheckSupport();

            m_material = CheckShaderAndCreateMaterial(m_shader, m_material);

            if (!m_isSupported)
            {
                ReportAutoDisable();
            }
            return m_isSupported;
        }

        /// <summary>
        /// Reuses the existing material while the shader is supported and the material still exists
        /// with the same shader. Otherwise it builds a new one, or returns null when the shader is
        /// missing or unsupported. A material destroyed in OnDisable tests false here, so
        /// re-enabling rebuilds it.
        /// </summary>
        private Material CheckShaderAndCreateMaterial(Shader s, Material m2Create)
        {
            if (!s)
            {
                Debug.Log("Missing shader in " + ToString());
                enabled = false;
                return null;
            }

            if (s.isSupported && m2Create && m2Create.shader == s)
                return m2Create;

            if (!s.isSupported)
            {
                NotSupported();
                Debug.Log("The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!");
                return null;
            }
            else
            {
                m2Create = new Material(s);
                // DontSave keeps the generated material out of saved scenes, which matters because
                // the component also runs in edit mode.
                m2Create.hideFlags = HideFlags.DontSave;
                if (m2Create)
                    return m2Create;
                else return null;
            }
        }

        private void Start()
        {
            m_camera = GetComponent<Camera>();
            CachePropertyIDs();
            CheckResources();
        }

        /// <summary>
        /// DestroyImmediate also works in edit mode. The depth mode is reset only when it is
        /// exactly Depth, so any other mode set elsewhere is left in place.
        /// </summary>
        private void OnDisable()
        {
            if (m_material)
            {
                DestroyImmediate(m_material);
            }

            Camera cam = GetComponent<Camera>();
            if (cam.depthTextureMode == DepthTextureMode.Depth)
            {
                GetComponent<Camera>().depthTextureMode = DepthTextureMode.None;
            }
        }


        /// <summary>
        /// Clears an earlier unsupported state so the next render retries the resource check.
        /// </summary>
        private void OnEnable()
        {
            m_isSupported = true;

            Camera cam = GetComponent<Camera>();
            if (cam.depthTextureMode == DepthTextureMode.None) // Force a depth texture upon being enabled if none are present
            {
                cam.depthTextureMode = DepthTextureMode.Depth;
            }
        }

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        /// <summary>
        /// Sets m_isSupported to true unless the platform reports no image effect support, in which
        /// case NotSupported also disables the component.
        /// </summary>
        private bool CheckSupport()
        {
            m_isSupported = true;

            if (!SystemInfo.supportsImageEffects)
            {
                NotSupported();
                return false;
            }
            return true;
        }
        #endregion



        /// <summary>
        /// Disabling the component stops OnRenderImage from being called.
        /// </summary>
        private void NotSupported()
        {
            enabled = false;
            m_isSupported = false;
            return;
        }


        private void ReportAutoDisable()
        {
            Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        }
    }
}
