/*
 * Spawns a fixed set of lobbers one frame after start and hands out gnomes on request, reusing
 * dead gnomes once they have been dead long enough. Each lobber and gnome is tracked in a live
 * list, and the encounter completes when both live lists are empty. A destroyed gnome moves from
 * the live list to a timestamped pending list. Update moves it to the destroyed list after
 * m_deathDelayTime. SpawnGnome then reanimates the first destroyed gnome before it creates a new
 * one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AISpawnerGoblinLobber : AISpawner
{
    [SerializeField]
    private AISpawner.Template[] m_lobbers;
    [SerializeField]
    private AISpawner.Template m_gnome;
    [SerializeField]
    private int m_gnomeCount;
    [SerializeField]
    private float m_deathDelayTime = 5.0f;

    /// <summary>
    /// Live lobbers. Entries are removed as each one is destroyed and are never re-added.
    /// </summary>
    private List<AI> m_spawnedLobbers = new List<AI>();
    private List<AI> m_spawnedGnomes = new List<AI>();

    /// <summary>
    /// Gnomes that died less than m_deathDelayTime ago, with their time of death. They still count
    /// toward CanSpawnGnome.
    /// </summary>
    private List<PendingDeath> m_pendingGnomes = new List<PendingDeath>();
    /// <summary>
    /// Gnomes whose delay has passed. SpawnGnome takes the front entry first.
    /// </summary>
    private List<AI> m_destroyedGnomes = new List<AI>();

    public override int Count
    {
        // Only lobbers are counted here. Gnomes are spawned on demand and excluded.
        get { return m_lobbers.Length; }
    }

    public override IEnumerable<AI> AI
    {
        get { return m_spawnedLobbers; }
    }

    IEnumerator Start()
    {
        // Delays spawning by one frame within the first frame, rather than spawning directly in
        // Start.
        yield return new WaitForEndOfFrame();

        for (int i = 0; i < m_lobbers.Length; ++i)
        {
            AISpawner.Template template = m_lobbers[i];
            AI ai = Spawn(template, false);
            Destroyable destroyable = ai.GetComponent<Destroyable>();
            destroyable.OnDestroyed += OnLobberAIDestroyed;
            m_spawnedLobbers.Add(ai);
        }
    }

    private void OnLobberAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        a_destroyable.OnDestroyed -= OnLobberAIDestroyed;
        m_spawnedLobbers.Remove(a_destroyable.GetComponent<AI>());
        if (m_spawnedLobbers.Count == 0 && m_spawnedGnomes.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnGnomeAIDestroyed(Destroyable a_destroyable, ICombatEffectContainer a_container)
    {
        // Swaps handlers so a gnome listens for only one of destroy or reanimate at a time.
        a_destroyable.OnDestroyed -= OnGnomeAIDestroyed;
        a_destroyable.OnReanimated += OnGnomeAIReanimated;

        AI destroyedAI = a_destroyable.GetComponent<AI>();
        m_spawnedGnomes.Remove(destroyedAI);

        m_pendingGnomes.Add(new PendingDeath { AI = destroyedAI, Time = Time.time });

        // A gnome death can also complete the encounter if the lobbers are already gone.
        if (m_spawnedLobbers.Count == 0 && m_spawnedGnomes.Count == 0)
        {
            Complete(a_destroyable.gameObject, a_container);
        }
    }

    private void OnGnomeAIReanimated(Destroyable a_destroyable)
    {
        // This reverses the swap made on destroy. Removing the gnome from m_destroyedGnomes here
        // is what SpawnGnome checks afterward.
        a_destroyable.OnDestroyed += OnGnomeAIDestroyed;
        a_destroyable.OnReanimated -= OnGnomeAIReanimated;

        AI reanimatedAI = a_destroyable.GetComponent<AI>();

        m_destroyedGnomes.Remove(reanimatedAI);
        m_spawnedGnomes.Add(reanimatedAI);

        // Walks backward so RemoveAt does not shift unvisited entries. This covers a gnome that is
        // reanimated while still pending.
        for (int i = m_pendingGnomes.Count - 1; i >= 0; i--)
        {
            if (m_pendingGnomes[i].AI == reanimatedAI)
            {
                m_pendingGnomes.RemoveAt(i);
            }
        }
    }

    public override IEnumerable<AISpawner.Template> AllTemplates
    {
        get
        {
            foreach (AISpawner.Template template in m_lobbers)
            {
                yield return template;
            }

            // The shared gnome template is yielded once per allowed gnome. For example, 2 lobbers
            // and m_gnomeCount 3 yield 5 templates.
            for (int i = 0; i < m_gnomeCount; ++i)
            {
                yield return m_gnome;
            }
        }
    }

    void Update()
    {
        //for each pending gnome if the time thats elapsed since its death has exceeded the delay time then move it to destroyed gnomes so it can be reanimated
        for (int i = 0; i < m_pendingGnomes.Count; ++i)
        {
            PendingDeath deathEntry = m_pendingGnomes[i];
            float t = Time.time;
            // The comparison is strictly greater. A gnome dying at 10.0 with a delay of 5 moves on
            // the first frame after 15.0.
            if (t - deathEntry.Time > m_deathDelayTime)
            {
                m_pendingGnomes.RemoveAt(i);
                m_destroyedGnomes.Add(deathEntry.AI);
                // Steps back so the entry that shifted into index i after RemoveAt is not skipped.
                --i;
            }
        }
    }

    public List<AI> SpawnedLobbers
    {
        get { return m_spawnedLobbers; }
    }

    public List<AI> SpawnedGnomes
    {
        get { return m_spawnedGnomes; }
    }

    public bool CanSpawnGnome
    {
        // Destroyed gnomes do not count toward the cap. For example, with m_gnomeCount 3, 2 live
        // plus 1 pending gives false.
        get { return (m_spawnedGnomes.Count + m_pendingGnomes.Count) < m_gnomeCount; }
    }

    public override void Preload()
    {
        base.Preload();

        Preload(m_lobbers);
        // The single gnome template is wrapped in an array to match PreloadMultiple's parameter.
        PreloadMultiple(new AISpawner.Template[] { m_gnome });
    }

    public AI SpawnGnome(Vector3 a_position, Quaternion a_rotation)
    {
        //Reanimate a gnome if available
        if (m_destroyedGnomes.Count > 0)
        {
            AI reanimated = m_destroyedGnomes[0];
            reanimated.transform.SetPositionAndRotation(a_position, a_rotation);
            Destroyable reanimatedDest = reanimated.GetComponent<Destroyable>();
            reanimatedDest.Reanimate(0f);

            // If OnGnomeAIReanimated ran during Reanimate, it has already moved the gnome out of
            // m_destroyedGnomes. If the gnome is still listed, a fresh gnome is spawned instead.
            if (!m_destroyedGnomes.Contains(reanimated))
            {
                //If the gnome has successfully reanimated, don't bother spawning.
                return reanimated;
            }
        }

        AI ai = Spawn(m_gnome, false, a_position, a_rotation);
        Destroyable destroyable = ai.GetComponent<Destroyable>();
        destroyable.OnDestroyed += OnGnomeAIDestroyed;

        m_spawnedGnomes.Add(ai);

        return ai;
    }

    private struct PendingDeath
    {
        public AI AI;
        public float Time;
    }
}
