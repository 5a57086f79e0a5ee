/*
 * Fades a renderer's material alpha from 0 up to a maximum when enabled, and back down to 0 when
 * emission is switched off. Emission is switched off either by the public setter or by a timed
 * Stop after m_duration. IsDone is true only after a play and once the alpha is exactly 0,
 * combined with the base check.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Efffect which is always camera-facing and is fixed relative to the script object.
/// </summary>
public class BillboardEffectController : EffectController
{
    [SerializeField]
    private Renderer m_renderer;

    [SerializeField]
    private float m_duration;

    [SerializeField]
    private float m_fadeInDuration = 0.1f;

    [SerializeField]
    private float m_fadeOutDuration = 0.1f;

    [SerializeField]
    private float m_maxAlpha = 1.0f;

    private float m_alpha;

    private bool m_hasPlayed;

    private Coroutine m_fadeIn;

    /// <summary>
    /// Any assignment, true or false, stops the fade-in and starts the fade-out; the assigned value
    /// is ignored. Inactive objects cannot run coroutines, so there the alpha is zeroed directly.
    /// CancelInvoke drops any pending timed Stop.
    /// </summary>
    public bool emit
    {
        set
        {
            if (m_fadeIn != null)
            {
                StopCoroutine(m_fadeIn);
            }
            m_hasPlayed = true;
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(FadeOut());
            }
            else
            {
                Alpha = 0.0f;
            }

            CancelInvoke();
        }
    }

    public override bool IsDone
    {
        get { return m_hasPlayed && m_alpha == 0 && base.IsDone; }
    }

    private float Alpha
    {
        set
        {
            m_alpha = value;
            // Renderer.material returns this renderer's own material instance, so other renderers
            // that share the asset keep their alpha.
            Material material = m_renderer.material;
            Color col = material.color;
            col.a = value;

            material.color = col;
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        m_hasPlayed = false;
        Alpha = 0.0f;
        Play();
    }

    protected override void OnDisable()
    {
        StopAllCoroutines();
        m_hasPlayed = true;
        base.OnDisable();
    }

    private void Play()
    {
        m_fadeIn = StartCoroutine(FadeIn());
        if (m_duration > 0)
        {
            Invoke("Stop", m_duration);
        }
    }

    private void Stop()
    {
        emit = false;
    }

    private IEnumerator FadeIn()
    {
        float startTime = Time.time;
        while (Time.time - startTime < m_fadeInDuration)
        {
            var t = (Time.time - startTime) / m_fadeInDuration;
            Alpha = t * m_maxAlpha;
            yield return null;
        }

        Alpha = m_maxAlpha;
        m_hasPlayed = true;
    }

    private IEnumerator FadeOut()
    {
        // Backdates the start so the fade-out continues from the current alpha. With a max of 1,
        // an alpha of 0.6 and a 0.1 s fade, the start moves 0.04 s earlier, so t begins at 0.4 and
        // the alpha at 0.6.
        float startTime = Time.time - m_fadeOutDuration * (m_maxAlpha - m_alpha);
        while (Time.time - startTime < m_fadeOutDuration)
        {
            var t = (Time.time - startTime) / m_fadeOutDuration;
            Alpha = m_maxAlpha - t;
            yield return null;
        }

        Alpha = 0.0f;
    }

    public override EffectChannel Channel()
    {
        return EffectChannel.Visual;
    }
}
