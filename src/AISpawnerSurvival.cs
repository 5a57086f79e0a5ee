/*
 * Keeps up to m_goal enemies alive for m_duration seconds, cycling through the templates. While
 * spawning is active, each death restarts the spawn coroutine if it is idle. After StopSpawning,
 * the encounter completes once the live list is empty, passing along the last destroyed object and
 * container. m_isSpawning keeps a second coroutine from starting while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawnerSurvival : AISpawner
{
    [SerializeField]
    private float m_duration;
    [SerializeField]
    private float m_delay;
    [SerializeField]
    private float m_interval;
    [SerializeField]
    private int m_goal;

    /// <summary>
    /// Persists across coroutine runs, so a restarted spawn continues the template rotation.
    /// </summary>
    private int m_currentIndex = 0; //keep track of which enemy to spawn next

    private bool m_isSpawning;
    private bool m_spawningStopped;

    private List<AI> m_ai = new List<AI>();
    private List<AI> m_deadAI = new List<AI>();

    /// <summary>
    /// Remembered so StopSpawning can call Complete when the last enemy died before time ran out.
    /// </summary>
    private GameObject m_lastDestroyedObject;
    private ICombatEffectContainer m_lastDestroyedContainer;

    public override IEnumerable<AI> AI
    {
        get { return m_ai; }
    }

    private void Start()
    {
        StartCoroutine(Spawn());
        // Invoked by method name, so renaming StopSpawning would leave it uncalled.
        Invoke("StopSpawning", m_duration);
    }

    private void StopSpawning()
    {
        m_spawningStopped = true;

        // If nothing has ever been destroyed, this does not complete the encounter even when no AI
        // is alive.
        if (m_ai.Count == 0 && m_lastDestroyedObject != null)
        {
            Complete(m_lastDestroyedObject, m_lastDestroyedContainer);
        }
    }

    private void OnAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnAIDestroyed;
        a_destroyable.OnReanimated += OnAIReanimated;

        AI destroyedAI = a_destroyable.GetComponent<AI>();
        m_ai.Remove(destroyedAI);
        m_deadAI.Add(destroyedAI);
        m_lastDestroyedObject = a_destroyable.gameObject;
        m_lastDestroyedContainer = a_container;

        if (m_spawningStopped)
        {
            if (m_ai.Count == 0)
            {
                Complete(a_destroyable.gameObject, a_container);
            }
        }
        else
        {
            if (!m_isSpawning)
            {
                // Refills toward the goal after the restart coroutine's m_delay.
                StartCoroutine(Spawn());
            }
        }
    }

    private void OnAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnAIDestroyed;
        a_destroyable.OnReanimated -= OnAIReanimated;

        AI reanimatedAI = a_destroyable.GetComponent<AI>();

        m_ai.Add(reanimatedAI);
        m_deadAI.Remove(reanimatedAI);

        IsComplete = false;
    }

    //Spawns the templates in turn until the goal is reached or spawning stops
    private IEnumerator Spawn()
    {
        m_isSpawning = true;

        yield return new WaitForSeconds(m_delay);

        // The index wraps to 0 below, so the template check only stops the loop when m_templates
        // is empty. For example, with goal 3 and templates A and B, the spawns go A, B, A. After
        // one death, the next run spawns B.
        while (m_ai.Count < m_goal && m_currentIndex < m_templates.Length && !m_spawningStopped)
        {
            AISpawner.Template template = m_templates[m_currentIndex++];
            AI ai = Spawn(template, false);
            Destroyable destroyable = ai.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnAIDestroyed;

            if (m_currentIndex >= m_templates.Length)
            {
                m_currentIndex = 0;
            }

            m_ai.Add(ai);
            // Breaking here skips the interval wait once the goal is reached, so m_isSpawning
            // clears immediately.
            if (m_ai.Count >= m_goal)
            {
                break;
            }
            yield return new WaitForSeconds(m_interval);
        }
        m_isSpawning = false;
    }
}
