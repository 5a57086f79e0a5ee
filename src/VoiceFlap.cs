/*
 * Moves an animator state's normalized time with the voice audio source's loudness, averaged over
 * the last eight frames. Start fetches the source once Voice.Instance exists; enabling clears the
 * history and gives the driven layer full weight, and disabling sets that weight to zero.
 */
using System.Collections;
using UnityEngine;

public class VoiceFlap : MonoBehaviour
{
    [SerializeField]
    Animator m_drivenAnimator;

    [SerializeField]
    string m_drivenStateName;

    [SerializeField]
    int m_drivenLayerIndex = 1;

    [SerializeField]
    float m_levelBoost;

    AudioSource m_audioSource;

    const int skipFrames = 1;
    const int windowSize = 512;
    const int ringBuffer = 8;

    float[] m_samples = new float[windowSize];
    float[] m_rmsRing = new float[ringBuffer];

    int m_ringIndex;

    IEnumerator Start()
    {
        while (Voice.Instance == null) yield return null;

        m_audioSource = Voice.Instance.GetComponent<AudioSource>();
    }

    void OnEnable()
    {
        for (int i = 0; i < ringBuffer; i++)
            m_rmsRing[i] = 0.0f;
        
        m_drivenAnimator.SetLayerWeight(m_drivenLayerIndex, 1.0f);
    }

    void OnDisable()
    {
        m_drivenAnimator.SetLayerWeight(m_drivenLayerIndex, 0.0f);
    }

    void Update()
    {
        float rms = 0.0f;

        if (m_audioSource && m_audioSource.isPlaying)
        {
            m_audioSource.GetOutputData(m_samples, 0);

            float sum = 0.0f;

            for (int c = 0; c < windowSize; c++)
                sum += m_samples[c] * m_samples[c];

            rms = Mathf.Sqrt(sum / windowSize);
        }

        // Before a source is found, or while it is not playing, a zero is stored, so the average
        // falls off over eight frames.
        m_rmsRing[m_ringIndex++] = rms;
        m_ringIndex %= ringBuffer;

        float avg = 0.0f;

        for (int c = 0; c < ringBuffer; c++)
            avg += m_rmsRing[c] / ringBuffer;

        // With boost 10 and one frame at RMS 0.4 after silence, avg is 0.05 and the state plays at
        // normalized time 0.5.
        m_drivenAnimator.Play(m_drivenStateName, m_drivenLayerIndex, avg * m_levelBoost);
    }

}
