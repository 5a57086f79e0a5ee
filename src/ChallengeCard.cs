/*
 * A challenge card that holds a challenge prefab, a localised description, a set of voice clips
 * and a reward token owner. Completion counts and token ownership come from the current profile's
 * challenge data, which is matched by the prefab's Id. CreateChallenge reuses saved profile data
 * when it exists, or builds fresh data from the prefab's defaults, and then instantiates the
 * challenge. The voice-clip and validatable enumerations list this card's assets for other systems
 * to walk.
 */
using Fentera.Data;


using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Platform.Models;

using UnityEngine;

public class ChallengeCard : Card
{
    [SerializeField]
    private CardData m_cardData = null;

    [SerializeField]
    private Challenge m_challengePrefab = null;

    [SerializeField]
    private VariableString m_description = null;

    [SerializeField]
    private VoiceClip m_dealVoiceClip = null;

    [SerializeField]
    private VoiceClip m_completeVoiceClip = null;

    [SerializeField]
    private VoiceClip m_deathVoiceClip = null;

    [SerializeField]
    private VoiceClip m_rewardsVoiceClip = null;

    [SerializeField]
    private VoiceClip m_mapVoiceClip = null;

    [SerializeField]
    private VoiceClip[] m_dungeonLevelVoiceClips = null;

    [SerializeField]
    private VoiceClip m_lastDungeonLevelVoiceClip = null;

    [SerializeField]
    private VoiceClip m_anecdoteVoiceClip = null;

    [SerializeField]
    private VoiceClip m_challengeSplashClip = null;

    [SerializeField]
    private TokenOwner m_rewardsTokenOwner = null;

    [SerializeField]
    private PlatformPresence m_platformPresence;

    [SerializeField]
    private bool m_isScored;
    
    public bool IsScored
    {
        get { return this.m_isScored; }
    }

    public override CardData CardData
    {
        get
        {
            return this.m_cardData;
        }

        protected set
        {
            this.m_cardData = value;
        }
    }

    public Challenge ChallengePrefab
    {
        get
        {
            return this.m_challengePrefab;
        }

        set
        {
            this.m_challengePrefab = value;
        }
    }

    public string Description
    {
        get
        {
            // Localises the description through the card's string library using the key of the
            // variable string.
            return this.StringLibrary.Localise(this.m_description.Key);
        }
    }

    public VariableString DescriptionVariableString
    {
        get
        {
            return this.m_description;
        }
    }

    public VoiceClip DealVoiceClip
    {
        get
        {
            return this.m_dealVoiceClip;
        }
    }

    public VoiceClip CompleteVoiceClip
    {
        get { return this.m_completeVoiceClip; }
    }

    public VoiceClip DeathVoiceClip
    {
        get { return this.m_deathVoiceClip; }
    }

    public VoiceClip RewardsVoiceClip
    {
        get
        {
            return this.m_rewardsVoiceClip;
        }
    }

    public VoiceClip MapVoiceClip
    {
        get
        {
            return m_mapVoiceClip;
        }
    }

    public VoiceClip[] DungeonLevelVoiceClips
    {
        get
        {
            return m_dungeonLevelVoiceClips;
        }
    }

    public VoiceClip LastDungeonLevelVoiceClip
    {
        get
        {
            return m_lastDungeonLevelVoiceClip;
        }
    }

    public VoiceClip AnecdoteVoiceClip
    {
        get
        {
            return m_anecdoteVoiceClip;
        }
    }

    public VoiceClip ChallengeSplashClip
    {
        get { return this.m_challengeSplashClip; }
    }

    public PlatformPresence PlatformPresence { get { return this.m_platformPresence; } }
    
    public TokenOwner ChallengeRewardToken
    {
        get { return this.m_rewardsTokenOwner; }
        set { this.m_rewardsTokenOwner = value; }
    }

    public override string Sting
    {
        get
        {
            // A sting set on the base card takes priority. Otherwise the name is built here, for
            // example "sting_challenge_brimstone" for a Brimstone-rarity card and
            // "sting_challenge" for any other rarity.
            string baseSting = base.Sting;
            if (!string.IsNullOrEmpty(baseSting))
                return baseSting;

            string stingName = "sting_challenge";
            if(this.Rarity == CardRarity.Brimstone)
            {
                stingName += "_brimstone";
            }
            return stingName;
        }
    }

    /// <summary>
    /// Rewards are only given when a reward token is set, the token owner allows giving tokens to
    /// the current profile, and the challenge has never been completed.
    /// </summary>
    public bool CanGiveRewards
    {
        get
        {
            if (ChallengeRewardToken == null)
            {
                return false;
            }
            if (!global::TokenOwner.CanGiveTokens(ChallengeRewardToken, ProfileManager.Instance.Profile))
            {
                return false;
            }
            if (GetTimesCompleted() != 0)
            {
                return false;
            }
            return true;
        }
    }
    
    public override CardType CardType
    {
        get { return global::CardType.Challenge; }
    }

    /// <summary>
    /// This and the next three overrides yield the base card's items unchanged and add nothing of
    /// their own.
    /// </summary>
    protected override IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
    {
        foreach (ITaskHolderProxy taskHolderProxy in base.EnumerateTaskHolderProxies())
        {
            yield return taskHolderProxy;
        }
    }

    protected override IEnumerable<ICardHolder> EnumerateCardHolders()
    {
        foreach (ICardHolder cardHolder in base.EnumerateCardHolders())
        {
            yield return cardHolder;
        }
    }

    protected override IEnumerable<ICardHolderProxy> EnumerateCardHolderProxies()
    {
        foreach (ICardHolderProxy cardHolderProxy in base.EnumerateCardHolderProxies())
        {
            yield return cardHolderProxy;
        }
    }

    protected override IEnumerable<ICardSetHolder> EnumerateCardSetHolders()
    {
        foreach (ICardSetHolder cardSetHolder in base.EnumerateCardSetHolders())
        {
            yield return cardSetHolder;
        }
    }

    public bool PlayerHasSilverToken
    {
        // Silver ownership is inferred from the completion count, not from any token stored in the
        // profile.
        get
        {
            // If the challenge is completed at least once, the player is the owner of the silver token.
            return GetTimesCompleted() > 0;
        }
    }

    public bool PlayerHasGoldToken
    {
        get
        {
            // Both the manager and its profile are null-checked, so the result is false when no
            // profile is loaded.
            ProfileManager profileManager = ProfileManager.Instance;

            if (profileManager != null)
            {
                ProfileData profile = profileManager.Profile;

                if (profile != null)
                {
                    // If the profile contains the gold token, the player has the gold token for this challenge.
                    return HasGoldToken(profile);
                }
            }

            return false;
        }
    }

    public bool HasGoldToken(ProfileData a_profile)
    {
        // Checks the card's own TokenOwner from the base card, not the reward token, against the
        // owner ids stored in the profile.
        return this.TokenOwner != null && a_profile.TokenOwners.Contains(this.TokenOwner.Id);
    }

    public Challenge CreateChallenge()
    {
        // Grab the profile challenge data if it exists.
        ChallengeData data = null;

        if (ProfileManager.Instance != null)
        {
            // Saved challenge data is matched to this card through the Id of the challenge prefab.
            data = ProfileManager.Instance.Profile.ChallengeData.FirstOrDefault(c => c.Id == this.m_challengePrefab.Id);
        }

        // Otherwise create new data with default.
        if (data == null)
        {
            // When there is no saved record, the new data is seeded from the prefab's default
            // data.
            data = new ChallengeData(this.m_challengePrefab.Data);
        }

        Challenge challenge = Challenge.Create(this.m_challengePrefab, this, data);

        return challenge;
    }

    public int GetTimesCompleted()
    {
        if (ProfileManager.Instance != null)
        {
            ProfileData profile = ProfileManager.Instance.Profile;

            if (profile != null)
            {
                // Returns 0 when there is no profile manager or no loaded profile.
                return TimesCompleted(profile);
            }
        }

        return 0;
    }

    public int TimesCompleted(ProfileData a_profile)
    {
        ChallengeData data = a_profile.ChallengeData.FirstOrDefault(c => c.Id == this.m_challengePrefab.Id);
        // A profile with no record for this challenge counts as zero completions.
        return data == null ? 0 : data.TimesCompleted;
    }

    public override IEnumerable<IVoiceClip> VoiceClips
    {
        get
        {
            // Yields the base clips first, then this card's clips in order: deal, complete, death,
            // rewards, map, each dungeon-level clip, last dungeon level and anecdote. Unassigned
            // clips are yielded as null.
            foreach (IVoiceClip voiceClip in base.VoiceClips)
            {
                yield return voiceClip;
            }

            yield return this.m_dealVoiceClip;
            yield return this.m_completeVoiceClip;
            yield return this.m_deathVoiceClip;
            yield return this.m_rewardsVoiceClip;
            yield return this.m_mapVoiceClip;
            
            foreach(var clip in this.m_dungeonLevelVoiceClips)
                yield return clip;

            yield return this.m_lastDungeonLevelVoiceClip;
            yield return this.m_anecdoteVoiceClip;
        }
    }

    public override IEnumerable<IValidatable> Validatables
    {
        get
        {
            // Yields only the reward token and the challenge prefab, without any base
            // validatables.
            yield return this.ChallengeRewardToken;
            yield return this.ChallengePrefab;
        }
    }
}
