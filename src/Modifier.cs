/*
 * Applies a set of combat effects to the Targetable of the controller it sits under, and reverts
 * them on Remove. Start waits until the level is in play, finds the controller, initialises the
 * effect set and applies the effects, storing the mask that Apply returns. Remove passes that mask
 * back when reverting. The effects come from the children of m_effects, or of this transform, and
 * the class answers the combat-effect queries for them.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;

public class Modifier : MonoBehaviour, ICombatEffectContainer
{
    [Serializable]
    public class Data<T> where T : Card, IModifierOwner
    {
        public ModifierRef Prefab;
        public T Card;

        /// <summary>
        /// Returns null when no prefab reference is set; otherwise resolves the prefab from its
        /// asset bundle.
        /// </summary>
        public Modifier Load()
        {
            if (Prefab == null)
                return null;

            return Prefab.ResolveModifierPrefab();
        }
    }

    [SerializeField] private Transform m_effects;
    [SerializeField] private EffectSet m_effectSet;

    private ModifierRef m_ref;
    private IModifierOwner m_owner;
    private Controller m_controller;

    /// <summary>
    /// Result of CombatEffect.Apply in Start, kept so that Remove reverts with the same value.
    /// </summary>
    private int m_effectMask;

    private CombatEffect[] m_cachedCombatEffects;

    public ModifierRef Ref { get { return m_ref; } }
    protected Controller Controller { get { return m_controller; } }
    protected Targetable Targetable { get { return m_controller.GetComponent<Targetable>(); } }

    /// <summary>
    /// Setting the owner also takes the owner's modifier reference.
    /// </summary>
    public IModifierOwner Owner
    {
        set
        {
            m_owner = value;
            m_ref = m_owner.Modifier;
        }
        get { return m_owner; }
    }

    private IEnumerator Start()
    {
        while (!(Game.Instance.ActiveGameState is GameState_Level_Play))
        {
            yield return null;
        }

        m_controller = transform.parent.GetParent<Controller>();

        if (m_effectSet != null)
            m_effectSet.Init();

        m_effectMask = CombatEffect.Apply(this, new CombatTarget(Targetable), transform);
    }

    public void Remove()
    {
        CombatEffect.Revert(this, new CombatTarget(Targetable), m_effectMask);
    }

    #region ICombatEffectContainer
    public Targetable Source { get { return Targetable; } }
    public Model Model { get { return Controller.Model; } }
    /// <summary>
    /// Falls back to the controller's effect set when none is set on this object.
    /// </summary>
    public EffectSet EffectSet { get { return m_effectSet != null ? m_effectSet : Controller.EffectSet; } }
    public CombatSourceInfo CombatSourceInfo { get { return null; } }

    public CombatCategory Category { get { return CombatCategory.None; } }
    public CombatStage Stage { get { return CombatStage.None; } }

    public bool IsBlockable { get { return false; } }
    public bool IsInterceptable { get { return false; } }
    public bool IgnoreBlock { get { return false; } }

    public CombatEffect[] CombatEffects
    {
        get
        {
            // Built once on first access, so effects added as children later are not included.
            if (m_cachedCombatEffects == null)
            {
                m_cachedCombatEffects = (m_effects != null ? m_effects : transform).GetChildren<CombatEffect>().ToArray();
            }
            return m_cachedCombatEffects;
        }
    }
    #endregion
}
