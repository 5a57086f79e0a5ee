/*
 * Waits m_delay seconds, then spawns each inherited template in order, pausing m_interval between
 * spawns. Destroyed AI move from the live list to the dead list and switch to listening for
 * reanimation. Reanimated AI move back and reset IsComplete. Complete fires whenever the live list
 * becomes empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawnerSimple : AISpawner
{
    [SerializeField]
    private float m_delay;
    [SerializeField]
    private float m_interval;

    private List<AI> m_ai = new List<AI>();
    private List<AI> m_deadAI = new List<AI>();

    public override IEnumerable<AI> AI
    {
        get { return m_ai; }
    }

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(m_delay);

        for (int i = 0; i < m_templates.Length; ++i)
        {
            AISpawner.Template template = m_templates[i];
            AI ai = Spawn(template, false);
            Destroyable destroyable = ai.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnAIDestroyed;
            m_ai.Add(ai);
            // An interval of zero or less spawns all templates in the same frame.
            if (m_interval > 0.0f)
            {
                yield return new WaitForSeconds(m_interval);
            }
        }
    }

    private void OnAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnAIDestroyed;
        // Swaps handlers so each AI listens for only one of destroy or reanimate.
        a_destroyable.OnReanimated += OnAIReanimated;

        AI destroyedAI = a_destroyable.GetComponent<AI>();
        m_ai.Remove(destroyedAI);

        m_deadAI.Add(destroyedAI);

        if (m_ai.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnAIReanimated(Destroyable a_destroyable)
    {
        a_destroyable.OnDestroyed += OnAIDestroyed;
        a_destroyable.OnReanimated -= OnAIReanimated;

        AI reanimatedAI = a_destroyable.GetComponent<AI>();

        m_ai.Add(reanimatedAI);
        m_deadAI.Remove(reanimatedAI);

        // Reopens an encounter that Complete had already closed.
        IsComplete = false;
    }
}
