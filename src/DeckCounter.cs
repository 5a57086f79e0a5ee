/*
 * Shows the active mode's card count against its limit, such as "12/20", each frame. The text uses
 * the ready colour or the not-ready colour.
 */
using UnityEngine;

public class DeckCounter : MonoBehaviour
{
    [SerializeField] private UILabel m_label;
    [SerializeField] private Color m_readyColour;
    [SerializeField] private Color m_notReadyColour;

    private DeckBuilderMode m_mode;

    private void OnEnable()
    {
        // The mode is read once per enable. Until the next enable, the counter keeps tracking that
        // mode.
        m_mode = DeckBuilder.Instance.ActiveMode;
    }

    private void OnDisable()
    {
        m_mode = null;
    }

    private void Update()
    {
        if (m_mode != null) 
        {
            int count = m_mode.Source.Count;
            int limit = m_mode.CardLimit;

            m_label.color = m_mode.IsReady == false ? m_notReadyColour : m_readyColour;
            m_label.text = count + "/" + limit;
        }
    }
}
