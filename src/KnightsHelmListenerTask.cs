/*
 * Adds m_defenceOffset to, or subtracts it from, the stat offset of the defence equipment behind
 * the agent's card link, depending on m_mode. The owner's stat mod source is passed along when the
 * owner provides one. The action ends in SetOffset's callback. It ends at once if the link is
 * null, does not resolve to an EquipmentCard, or its equipment is not a DefenceEquipmentRef.
 */
using UnityEngine;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

[Name("Knight's Helm Listener")]
[Category("Bespoke")]
public class KnightsHelmListenerTask : ActionTask<CardLink>
{
    public enum ModeType
    {
        Apply,
        Revert
    }

    [SerializeField, HideInInspector]
    public ModeType m_mode;
    [SerializeField, HideInInspector]
    public BBParameter<int> m_defenceOffset = new BBParameter<int>();

    protected override void OnExecute()
    {
        DefenceEquipmentRef defenceEquipmentRef = null;
        CardLink cardLink = agentObject;

        if (cardLink != null)
        {
            var equipmentCard = cardLink.Resolve() as EquipmentCard;

            if(equipmentCard != null)
            {
                defenceEquipmentRef = equipmentCard.Equipment as DefenceEquipmentRef;
            }
        }

        if(defenceEquipmentRef != null)
        {
            IStatModSource statModSource = null;

            var statModSourceOwner = ownerSystem as IStatModSource;

            if(statModSourceOwner != null)
            {
                statModSource = statModSourceOwner.StatModSource;
            }

            // The change is applied on top of the current offset, so Apply followed by Revert with
            // the same value restores it; for example, 2 plus 3 gives 5, and reverting returns it
            // to 2.
            float offset = defenceEquipmentRef.Stat.GetOffset();

            switch(m_mode)
            {
                case ModeType.Apply:
                    offset += m_defenceOffset.value;
                    break;

                case ModeType.Revert:
                    offset -= m_defenceOffset.value;
                    break;
            }

            // EndAction is reached only through SetOffset's callback, so the action stays running
            // until that callback fires.
            defenceEquipmentRef.Stat.SetOffset(offset, (a) => { OnComplete(); }, statModSource);
        }
        else
        {
            OnComplete();
        }
    }

    private void OnComplete()
    {
        EndAction();
    }
}
