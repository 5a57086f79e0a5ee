/*
 * Provides the cooldown requirement text for a companion card. The cooldown value is read from the
 * CompanionRef on the first template of the card's AI spawner prefab.
 */
using UnityEngine;

public class TraitCompanionAbility : TraitResource
{
    /// <summary>
    /// Only the first template is considered. The result is null when there are no templates or the
    /// first template has no Ref. A CompanionCard must be on the same object.
    /// </summary>
    private CompanionRef CompanionRef
    {
        get
        {
            CompanionCard companionCard = GetComponent<CompanionCard>();
            if (companionCard.AISpawnerPrefab.Templates.Length == 0)
            {
                return null;
            }

            AIRef template = companionCard.AISpawnerPrefab.Templates[0].Ref;

            if(template == null)
            {
                return null;
            }
            return template.GetComponent<CompanionRef>();
        }
    }

    public override IStringLibraryReader Requirement
    {
        get
        {
            return TraitStringLibrary.Instance.CooldownString;
        }
    }

    public override object[] RequirementParams
    {
        get
        {
            CompanionRef companionRef = CompanionRef;
            // When no companion reference can be found, no format parameters are returned.
            if (companionRef != null)
                return new object[] { companionRef.Cooldown };

            return null;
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
