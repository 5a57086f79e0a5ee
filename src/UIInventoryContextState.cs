using UnityEngine;

/// <summary>
/// One page of the inventory's context (a group of its slots). It can be opened while any of its
/// slots holds a card.
/// </summary>
public class UIInventoryContextState : MonoBehaviour
{
    [SerializeField] private UIInventorySlot[] m_slots = new UIInventorySlot[0];

    public bool CanOpen
    {
        get
        {
            foreach (UIInventorySlot slot in m_slots)
            {
                if (slot.Container.Cards.Count > 0)
                    return true;
            }
            return false;
        }
    }
}
