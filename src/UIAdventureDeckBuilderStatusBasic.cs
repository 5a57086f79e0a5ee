/*
 * Shows a chosen/required counter. Chosen counts the mode's cards plus those in the current
 * choice: 3 chosen and 1 in the choice, with 10 required, gives "4/10".
 */
using UnityEngine;

public class UIAdventureDeckBuilderStatusBasic : UIAdventureDeckBuilderStatus
{
    [SerializeField]
    private UILabel m_counter = null;

    protected override void OnShow(AdventureDeckBuilderMode a_mode)
    {
        base.OnShow(a_mode);
        Refresh();
    }

    protected override void OnRefresh(AdventureDeckBuilderMode a_mode)
    {
        base.OnRefresh(a_mode);
        int count = a_mode.ChosenCards.Count;
        if (a_mode.CurrentChoice != null)
        {
            count += a_mode.CurrentChoice.ChosenCards.Count;
        }

        m_counter.text = count + "/" + a_mode.TotalRequired;
    }
}
