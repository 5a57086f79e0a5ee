/*
 * Plays clips in order through the required AudioSource, starting at a random index or at the
 * first. StartPlayList acts only when nothing is playing. A coroutine then waits out the clip's
 * remaining time and, once the source stops, advances and wraps around the array.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]
public class Playlist : MonoBehaviour
{
    
     
    [SerializeField]
    private AudioClip[] m_playlist;
    private AudioSource m_audioSource;
    private int m_currentTrack;
    [SerializeField]
    private bool m_randStart = true;
     
    private void Awake()
    {
        m_audioSource = GetComponent<AudioSource>(); 
        // Random.Range with ints excludes the max, so the index stays in range; the array must not
        // be empty.
        m_currentTrack = m_randStart ? Random.Range(0, m_playlist.Length) : 0;
        m_audioSource.clip = m_playlist[m_currentTrack];
    }
 
 
    public void StartPlayList()
    {
        if(!m_audioSource.isPlaying)
        {
            m_audioSource.Play();
            StartCoroutine(NextTrack());
        }
    }
     
    public void StopPlayList()
    {
        m_audioSource.Stop();
        StopAllCoroutines();
    }

    private IEnumerator NextTrack()
    {
        while (true)
        {
            if (!m_audioSource.isPlaying)
            {
                m_currentTrack = (m_currentTrack+1)%m_playlist.Length;
                m_audioSource.clip = m_playlist[m_currentTrack];
                m_audioSource.Play();
            }
 
            yield return new WaitForSeconds(m_audioSource.clip.length-m_audioSource.time);
        }
    }
}
