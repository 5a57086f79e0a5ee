/*
 * Tracks an object's health and sends every change through optional modifier delegates and
 * notification delegates. ApplyDamage, ApplyHeal and ApplyMaxHealthChange clamp health between
 * MinHealth and the cached max, report the amount actually applied, and call Die when health ends
 * at or below zero. ForceKill skips those checks and dies directly. Start caches the max and fills
 * health if nothing set it, and Update recomputes the max each frame while keeping the health
 * ratio. Die raises per-object and static events, tells the source's Controller, spawns a prefab,
 * then either hands death to an Actor or toggles the configured transforms.
 */
using UnityEngine;

/// <summary>
/// Destroyable - used to manage the health of an object
/// </summary>
public class Destroyable : MonoBehaviour
{
    /// <summary>
    /// Spawned at this object's position and rotation when Die runs, without a parent; when null,
    /// nothing is spawned.
    /// </summary>
    [SerializeField]
    private Transform m_onDestroyPrefab;

    /// <summary>
    /// Switched on by OnActorDie and off again by OnActorResurrect. A null entry throws when either
    /// method loops over the array.
    /// </summary>
    [SerializeField]
    private Transform[] m_onDestroyActivate;

    /// <summary>
    /// Mirror of m_onDestroyActivate: switched off by OnActorDie and back on by OnActorResurrect.
    /// </summary>
    [SerializeField]
    private Transform[] m_onDestroyDeactivate;

    [SerializeField]
    private bool m_hideModelOnDestroy;

    /// <summary>
    /// Applies only to kill damage in ApplyDamage, before m_additionalKillDamage is added. For
    /// example, Amount 50 with multiplier 2 and additional 10 becomes 110.
    /// </summary>
    [SerializeField]
    private float m_killDamageMultiplier = 1.0f;

    /// <summary>
    /// Each value is a distinct bit (1, 2, 4), so the values do not overlap if combined.
    /// </summary>
    public enum DamageType
    {
        Default     = 1 << 0,
        Fire        = 1 << 1,
        Ice         = 1 << 2,
    }

    public delegate void DamageAmountDelegate(Destroyable a_destroyable, Damage a_damage, bool a_kill);
    public delegate void DamageDelegate(Destroyable a_destroyable, Damage a_damage);
    public delegate void DestroyDelegate(Destroyable a_destroyable, ICombatEffectContainer a_container);
    public delegate void HealAmountDelegate(Destroyable a_destroyable, Heal a_heal, bool a_modified);
    public delegate void HealDelegate(Destroyable a_destroyable, Heal a_heal);
    public delegate void HealthChangeDelegate(Destroyable a_destroyable, float a_delta);
    public delegate void MaxHealthChangeDelegate(Destroyable a_destroyable);
    public delegate void ReanimateDelegate(Destroyable a_destroyable);

    /// <summary>
    /// Static events are shared by every Destroyable for game-wide listeners, while the private
    /// delegates below serve listeners of a single object.
    /// </summary>
    public static DestroyDelegate OnDestroyableDestroyed;
    public static DamageAmountDelegate OnDestroyableDamaged;
    public static HealAmountDelegate OnDestroyableHealed;
    /// <summary>
    /// Raised in place of OnDestroyableDamaged when damage reaches an invulnerable or already dead
    /// object, and then nothing else in ApplyDamage runs.
    /// </summary>
    public static DamageAmountDelegate OnDestroyableDamageIgnored;

    /// <summary>
    /// Takes the amount by reference, so each subscriber of a multicast delegate sees the value
    /// left by the one before it.
    /// </summary>
    public delegate void ModifyDamageDelegate(ref float a_damage);
    private ModifyDamageDelegate m_modifyDamage;

    public delegate void ModifyHealDelegate(ref float a_heal);
    private ModifyHealDelegate m_modifyHeal;

    /// <summary>
    /// Used only by CalculateMaxHealth, which passes the base MaxHealth in and keeps whatever value
    /// the subscribers leave.
    /// </summary>
    public delegate void ModifyHealthDelegate(Destroyable a_destroyable, ref float a_health);
    private ModifyHealthDelegate m_modifyMaxHealth;
    private DamageDelegate m_onDamaged;
    private DamageDelegate m_onDamageAttempted;
    private HealDelegate m_onHealed;
    private HealthChangeDelegate m_onHealthChanged;
    private MaxHealthChangeDelegate m_onMaxHealthChanged;
    private DestroyDelegate m_onDestroyed;
    private ReanimateDelegate m_onReanimated;

    public ModifyDamageDelegate ModifyDamage { get { return m_modifyDamage; } set { m_modifyDamage = value; } }
    public ModifyHealDelegate ModifyHeal { get { return m_modifyHeal; } set { m_modifyHeal = value; } }
    public ModifyHealthDelegate ModifyMaxHealth { get { return m_modifyMaxHealth; } set { m_modifyMaxHealth = value; } }
    public DamageDelegate OnDamaged { get { return m_onDamaged; } set { m_onDamaged = value; } }
    public DamageDelegate OnDamageAttempted { get { return m_onDamageAttempted; } set { m_onDamageAttempted = value; } }
    public HealDelegate OnHealed { get { return m_onHealed; } set { m_onHealed = value; } }
    public HealthChangeDelegate OnHealthChanged { get { return m_onHealthChanged; } set { m_onHealthChanged = value; } }
    public MaxHealthChangeDelegate OnMaxHealthChanged { get { return m_onMaxHealthChanged; } set { m_onMaxHealthChanged = value; } }
    public DestroyDelegate OnDestroyed { get { return m_onDestroyed; } set { m_onDestroyed = value; } }
    public ReanimateDelegate OnReanimated { get { return m_onReanimated; } set { m_onReanimated = value; } }
    /// <summary>
    /// ApplyDamage ignores damage while this is above zero. Because it is an int, it can be used as
    /// a count rather than a flag.
    /// </summary>
    public int Invulnerable;
    public int DebugMenuInvulnerable;
    public int TakeMinDamage;
    /// <summary>
    /// The private Reanimate returns early when this is negative.
    /// </summary>
    public int CanReanimate { get; set; }

    /// <summary>
    /// The setter raises m_onHealthChanged with the signed change on every assignment, even a zero
    /// change. For example, going from 80 to 50 reports -30.
    /// </summary>
    public float CurrentHealth
    {
        get
        {
            return m_currentHealth;
        }
        set
        {
            float previousValue = m_currentHealth;
            m_currentHealth = value;

            if (m_onHealthChanged != null)
            {
                m_onHealthChanged(this, m_currentHealth - previousValue);
            }
        }
    }

    private float m_currentHealth;

    public float CurrentMaxHealth { get { return m_maxHealth; } }

    /// <summary>
    /// Cached max that all clamps use. Start, Update and ApplyMaxHealthChange set it, so it can lag
    /// behind MaxHealth or the modifiers until one of them runs.
    /// </summary>
    private float m_maxHealth;

    /// <summary>
    /// Negative health counts as 0, and a max of 0 gives 0 instead of dividing. For example, health
    /// 30 and max 120 give 0.25. The setter multiplies by the cached max, so it raises
    /// OnHealthChanged.
    /// </summary>
    public float HealthRatio
    {
        get
        {
            return m_maxHealth > 0 ? Mathf.Max(0.0f, m_currentHealth) / m_maxHealth : 0;
        }

        set
        {
            CurrentHealth = m_maxHealth * value;
        }
    }

    public bool IsDead
    {
        get
        {
            // An object is never dead before Start, so damage and heals are accepted at zero
            // health until then.
            return m_started && m_currentHealth <= 0.0f;
        }
    }

    /// <summary>
    /// These are base values. CalculateMaxHealth runs ModifyMaxHealth on top of MaxHealth, while
    /// MinHealth is the lower bound used directly in every clamp.
    /// </summary>
    public ModifiableFloat MaxHealth = 100.0f;
    public ModifiableFloat MinHealth = 0.0f;

    public DamageType LastDamageTypeApplied
    {
        get
        {
            return m_lastDamageTypeApplied;
        }

        private set
        {
            m_lastDamageTypeApplied = value;
        }
    }

    public bool ForceKilled { get { return m_forceKilled; } }
    /// <summary>
    /// Write-only. It is added after m_killDamageMultiplier to kill damage in ApplyDamage.
    /// </summary>
    public float AdditionalKillDamage { set { m_additionalKillDamage = value; } }
    private bool m_started;
    private bool m_forceKilled;
    private float m_additionalKillDamage;
    private DamageType m_lastDamageTypeApplied;

    /// <summary>
    /// Start is called once before the first execution
    /// </summary>
    private void Start()
    {
        // The max is cached first so the HealthRatio assignment below scales against it. A health
        // of exactly zero is treated as unset, so a value assigned before Start is kept.
        m_maxHealth = MaxHealth;

        if (m_currentHealth == 0)
        {
            HealthRatio = 1.0f;
        }

        m_started = true;
    }

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update()
    {
        // When the computed max changes, the ratio is read before m_maxHealth is replaced, so
        // health keeps its proportion. For example, 50 of 100 becomes 100 of 200. Swapping the two
        // steps would compute the ratio against the new max.
        float currentMaxHealth = CalculateMaxHealth();

        if (currentMaxHealth != m_maxHealth)
        {
            float currentHealthRatio = HealthRatio;
            m_maxHealth = currentMaxHealth;
            HealthRatio = currentHealthRatio;
        }
    }

    /// <summary>
    /// Both parameters are ignored. Health is copied from the player unless ForceKill ran, so a
    /// force-killed object stays at zero.
    /// </summary>
    public void UpdateHealthFromPlayer( StatModification a_mod, float a_diff )
    {
        if (!m_forceKilled)
        {
            CurrentHealth = Player.Instance.Health.Get();
        }
    }

    public float CalculateMaxHealth()
    {
        // Starts from the base MaxHealth on every call, so modifiers never stack across frames.
        float result = (float) MaxHealth;

        if (m_modifyMaxHealth != null)
        {
            m_modifyMaxHealth(this, ref result);
        }

        return result;
    }

    /// <summary>
    /// A value type, so ApplyDamage changes its own copy and the caller's struct keeps the
    /// requested amount.
    /// </summary>
    public struct Damage
    {
        public ICombatEffectContainer Container;
        public DamageType DamageType;
        public float Amount;
        public bool Shielded;
        public bool Critical;
    }
    // Internal wrapper to the actual damage logic
    public void ApplyDamage( Damage a_damage, bool kill = false )
    {
        // Notify anyone that wants to know, before damage is applied
        if ( m_onDamageAttempted != null && !IsDead )
        {
            // Raised before the invulnerability check, so listeners also see attempts that are
            // then ignored, but not attempts on dead objects.
            m_onDamageAttempted(this, a_damage );
        }

        if (Invulnerable > 0 || IsDead)
        {
            if (OnDestroyableDamageIgnored != null)
            {
                OnDestroyableDamageIgnored(this, a_damage, kill);
            }

            return;
        }
        // Kill damage is an automatic failsafe - it skips the damage modifiers, so modifications don't prevent
        // it from dying.
        if (kill)
        {
            // Example: Amount 40, multiplier 1, additional 0 stays 40, and ModifyDamage never sees
            // it.
            a_damage.Amount = a_damage.Amount * m_killDamageMultiplier + m_additionalKillDamage;
        }
        // If normal damage, we ask modifiers for changes
        else
        {
            if (m_modifyDamage != null)
            {
                // A modifier may reduce, raise or negate the amount. The clamp below keeps the
                // result between MinHealth and the max.
                m_modifyDamage(ref a_damage.Amount);
            }
        }

        // Notify destroyable damage anywhere in the game
        if ( OnDestroyableDamaged != null )
        {
            // The global event receives the amount after modifiers but before clamping, which can
            // be more than the health actually lost.
            OnDestroyableDamaged(this, a_damage, kill );
        }

        // Deal damage
        float previousHealth = m_currentHealth;
        // Example: health 30, damage 50, MinHealth 0 gives health 0 and an applied Amount of 30.
        // If MinHealth is above zero, damage alone cannot bring health to zero.
        CurrentHealth = Mathf.Clamp(m_currentHealth - a_damage.Amount, MinHealth, m_maxHealth);

        // Use the final applied amount to determine how much damage was done
        a_damage.Amount = previousHealth - m_currentHealth;

        // Cache the last damage type applied
        LastDamageTypeApplied = a_damage.DamageType;

        // Notify anyone that wants to know the damage was applied
        if (m_onDamaged != null)
        {
            // Per-object listeners get the applied amount, unlike the global event above.
            m_onDamaged(this, a_damage);
        }

        // Notify the source of the increased threat level
        if ( a_damage.Container != null && a_damage.Container.Source != null )
        {
            // The damage source's Controller is told about the hit, if the source has one.
            Controller damagedController = a_damage.Container.Source.GetComponent<Controller>();

            if (damagedController != null)
            {
                damagedController.Damaged(a_damage, this);
            }
        }

        // Kill if we hit 0 health
        if (m_currentHealth <= 0.0f)
        {
            // Once Start has run, IsDead then blocks further damage, so later hits do not repeat
            // Die.
            Die(a_damage.Container);
        }
    }

    public struct Heal
    {
        public ICombatEffectContainer Container;
        public float Amount;
    }
    // This one is for special cases. Don't use it unless you need to bypass all modifiers
    public void ApplyHealNoModifiers( Heal a_heal )
    {
        // Skips ModifyHeal, the global heal event and the death check. m_onHealed receives the
        // requested amount, not the clamped one.
        if (IsDead) return;

        CurrentHealth = Mathf.Clamp(m_currentHealth + a_heal.Amount, MinHealth, m_maxHealth);

        if ( m_onHealed != null )
        {
            m_onHealed(this, a_heal);
        }
    }

    // Internal wrapper to the actual healing logic
    public void ApplyHeal( Heal a_heal )
    {
        if (IsDead) return;

        // Check for modifiers
        float initialHealAmount = a_heal.Amount;

        if ( m_modifyHeal != null )
        {
            // A modifier can change the sign, so a heal may lower health.
            m_modifyHeal(ref a_heal.Amount);
        }

        // Exact float comparison: a modifier that leaves the value unchanged counts as no
        // modification.
        bool modifierDetected = initialHealAmount != a_heal.Amount;

        // Cache previous health before applying heal
        float previousHealth = m_currentHealth;

        // Apply the heal
        CurrentHealth = Mathf.Clamp(m_currentHealth + a_heal.Amount, MinHealth, m_maxHealth);

        // Use the final applied amount to determine how much heal was done
        a_heal.Amount = m_currentHealth - previousHealth;

        // Notify destroyable heal anywhere in the game
        if (OnDestroyableHealed != null && a_heal.Amount > 0.0f)
        {
            // Only raised for a positive applied amount, so a heal at full health is silent here.
            OnDestroyableHealed(this, a_heal, modifierDetected );
        }

        // Notify anyone that wants to know the heal was applied
        if ( m_onHealed != null )
        {
            // Raised even when nothing was healed, with the applied amount.
            m_onHealed(this, a_heal);
        }

        // Kill if we hit 0 health
        if (m_currentHealth <= 0.0f)
        {
            // Reachable when a modifier made the heal negative.
            Die(a_heal.Container);
        }
    }

    // Changes the max health and heals by any increase
    public void ApplyMaxHealthChange(Heal a_heal)
    {
        // Changes the base MaxHealth permanently. Increases also heal by the same amount, while
        // decreases only clamp. For example, 80 of 100 with +20 gives 100 of 120, and with -30
        // gives 70 of 70.
        if (IsDead) return;

        float amount = a_heal.Amount;
        MaxHealth = MaxHealth + amount;
        // This skips ModifyMaxHealth, so the next Update may recompute a different max and rescale
        // health by ratio.
        m_maxHealth = this.MaxHealth;
        CurrentHealth = Mathf.Clamp(m_currentHealth + (amount > 0 ? amount : 0), this.MinHealth, m_maxHealth);

        if (m_onMaxHealthChanged != null)
        {
            m_onMaxHealthChanged(this);
        }

        // Kill if we hit 0 health
        if (m_currentHealth <= 0.0f)
        {
            Die(a_heal.Container);
        }
    }

    // Kills the objects outright
    public void ForceKill( ICombatEffectContainer a_container )
    {
        // No invulnerability or IsDead check applies. Health is set before the flag, and
        // m_forceKilled keeps UpdateHealthFromPlayer from restoring health afterwards.
        CurrentHealth = 0.0f;
        m_forceKilled = true;
        
        Damage damageContainer = new Damage
        {
            Container = a_container,
            Amount = m_currentHealth
        };
        
        if (m_onDamaged != null)
        {
            m_onDamaged(this, damageContainer );
        }

        // Notify the source of the increased threat level
        if ( a_container != null && a_container.Source != null )
        {
            Controller damagedController = a_container.Source.GetComponent<Controller>();

            if (damagedController != null)
            {
                damagedController.Damaged(damageContainer, this);
            }
        }

        // Die runs unconditionally, so force-killing a dead object raises the death events again.
        Die(a_container);
    }

    // Hides the object
    public void OnActorDie()
    {
        // Activate all activate variables
        foreach (Transform activateTransform in m_onDestroyActivate)
        {
            activateTransform.gameObject.SetActive(true);
        }

        // Deactivate all deactivate variables
        foreach (Transform deactivateTransform in m_onDestroyDeactivate)
        {
            deactivateTransform.gameObject.SetActive(false);
        }
    }

    // Shows the object
    public void OnActorResurrect()
    {
        // Deactivate all activate variables
        foreach (Transform activateTransform in m_onDestroyActivate)
        {
            activateTransform.gameObject.SetActive(false);
        }

        // Activate all deactivate variables
        foreach (Transform deactivateTransform in m_onDestroyDeactivate)
        {
            deactivateTransform.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Unity's Invoke finds the method by name and targets the private parameterless Reanimate. A
    /// delay of zero or less runs it immediately. CancelReanimate cancels every pending call by the
    /// same name.
    /// </summary>
    public void Reanimate( float a_delay )
    {
        if (a_delay > 0)
        {
            Invoke("Reanimate", a_delay);
        }
        else
        {
            Reanimate();
        }
    }

    public void CancelReanimate()
    {
        this.CancelInvoke("Reanimate");
    }

    /// <summary>
    /// Only raises m_onReanimated. It does not change health, Actor state or the reanimation
    /// guards.
    /// </summary>
    public void ManualReanimate()
    {
        if (m_onReanimated != null)
        {
            m_onReanimated(this);
        }
    }

    // Cleanup the object
    private void Die(ICombatEffectContainer a_container)
    {
        // Notify anyone that wants to know
        if (m_onDestroyed != null)
        {
            // Order: object listeners, global listeners, the killer's Controller, the prefab, then
            // the Actor or transform toggles.
            m_onDestroyed(this, a_container);
        }

        // Notify the destroyable occured anywhere in the game
        if (OnDestroyableDestroyed != null)
        {
            OnDestroyableDestroyed(this, a_container );
        }

        // Notify the source of the kill
        if ( a_container != null && a_container.Source != null )
        {
            Controller controllerKilled = a_container.Source.GetComponent<Controller>();

            if (controllerKilled != null)
            {
                controllerKilled.Killed(a_container, this);
            }
        }

        // Instantiate the on destroy prefab
        if (m_onDestroyPrefab != null)
        {
            Instantiate(m_onDestroyPrefab, transform.position, transform.rotation);
        }

        // Actor handling on death
        Actor actor = GetComponent<Actor>();
        if ( actor != null )
        {
            // With an Actor present, the transform toggling in OnActorDie is not called here.
            actor.PostStimulus( new StimulusDeath() );
        }
        else
        {
            OnActorDie();
        }
    }

    private void Reanimate()
    {
        // Reanimation is skipped when CanReanimate is negative, the encounter is complete, the
        // game is not in level play or pause, or the object has an AI with no Spawner.
        if ( CanReanimate < 0 || CombatEncounter.Instance.IsComplete ) return;

        GameState state = Game.Instance.ActiveGameState;
        if ( state is GameState_Level_Play == false && state is GameState_Level_Pause == false ) 
        {
            return;
        }

        AI ai = GetComponent<AI>();
        if ( ai != null && ai.Spawner == null)
        {
            return;
        }

        // Actor handling on Reanimate
        Actor actor = GetComponent<Actor>();
        if ( actor != null )
        {
            ActionDead actionDead = actor.GetRunningAction<ActionDead>();
            if (actionDead != null)
            {
                // The dead action is reanimated only if it has no ragdoll or its ragdoll is
                // active. Health is not restored here.
                if ( actionDead.Ragdoll == null || actionDead.IsRagdollActive )
                {
                    actionDead.Reanimate();
                    if ( m_onReanimated != null )
                    {
                        m_onReanimated(this);
                    }
                }
            }
        }
    }
}
