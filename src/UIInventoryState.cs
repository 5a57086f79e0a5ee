/*
 * Base for inventory screen states. It holds the UIInventory that Init stores, for use by derived
 * states.
 */
using UnityEngine;

public class UIInventoryState : SimpleState
{
    #region Members

    private UIInventory m_uiInventory;

    #endregion

    #region Public Properties

    public UIInventory UIInventory
    {
        get { return m_uiInventory; }
    }

    #endregion

    #region Public Methods

    public void Init(UIInventory a_uiInventory)
    {
        m_uiInventory = a_uiInventory;
    }

    #endregion
}
