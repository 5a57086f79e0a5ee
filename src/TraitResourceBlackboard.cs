/*
 * A trait resource whose requirement text is a designer-set VariableString serialized on this
 * component and read through the StringLibrary on the same GameObject.
 */
using UnityEngine;

public class TraitResourceBlackboard : TraitResource
{
    [SerializeField, HideInInspector, NodeCanvas.Framework.IncludeParseVariables]
    private VariableString m_requirementString;

    public VariableString RequirementString
    {
        get
        {
            return m_requirementString;
        }
    }

    public override IStringLibraryReader Requirement
    {
        get
        {
            return m_requirementString;
        }
    }

    public override object[] RequirementParams
    {
        get
        {
            // The requirement takes no format parameters.
            return null;
        }
    }

    public override StringLibrary StringLibrary
    {
        get
        {
            return GetComponent<StringLibrary>();
        }
    }
}
