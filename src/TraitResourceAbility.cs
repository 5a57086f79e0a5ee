/*
 * Supplies the ability requirement string from the shared trait string library, formatted with the
 * EquipmentCard's ability attack counter. It needs an EquipmentCard on the same object.
 */
using UnityEngine;

public class TraitResourceAbility : TraitResource
{
    public override IStringLibraryReader Requirement
    {
        get
        {
            return TraitStringLibrary.Instance.AbilityRequirementString;
        }
    }

    public override object[] RequirementParams
    {
        get
        {
            return new object[] { GetComponent<EquipmentCard>().AbilityAttackCounter };
        }
    }

    public override StringLibrary StringLibrary
    {
        get
        {
            return (StringLibrary)TraitStringLibrary.Instance;
        }
    }
}
