/*
 * Links token reward data to a Card, Addon or ShardType component on the same object, and takes
 * its Id from whichever of those is found first. Static helpers use the profile and TokenManager
 * to decide whether a token is already held, bet or pending, and whether it can still be given.
 * They also look up an owner by Id across the loaded assets and apply an owner's rewards while
 * recording its Id in the profile. BuildTokenInstance gives every data entry this object's local
 * string library before it builds the token from the appearance prefab. The enumeration members
 * flatten the rewards of each data entry.
 */
using Fentera.Data;
using NodeCanvas.Framework;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TokenOwner : MonoBehaviour, ICardHolderProxy, IStringLibraryOwner, IValidatable
{
    /// <summary>
    /// ApplyData invokes this static delegate with the activating owner's data collection. It is
    /// skipped while no listener is set.
    /// </summary>
    public static Token.DataDelegate OnAnyTokenActivated { get; set; }

    [SerializeField]
    private List<Token.Data> m_tokenDataCollection = new List<Token.Data>();
    [SerializeField]
    private TokenAppearanceLink m_appearanceLink = new TokenAppearanceLink();

    /// <summary>
    /// Card, Addon and Shard each call GetComponent on every access. CalculateId tests them in that
    /// order.
    /// </summary>
    public Card Card { get { return GetComponent<Card>(); } }
    public Addon Addon { get { return GetComponent<Addon>(); } }
    public ShardType Shard { get { return GetComponent<ShardType>(); } }

    private string m_id;
    /// <summary>
    /// The Id is computed lazily. If none of the three components is present, m_id stays empty, so
    /// every access logs a message and runs CalculateId again.
    /// </summary>
    public string Id
    {
        get
        {
            if (string.IsNullOrEmpty(m_id))
                CalculateId();

            if (string.IsNullOrEmpty(m_id))
                UnityEngine.Debug.Log("[TokenOwner] Token owner " + this.name + " has an empty ID, this should not happen!");

            return m_id;
        }
    }
    
    public List<Token.Data> TokenDataCollection
    {
        get { return m_tokenDataCollection; }
    }

    private LocalStringLibrary m_stringLibrary;

    private Token m_tokenInstance;
    public Token TokenInstance { get { return m_tokenInstance; } }

    [SerializeField]
    private int m_tokenPriority = 1;
    public int TokenPriority
    {
        get { return m_tokenPriority; }
    }

    private bool m_forceTokenAppearance = false;
    public bool ForceTokenAppearance
    { get { return m_forceTokenAppearance; }
        set { m_forceTokenAppearance = value; }
    }

    public TokenAppearance AppearancePrefab
    {
        get { return m_appearanceLink.Resolve(); }
        set { m_appearanceLink.Set(value); }
    }

    /// <summary>
    /// True when any token in TokenManager's Pending collection has an owner whose Id matches this
    /// one.
    /// </summary>
    public bool WonThisChallenge
    {
        get
        { 
            TokenManager manager = TokenManager.Instance;

            if (manager.Pending.Any(t => t.Owner.Id == this.Id))
            {
                return true;
            }

            return false;
        }
    }

    /// <summary>
    /// Counts every Add, Remove and Unpin entry across all data entries. For example, one entry
    /// with 2 adds and 1 remove plus another with 1 unpin gives 4.
    /// </summary>
    public int TotalRewards
    {
        get
        {
            if (m_tokenDataCollection == null)
                return 0;

            return m_tokenDataCollection.Sum(c => c.Rewards.Add.Count + c.Rewards.Remove.Count + c.Rewards.Unpin.Count);
        }
    }

    /// <summary>
    /// Uses the same test as TotalRewards &gt; 0, but returns at the first data entry that has a
    /// non-empty list.
    /// </summary>
    public bool AnyRewards
    {
        get
        {
            if (m_tokenDataCollection != null)
            {
                for (int dataIndex = 0; dataIndex < m_tokenDataCollection.Count; dataIndex++)
                {
                    Token.Data tokenData = m_tokenDataCollection[dataIndex];
                    CardRewards rewards = tokenData.Rewards;

                    if (rewards.Add.Count > 0 || rewards.Remove.Count > 0 || rewards.Unpin.Count > 0)
                        return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// True only when the token is not already held, bet or pending and it still has at least one
    /// reward entry.
    /// </summary>
    public static bool CanGiveTokens(TokenOwner a_tokenOwner, ProfileData a_profileData)
    {
        return !IsInPlay(a_tokenOwner, a_profileData) && a_tokenOwner.AnyRewards;
    }

    /// <summary>
    /// For the reward token of a challenge card, held means the profile has completed the challenge
    /// with this Id at least once, and the TokenOwners list is not consulted. Every other owner is
    /// held when its Id is in the profile's TokenOwners. Bet and pending tokens also count as in
    /// play.
    /// </summary>
    public static bool IsInPlay(TokenOwner a_tokenOwner, ProfileData a_profileData)
    {
        var challengeCard = a_tokenOwner.Card as ChallengeCard;

        if (challengeCard != null)
        {
            if (a_tokenOwner == challengeCard.ChallengeRewardToken)
            {
                for (int j = 0; j < a_profileData.ChallengeData.Count; j++)
                {
                    ChallengeData challengeData = a_profileData.ChallengeData[j];
                    if (challengeData.Id == a_tokenOwner.Id && challengeData.TimesCompleted > 0)
                        return true;
                }
            }
            else if(a_profileData.TokenOwners.Contains(a_tokenOwner.Id))
            {
                return true;
            }
        }
        else if(a_profileData.TokenOwners.Contains(a_tokenOwner.Id))
        {
            return true;
        }

        // check if token is being bet, or part of pending collection
        TokenManager manager = TokenManager.Instance;
        // With no TokenManager present, the bet and pending checks are skipped and only the
        // profile decides.
        if (manager != null)
        {
            if (manager.HasBet && manager.CurrentBet.TokenOwner.Id == a_tokenOwner.Id)
                return true;

            if (manager.Pending.Any(t => t.Owner.Id == a_tokenOwner.Id))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Searches cards first, then token addons, then shard types, and returns the first match, so
    /// an Id shared by two assets resolves to the earlier one. An empty Id logs a message and
    /// returns null.
    /// </summary>
    public static TokenOwner GetTokenOwnerById(string a_id)
    {
        if(string.IsNullOrEmpty(a_id))
        {
            UnityEngine.Debug.Log("TokenOwner with Empty ID");
            return null;
        }

        AssetManager assetManager = AssetManager.Instance;

        if (assetManager == null)
            return null;
        foreach (Card card in assetManager.Cards.Assets)
        {
            if (card.TokenOwner != null && card.TokenOwner.Id == a_id)
                return card.TokenOwner;
        }

        foreach (Addon addon in assetManager.Addons.Assets)
        {
            TokenAddon tokenAddon = addon as TokenAddon;
            if (tokenAddon != null && tokenAddon.TokenOwner != null && tokenAddon.TokenOwner.Id == a_id)
                return tokenAddon.TokenOwner;
        }

        foreach (ShardType shardType in assetManager.ShardTypes.Assets)
        {
            // Shard owners are not held directly, so ShardManager is asked to resolve the Id for
            // each shard type in turn.
            TokenOwner shardTokenOwner = ShardManager.GetOwnerForId(shardType, a_id);
            if (shardTokenOwner != null)
                return shardTokenOwner;
        }

        return null;
    }

    /// <summary>
    /// Applies every reward set, notifies listeners and then records the Id in the profile. The
    /// Contains checks keep the Id to one entry in TokenOwners and, for owners on an Addon, one
    /// entry in AddonTokenOwners.
    /// </summary>
    public static void ApplyData(TokenOwner a_tokenOwner)
    {
        CardRewards.ApplyRewards(a_tokenOwner.GetRewards());
        if (OnAnyTokenActivated != null)
            OnAnyTokenActivated(a_tokenOwner.TokenDataCollection);

        ProfileData profileData = ProfileManager.Instance.Profile;

        if (!profileData.TokenOwners.Contains(a_tokenOwner.Id))
            profileData.TokenOwners.Add(a_tokenOwner.Id);

        if (a_tokenOwner.Addon != null && !profileData.AddonTokenOwners.Contains(a_tokenOwner.Id))
            profileData.AddonTokenOwners.Add(a_tokenOwner.Id);
    }

    /// <summary>
    /// Create a token instance based on its Local String Library
    /// </summary>
    public void BuildTokenInstance()
    {
        // All entries share the LocalStringLibrary component found on this object, so the token's
        // strings resolve through it. The cast matches because the StringLibrary getter only
        // fetches that type.
        foreach(Token.Data data in TokenDataCollection)
        {
            data.Library = (LocalStringLibrary)StringLibrary;
        }
        m_tokenInstance = Token.Build(AppearancePrefab, this);
    }

    /// <summary>
    /// Precedence is Card, then Addon, then Shard. A shard Id comes from ShardManager for this
    /// particular owner, so owners on the same shard type can have different Ids. With none of the
    /// three present, m_id is left unchanged.
    /// </summary>
    private void CalculateId()
    {
        //setting ID from reference resource -  depending on which asset type we're dealing with
        if(Card != null)
        {
            m_id = Card.CardData.Id;
        }else
        if(Addon != null)
        {
            m_id = Addon.AssetId;
        }else
        if(Shard != null)
        {
            m_id = ShardManager.GetTokenID(Shard, this);
        }
    }

    #region Parameter Collection
    /// <summary>
    /// The enumeration is deferred, so it reflects the collection at the time it is iterated, not
    /// at the time of the call.
    /// </summary>
    public IEnumerable<CardRewards> GetRewards()
    {
        foreach (var data in m_tokenDataCollection)
        {
            yield return data.Rewards;
        }
    }

    /// <summary>
    /// Yields the card of every Add entry across all data entries, in collection order.
    /// </summary>
    public IEnumerable<Card> GetRewardCards()
    {
        foreach (var data in m_tokenDataCollection)
        {
            foreach(var card in data.Rewards.Add.Select(a_entry => a_entry.Card))
            {
                yield return card;
            }
        }
    }

    public IEnumerable<CardRewards.Entry> GetRewardAddCards()
    {
        foreach (var data in m_tokenDataCollection)
        {
            foreach (var entry in data.Rewards.Add)
            {
                yield return entry;
            }
        }
    }

    /// <summary>
    /// Exposes each reward set as a card holder. This owner has no nested proxies, so
    /// GetCardHolderProxies yields nothing.
    /// </summary>
    public IEnumerable<ICardHolder> GetCardHolders()
    {
        foreach (var data in m_tokenDataCollection)
        {
            yield return data.Rewards;
        }
    }

    public IEnumerable<ICardHolderProxy> GetCardHolderProxies()
    {
        yield break;
    }

    #endregion

    #region IStringLibraryOwner

    public StringLibrary StringLibrary
    {
        get
        {
            // The component is cached once it is found. If none is found, the field stays null and
            // GetComponent is tried again on the next access.
            if (m_stringLibrary == null)
                m_stringLibrary = GetComponent<LocalStringLibrary>();

            return m_stringLibrary;
        }
    }

    #endregion

    /// <summary>
    /// The reward set of every data entry is offered for validation. Validate itself adds no checks
    /// of its own.
    /// </summary>
    public IEnumerable<IValidatable> Validatables
    {
        get
        {
            for (int dataIndex = 0; dataIndex < m_tokenDataCollection.Count; dataIndex++)
                yield return m_tokenDataCollection[dataIndex].Rewards;
        }
    }

    public void Validate(Object a_context, System.Action<Object, string> a_failCallback)
    {

    }
}
