using System.Diagnostics.CodeAnalysis;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// A trait resource displaying the high score and number of attempts of a companion in the current challenge.
/// </summary>
public class TraitResourceHighScore : TraitResource
{
    /// <summary>
    /// Stays null until Set is called; until then every readout returns 0 or null.
    /// </summary>
    private CompanionCard m_companionCard;

    public int HighScore
    {
        get
        {
            if (m_companionCard != null)
            {
                ProfileData profileData = ProfileManager.Instance.Profile;
                // Scores are keyed by the current challenge, the companion card and its type mask.
                // With no earlier score, the high score is 0.
                ScoreData historyScore = ScoreUtils.GetLastScore(profileData, Challenge.Instance.Card.CardData.Id, m_companionCard.CardData.Id, (int)m_companionCard.CompanionTypeMask);

                if (historyScore != null)
                {
                    ScoreData highScore = ScoreUtils.GetHighScore(profileData, historyScore);

                    return ScoreUtils.CalculateTotal(highScore);
                }
            }

            return 0;
        }
    }

    public int Attempts
    {
        get
        {
            if (m_companionCard != null)
            {
                ProfileData profileData = ProfileManager.Instance.Profile;
                // Recomputed from the profile on every read, so new history shows up without
                // calling Set again.
                return ScoreUtils.GetHistory(profileData, Challenge.Instance.Card.CardData.Id, m_companionCard.CardData.Id, (int)m_companionCard.CompanionTypeMask);
            }

            return 0;
        }
    }

    public StringLink CompanionName
    {
        get
        {
            if (m_companionCard != null)
            {
                return m_companionCard.PrimaryAIRef.Name;
            }

            return null;
        }
    }

    /// <summary>
    /// This resource has no requirement string.
    /// </summary>
    public override IStringLibraryReader Requirement
    {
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
    /// Get the string library attached to this resource.
    /// </summary>
    public override StringLibrary StringLibrary
    {
        get
        {
            return GetComponent<StringLibrary>();
        }
    }

    public void Set(CompanionCard a_card)
    {
        m_companionCard = a_card;
    }
}
