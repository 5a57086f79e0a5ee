/*
 * Holds a list of clips and a rule for choosing among them. SelectClip returns the next clip under
 * that rule and updates per-set state such as a sequential index or a pool of unplayed clips.
 * CombatTier sets are not chosen from: SoundGroup plays all their clips together as layers, so
 * SelectClip throws for them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SoundSet : MonoBehaviour
{
    /// <summary>
    /// Each mode sets both the SelectClip strategy and the CanLoop result.
    /// </summary>
    public enum ClipSelection
    {
        Random,
        RandomExhaustive,
        Sequential,
        CombatTier,
        Once
    }

    [SerializeField] private ClipSelection m_clipSelection;

    [SerializeField] private AudioClip[] m_clips;

    /// <summary>
    /// Clips not yet chosen in the current RandomExhaustive round; it is created lazily.
    /// </summary>
    private List<AudioClip> m_randomExhaustiveClips;

    private int m_sequentialClipIndex;

    public AudioClip[] Clips
    {
        get { return m_clips; }
        set { m_clips = value; }
    }

    public bool IsCombatMusic
    {
        get { return m_clipSelection == ClipSelection.CombatTier; }
    }

    public bool CanLoop
    {
        get 
        {
            switch (m_clipSelection)
            {
                case ClipSelection.Random:
                case ClipSelection.RandomExhaustive:
                case ClipSelection.Sequential:
                    // These modes loop only when exactly one clip is assigned.
                    return (m_clips.Length == 1);

                case ClipSelection.CombatTier:
                    return true;

                case ClipSelection.Once:
                    return false;

                default:
                    throw new NotSupportedException();
            }
        }
    }

    public bool Once
    {
        get { return m_clipSelection == ClipSelection.Once; }
    }

    public void Init()
    {
        // Resets only the sequential position; the exhaustive pool keeps its remaining clips.
        m_sequentialClipIndex = 0;
    }

    public AudioClip SelectClip()
    {
        if (m_clips.Length == 0)
        {
            // An empty clip array returns null before the mode is checked, even for CombatTier.
            return null;
        }

        switch (m_clipSelection)
        {
            case ClipSelection.Random:
                return SelectRandomClip();

            case ClipSelection.RandomExhaustive:
                return SelectRandomExhaustiveClip();

            case ClipSelection.Sequential:
                return SelectSequentialClip();

            case ClipSelection.Once:
                // Once uses the same order as Sequential.
                return SelectSequentialClip();

            case ClipSelection.CombatTier:
                throw new InvalidOperationException();

            default:
                throw new NotSupportedException();
        }
    }

    private AudioClip SelectRandomClip()
    {
        // The integer Range excludes its maximum, so the index is always valid.
        int randomIndex = UnityEngine.Random.Range(0, m_clips.Length);
        return m_clips[randomIndex];
    }

    private AudioClip SelectRandomExhaustiveClip()
    {
        if (m_randomExhaustiveClips == null)
        {
            m_randomExhaustiveClips = new List<AudioClip>();
        }

        if (m_randomExhaustiveClips.Count == 0)
        {
            // Refills from the current clips when a round ends. For example, with A, B and C,
            // three calls return each clip once in random order, and the fourth call starts a new
            // round.
            m_randomExhaustiveClips.AddRange(m_clips);
        }

        int randomIndex = UnityEngine.Random.Range(0, m_randomExhaustiveClips.Count);
        AudioClip clip = m_randomExhaustiveClips[randomIndex];
        m_randomExhaustiveClips.RemoveAt(randomIndex);

        return clip;
    }

    private AudioClip SelectSequentialClip()
    {
        // Wraps around. For example, 3 clips are returned at indices 0, 1, 2, 0, and so on.
        AudioClip clip = m_clips[m_sequentialClipIndex++];

        if (m_sequentialClipIndex >= m_clips.Length)
        {
            m_sequentialClipIndex = 0;
        }

        return clip;
    }
}
