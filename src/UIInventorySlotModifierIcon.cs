/*
 * Adds the player's blessing and curse counts to the icon refresh. The labels are left as they are
 * when there is no player.
 */
using UnityEngine;

public class UIInventorySlotModifierIcon : UIInventorySlotIcon
{
    #region Inspector Interface

    [SerializeField]
    private UILabel m_blessingsLabel;
    [SerializeField]
    private UILabel m_cursesLabel;

    #endregion

    #region Methods

    protected override void UpdateSprite()
    {
        base.UpdateSprite();

        if (Player.Instance != null)
        {
            Modifiers.Data data = Player.Instance.ModifiersData;
            m_blessingsLabel.text = data.Blessings.Count.ToString();
            m_cursesLabel.text = data.Curses.Count.ToString();
        }
    }

    #endregion
}
