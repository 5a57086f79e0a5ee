/*
 * A single tooltip. When shown, it optionally sets its label text, turns itself on and repositions
 * its table. It also repositions the table whenever the control sprite reports an update.
 */
using UnityEngine;

public class DeckBuilderTooltip : MonoBehaviour
{
    [SerializeField] private UILabel m_label;
    [SerializeField] private UIControlSprite m_controlSprite;
    [SerializeField] private UITable m_table;

    private void Awake()
    {
        if (m_controlSprite != null) 
        {
            m_controlSprite.OnUpdate += UpdateLayout;
        }
    }

    public void Show(IStringLibraryReader a_reader, params object[] a_params)
    {
        // A null reader leaves the current label text unchanged; the tooltip set passes null for
        // the add, full and remove tooltips.
        if (a_reader != null) 
        {
            UIUtils.SetLabelText(m_label, a_reader, a_params);
        }

        gameObject.SetActive(true);

        // The layout runs after activation, so the table is repositioned while active.
        UpdateLayout();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void UpdateLayout()
    {
        if (m_table != null) 
        {
            m_table.Reposition();
        }
    }
}
