/*
 * Applies a set of combat effects to the parent object once, at Start. The component is its own
 * ICombatEffectContainer, with a fixed profile: no category, DoNotExecute stage, not blockable or
 * interceptable. When m_onlyApplyIfBrimstone is set, nothing is applied unless the parent's AI
 * spawner is flagged Brimstone. Start first resolves the parent's Model and initialises the
 * EffectSet. It then calls CombatEffect.Apply with the parent's Targetable as both source and
 * target.
 */
using RootMotion.Dynamics;
using System.Linq;
using UnityEngine;

public class AIAttributes : MonoBehaviour, ICombatEffectContainer
{
	//------------------------------------------------------------------
	// serialized fields

	[SerializeField]
	private Transform       m_effects;

	[SerializeField]
	private EffectSet       m_effectSet;

	[SerializeField]
	private bool			m_onlyApplyIfBrimstone;

	//------------------------------------------------------------------
	// private data members
	
	private Model                       m_model;

	private CombatEffect[]              m_cachedCombatEffects;

	//------------------------------------------------------------------
	// accessors

	private Targetable Targetable
	{
		// Looked up on every access rather than cached; the object must have a parent.
		get { return transform.parent.GetComponent<Targetable>(); }
	}

	public bool ApplyIfBrimstone { get { return m_onlyApplyIfBrimstone; } }
	
	//------------------------------------------------------------------
	// MonoBehaviour overrides

	private void Start()
	{
		if ( m_onlyApplyIfBrimstone )
		{
			// A parent without an AI also skips application, so Brimstone-only mode never applies
			// effects without one.
			var ai = transform.parent.GetComponent<AI>();

			if ( ai != null )
			{
				if ( !ai.Spawner.Brimstone )
				{
					return;
				}
			} else
			{
				return;
			}
		}

		m_model = ModelUtils.GetModel( transform.parent );

		if ( m_effectSet != null )
		{
			m_effectSet.Init();
		}
		
		CombatEffect.Apply( this, new CombatTarget( Targetable ), transform );
	}

	//------------------------------------------------------------------
	// ICombatEffectContainer implementation
	//------------------------------------------------------------------
	// properties

	public Targetable Source
	{
		get { return Targetable; }
	}

	public Model Model
	{
		get { return m_model; }
	}

	public EffectSet EffectSet
	{
		get { return m_effectSet; }
	}

	public CombatSourceInfo CombatSourceInfo
	{
		get { return null; }
	}

	public CombatCategory Category
	{
		get { return CombatCategory.None; }
	}

	public CombatStage Stage
	{
		get { return CombatStage.DoNotExecute; }
	}

	public bool IsBlockable
	{
		get { return false; }
	}

	public bool IsInterceptable
	{
		get { return false; }
	}

	public bool IgnoreBlock
	{
		get { return false; }
	}

	public CombatEffect[] CombatEffects
	{
		get
		{
			// cache CombatEffects in a field (for performance)
			if ( m_cachedCombatEffects == null )
			{
				// Collects CombatEffect children of m_effects, or of this transform when m_effects
				// is unset. This happens on first access only, so children added later are not
				// seen.
				m_cachedCombatEffects = ( m_effects != null ? m_effects : transform ).GetChildren<CombatEffect>().ToArray();
			}

			return m_cachedCombatEffects;
		}
	}
}
