/*
 * Binds a map section to one challenge set. It supplies the title, subheading and sprite for its
 * button, counts challenges for visibility, and tracks new content by storing the set's count in
 * profile key data under a per-set key. DisplaySection switches the active set, runs the refresh
 * callback and then marks the section seen.
 */
using System;
using Fentera.Data;
using UnityEngine;

public class UIChallengeMapSection : MonoBehaviour
{
    [SerializeField]
    private string m_displaySprite;

    [SerializeField]
    private StringLink m_title;

    [SerializeField]
    private StringLink m_subHeading;

    [SerializeField]
    private ChallengeManager.ChallengeSetNames m_challengeSet;

    public string DisplaySprite
    {
        get { return m_displaySprite; }
    }

    public StringLink Title
    {
        get { return m_title; }
    }

    public StringLink Subheading
    {
        get { return m_subHeading; }
    }

    public string SetName
    {
        get { return m_challengeSet.ToString(); }
    }
    
    public virtual int NumChallenges
    {
        get { return ChallengeManager.Instance.NumChallenges(m_challengeSet.ToString(), false); }
    }
    
    protected string KeyDataName
    {
        get { return "ChallengeMap_" + this.m_challengeSet; }
    }

    /// <summary>
    /// The Game set never reports new content. For other sets, any difference between the stored
    /// and current count counts as new, so stored 5 and current 8 is true, and stored 8 and current
    /// 5 is also true.
    /// </summary>
    public virtual bool HasNewContent()
    {
        if (m_challengeSet == ChallengeManager.ChallengeSetNames.ChallengeSet_Game)
        {
            return false;
        }

        KeyData data = ProfileManager.Instance.Profile.KeyData;

        return !(data.GetInt(KeyDataName) == ChallengeManager.Instance.NumChallenges(m_challengeSet.ToString(), true));
    }

    protected virtual void MarkAsSeen()
    {
        KeyData data = ProfileManager.Instance.Profile.KeyData;

        data.SetInt(KeyDataName, ChallengeManager.Instance.NumChallenges(m_challengeSet.ToString(), true));
    }

    public virtual bool IsVisible()
    {
        return NumChallenges > 0;
    }

    public virtual void DisplaySection(UIChallengeNav a_challengeNav, Action a_refreshMapCallback)
    {

        ChallengeManager.Instance.SetChallengeSet(SetName);

        if (a_refreshMapCallback != null)
        {
            a_refreshMapCallback();
        }

        MarkAsSeen();
    }

    public virtual void HideSection()
    {

    }
}
