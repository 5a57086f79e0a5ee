/*
 * Darkens the camera image as a full-screen effect that is lit back up around as many as six
 * registered light points and, optionally, by a distance curve. Each frame, OnPreRender pushes
 * camera data, the first six entries of WorldDarken.Lights and feature keywords into global shader
 * state. OnRenderImage then blits the source through a material built from m_shader. Start must
 * run first, because it caches the camera and the per-light property IDs that OnPreRender indexes.
 * The distance curve is baked into a 512-texel lookup texture that is rebuilt only when its keys
 * differ from the last baked copy, and coroutines fade the intensity or blend the curve over time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Fentera.PostProcess
{
    using Graphics = UnityEngine.Graphics;
    /// <summary>
    /// Runs in edit mode as well, so the global keywords and the depth texture request also apply
    /// while editing scenes.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Camera))]
    public class WorldDarkenCaravan : MonoBehaviour
    {
        [SerializeField] private bool m_visualizeLight;
        [SerializeField] private bool m_luminanceEffect = true;

        /// <summary>
        /// Template for the working curve: Awake copies its keys into m_distanceLightCurve, and
        /// BlendDistanceLightCurve falls back to it when it is given no target curve.
        /// </summary>
        [SerializeField] private AnimationCurve m_defaultDistanceLightCurve = AnimationCurve.Linear( 0f, 0f, 100f, 0f );
        /// <summary>
        /// Working curve that is sampled into the LUT; the time of its last key sets the far
        /// distance the LUT spans.
        /// </summary>
        [SerializeField] private AnimationCurve m_distanceLightCurve = AnimationCurve.Linear( 0f, 0f, 100f, 0f );

        /// <summary>
        /// At 1, OnRenderImage skips the material and copies the image unchanged; FadeOut drives
        /// the value toward 1.
        /// </summary>
        [SerializeField, Range( 0f, 1f )] private float m_fadeIntensity;
        [SerializeField] private bool m_useDistanceLight;

        /// <summary>
        /// Shader property IDs for six light slots, filled by CachePropertyIDs in Start; slot i
        /// maps to names such as _LightPosition0 through _LightPosition5.
        /// </summary>
        int[] m_lightPositionShaderPropertyIDs;
        int[] m_lightRadiusShaderPropertyIDs;
        int[] m_lightExponentShaderPropertyIDs;
        int[] m_lightStrengthShaderPropertyIDs;

        Camera m_camera;

        [SerializeField]
        Shader m_shader;

        Material m_material;

        /// <summary>
        /// Created lazily on the first bake and reused by later rebakes, which only rewrite its
        /// pixels.
        /// </summary>
        Texture2D m_distanceFogCurveLUT;
        /// <summary>
        /// Separate copy of the curve as it was last baked, compared key by key to detect edits.
        /// </summary>
        AnimationCurve m_lastGeneratedDistanceLightCurve;

        /// <summary>
        /// Cleared by NotSupported; OnEnable and CheckSupport set it back to true.
        /// </summary>
        bool m_isSupported = true;

        const int k_distanceLightCurveLUTResolution = 512;

        /// <summary>
        /// Set in Awake and cleared in OnDestroy.
        /// </summary>
        public static WorldDarkenCaravan Instance { get; private set; } 
        

        public bool VisualizeLight { get { return m_visualizeLight; } set { m_visualizeLight = value; } }
        public bool LuminanceEffect { get { return m_luminanceEffect; } set { m_luminanceEffect = value; } }
        public float FadeIntensity { get { return m_fadeIntensity; } set { m_fadeIntensity = value; } }
        public bool UseDistanceLight { get { return m_useDistanceLight; } set { m_useDistanceLight = value; } }
        public AnimationCurve DistanceLightCurve { get { return m_distanceLightCurve; } set { m_distanceLightCurve = value; } }

        // Runtime manipulation

        public IEnumerator FadeOut( float a_time, bool a_disableOnFinish = true )
        {
            // Lerps from the intensity at the start toward 1 by the elapsed fraction; for example,
            // from 0 over 2 seconds, a frame at 1 second sets 0.5. When a_disableOnFinish is true,
            // the component is disabled after the loop, which runs OnDisable.
            float time = 0f;
            float fadeIntensity = FadeIntensity;
            while( time < a_time )
            {
                FadeIntensity = Mathf.Lerp( fadeIntensity, 1f, time / a_time );
                time += Time.deltaTime;

                yield return null;
            }

            if( a_disableOnFinish )
            {
                this.enabled = false;
            }
        }

        // Called by camera every frame before rendering.
        void OnPreRender ()
        {
            
            // Update shader global values
            Shader.SetGlobalMatrix( "_CameraToWorldMatrix", m_camera.cameraToWorldMatrix );
            Shader.SetGlobalVector( "_CameraPosition", new Vector4( transform.position.x, transform.position.y, transform.position.z, 1 ) );
            // Tangent of half the vertical field of view; for example, 60 degrees gives tan(30°) ≈
            // 0.577.
            Shader.SetGlobalFloat( "_TanHalfFOV", Mathf.Tan( m_camera.fieldOfView * 0.5f * Mathf.Deg2Rad ) );
            Shader.SetGlobalFloat( "_ViewAspect", m_camera.aspect );
            Shader.SetGlobalFloat( "_FadeIntensity", m_fadeIntensity );

            // Set light parameters

            int lightCount = Mathf.Min(WorldDarken.Lights.Count, 6);
            // Only the first six lights are sent, matching the six cached property slots, and any
            // further lights in WorldDarken.Lights are ignored. This relies on CachePropertyIDs
            // having run in Start.
            for( int i = 0; i < lightCount; ++i )
            {
                Shader.SetGlobalVector( m_lightPositionShaderPropertyIDs[ i ], WorldDarken.Lights[ i ].Position );
                Shader.SetGlobalFloat( m_lightRadiusShaderPropertyIDs[ i ], WorldDarken.Lights[ i ].Radius );
                Shader.SetGlobalFloat( m_lightExponentShaderPropertyIDs[ i ], WorldDarken.Lights[ i ].Exponent );
                Shader.SetGlobalFloat( m_lightStrengthShaderPropertyIDs[ i ], WorldDarken.Lights[ i ].Strength );
            }

            // Set light count

            Shader.DisableKeyword( "WD_LIGHT_0" );
            // Global keywords persist between frames, so all six are cleared before the one for
            // this frame's count is enabled.
            Shader.DisableKeyword( "WD_LIGHT_1" );
            Shader.DisableKeyword( "WD_LIGHT_2" );
            Shader.DisableKeyword( "WD_LIGHT_3" );
            Shader.DisableKeyword( "WD_LIGHT_4" );
            Shader.DisableKeyword( "WD_LIGHT_5" );

            // The single enabled keyword is WD_LIGHT_(count-1): 3 lights enable WD_LIGHT_2, and
            // with 0 lights none stays enabled.
            switch( lightCount )
            {
                case 1: Shader.EnableKeyword( "WD_LIGHT_0" ); break;
                case 2: Shader.EnableKeyword( "WD_LIGHT_1" ); break;
                case 3: Shader.EnableKeyword( "WD_LIGHT_2" ); break;
                case 4: Shader.EnableKeyword( "WD_LIGHT_3" ); break;
                case 5: Shader.EnableKeyword( "WD_LIGHT_4" ); break;
                case 6: Shader.EnableKeyword( "WD_LIGHT_5" ); break;
            }

            // If we use the fog curve, we need to attempt to update the texture
            if( m_useDistanceLight )
            {
                Shader.EnableKeyword( "WD_DISTANCE_LIGHT" );

                // Check for LUT regeneration
                if( DoesLUTRequireRegeneration() )
                {
                    // Rebuilds only when the curve's keys changed since the last bake; the first
                    // call always bakes because no baked copy exists yet.
                    GenerateDistanceFogCurveLUT();
                }

                // Update global shader values
                Shader.SetGlobalTexture( "_DistanceLightCurveLUT", m_distanceFogCurveLUT );
                // Sent alongside the LUT, which spans distances from 0 up to this value.
                Shader.SetGlobalFloat( "_DistanceLightFarPlane", GetDistanceLightFarPlane() );
            }
            else
            {
                Shader.DisableKeyword( "WD_DISTANCE_LIGHT" );
            }

            // Update material values
            if( m_visualizeLight )
            {
                // Set on this material only, unlike the global keywords around it.
                m_material.EnableKeyword( "VISUALIZE_LIGHT" );
            }
            else
            {
                m_material.DisableKeyword( "VISUALIZE_LIGHT" );
            }

            if( m_luminanceEffect )
            {
                Shader.EnableKeyword( "WD_LUMINANCE_EFFECT" );
            }
            else
            {
                Shader.DisableKeyword( "WD_LUMINANCE_EFFECT" );
            }
        }

        [ImageEffectOpaque]
        void OnRenderImage ( RenderTexture source, RenderTexture destination )
        {
            // Runs every frame, so the material is created lazily and recreated if m_shader
            // changes.
            if( !CheckResources() )
            {
                // Pass the image through unchanged when the effect can't run.
                Graphics.Blit( source, destination );
                return; 
            }

            // Skip the main effect if it would just make no change.
            if( Mathf.Approximately( m_fadeIntensity, 1.0f ) )
            {
                Graphics.Blit( source, destination );
                return;
            }

            Graphics.Blit( source, destination, m_material );
        }

        /// <summary>
        /// Converts the 24 per-light property names to integer IDs once, so OnPreRender sets values
        /// by ID rather than by string.
        /// </summary>
        void CachePropertyIDs ()
        {
            // Light
            m_lightPositionShaderPropertyIDs = new int[6];
            m_lightRadiusShaderPropertyIDs = new int[6];
            m_lightExponentShaderPropertyIDs = new int[6];
            m_lightStrengthShaderPropertyIDs = new int[6];

            for( int i = 0; i < 6; ++i )
            {
                m_lightPositionShaderPropertyIDs[i] = Shader.PropertyToID( "_LightPosition" + i );
                m_lightRadiusShaderPropertyIDs[i] = Shader.PropertyToID( "_LightRadius" + i );
                m_lightExponentShaderPropertyIDs[i] = Shader.PropertyToID( "_LightExponent" + i );
                m_lightStrengthShaderPropertyIDs[i] = Shader.PropertyToID( "_LightStrength" + i );
            }
        }

        /// <summary>
        /// Returns whether the effect can run and keeps m_material current through
        /// CheckShaderAndCreateMaterial. When unsupported, NotSupported has already disabled the
        /// component, and a warning is logged.
        /// </summary>
        bool CheckResources ()
        {
            CheckSupport();

            m_material = CheckShaderAndCreateMaterial( m_shader, m_material );

            if( !m_isSupported )
            {
                ReportAutoDisable();
            }

            return m_isSupported;
        }

        /// <summary>
        /// Returns m2Create unchanged when it already uses the supported shader s; otherwise it
        /// builds a new material from s with DontSave so it is not written into the scene. A
        /// missing shader disables the component and returns null, and an unsupported one calls
        /// NotSupported and returns null.
        /// </summary>
        Material CheckShaderAndCreateMaterial ( Shader s, Material m2Create )
        {
            if( !s )
            {
                Debug.Log( "Missing shader in " + ToString() );
                enabled = false;
                return null;
            }

            if( s.isSupported && m2Create && m2Create.shader == s )
            {
                return m2Create;
            }

            if( !s.isSupported )
            {
                NotSupported();
                Debug.Log( "The shader " + s.ToString() + " on effect " + ToString() + " is not supported on this platform!" );
                return null;
            }
            else
            {
                m2Create = new Material( s );
                m2Create.hideFlags = HideFlags.DontSave;
                if( m2Create )
                    return m2Create;
                else
                    return null;
            }
        }

        /// <summary>
        /// The camera and property IDs must be in place before OnPreRender uses them.
        /// </summary>
        void Start()
        {
            m_camera = GetComponent<Camera>();
            CachePropertyIDs();
            CheckResources();
        }

        /// <summary>
        /// Only undoes the plain Depth mode that OnEnable may set; any other depth mode is left as
        /// it is.
        /// </summary>
        void OnDisable()
        {
            Camera cam = GetComponent<Camera>();
            if( cam.depthTextureMode == DepthTextureMode.Depth )
            {
                GetComponent<Camera>().depthTextureMode = DepthTextureMode.None;
            }

            // Disable some keywords as these are toggled globally and only apply to specific materials...
            Shader.DisableKeyword( "WD_LIGHT_0" );
            Shader.DisableKeyword( "WD_LIGHT_1" );
            Shader.DisableKeyword( "WD_LIGHT_2" );
            Shader.DisableKeyword( "WD_LIGHT_3" );
            Shader.DisableKeyword( "WD_LIGHT_4" );
            Shader.DisableKeyword( "WD_LIGHT_5" );
            Shader.DisableKeyword( "WD_LUMINANCE_EFFECT" );
            Shader.DisableKeyword( "WD_DISTANCE_LIGHT" );
            // Pairs with OnEnable, which turns this keyword back on.
            Shader.DisableKeyword( "WORLD_DARKEN" );
        }

        void OnEnable()
        {
            // Resets support so that a component disabled by NotSupported is checked again on the
            // next CheckResources.
            m_isSupported = true;
            Camera cam = GetComponent<Camera>();
            // Requests a depth texture only if none is set, leaving DepthNormals or other modes
            // alone.
            if( cam.depthTextureMode == DepthTextureMode.None )
            {
                cam.depthTextureMode = DepthTextureMode.Depth;
            }

            Shader.EnableKeyword( "WORLD_DARKEN" );
        }

        void Awake()
        {
            Instance = this;
            // The working curve becomes its own AnimationCurve built from the default keys, so
            // MoveKey edits during blends leave the default curve object unchanged.
            m_distanceLightCurve = new AnimationCurve( m_defaultDistanceLightCurve.keys );
        }

        void OnDestroy()
        {
            // The material was created with DontSave, so it is destroyed explicitly here.
            if( m_material )
            {
                DestroyImmediate( m_material );
            }

            Instance = null;
        }

        bool CheckSupport ()
        {
            // Reset first so that an earlier failure does not stick if the platform now reports
            // support.
            m_isSupported = true;

            if( !SystemInfo.supportsImageEffects )
            {
                NotSupported();
                return false;
            }

            return true;
        }

        void NotSupported ()
        {
            // Disabling runs OnDisable, which clears the global keywords.
            enabled = false;
            m_isSupported = false;
        }

        void ReportAutoDisable ()
        {
            Debug.LogWarning( "The image effect " + ToString() + " has been disabled as it's not supported on the current platform." );
        }

        // LUT Functions

        void GenerateDistanceFogCurveLUT()
        {
            if( m_distanceFogCurveLUT == null )
            {
                // A 512x1 Alpha8 texture in linear space, filtered bilinearly and clamped so that
                // lookups past either end hold the edge values.
                m_distanceFogCurveLUT = new Texture2D( k_distanceLightCurveLUTResolution, 1, TextureFormat.Alpha8, false, true );
                m_distanceFogCurveLUT.filterMode = FilterMode.Bilinear;
                m_distanceFogCurveLUT.wrapMode = TextureWrapMode.Clamp;
            }

            // The texture exists even when the curve is null, so OnPreRender still has something
            // to bind.
            if( m_distanceLightCurve == null ) { return;  } // Exit if there is no curve...

            Color[] pixels = new Color[k_distanceLightCurveLUTResolution];

            // Convert distance from [above,camera-far-plane] to [0,1] then evaluate curve... make my LUT
            // Essentially we normalise the distance first, then interpret the curve to match that normalised distance.
            float dUVToValue = GetDistanceLightFarPlane() / (float)k_distanceLightCurveLUTResolution;
            for( int i = 0; i < k_distanceLightCurveLUTResolution; ++i )
            {
                float uv = i / ( k_distanceLightCurveLUTResolution - 1f );
                // Clamped because Alpha8 only stores values from 0 to 1.
                float distanceValue = Mathf.Clamp( m_distanceLightCurve.Evaluate( uv * k_distanceLightCurveLUTResolution * dUVToValue ), 0f, 1f );
                // The texel index is i, with uv = i / 511, so uv 0 fills texel 0 and uv 1 fills texel
                // 511.
                pixels[i] = new Color( distanceValue, distanceValue, distanceValue, distanceValue );
            }

            m_distanceFogCurveLUT.SetPixels( pixels );
            // Uploads the pixels; false skips updating mipmaps, since the texture was made without
            // any.
            m_distanceFogCurveLUT.Apply( false );

            // Track
            m_lastGeneratedDistanceLightCurve = new AnimationCurve( m_distanceLightCurve.keys ); 
        }

        /// <summary>
        /// Compares the working curve to the baked copy key by key: value, time and both tangents
        /// within Mathf.Approximately, and tangent mode exactly. A different key count or any
        /// differing key means a rebuild; a null working curve means none.
        /// </summary>
        bool DoesLUTRequireRegeneration()
        {
            // If we don't have a last generated curve, or any valid data, then yeah we need one...
            if( m_lastGeneratedDistanceLightCurve == null || m_lastGeneratedDistanceLightCurve.keys == null ) { return true; }

            if( m_distanceLightCurve == null || m_distanceLightCurve.keys == null ) { return false; }

            // Check key count
            if( m_lastGeneratedDistanceLightCurve.keys.Length != m_distanceLightCurve.keys.Length ) { return true; }

            for( int i = 0; i < m_distanceLightCurve.keys.Length; ++i )
            {
                var oldKey = m_lastGeneratedDistanceLightCurve.keys[i];
                var newKey = m_distanceLightCurve.keys[i];

                // Check key values
                if( !Mathf.Approximately( oldKey.value, newKey.value ) ||
                    !Mathf.Approximately( oldKey.inTangent, newKey.inTangent ) ||
                    !Mathf.Approximately( oldKey.outTangent, newKey.outTangent ) ||
                    !Mathf.Approximately( oldKey.time, newKey.time ) ||
                    oldKey.tangentMode != newKey.tangentMode )
                {
                    return true;
                }
            }

            return false;
        }

        float GetDistanceLightFarPlane()
        {
            // The far plane is the time of the curve's last key, so the default Linear(0, 0, 100,
            // 0) curve gives 100; a null curve gives 0.
            if( m_distanceLightCurve == null || m_distanceLightCurve.keys == null ) { return 0f; }
            var keyframe = m_distanceLightCurve.keys[m_distanceLightCurve.keys.Length - 1];

            return keyframe.time;
        }

        // Public Runtime functions

        public IEnumerator BlendDistanceLightCurve( AnimationCurve a_to, float a_duration )
        {
            AnimationCurve to = a_to;

            // A null target falls back to the default curve.
            if( to == null )
            {
                to = new AnimationCurve( m_defaultDistanceLightCurve.keys );
            }

            // A zero or negative duration swaps in the target at once, without blending.
            if( a_duration <= 0 )
            {
                m_distanceLightCurve = new AnimationCurve( to.keys );
                yield break;
            }

            float time = 0f;
            // Snapshot taken at the start, so each frame blends from fixed keys rather than from
            // keys already blended on earlier frames.
            AnimationCurve from = new AnimationCurve( m_distanceLightCurve.keys );

            while( time < a_duration )
            {
                float blendValue = time / a_duration;

                // Pairs keys by index across from's key count.
                for( int i = 0; i < from.keys.Length; ++i )
                {
                    var fromKey = from.keys[i];
                    var toKey = to.keys[i];

                    float value = Mathf.Lerp( fromKey.value, toKey.value, blendValue );
                    float timeKey = Mathf.Lerp( fromKey.time, toKey.time, blendValue );
                    float tanIn = Mathf.Lerp( fromKey.inTangent, toKey.inTangent, blendValue );
                    float tanOut = Mathf.Lerp( fromKey.outTangent, toKey.outTangent, blendValue );

                    // Writes the blended key back into the live curve, so while distance light is
                    // on, OnPreRender sees the changed keys and rebakes the LUT on that frame.
                    m_distanceLightCurve.MoveKey( i, new Keyframe( timeKey, value, tanIn, tanOut ) );
                }

                time += Time.deltaTime;

                yield return null;
            }
        }
    }
}
