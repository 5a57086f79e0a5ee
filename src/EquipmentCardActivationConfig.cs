using UnityEngine;
using NodeCanvas.Framework;

/// <summary>
/// Configuration for a given card - cards can do what they want in their activation, but the shell
/// structure here is to keep more card interaction consistent
/// </summary>
public class EquipmentCardActivationConfig : CardActivationConfig
{
    /// <summary>
    /// Before - Equip the card to the figurine
    /// During - Does nothing
    /// OnComplete - Discard the card
    /// </summary>
    [SerializeField]
    [HideInInspector]
    public BBParameter<bool> m_forceEquip = new BBParameter<bool>();

    /// <summary>
    /// If the will be forcibly equipped even if they don't meet the requirements
    /// </summary>
    public bool ForceEquip
    {
        get
        {
            // Read on every access. A parameter never set yields false, the default for bool.
            return m_forceEquip.value;
        }
    }
}
