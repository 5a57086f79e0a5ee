/*
 * Maps a companion card to an animator controller from a list edited on the asset. The first entry
 * whose companion type the card contains is used; a rarity override matching the card's rarity
 * with a controller wins, then the entry's general controller, otherwise null.
 */
using Fentera;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomisationCompanionAnimations", menuName = "Fentera/Customisation/Idle Animations")]
public class CustomisationIdleAnimations : ScriptableObject
{
    [SerializeField] private CompanionAnimator[] m_companionAnimators;
    public CompanionAnimator[] CompanionAnimators       => m_companionAnimators;

    public RuntimeAnimatorController GetAnimationControllerForCompanion(CompanionCard a_companionCard)
    {
        // If no entry matches, FirstOrDefault returns a default struct with null fields, so the
        // method falls through to return null.
        var container = m_companionAnimators.FirstOrDefault(c => a_companionCard.ContainsCompanionType( c.CompanionType));

        // If we have specific rarity animations
        // Check for a match on those first
        if(container.RarityOverrides != null && container.RarityOverrides.Length > 0)
        {
            // Overrides are checked in order; the first with matching rarity and a non-null
            // controller is returned, and a match with no controller is skipped.
            for(int i = 0; i < container.RarityOverrides.Length; i++)
            {
                var item = container.RarityOverrides[i];
                var rarity = item.CompanionRarity;

                if (rarity == a_companionCard.Rarity)
                {
                    if(item.AnimatorController != null)
                    {
                        return item.AnimatorController;
                    }
                }
            }
        }

        // Otherwise, fall back to see if we have
        // a general animation for this companion card
        if (container.AnimatorController != null)
        {
            return container.AnimatorController;
        }

        return null;
    }

    [System.Serializable]
    public struct CompanionAnimator
    {
        public CompanionType CompanionType;
        public RuntimeAnimatorController AnimatorController;
        public CompanionRarityAnimator[] RarityOverrides;
    }

    [System.Serializable]
    public struct CompanionRarityAnimator
    {
        public CardRarity CompanionRarity;
        public RuntimeAnimatorController AnimatorController;
    }
}
