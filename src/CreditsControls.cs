using System;
using UnityEngine;

/// <summary>
/// Scrolls the credits: after AutoScrollDelay seconds the content moves up at a steady speed until
/// it has gone its whole length, then OnAutoScrollComplete is raised once. When manual scrolling
/// is allowed, the scroll input moves the content too.
/// </summary>
public class CreditsControls : MonoBehaviour
{
    [SerializeField] private Transform m_content;
    [SerializeField] private float m_autoScrollDelay = 2f;
    [SerializeField] private float m_scrollSpeed = 40f;
    [SerializeField] private float m_scrollLength = 4000f;
    [SerializeField] private float m_manualScrollStep = 60f;

    public Action OnAutoScrollComplete;

    private float m_elapsed;
    private float m_scrolled;
    private bool m_complete;

    public float AutoScrollDelay
    {
        get { return m_autoScrollDelay; }
    }

    public bool AllowManualScrolling { get; set; }

    private void OnEnable()
    {
        m_elapsed = 0f;
        m_scrolled = 0f;
        m_complete = false;
        UIInputManager.OnScroll += OnScroll;
    }

    private void OnDisable()
    {
        UIInputManager.OnScroll -= OnScroll;
    }

    private void Update()
    {
        if (m_complete)
            return;

        m_elapsed += Time.deltaTime;
        if (m_elapsed < m_autoScrollDelay)
            return;

        ScrollBy(m_scrollSpeed * Time.deltaTime);
        if (m_scrolled >= m_scrollLength)
        {
            m_complete = true;
            if (OnAutoScrollComplete != null)
                OnAutoScrollComplete();
        }
    }

    private void OnScroll(float a_delta)
    {
        if (AllowManualScrolling)
            ScrollBy(-a_delta * m_manualScrollStep);
    }

    private void ScrollBy(float a_distance)
    {
        float scrolled = Mathf.Clamp(m_scrolled + a_distance, 0f, m_scrollLength);
        m_content.localPosition += new Vector3(0f, scrolled - m_scrolled, 0f);
        m_scrolled = scrolled;
    }
}
