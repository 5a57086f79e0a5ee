/*
 * Base for trait components that supply a requirement string, its format parameters and a string
 * library. UpdateBBFields binds this component's fields into the given blackboard and any nested
 * blackboards through BBParameter.SetBBFields.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using UnityEngine;

public abstract class TraitResource : MonoBehaviour, IStringLibraryOwner
{
    /// <summary>
    /// Calls GetComponent on every access.
    /// </summary>
    public Blackboard Blackboard { get { return GetComponent<Blackboard>(); } }

    public abstract IStringLibraryReader Requirement { get; }
    public abstract object[] RequirementParams { get; }
    public abstract StringLibrary StringLibrary { get; }

    public void UpdateBBFields(IBlackboard a_blackboard, List<IBlackboard> a_nestedBlackboards = null)
    {
        BBParameter.SetBBFields(this, a_blackboard, a_nestedBlackboards);
    }

}
