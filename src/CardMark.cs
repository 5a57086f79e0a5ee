using UnityEngine;
using NodeCanvas.Framework;

/// <summary>
/// Asset that carries the material used to mark cards by their owner.
/// </summary>
public class CardMark : ScriptableObject, IAsset, ISerializationCallbackReceiver
{
    public Material Material {
        get { return m_material; }
    }

    [SerializeField] string m_id = default;
    [SerializeField, HideInInspector] string m_assetGuid = default;

    [SerializeField] Material m_material = default;
    [SerializeField] bool m_assetVisible = default;

    /// <summary>
    /// Checks run in order: a challenge owner wins over an encounter, and an encounter wins over an
    /// owning card. The result is null when none of them gives a mark.
    /// </summary>
    public static CardMark GetInheritedMark( ITaskSystem a_taskSystem )
    {
        // If this if from a challenge, use the challenge's default mark.
        Challenge challenge = Task.GetOwner<Challenge>(a_taskSystem);
        if(challenge != null)
            return CardManager.Instance.DealerCardMark;

        // If this is from an encounter, use the encounter's owning card's mark or the challenge's mark.
        Encounter encounter = Task.GetOwner<Encounter>(a_taskSystem);
        if( encounter != null )
        {
            // If the encounter was sourced from a Challenge, use the challenge's default mark.
            Challenge sourceChallenge = encounter.Source as Challenge;
            if( sourceChallenge != null )
                return CardManager.Instance.DealerCardMark;

            // If the encounter was sourced from a card, use the cards mark as long as the encounter's card has been dealt.
            Card sourceCard = encounter.Source as Card;
            // An encounter from a card whose own card is not dealt yet falls through to the owning
            // card check below.
            if( sourceCard != null && encounter.Card != null )
                return encounter.Card.Mark;
        }

        // If this is from a card, use the card's mark
        Card owningCard = Task.GetOwner<Card>( a_taskSystem );
        if( owningCard != null && owningCard.Mark != null )
            return owningCard.Mark;

        return null;
    }

    #region IAsset implementation
    public string AssetId {
        get { return m_id; }
    }

    public string AssetGuid {
        get { return m_assetGuid; }
    }

    /// <summary>
    /// These are left empty; only the interface needs them.
    /// </summary>
    public void OnAfterDeserialize(){}
    public void OnBeforeSerialize(){}
    #endregion
}
