/*
 * Adds m_value to ArtifactQuantity when the task's card is an EquipmentCard in the Artifact
 * category. Other cards are untouched, and the action ends immediately.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;
using static Equipment;

[Category("Card")]
public class ModifyArtifactQuantity : ActionTaskCard
{
    [BlackboardOnly]
    public BBParameter<int> m_value = new BBParameter<int>();

    protected override string info
    {
        get
        {
            return "Artifact Quantity += " + this.m_value.value;
        }
    }

    protected override void OnExecute()
    {
        EquipmentCard card = Card as EquipmentCard;
        
        if (card != null)
        {
            if (card.EquipmentCategory == EquipmentType.Artifact)
            {
                // A null parameter adds 0, and negative values reduce the quantity, e.g. 2 with -1
                // gives 1.
                int value = this.m_value == null ? 0 : this.m_value.value;
                card.ArtifactQuantity += value;
            }
        }
        
        EndAction();
    }
}
