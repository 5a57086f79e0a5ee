/*
 * Holds an AI creature's spawn context and display data. This covers the AIRef and AISpawner
 * passed to Init, a health bar slot, an indicator and a portrait texture. The portrait switches to
 * the Brimstone texture when the spawner's card has Brimstone rarity. Init must run first, because
 * IsBrimstone reads the spawner and is false without one. OnSpawned is called from an animation:
 * it re-reads every PuppetMaster muscle from the current model pose and can also refresh the
 * model's accessories.
 */
using RootMotion.Dynamics;
using UnityEngine;

public class AI : MonoBehaviour
{
	//------------------------------------------------------------------
	// nested types

	public enum HealthBarSize
	{
		None    = 0,
		Small   = 1,
		Medium  = 2,
		Large   = 3
	}

	//------------------------------------------------------------------
	// serialized fields

	[SerializeField]
	private HealthBarSize            m_healthBarSizeOverride;

	[SerializeField]
	private Texture                 mTexture;

	[SerializeField]
	private Texture                 m_brimstoneTexture;

	[SerializeField]
	private Indicator               m_indicator;

	[SerializeField]
	private bool                    m_updateModelAccessories;

	//------------------------------------------------------------------
	// private fields

	private AIRef           m_ref;
	private AISpawner       m_spawner;
	private HealthBar       m_healthBar;

	//------------------------------------------------------------------
	// properties

	public AIRef Ref
	{
		get { return m_ref; }
	}

	public AISpawner Spawner
	{
		get { return m_spawner; }
	}

	public HealthBarSize HealthBarSizeOverride
	{
		get { return m_healthBarSizeOverride; }
	}

	public HealthBar HealthBar
	{
		get { return m_healthBar; }
		set { m_healthBar = value; }
	}

	public Indicator Indicator
	{
		get { return m_indicator; }
	}

	public Texture PortraitIconTexture
	{
		get
		{
			// If we're a brimstone and we have a brimstone texture, return that
			if ( IsBrimstone
				 && m_brimstoneTexture != null )
			{
				return m_brimstoneTexture;
			}

			return mTexture;
		}
	}

	private bool IsBrimstone
	{
		// Null checks on spawner and card mean an uninitialised AI, or one spawned without a card,
		// counts as not Brimstone and shows the normal texture.
		get { return m_spawner != null && m_spawner.Card != null
			&& m_spawner.Card.Rarity == CardRarity.Brimstone; }
	}
	
	//------------------------------------------------------------------
	// public methods

	public void Init( AIRef a_ref, AISpawner a_spawner )
	{
		m_ref       = a_ref;
		m_spawner   = a_spawner;
		// Init always clears the health bar; it is assigned afterwards through the HealthBar
		// setter.
		m_healthBar = null;
	}
	
	//------------------------------------------------------------------
	// public methods (called by animations)

	public void OnSpawned()
	{
		var aiController = GetComponent<AIController>();
		if ( aiController != null )
		{
			var model = aiController.Model;
			if ( model != null )
			{
				var puppetMaster = model.PuppetMaster;
				// Muscles are read only once the PuppetMaster reports initiated; before that the
				// pose is left as it is.
				if ( puppetMaster != null
					 && puppetMaster.initiated )
				{
					// read current state of model pose into puppet master
					// to avoid beginning with wrong pose
					foreach ( Muscle muscle in puppetMaster.muscles )
					{
						muscle.Read();
					}
				}

				if ( m_updateModelAccessories )
				{
					model.UpdateAccessories( aiController );
				}
			}
		}
	}
}
