// Stand-in for UITweener (NGUI): the base of the tweens. A tween runs from factor 0 to 1 over
// duration seconds of unscaled time (NGUI's default), after delay seconds counted from when it is
// started; it advances each frame in Update while enabled and hands each factor to OnUpdate
// (linearly). Once: it stops at the end, disables itself and runs onFinished. Loop: it wraps
// around. PingPong: it turns back at each end.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float delay = 0f;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float m_factor;
    private int m_direction = 1;
    private bool m_started;
    private float m_startTime;

    public void PlayForward()
    {
        Play(1);
    }

    public void PlayReverse()
    {
        Play(-1);
    }

    /// <summary>
    /// Goes back to the start of the direction last played (0 forward, 1 in reverse) and shows it;
    /// the delay counts again from the next step.
    /// </summary>
    public void ResetToBeginning()
    {
        m_started = false;
        m_factor = m_direction < 0 ? 1f : 0f;
        OnUpdate(m_factor, false);
    }

    /// <summary>
    /// Sets the target to its value at a_factor (0 is the start, 1 the end).
    /// </summary>
    protected abstract void OnUpdate(float a_factor, bool a_isFinished);

    protected virtual void Update()
    {
        Step(RealTime.deltaTime);
    }

    /// <summary>
    /// A stopped tween starts afresh (its delay counts from now); a running one turns to
    /// a_direction. Either way it steps at once without advancing, so a zero duration ends now.
    /// </summary>
    private void Play(int a_direction)
    {
        m_direction = a_direction;
        if (!enabled)
        {
            enabled = true;
            m_started = false;
        }
        Step(0f);
    }

    /// <summary>
    /// Restarts from 0 towards 1, as a freshly begun tween.
    /// </summary>
    protected void PlayFromStart()
    {
        m_direction = 1;
        m_factor = 0f;
        m_started = false;
        style = Style.Once;
        enabled = true;
        Step(0f);
    }

    private void Step(float a_deltaTime)
    {
        float time = RealTime.time;
        if (!m_started)
        {
            m_started = true;
            m_startTime = time + delay;
            a_deltaTime = 0f;
        }
        if (time < m_startTime)
        {
            return;
        }

        m_factor += (duration > 0f ? a_deltaTime / duration : 1f) * m_direction;

        if (style == Style.Loop)
        {
            if (m_factor > 1f || m_factor < 0f)
            {
                m_factor -= Mathf.Floor(m_factor);
            }
        }
        else if (style == Style.PingPong)
        {
            if (m_factor > 1f)
            {
                m_factor = Mathf.Max(0f, 2f - m_factor);
                m_direction = -1;
            }
            else if (m_factor < 0f)
            {
                m_factor = Mathf.Min(1f, -m_factor);
                m_direction = 1;
            }
        }
        else if ((m_direction > 0 && m_factor >= 1f) || (m_direction < 0 && m_factor <= 0f))
        {
            m_factor = Mathf.Clamp01(m_factor);
            OnUpdate(m_factor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
            return;
        }

        OnUpdate(m_factor, false);
    }
}
