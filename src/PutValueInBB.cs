/*
 * Stores the action's card value in the Gold shop currency in an int blackboard parameter when the
 * card is an EquipmentCard; other cards leave the parameter unchanged.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("✫ Blackboard/Card")]
public class PutValueInBB : ActionTaskCard
{
    [RequiredField]
    [SerializeField]
    [HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override void OnExecute()
    {
        EquipmentCard equipment = Card as EquipmentCard;
        if (equipment != null)
        {
            m_value.value = equipment.Value(ShopState.ShopCurrency.Gold);
        }
        EndAction();
    }
}
