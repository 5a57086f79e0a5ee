/*
 * Spawns AI in three groups and reports completion once all of them are dead. Start spawns every
 * self and initial template at once, then a coroutine spawns from the base templates in a cycle
 * until the living spawned and initial AI reach m_goal, and only while at least one self AI lives.
 * Destroy handlers move AI between live and dead lists, restart the coroutine to refill the count,
 * and call Complete when the self, spawned and initial lists are all empty. Reanimation moves an
 * AI back to its live list and clears IsComplete.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AISpawnerGoal : AISpawner
{
    #region Fields
    [SerializeField]
    private Template[] m_initial;
    [SerializeField]
    private Template[] m_self;

    [SerializeField]
    private float m_delay;
    [SerializeField]
    private float m_interval;
    [SerializeField]
    private int m_goal;

    /// <summary>
    /// Next position in m_templates for the coroutine; it wraps to 0 after the last template, so
    /// spawning cycles through them in order.
    /// </summary>
    private int m_currentIndex;
    /// <summary>
    /// Set when the coroutine starts and cleared only when its loop ends, so it stays true if the
    /// coroutine is stopped midway; Reset relies on that.
    /// </summary>
    private bool m_isSpawning;

    /// <summary>
    /// Living AI spawned by the coroutine; together with m_initialAI this is what m_goal counts.
    /// </summary>
    private List<AI> m_ai = new List<AI>();
    private List<AI> m_deadAI = new List<AI>();

    private List<AI> m_initialAI = new List<AI>();
    private List<AI> m_deadInitialAI = new List<AI>();

    /// <summary>
    /// Living self AI; while this list is empty the coroutine spawns nothing.
    /// </summary>
    private List<AI> m_selfAI = new List<AI>();
    #endregion

    #region Properties
    public override IEnumerable<AI> AI { get { return m_ai; } }
    public Template[] Initial { get { return m_initial; } }
    public Template[] Self { get { return m_self; } }
    /// <summary>
    /// Yields base templates first, then initial, then self; Preload covers the same three groups.
    /// </summary>
    public override IEnumerable<Template> AllTemplates
    {
        get
        {
            foreach (Template template in base.AllTemplates)
                yield return template;

            foreach (Template template in m_initial)
                yield return template;

            foreach (Template template in m_self)
                yield return template;
        }
    }
    #endregion

    #region From MonoBehaviour
    void Start ()
    {
        // When the parent is destroyed, OnDestroyed removes the self AI and stops spawning.
        Destroyable parent = ObjectUtils.GetParent<Destroyable>(transform);
        if (parent != null)
            parent.OnDestroyed += OnDestroyed;

        for (int i = 0; i < m_self.Length; i++)
        {
            Template template = m_self[i];
            AI spawned = Spawn(template, false);
            Destroyable destroyable = spawned.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnSelfAIDestroyed;
            m_selfAI.Add(spawned);
        }

        for (int i = 0; i < m_initial.Length; i++)
        {
            Template template = m_initial[i];
            AI spawned = Spawn(template, false);
            Destroyable destroyable = spawned.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnInitialAIDestroyed;
            m_initialAI.Add(spawned);
        }

        StartCoroutine(Spawn());
	}

    public override void Preload()
    {
        base.Preload();
        Preload(m_initial);
        Preload(m_self);
    }

    public void Reset()
    {
        // Restarts the coroutine from its game-state wait and delay, but only if one was running
        // when it was stopped.
        StopAllCoroutines();
        if (m_isSpawning)
            StartCoroutine(Spawn());
    }
    #endregion

    private void OnDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        StopAllCoroutines();
        for (int i = 0; i < m_selfAI.Count; ++i)
        {
            // The handler is removed before Destroy so OnSelfAIDestroyed does not run for these
            // AI; the list is cleared as a whole afterwards.
            m_selfAI[i].GetComponent<Destroyable>().OnDestroyed -= OnSelfAIDestroyed;
            Destroy(m_selfAI[i].gameObject);
        }
        m_selfAI.Clear();

        // Self AI no longer count here, so completion needs only the spawned and initial AI to be
        // gone.
        if (m_ai.Count == 0 && m_initialAI.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnAIDestroyed;
        // Watching for reanimation lets the AI rejoin m_ai and count toward the goal again.
        a_destroyable.OnReanimated += OnAIReanimated;

        AI ai = a_destroyable.GetComponent<AI>();
        m_ai.Remove(ai);
        m_deadAI.Add(ai);

        // With no self AI left nothing more can spawn, so completion is checked; otherwise the
        // coroutine is restarted to refill the count toward m_goal.
        if (m_selfAI.Count == 0)
        {
            if (m_ai.Count == 0 && m_initialAI.Count == 0)
            {
                Complete(a_destroyable.gameObject, a_container);
            }
        }
        else if (!m_isSpawning)
        {
            StartCoroutine(Spawn()); 
        }
    }

    private void OnAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnAIDestroyed;
        a_destroyable.OnReanimated -= OnAIReanimated;

        AI ai = a_destroyable.GetComponent<AI>();
        m_ai.Add(ai);
        m_deadAI.Remove(ai);

        // A reanimated AI is alive again, so an earlier completion no longer holds.
        IsComplete = false;
    }

    private void OnInitialAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnInitialAIDestroyed;
        a_destroyable.OnReanimated += OnInitialAIReanimated;

        AI ai = a_destroyable.GetComponent<AI>();
        m_initialAI.Remove(ai);
        m_deadInitialAI.Add(ai);

        if (m_selfAI.Count == 0 && m_ai.Count == 0 && m_initialAI.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnInitialAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnInitialAIDestroyed;
        a_destroyable.OnReanimated -= OnInitialAIReanimated;

        AI ai = a_destroyable.GetComponent<AI>();
        m_initialAI.Add(ai);
        m_deadInitialAI.Remove(ai);

        IsComplete = false;
    }

    private void OnSelfAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnSelfAIDestroyed;
        m_selfAI.Remove(a_destroyable.GetComponent<AI>());

        if (m_selfAI.Count == 0 && m_ai.Count == 0 && m_initialAI.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private IEnumerator Spawn()
    {
        m_isSpawning = true;
        // Waits frame by frame until the active game state is level play, then waits m_delay,
        // before any spawning.
        GameState_Level_Play levelPlay = Game.Instance.ActiveGameState as GameState_Level_Play;
        while (levelPlay == null)
        {
            levelPlay = Game.Instance.ActiveGameState as GameState_Level_Play;
            yield return null;
        }
        yield return new WaitForSeconds(m_delay);

        // Example: with m_goal 4 and 1 living initial AI, spawning stops once 3 coroutine AI live.
        // An empty m_templates means nothing spawns.
        while (m_ai.Count + m_initialAI.Count < m_goal && m_currentIndex < m_templates.Length && m_selfAI.Count > 0)
        {
            Template template = m_templates[m_currentIndex++];
            AI spawned = Spawn(template, false);
            Destroyable destroyable = spawned.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnAIDestroyed;
            if (m_currentIndex >= m_templates.Length)
            {
                m_currentIndex = 0;
            }

            m_ai.Add(spawned);

            // Wait to spawn another one
            if (m_ai.Count + m_initialAI.Count < m_goal)
                yield return new WaitForSeconds(m_interval);
        }

        m_isSpawning = false;
    }
}
