/*
 * Keeps a light dark until it is driven, registers it with LightingManager once that exists, and
 * changes its colour and intensity through Tween. Tween either sets the values at once or animates
 * them through a reused GoTween config. Every Tween call records its values as pending, even when
 * CanShow blocks it, so ApplyPending can replay the last request once showing is allowed.
 * ApplyDefaults forces a return to the configured defaults.
 */
using UnityEngine;
using System.Collections;
/// <summary>
/// A light whose intensity can be set by the card functionality
/// The card system sets a colour and intensity on this light
/// </summary>
[RequireComponent(typeof(Light))]
public class ManagedLight : MonoBehaviour {
	
	[SerializeField] private string m_lightIdentifier;
	[SerializeField] private Color m_defaultColour;
	[SerializeField] private float m_defaultIntensity;
	/// <summary>
	/// When set, Awake copies the light's scene colour and intensity as defaults before zeroing
	/// intensity.
	/// </summary>
	[SerializeField] private bool m_useStartingValueAsDefault;
	
	private Light m_light;

	[System.NonSerialized]
	public GoTween CachedTween;
	[System.NonSerialized]
	public GoTweenConfig CachedConfig;

	/// <summary>
	/// Values the light is set or tweening toward, updated only when Tween actually runs.
	/// </summary>
	private Color m_targetColour;
	private float m_targetIntensity;

	/// <summary>
	/// Last requested look, replayed by ApplyPending.
	/// </summary>
	private Color m_pendingColour;
	private float m_pendingIntensity;
	private float m_pendingDuration;
	private GoEaseType m_pendingEase;

	private bool m_registered;

	
	public Light Light
	{
		get
		{
			if( m_light == null )
			{
				m_light = GetComponent<Light>();
			}
			
			return m_light;
		}
	}
	
	public string Identifier { get { return m_lightIdentifier; } }
	public bool IsOn { get; set; }
	public virtual bool CanShow { get { return true; } }

	public Color TargetColour { get { return m_targetColour; } }
	public float TargetIntensity { get { return m_targetIntensity; } }
	
	protected virtual void Awake()
	{
		m_registered = false;
		
		if( m_useStartingValueAsDefault )
		{
			m_defaultColour = Light.color;
			m_defaultIntensity = Light.intensity;
		}
		
		Light.intensity = 0f;
	}

	protected virtual void OnDestroy()
    {
        LightingManager lightManager = LightingManager.Instance;
		
        if( lightManager )
        {
            lightManager.DeregisterLight( this );
        }
    }
	
	protected virtual void OnEnable()
	{
		if( !m_registered )
		{
			// DoRegister polls each frame until LightingManager.Instance exists; stopping first
			// keeps a second polling loop from starting if the object is re-enabled before
			// registration, and m_registered blocks re-registering afterwards.
			StopAllCoroutines();
			StartCoroutine( DoRegister() );
		}
	}
	
	IEnumerator DoRegister()
	{
		while( true )
		{
			if( LightingManager.Instance != null )
			{
				LightingManager.Instance.RegisterLight( this );
				m_registered = true;
				break;
			}
			
			yield return null;
		}
	}
	
	public void ApplyDefaults( float a_duration, GoEaseType a_easeType = GoEaseType.QuadInOut )
	{
		// Compares against the target rather than the live light, so a tween already heading to
		// defaults is not restarted.
		if( m_targetIntensity != m_defaultIntensity || m_targetColour != m_defaultColour )
		{
			// Forcing bypasses CanShow so a hidden light can still fade back; only properties
			// differing from the live light are tweened.
			Tween( a_duration, a_easeType, Light.intensity != m_defaultIntensity, m_defaultIntensity, Light.color != m_defaultColour, m_defaultColour, true );
		}
	}
	
	public void ApplyPending()
	{
		if( m_targetIntensity != m_pendingIntensity || m_targetColour != m_pendingColour )
		{
			Tween( m_pendingDuration, m_pendingEase, Light.intensity != m_pendingIntensity, m_pendingIntensity, Light.color != m_pendingColour, m_pendingColour );
		}
	}
	
	public void Tween( float a_duration, GoEaseType a_easeType, bool a_intensityChanged, float a_intensity, bool a_colourChanged, Color a_colour, bool a_force = false )
	{
		// A blocked call skips the tween but still records the pending values below.
		if( CanShow || a_force )
		{
			if( CachedTween != null )
			{
				// Replaces any running tween so two tweens don't fight over the light.
				CachedTween.destroy();
			}
			
			if( a_duration == 0 )
			{
				Light.intensity = a_intensity;
				Light.color = a_colour;
				m_targetIntensity = a_intensity;
				m_targetColour = a_colour;
			}
			else
			{
				if( CachedConfig == null )
				{
					CachedConfig = new GoTweenConfig();
				}
				
				// The config is reused between calls, so properties from the previous tween must
				// be cleared.
				CachedConfig.clearProperties();
				
				if( a_intensityChanged )
				{
					CachedConfig.addTweenProperty( new LightIntensityPropertyTween( a_intensity ) );
				}
				
				if( a_colourChanged )
				{
					CachedConfig.addTweenProperty( new LightColorTween( a_colour ) );
				}
				
				m_targetIntensity = a_intensity;
				m_targetColour = a_colour;
				
				CachedConfig.setEaseType( a_easeType );
				
				CachedTween = Go.to( Light, a_duration, CachedConfig );
			}
		}
		
		m_pendingColour = a_colour;
		m_pendingIntensity = a_intensity;
		m_pendingDuration = a_duration;
		m_pendingEase = a_easeType;
	}
	
	[ContextMenu( "Set Defaults" )]
	void Populate()
	{
		m_defaultIntensity = Light.intensity;
		m_defaultColour = Light.color;
		
		if( string.IsNullOrEmpty( m_lightIdentifier ) )
		{
			// For example, a light named Lamp under Room becomes Room_Lamp.
			m_lightIdentifier = transform.parent.name + "_" + name;
		}
	}
}
