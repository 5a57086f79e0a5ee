using UnityEngine;

/// <summary>
/// The fortune whose reward cards a card set modifier container shows (the fortune card last dealt
/// to the fortune deck), and the timing of their deal into view: each card takes
/// CardTransitionTime, CardTransitionDelay after the one before, and CurrentFortune's reveal sound
/// plays on it.
/// </summary>
public class FortuneManager : MonoBehaviour
{
    public const float CardTransitionTime = Card.DefaultDealDuration;

    public const float CardTransitionDelay = 0.1f;

    private static FortuneManager m_instance = null;

    public static FortuneManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    public FortuneCard CurrentFortune
    {
        get
        {
            return DeckManager.Instance.Fortune.TopCard as FortuneCard;
        }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }
}
