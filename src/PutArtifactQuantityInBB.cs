/*
 * Writes an artifact card's quantity to an int blackboard variable and ends at once. With
 * m_original true it reads the equipment's own ArtifactRef quantity; otherwise it reads the card's
 * current ArtifactQuantity.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Category("✫ Blackboard/Card")]
public class PutArtifactQuantityInBB : ActionTaskCard
{
    [SerializeField, HideInInspector]
    public BBParameter<int> m_value = new BBParameter<int>();
    [SerializeField, HideInInspector]
    public BBParameter<bool> m_original = new BBParameter<bool>();

    protected override void OnExecute()
    {
        int quantity = 0;
        EquipmentCard equipmentCard = Card as EquipmentCard;
        if (equipmentCard != null && equipmentCard.EquipmentCategory == Equipment.EquipmentType.Artifact)
        {
            if(m_original.value == true)
            {
                ArtifactRef artifact = equipmentCard.Equipment as ArtifactRef;
                // An artifact card whose equipment is not an ArtifactRef gives 1, while a card
                // that is not an artifact gives 0.
                quantity = artifact == null ? 1 : artifact.Quantity;
            }
            else
            {
                quantity = equipmentCard.ArtifactQuantity;
            }
        }

        if (m_value != null)
        {
            // The 0 for cards that are not artifacts is written too, replacing the old value.
            m_value.value = quantity;
        }

        EndAction();
    }
}
