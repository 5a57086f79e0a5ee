using System.Collections.Generic;
using UnityEngine;

namespace Fentera.PostProcess
{
    /// <summary>
    /// Image effect that darkens the world away from the registered lights. Up to k_maxLights
    /// lights reach the shader; the effect passes the image through at intensity 1.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class WorldDarken : PostProcessBuffer
    {
        /// <summary>
        /// Only the first six entries of Lights, in registration order, reach the shader; the rest
        /// are ignored.
        /// </summary>
        private const int k_maxLights = 6;

        /// <summary>
        /// Static, so every WorldDarken reads one list. Adding the same light twice lists it twice,
        /// and RemoveLight takes out one entry.
        /// </summary>
        private static readonly List<WorldDarkenLightSource> s_lights = new List<WorldDarkenLightSource>();

        [SerializeField] private Shader m_shader;

        private Material m_material;
        private Camera m_camera;

        /// <summary>
        /// Set in Awake, so the last WorldDarken to wake wins.
        /// </summary>
        public static WorldDarken Instance { get; private set; }

        /// <summary>
        /// Every light registered, shared by all darkening effects.
        /// </summary>
        public static List<WorldDarkenLightSource> Lights
        {
            get { return s_lights; }
        }

        public static void AddLight(WorldDarkenLightSource a_light)
        {
            s_lights.Add(a_light);
        }

        public static void RemoveLight(WorldDarkenLightSource a_light)
        {
            s_lights.Remove(a_light);
        }

        private void Awake()
        {
            Instance = this;
            m_camera = GetComponent<Camera>();
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void OnDisable()
        {
            if (m_material != null)
            {
                // The material is DontSave, so it is not unloaded with the scene and must be
                // destroyed here; the next render after re-enabling makes a new one.
                DestroyImmediate(m_material);
            }
        }

        [ImageEffectOpaque]
        private void OnRenderImage(RenderTexture a_source, RenderTexture a_destination)
        {
            // Within float tolerance of intensity 1, or without a usable shader, the image is
            // copied unchanged and no material is made.
            if (m_shader == null || !m_shader.isSupported || Mathf.Approximately(FadeIntensity, 1f))
            {
                UnityEngine.Graphics.Blit(a_source, a_destination);
                return;
            }

            if (m_material == null)
            {
                m_material = new Material(m_shader);
                m_material.hideFlags = HideFlags.DontSave;
            }

            m_material.SetMatrix("_CameraToWorldMatrix", m_camera.cameraToWorldMatrix);
            // w is 1 because this is a position, not a direction.
            m_material.SetVector("_CameraPosition", new Vector4(transform.position.x, transform.position.y, transform.position.z, 1f));
            // Camera.fieldOfView is vertical, in degrees; at 60 degrees this sends tan(30°) ≈
            // 0.577.
            m_material.SetFloat("_TanHalfFOV", Mathf.Tan(m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad));
            m_material.SetFloat("_ViewAspect", m_camera.aspect);
            m_material.SetFloat("_FadeIntensity", FadeIntensity);

            int lightCount = Mathf.Min(s_lights.Count, k_maxLights);
            for (int i = 0; i < lightCount; i++)
            {
                m_material.SetVector("_LightPosition" + i, s_lights[i].Position);
                m_material.SetFloat("_LightRadius" + i, s_lights[i].Radius);
                m_material.SetFloat("_LightExponent" + i, s_lights[i].Exponent);
                m_material.SetFloat("_LightStrength" + i, s_lights[i].Strength);
            }
            // Only slots below _LightCount are refreshed each frame; higher slots keep values from
            // earlier frames.
            m_material.SetInt("_LightCount", lightCount);

            UnityEngine.Graphics.Blit(a_source, a_destination, m_material);
        }
    }
}
