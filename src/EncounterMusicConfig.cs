/*
 * Holds one encounter's music as an asset: a pre-combat set, a list of combat sets and a
 * post-success set. Init prepares each set that is assigned, so a loader can call it once before
 * handing the sets to playback.
 */
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(fileName = "MusicConfig", menuName = "Music Config", order = 900)]
public class EncounterMusicConfig : ScriptableObject
{
    [SerializeField] private SoundSet m_pre;
    [SerializeField] private SoundSet[] m_soundSets;

    /// <summary>
    /// FormerlySerializedAs loads values saved under the old name m_post into this field.
    /// </summary>
    [SerializeField, FormerlySerializedAs("m_post")] 
    private SoundSet m_postSuccess;

    public SoundSet Pre { get { return m_pre; } }
    public SoundSet PostSuccess { get { return m_postSuccess; } }
    public SoundSet[] SoundSets { get { return m_soundSets; } }


    public void Init()
    {
        if(m_pre)
        {
            m_pre.Init();
        }

        foreach(var soundSet in m_soundSets)
        {
            if(soundSet)
            {
                soundSet.Init();
            }
        }

        if(m_postSuccess)
        {
            m_postSuccess.Init();
        }
    }
}
