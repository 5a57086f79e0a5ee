/*
 * Keeps at most one status panel visible, matched to the deck builder's current mode. A trials
 * mode gets the trial panel, any other non-null mode gets the basic panel, and null gets none. The
 * panel is re-picked whenever the deck builder sets a mode and whenever the menu transitions in,
 * because the mode may have changed while the menu was away. Start hides both panels, so nothing
 * shows until a mode arrives.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIAdventureDeckBuilderStatusManager : MonoBehaviour
{
    [SerializeField]
    private Menu m_menu = null;

    [SerializeField]
    private UIAdventureDeckBuilderStatusBasic m_basic = null;

    [SerializeField]
    private UIAdventureDeckBuilderStatusTrial m_trial = null;

    private IEnumerable<UIAdventureDeckBuilderStatus> Statuses
    {
        get
        {
            yield return m_basic;
            yield return m_trial;
        }
    }

    private AdventureDeckBuilder m_deckBuilder = null;
    private UIAdventureDeckBuilderStatus m_current = null;
    private AdventureDeckBuilderMode m_currentMode = null;

    private void Awake()
    {
        m_menu.OnTransitionStart += OnMenuTransitionStart;
    }

    private void OnEnable()
    {
        // The subscription is made on the first enable only, so re-enabling adds no second
        // handler. It stays in place while the object is disabled, until OnDestroy.
        if (m_deckBuilder == null)
        {
            m_deckBuilder = UI3D.Instance.AdventureDeckBuilder;
            m_deckBuilder.OnModeSet += OnDeckBuilderModeSet;
        }
    }

    private void Start()
    {
        foreach (UIAdventureDeckBuilderStatus status in Statuses)
        {
            status.Hide();
        }
    }

    private void OnDestroy()
    {
        if (m_deckBuilder != null)
        {
            m_deckBuilder.OnModeSet -= OnDeckBuilderModeSet;
        }

        if (m_menu != null)
        {
            m_menu.OnTransitionStart -= OnMenuTransitionStart;
        }
    }

    private void OnMenuTransitionStart(Menu a_menu, bool a_in)
    {
        // Only a transition in resyncs the panel. A transition out leaves the current panel as it
        // is.
        if (a_in)
        {
            OnDeckBuilderModeSet(m_deckBuilder.CurrentMode);
        }
    }

    private void OnDeckBuilderModeSet(AdventureDeckBuilderMode a_mode)
    {
        UIAdventureDeckBuilderStatus status = GetStatus(a_mode);
        // If the new mode is the one already shown on the same panel, nothing is called. Otherwise
        // the panel is hidden and shown again with the new mode.
        if (m_current != status || m_currentMode != a_mode)
        {
            m_currentMode = a_mode;
            if (m_current != null)
            {
                m_current.Hide();
            }
            m_current = status;
            if (m_current != null)
            {
                m_current.Show(a_mode);
            }
        }
    }

    private UIAdventureDeckBuilderStatus GetStatus(AdventureDeckBuilderMode a_mode)
    {
        if (a_mode != null)
        {
            // The check is on the runtime type, so any subclass of the trials mode also gets the
            // trial panel.
            if (a_mode is AdventureDeckBuilderModeTrials)
            {
                return m_trial;
            }
            else
            {
                return m_basic;
            }
        }
        return null;
    }
}
