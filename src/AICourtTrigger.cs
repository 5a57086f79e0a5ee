/*
 * Scene trigger that invokes the OnTriggered callback when a player-controlled Targetable enters
 * its collider. Awake stores it as the static Instance and OnDestroy clears it, so with several in
 * a scene the last one awoken is returned. A standard effect starts in Start. Setting IsActive to
 * true spawns an extra active effect and enables the collider; setting it to false stops that
 * effect and disables the collider. Stopped effects are detached and have their meshes hidden
 * rather than being destroyed.
 */
using Fentera.Modding;
using UnityEngine;

public class AICourtTrigger : MonoBehaviour
{
	//------------------------------------------------------------------
	// delegate types

	public delegate void CourtTriggerDelegate( AICourtTrigger a_trigger );

	//------------------------------------------------------------------
	// serialized fields

	[SerializeField]
	private Transform                   m_standardFXPrefab;

	[SerializeField]
	private Transform                   m_activeFXPrefab;

	//------------------------------------------------------------------
	// private data members	

	private static AICourtTrigger                       m_instance;

	private CourtTriggerDelegate	                    m_onTriggered;

	private Transform                                   m_standardFX;
	private Transform                                   m_activeFX;

	private bool                                        m_isActive;

	//------------------------------------------------------------------
	// accessors	

	public static AICourtTrigger Instance
	{
		get { return m_instance; }
	}

	public CourtTriggerDelegate OnTriggered
	{
		get { return m_onTriggered; }
		set { m_onTriggered = value; }
	}

	public bool IsActive
	{
		get { return m_isActive; }
		set
		{
			// Acts only on a change, so assigning the same value twice does not spawn a second
			// active effect.
			if ( value != m_isActive )
			{
				m_isActive = value;

				if ( m_isActive )
				{
					m_activeFX = StartFX( m_activeFXPrefab );
					GetComponent<Collider>().enabled = true;
				} else
				{
					StopFX( m_activeFX );
					GetComponent<Collider>().enabled = false;
				}
			}
		}
	}

	//------------------------------------------------------------------
	// MonoBehaviour overrides

	private void Awake()
	{
		m_instance = this;
	}

	private void Start()
	{
		m_standardFX = StartFX( m_standardFXPrefab );
	}

	private void OnDestroy()
	{
		StopFX( m_standardFX );
		StopFX( m_activeFX );

		m_instance = null;
	}

	private void OnTriggerEnter( Collider a_other )
	{
		Targetable targetable = TargetUtils.GetTargetable( a_other );

		// Only targets that also carry a PlayerController fire the callback; any other collider is
		// ignored.
		if ( targetable != null
			&& targetable.GetComponent<PlayerController>() != null )
		{
			if ( m_onTriggered != null )
			{
				m_onTriggered( this );
			}
		}
	}

	//------------------------------------------------------------------
	// private methods

	private Transform StartFX( Transform a_prefab )
	{
		return ObjectUtils.Instantiate( a_prefab, transform, true );
	}
	
	private void StopFX( Transform a_fx )
	{
		if ( a_fx
			 && a_fx.transform )
		{
			// Unparenting first means destroying this trigger's GameObject does not destroy the
			// effect along with it.
			a_fx.transform.parent = null;

			a_fx.Stop();

			// hide the effect's meshes as well
			var r = a_fx.GetComponentsInChildren<MeshRenderer>( true );

			foreach ( var mr in r )
			{
				mr.enabled = false;
			}

			a_fx = null;
		}
	}
}
