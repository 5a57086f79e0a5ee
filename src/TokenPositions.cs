/*
 * Holds the table transforms for the gold and silver challenge token spots and their hover spots,
 * the bowl slots and a token floater. It registers itself with TokenManager in Awake and
 * deregisters in OnDestroy so the manager can reach the current table's positions. If no
 * TokenManager exists during Awake, the component is never registered.
 */
using UnityEngine;

public class TokenPositions : MonoBehaviour 
{
	[SerializeField] 
    private Transform m_challengeGoldPosition = null;
    public Transform ChallengeGoldPosition { get { return m_challengeGoldPosition; } }

	[SerializeField] 
    private Transform m_challengeGoldHoverPosition = null;
    public Transform ChallengeGoldHoverPosition { get { return m_challengeGoldHoverPosition; } }

	[SerializeField] 
    private Transform m_challengeSilverPosition = null;
    public Transform ChallengeSilverPosition { get { return m_challengeSilverPosition; } }

	[SerializeField] 
    private Transform m_challengeSilverHoverPosition = null;
    public Transform ChallengeSilverHoverPosition { get { return m_challengeSilverHoverPosition; } }

    [SerializeField]
    private Transform[] m_bowlPositions = null;
    public Transform[] BowlPositions { get { return m_bowlPositions; } }

    [SerializeField]
    private TokenFloater m_tokenFloater = null;
    public TokenFloater TokenFloater { get { return m_tokenFloater; } }

    void Awake()
    {
        RegisterWithManager();
    }

    void OnDestroy()
    {
        DeregisterWithManager();
    }

    void RegisterWithManager()
    {
        if(TokenManager.Instance != null)
            TokenManager.Instance.RegisterCardTablePositions(this);
    }

    void DeregisterWithManager()
    {
        if(TokenManager.Instance != null)
            TokenManager.Instance.DeRegisterCardTablePositions(this);
    }

    /// <summary>
    /// Out-of-range indices are clamped to the nearest slot. With 3 bowl positions, index 5 gives
    /// slot 2 and -1 gives slot 0. At least one bowl position must be assigned.
    /// </summary>
    public Transform GetBowlPosition(int a_index)
    {
        return BowlPositions[Mathf.Clamp(a_index, 0, BowlPositions.Length - 1)];
    }

}
