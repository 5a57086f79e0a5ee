using UnityEngine;

/// <summary>
/// Shows and hides a piece of interface by fading the UIRect on its object (a panel or widget).
/// It is shown while a menu shows it (SetMenuShow/SetMenuHide, called by Menu) or while code
/// auto-shows it (SetAutoShow/SetAutoHide); each call returns the seconds until the change has
/// finished, delay included, or 0 when nothing changes. Fades run in unscaled time, so they go on
/// while the game is paused. Menus wait for the transitions marked Yield.
/// </summary>
public class Transition : MonoBehaviour
{
    #region Variables

    [SerializeField] private float m_showDuration = 0.25f;
    [SerializeField] private float m_hideDuration = 0.25f;
    [SerializeField] private bool m_yield = true;
    [SerializeField] private bool m_autoShow;
    [SerializeField] private bool m_deactivateOnHide = true;

    private bool m_menuShow;
    private bool m_visible;
    private bool m_visibleKnown;
    private bool m_fading;
    private float m_fadeStart;
    private float m_fadeEnd;
    private float m_fromAlpha;

    #endregion

    #region Properties

    /// <summary>
    /// Shown by code, apart from any menu.
    /// </summary>
    public bool AutoShow
    {
        get { return m_autoShow; }
    }

    public bool IsShowing
    {
        get { return m_menuShow || m_autoShow; }
    }

    public bool IsTransitioning
    {
        get { return m_fading && RealTime.time < m_fadeEnd; }
    }

    /// <summary>
    /// Menus wait for this transition before counting themselves shown or hidden.
    /// </summary>
    public bool Yield
    {
        get { return m_yield; }
    }

    #endregion

    #region Show and hide

    public float SetMenuShow(float a_delay = 0f)
    {
        m_menuShow = true;
        return Apply(a_delay, false);
    }

    public float SetMenuHide()
    {
        m_menuShow = false;
        return Apply(0f, false);
    }

    public float SetAutoShow(float a_delay = 0f, bool instant = false)
    {
        m_autoShow = true;
        return Apply(a_delay, instant);
    }

    public float SetAutoHide(bool instant)
    {
        m_autoShow = false;
        return Apply(0f, instant);
    }

    /// <summary>
    /// Starts the fade towards IsShowing if that differs from where the transition is going.
    /// </summary>
    private float Apply(float a_delay, bool a_instant)
    {
        bool show = IsShowing;
        if (m_visibleKnown && show == m_visible)
            return 0f;

        // Never shown before, it starts from hidden.
        m_fromAlpha = m_visibleKnown ? Alpha : 0f;
        m_visibleKnown = true;
        m_visible = show;

        if (show && m_deactivateOnHide && !gameObject.activeSelf)
            gameObject.SetActive(true);

        float duration = show ? m_showDuration : m_hideDuration;
        if (a_instant || a_delay + duration <= 0f)
        {
            m_fading = false;
            Finish();
            return 0f;
        }

        m_fading = true;
        m_fadeStart = RealTime.time + a_delay;
        m_fadeEnd = m_fadeStart + duration;
        return a_delay + duration;
    }

    private float Alpha
    {
        get
        {
            UIRect rect = GetComponent<UIRect>();
            return rect != null ? rect.alpha : (m_visible ? 1f : 0f);
        }
        set
        {
            UIRect rect = GetComponent<UIRect>();
            if (rect != null)
                rect.alpha = value;
        }
    }

    private void Finish()
    {
        Alpha = m_visible ? 1f : 0f;
        if (!m_visible && m_deactivateOnHide)
            gameObject.SetActive(false);
    }

    #endregion

    #region Lifecycle

    private void Start()
    {
        // Nothing has shown it yet: it starts hidden.
        if (!m_visibleKnown)
        {
            m_visibleKnown = true;
            m_visible = IsShowing;
            Finish();
        }
    }

    private void Update()
    {
        if (!m_fading)
            return;

        float time = RealTime.time;
        if (time < m_fadeStart)
            return;

        float t = m_fadeEnd > m_fadeStart ? Mathf.Clamp01((time - m_fadeStart) / (m_fadeEnd - m_fadeStart)) : 1f;
        Alpha = Mathf.Lerp(m_fromAlpha, m_visible ? 1f : 0f, t);
        if (t >= 1f)
        {
            m_fading = false;
            Finish();
        }
    }

    #endregion
}
