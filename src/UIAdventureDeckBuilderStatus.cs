/*
 * Base panel for one deck builder mode. Show stores the mode, fills the title and description,
 * subscribes so every mode update calls Refresh, runs the OnShow hook and plays the show
 * transition. Hide unsubscribes, passes the old mode to OnHide and clears it. Hide can run with no
 * mode set, and then OnHide receives null.
 */
using UnityEngine;

public abstract class UIAdventureDeckBuilderStatus : MonoBehaviour
{
    [SerializeField]
    private Transition m_transition = null;

    [SerializeField]
    private UILabel m_titleLabel = null;

    [SerializeField]
    private UILabel m_descriptionLabel = null;

    private AdventureDeckBuilderMode m_mode = null;

    public void Show(AdventureDeckBuilderMode a_mode)
    {
        m_mode = a_mode;
        UIUtils.SetLabelText(m_titleLabel, m_mode.Title);
        UIUtils.SetLabelText(m_descriptionLabel, m_mode.Description);
        m_mode.OnUpdated += OnModeUpdated;
        OnShow(m_mode);
        m_transition.SetAutoShow();
    }

    protected virtual void OnShow(AdventureDeckBuilderMode a_mode)
    {

    }

    public void Hide()
    {
        if (m_mode != null)
        {
            m_mode.OnUpdated -= OnModeUpdated;
        }
        OnHide(m_mode);
        m_mode = null;
        m_transition.SetAutoHide(false);
    }

    protected virtual void OnHide(AdventureDeckBuilderMode a_mode)
    {

    }

    public void Refresh()
    {
        OnRefresh(m_mode);
    }

    protected virtual void OnRefresh(AdventureDeckBuilderMode a_mode)
    {

    }

    private void OnModeUpdated(AdventureDeckBuilderMode a_mode)
    {
        Refresh();
    }
}
