using UnityEngine;

/// <summary>
/// Fades the UIPanel on its object in and out over its duration (in unscaled time), after an
/// optional delay.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class PanelAlphaTween : MonoBehaviour, IMenuTween
{
    [SerializeField] private float m_duration = 0.25f;

    private float m_from;
    private float m_to;
    private float m_start;
    private bool m_running;

    private UIPanel Panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    public void Show(float a_delay)
    {
        FadeTo(1f, a_delay);
    }

    void IMenuTween.Show()
    {
        Show(0f);
    }

    public void Hide()
    {
        FadeTo(0f, 0f);
    }

    public void SnapHide()
    {
        m_running = false;
        Panel.alpha = 0f;
    }

    private void FadeTo(float a_alpha, float a_delay)
    {
        // The fade starts from the current alpha, so a call made mid-fade carries on from where
        // the panel is.
        m_from = Panel.alpha;
        m_to = a_alpha;
        // RealTime is unscaled, so a delay or fade is not slowed by the time scale.
        m_start = RealTime.time + a_delay;
        m_running = true;
    }

    private void Update()
    {
        if (!m_running || RealTime.time < m_start)
            return;

        // A duration of zero or less jumps straight to the target alpha.
        float t = m_duration > 0f ? Mathf.Clamp01((RealTime.time - m_start) / m_duration) : 1f;
        Panel.alpha = Mathf.Lerp(m_from, m_to, t);
        if (t >= 1f)
            m_running = false;
    }
}
