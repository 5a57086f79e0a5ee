using UnityEngine;

/// <summary>
/// Base condition asset whose default Validate accepts every card. Subclasses read m_useOwnerAsCard
/// to pick between the passed card and their own linked card.
/// </summary>
public class TraitCondition : ScriptableObject
{
    [SerializeField]
    protected bool m_useOwnerAsCard;

    public virtual bool Validate(Card a_card)
    {
        return true;
    }
}
