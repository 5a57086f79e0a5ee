using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// A trait resource for trials.
/// </summary>
public class TraitResourceTrial : TraitResource
{
    /// <summary>
    /// This resource has no requirement string.
    /// </summary>
    public override IStringLibraryReader Requirement
    {
        // With a null requirement and null parameters, this resource gives no requirement text;
        // only the shared trait string library is supplied.
        get
        {
            return null;
        }
    }

    /// <summary>
    /// This resource has no requirement parameters.
    /// </summary>
    public override object[] RequirementParams
    {
        get
        {
            return null;
        }
    }

    /// <summary>
    /// Inherited from the TraitStringLibrary.
    /// </summary>
    public override StringLibrary StringLibrary
    {
        get
        {
            return TraitStringLibrary.Instance;
        }
    }
}
