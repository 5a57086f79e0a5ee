using UnityEngine;

/// <summary>
/// The traits of the hovered card, in a panel shown and hidden through its transition.
/// </summary>
public class HoverCardTraitSummary : MonoBehaviour
{
    [SerializeField] private UICardTraitTable m_traitTable;
    [SerializeField] private Transition m_transition;

    public Transition Transition
    {
        get { return m_transition; }
    }

    public void Set(Card a_card)
    {
        m_traitTable.Set(a_card);
    }
}
