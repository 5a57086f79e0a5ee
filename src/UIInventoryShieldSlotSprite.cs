/*
 * Chooses the shield slot sprite according to whether the player can currently equip a shield, and
 * uses an empty name when there is no player or inventory data yet.
 */
using UnityEngine;

public class UIInventoryShieldSlotSprite : UIInventorySlotSprite
{
    #region Inspector Interface

    [SerializeField]
    private string m_validSpriteName;
    [SerializeField]
    private string m_invalidSpriteName;

    #endregion

    #region Methods

    protected override string GetSpriteName()
    {
        if(Player.Instance == null || Player.Instance.InventoryData == null)
        {
            return string.Empty;
        }

        if(!Inventory.CanEquipShield(Player.Instance.InventoryData))
        {
            return m_invalidSpriteName;
        }

        return m_validSpriteName;
    }

    #endregion
}
