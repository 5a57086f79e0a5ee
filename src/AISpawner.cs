/*
 * Serves as the abstract base for Unity components that spawn AI units from a serialized array of
 * templates, each pairing a source transform with an AI reference. Create gets a spawner from the
 * level pool when one exists, falling back to instantiation, then stamps its team and card.
 * Subclasses preload template references and call the protected Spawn methods, which reuse pooled
 * AI or instantiate them, initialize them, notify related components and raise OnAISpawned.
 * Subclasses then call Complete to set the completion flag and raise OnAISpawnerCompleted.
 * ClaimShowcase moves a darkening light along with a unit until the level state lets play proceed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Assertions;
using System.Collections;

#pragma warning disable 0067

public abstract class AISpawner : MonoBehaviour, IValidatable
{
    #region Delegates
    /// <summary>
    /// Raised by Complete with this spawner and whatever final object and effect container the
    /// subclass passes in.
    /// </summary>
    public delegate void OnAISpawnerCompletedHandler(AISpawner a_aiSpawner, GameObject a_finalObject, ICombatEffectContainer a_finalEffectContainer);

    public delegate void OnAISpawnedHandler(AI a_ai);

    #endregion

    #region Fields

    [SerializeField]
    protected Template[] m_templates;

    public OnAISpawnerCompletedHandler OnAISpawnerCompleted;
    public OnAISpawnedHandler OnAISpawned;

    private bool m_complete;
    private AIRef m_specialRef;
    private TeamType m_team;
    private SpawnerCard m_card;
    /// <summary>
    /// Set to true whenever a non-null SpecialRef is assigned and never reset here, so clearing
    /// SpecialRef later leaves HasShowcase true.
    /// </summary>
    private bool m_hasShowcase;

    #endregion

    #region Abstract Properties

    /// <summary>
    /// Implemented by subclasses to expose the AI they track; this base class never reads it.
    /// </summary>
    public abstract IEnumerable<AI> AI { get; }

    #endregion

    #region Virtual Properties

    /// <summary>
    /// Gets the number of forces that belong to this spawner.
    /// </summary>
    public virtual int Count => m_templates.Length;

    public virtual IEnumerable<Template> AllTemplates => m_templates;

    #endregion

    #region Properties

    public Template[] Templates => m_templates;
    public bool IsComplete { get => m_complete; set => m_complete = value; }

    public AIRef SpecialRef
    {
        get => m_specialRef;
        set
        {
            m_specialRef = value;

            if (m_specialRef != null)
            {
                m_hasShowcase = true;
            }
        }
    }

    public bool HasShowcase => m_hasShowcase;
    public TeamType Team => m_team;
    public SpawnerCard Card => m_card;
    public bool Brimstone { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// In the pooled path the spawner is reparented, given the parent's layer, posed and activated,
    /// so a_parent must be non-null there. Team and card are assigned on both paths, which
    /// overwrites any values a pooled instance kept from its last use.
    /// </summary>
    public static AISpawner Create(AISpawner a_prefab, SpawnerCard a_card, TeamType a_team, Transform a_parent, Vector3 a_position, Quaternion a_rotation)
    {
        AISpawner aiSpawner = null;

        if (LevelPool.Instance != null)
        {
            aiSpawner = LevelPool.Instance.Get(a_prefab);

            if (aiSpawner != null)
            {
                ObjectUtils.SetParent(aiSpawner, a_parent);
                ObjectUtils.SetLayerRecursively(aiSpawner.gameObject, 0, a_parent.gameObject.layer);
                aiSpawner.transform.position = a_position;
                aiSpawner.transform.rotation = a_rotation;
                aiSpawner.gameObject.SetActive(true);
            }
        }

        // Reached when there is no level pool or the pool had no instance of this prefab.
        if (aiSpawner == null)
        {
            aiSpawner = ObjectUtils.Instantiate(a_prefab, a_parent, a_position, a_rotation, true);
        }

        aiSpawner.m_team = a_team;
        aiSpawner.m_card = a_card;

        return aiSpawner;
    }

    /// <summary>
    /// Preloads the AI for this spawner.
    /// </summary>
    public virtual void Preload()
    {
        Preload(m_templates);
    }

    /// <summary>
    /// Every template and its Ref must be non-null, because the loop dereferences both without
    /// checks.
    /// </summary>
    protected void Preload(Template[] a_templates)
    {
        foreach (Template template in a_templates)
        {
            template.Ref.Preload();
        }
    }

    protected void PreloadMultiple(params Template[] a_templates)
    {
        for (int i = 0; i < a_templates.Length; i++)
        {
            a_templates[i].Ref.Preload();
        }
    }

    protected void Complete(GameObject a_finalObject, ICombatEffectContainer a_finalEffectContainer)
    {
        m_complete = true;

        OnAISpawnerCompleted?.Invoke(this, a_finalObject, a_finalEffectContainer);
    }

    /// <summary>
    /// Takes its position and rotation from the template's Source, so Source must be assigned.
    /// </summary>
    protected AI Spawn(Template a_template, bool a_skipPool = false)
    {
        return Spawn(a_template, a_skipPool, a_template.Source.position, a_template.Source.rotation);
    }

    protected AI Spawn(Template a_template, bool a_skipPool, Vector3 a_position, Quaternion a_rotation)
    {
        AI aiPrefab = a_template.Ref.ResolveAIPrefab();

        AI ai = null;
        // Passing a_skipPool as true always forces a fresh instantiation, even when a pool exists.
        if (LevelPool.Instance != null && !a_skipPool)
        {
            ai = LevelPool.Instance.Get(aiPrefab);

            if (ai != null)
            {
                Transform aiTransform = ai.transform;
                // Detaches a pooled AI from its pool parent so the given position and rotation
                // apply in world space.
                aiTransform.parent = null;
                aiTransform.SetPositionAndRotation(a_position, a_rotation);
                ai.gameObject.SetActive(true);
            }
        }

        if (ai == null)
        {
            ai = Instantiate(aiPrefab, a_position, a_rotation);
        }

        // Init runs before OnSpawned so the AI already knows its reference and owning spawner when
        // its spawn logic runs.
        ai.Init(a_template.Ref, this);
        ai.OnSpawned();

        Companion companion = ai.GetComponent<Companion>();

        if (companion != null)
        {
            companion.OnSpawned();
        }

        Actor actor = ai.GetComponent<Actor>();

        if (actor != null)
        {
            actor.PostStimulus(new StimulusSpawn(null));
        }

        Targetable targetable = ai.GetComponent<Targetable>();

        if (targetable != null)
        {
            // Each spawned AI that has a Targetable component receives the team recorded by
            // Create.
            targetable.InitialTeam = m_team;
        }

        // Listeners are notified only after initialization and all component notifications have
        // finished.
        OnAISpawned?.Invoke(ai);

        return ai;
    }

    public void ClaimShowcase(AIRef a_aiRef, Transform a_actorTransform)
    {
        // Clears the special reference, but HasShowcase stays true as noted on its field.
        SpecialRef = null;

        Transform template = null;

        // The first template whose Ref matches wins. With no match, no tracking coroutine is
        // started.
        for (int i = 0; i < m_templates.Length; i++)
        {
            if (m_templates[i].Ref == a_aiRef)
            {
                template = m_templates[i].Source;
                break;
            }
        }

        if (template == null)
        {
            return;
        }

        StartCoroutine(TransformTrackUnit(template, a_actorTransform));
    }

    private IEnumerator TransformTrackUnit(Transform a_transform, Transform a_unit)
    {
        Fentera.PostProcess.WorldDarkenLight darkenLight = a_transform.GetComponentInChildren<Fentera.PostProcess.WorldDarkenLight>();
        GameState_Level_In gameState = Game.Instance.ActiveGameState as GameState_Level_In;

        // When the active state is not a level-in state or the source has no darkening light, the
        // coroutine ends at once.
        if (gameState != null && darkenLight != null)
        {
            // Moves the light to the unit's position once per frame until the game state reports
            // that it can proceed.
            while (!gameState.CanProceed)
            {
                darkenLight.transform.position = a_unit.position;
                yield return null;
            }
        }
    }

    #endregion

    #region IValidatable

    public IEnumerable<IValidatable> Validatables
    {
        get
        {
            for (int i = 0; i < Templates.Length; i++)
            {
                Template template = Templates[i];

                yield return template;
            }
        }
    }

    /// <summary>
    /// Checks only for null entries; each template's own checks are reached through Validatables.
    /// </summary>
    public void Validate(Object a_context, System.Action<Object, string> a_failCallback)
    {
        for (int i = 0; i < Templates.Length; i++)
        {
            Template template = Templates[i];
            if (template == null)
            {
                string str = "AISpawner has a null template";
                a_failCallback(a_context, str);
            }
        }
    }

    #endregion

    [System.Serializable]
    public class Template : IValidatable
    {
        #region Fields

        public Transform Source;

        [SerializeField]
        private AIRefLink m_refLink = new AIRefLink();

        #endregion

        #region Properties

        /// <summary>
        /// The link is resolved again on every access rather than cached.
        /// </summary>
        public AIRef Ref => m_refLink.Resolve();

        #endregion

        #region IValidatable

        public IEnumerable<IValidatable> Validatables
        {
            get
            {
                IValidatable test = Ref;
                yield return test;
            }
        }

        /// <summary>
        /// Both checks run independently, so one template can report two failures.
        /// </summary>
        public void Validate(Object a_context, System.Action<Object, string> a_failCallback)
        {
            AIRef aiRef = Ref;
            if (aiRef == null)
            {
                string str = "AISpawner.Template is missing an AIRef";
                a_failCallback(a_context, str);
            }

            if (Source == null)
            {
                string str = "AISpawner.Template is missing a Source";
                a_failCallback(a_context, str);
            }
        }

        #endregion
    }
}
