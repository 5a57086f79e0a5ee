/*
 * Supplies the bash requirement string from the shared trait string library, formatted with the
 * EquipmentCard's bash counter. It needs an EquipmentCard on the same object.
 */
using UnityEngine;

public class TraitResourceBash : TraitResource
{
    public override IStringLibraryReader Requirement
    {
        get
        {
            return TraitStringLibrary.Instance.BashRequirementString;
        }
    }

    public override object[] RequirementParams
    {
        get
        {
            return new object[] { GetComponent<EquipmentCard>().BashCounter };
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
