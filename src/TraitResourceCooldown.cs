using System.Diagnostics.CodeAnalysis;
using UnityEngine;

/// <summary>
/// A cooldown trait resource which acts as a little clock displaying the cooldown for an ability.
/// </summary>
public class TraitResourceCooldown : TraitResource
{
    /// <summary>
    /// Get the ability represented by this trait.
    /// </summary>
    private AbilityRef AbilityRef
    {
        get
        {
            // Needs an EquipmentCard on this object whose equipment carries an AbilityRef; if
            // either is missing, this throws on read.
            return GetComponent<EquipmentCard>().Equipment.GetComponent<AbilityRef>();
        }
    }

    /// <summary>
    /// Get the condition under which this trait should be displayed (the trait's subtitle)
    /// </summary>
    public override IStringLibraryReader Requirement
    {
        get
        {
            return TraitStringLibrary.Instance.CooldownString;
        }
    }

    /// <summary>
    /// Get the cooldown time of the ability as the single requirement parameter.
    /// </summary>
    public override object[] RequirementParams
    {
        get
        {
            // Builds a new array on each read, holding only the cooldown value as the ability
            // reports it at that moment.
            return new object[]{ AbilityRef.Cooldown };
        }
    }

    /// <summary>
    /// Inherited from the TraitStringLibrary.
    /// Cooldown requirement strings should be located in this string library.
    /// </summary>
    public override StringLibrary StringLibrary
    {
        get
        {
            return TraitStringLibrary.Instance;
        }
    }
}
