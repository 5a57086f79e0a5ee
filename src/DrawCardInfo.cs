using UnityEngine;

/// <summary>
/// Information for cards drawn - holds onto the original container too
/// </summary>
public class DrawCardInfo
{
    /// <summary>
    /// All three fields are set only by the constructor, so an instance never changes.
    /// </summary>
    private Card m_card = null;
    private CardContainer m_sourceContainer = null;
    private CardContainer m_usedContainer = null;

    /// <summary>
    /// Constructor to copy in information
    /// </summary>
    /// <param name="a_card">Card that was drawn</param>
    /// <param name="a_sourceContainer">Source container for card</param>
    /// <param name="a_usedContainer">Container used for card determination (usually the drawn deck)</param>
    public DrawCardInfo(Card a_card, CardContainer a_sourceContainer, CardContainer a_usedContainer)
    {
        // Stored exactly as given, and any of them may be null. Nothing changes them after
        // construction.
        m_card = a_card;
        m_sourceContainer = a_sourceContainer;
        m_usedContainer = a_usedContainer;
    }

    /// <summary>
    /// The drawn card, null if no card drawn
    /// </summary>
    public Card Card
    {
        get
        {
            return m_card;
        }
    }

    /// <summary>
    /// Value for original container, null if none
    /// </summary>
    public CardContainer SourceContainer
    {
        get
        {
            return m_sourceContainer;
        }
    }

    /// <summary>
    /// Value for used container, null if none (used container should be return location by default!)
    /// </summary>
    public CardContainer UsedContainer
    {
        get
        {
            return m_usedContainer;
        }
    }
}
