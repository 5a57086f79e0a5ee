/*
 * Spawns every necromancer at start and completes once all of them are destroyed. A reanimated
 * necromancer rejoins the live list and clears IsComplete. Minions are spawned only when
 * SpawnMinions is first called, and they play no part in completion. Count always reports 1,
 * whatever the number of templates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawnerNecromancer : AISpawner
{
    [SerializeField]
    private AISpawner.Template[] m_necromancers;
    [SerializeField]
    private AISpawner.Template[] m_minions;

    /// <summary>
    /// Stays null until SpawnMinions runs. Null is the sign that minions have not yet been spawned.
    /// </summary>
    private List<AI> m_spawnedMinions;

    private List<AI> m_ai = new List<AI>();

    public override int Count { get { return 1; } }

    public override IEnumerable<AI> AI
    {
        get { return m_ai; }
    }

    private void Start()
    {
        for (int i = 0; i < m_necromancers.Length; ++i)
        {
            AISpawner.Template template = m_necromancers[i];
            AI ai = Spawn(template, false);
            Destroyable destroyable = ai.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnNecromancerAIDestroyed;
            // The reanimate handler is attached at spawn and detached inside
            // OnNecromancerAIReanimated.
            destroyable.OnReanimated += OnNecromancerAIReanimated;
            m_ai.Add(ai);
        }
    }

    public override void Preload()
    {
        base.Preload();

        Preload(m_necromancers);
        Preload(m_minions);
    }


    private void OnNecromancerAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnNecromancerAIDestroyed;
        m_ai.Remove(a_destroyable.GetComponent<AI>());

        if (m_ai.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnNecromancerAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnNecromancerAIDestroyed;
        a_destroyable.OnReanimated -= OnNecromancerAIReanimated;

        AI reanimatedAI = a_destroyable.GetComponent<AI>();

        m_ai.Add(reanimatedAI);

        // Reopens an encounter that Complete had already closed.
        IsComplete = false;
    }

    public override IEnumerable<AISpawner.Template> AllTemplates
    {
        get
        {
            foreach (AISpawner.Template template in m_necromancers)
            {
                yield return template;
            }

            foreach (AISpawner.Template template in m_minions)
            {
                yield return template;
            }
        }
    }

    public List<AI> SpawnMinions()
    {
        // Minions spawn only on the first call. Later calls return the same cached list, including
        // any minions since destroyed.
        if (m_spawnedMinions == null)
        {
            m_spawnedMinions = new List<AI>();

            for (int j = 0; j < m_minions.Length; ++j)
            {
                m_spawnedMinions.Add(Spawn(m_minions[j], false));
            }
        }
        return m_spawnedMinions;
    }
}
