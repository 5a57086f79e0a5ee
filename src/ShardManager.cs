/*
 * Tracks which cards have yielded shards and animates betting a shard on a card. Each claimed card
 * id is held in a per-run pending dictionary until OnChallengeEnd appends it to the profile's
 * ShardTypeData. LoadShards must run once first: it adopts any saved pending run, clones every
 * ShardType asset and builds a hidden ShardGroup for each. A bet starts with PlaceBet or
 * PlaceAndWaitForBet. This moves the card to a container, spawns a Shard at the card's "shard"
 * node, flies it to a hover anchor and shows the type's group. It ends with WinBet, which claims
 * the shard, adds it to the group and may convert the group into a reward token, or with LoseBet,
 * which flies it back and destroys it. The static helpers reach the pending data through the
 * singleton set in Awake.
 */
using System.Collections;
using System.Collections.Generic;

using Fentera;
using Fentera.Data;
using UnityEngine;

/*
 * Class to manage the flow and spawning of Shards and the profile side of things
 */
public class ShardManager : MonoBehaviour
{
    /// <summary>
    /// Signature of OnTokenOwnerCreated, which PlayWinBetAnimation raises with the reward whose
    /// token it has just built.
    /// </summary>
    public delegate void TokenOwnerDelegate( TokenOwner a_tokenOwner );

    //
    // Static
    //

    private static ShardManager m_instance = null;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. CanGiveShard, IsShardPending, ClaimShard and
    /// CurrentReward dereference it without a null check, so they need a live ShardManager.
    /// </summary>
    public static ShardManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// When true, CanGiveShard returns false and neither PlaceBet nor PlaceAndWaitForBet starts a
    /// bet.
    /// </summary>
    public static bool DISABLE_SHARDS = false;

    //
    // Inspector
    //

    [Header( "Prefabs" )]
    [SerializeField]
    private ShardGroup m_shardGroupPrefab;

    [Header( "Transforms" )]
    [SerializeField]
    private Transform m_shardGroupTransform;

    /// <summary>
    /// The plain hover and group-show anchors are used for non-encounter cards; the centre pair
    /// below replaces them for EncounterCard in PlayPlaceBetAnimation.
    /// </summary>
    [SerializeField]
    private CameraAnchor m_hoverTarget;
    [SerializeField]
    private CameraAnchor m_groupShowTarget;
    [SerializeField]
    private CameraAnchor m_centreHoverTarget;
    [SerializeField]
    private CameraAnchor m_centreGroupShowTarget;

    /// <summary>
    /// New groups are parked at this anchor's position in SummonShard; both anchors are also
    /// exposed through GroupHidePosition and GroupCombinePosition.
    /// </summary>
    [SerializeField]
    private CameraAnchor m_groupHideTarget;
    [SerializeField]
    private CameraAnchor m_groupCombineTarget;

    /// <summary>
    /// Duration handed to Card.Deal when a card is moved into its bet container.
    /// </summary>
    [Header( "Transition Times" )]
    [SerializeField]
    private float m_cardMoveTime;
    [SerializeField]
    private float m_delayAfterCardArrived;
    /// <summary>
    /// Pause in the lose animation between the shard's vanish trigger and destroying its
    /// GameObject.
    /// </summary>
    [SerializeField]
    private float m_waitAfterShardVanish;

    /// <summary>
    /// Duration of the shard's flight from the card to the hover anchor when a bet is placed.
    /// </summary>
    [Header( "Spawn Times" )]
    [SerializeField]
    private float m_spawnDuration = 0.3f;
    /// <summary>
    /// Duration of the shard's flight back to the card's attach node when a bet is lost.
    /// </summary>
    [SerializeField]
    private float m_returnDuration = 0.3f;

    /// <summary>
    /// Chosen by GetContainerForCard: EquipmentCard goes to the equipment container and every other
    /// card to the encounter container.
    /// </summary>
    [Header( "Transition Containers" )]
    [SerializeField]
    private CardContainer m_equipmentCardContainer;
    [SerializeField]
    private CardContainer m_encounterCardContainer;
    
    /// <summary>
    /// The token effect is fired with "_start" or "_stop" appended on the shard; the card effect is
    /// fired as-is on the card template when a shard appears or vanishes.
    /// </summary>
    [Header("Effects")]
    [SerializeField]
    private string m_tokenSpawnEffect;
    [SerializeField]
    private string m_cardSpawnEffect;

    //
    // Members
    //

    List<ShardType> m_shardTypes;
    /// <summary>
    /// Filled by LoadShards; until then both lists are null and GetShardType or GetShardGroup would
    /// throw on the foreach.
    /// </summary>
    List<ShardGroup> m_shardGroups;

    /// <summary>
    /// Components registered through Add and Remove; they are told about bets, returns and wins,
    /// and are refreshed during TransferShard.
    /// </summary>
    private List<ShardCardTemplateComponent> m_cardTemplateComponents = new List<ShardCardTemplateComponent>();

    /// <summary>
    /// Keyed by shard type id, each list holds card data ids won this run but not yet saved. After
    /// LoadRunInProgress this is the save data's own dictionary, so the Clear in OnChallengeEnd
    /// empties that dictionary too.
    /// </summary>
    private Dictionary<string, List<string>> m_pendingShardTypes = new Dictionary<string, List<string>>();

    public Dictionary<string, List<string>> PendingShards
    {
        get { return m_pendingShardTypes; }
    }

    /// <summary>
    /// Cards grouped by shard type id, replaced wholesale by SetPendingActivations; their counts
    /// are subtracted in CurrentProgress.
    /// </summary>
    private Dictionary<string, List<Card>> m_pendingActivationShardTypes = new Dictionary<string, List<Card>>();

    public Dictionary<string, List<Card>> PendingShardActivations
    {
        get { return m_pendingActivationShardTypes; }
    }

    /// <summary>
    /// The single card currently bet on; while non-null, PlaceBet and PlaceAndWaitForBet refuse a
    /// new bet.
    /// </summary>
    private Card m_cardBet = null;
    public Card CardBet { get { return m_cardBet; } }
    public bool HasBet { get { return m_cardBet != null; } }

    /// <summary>
    /// The Shard object built for the current bet; it is passed to the group on a win and destroyed
    /// on a loss.
    /// </summary>
    private Shard m_currentShardBet;

    private List<Card> m_pendingActivations;

    /// <summary>
    /// Holds the place-bet enumerator while StartPlaceBetProcess is stepping it; WinBet and LoseBet
    /// do nothing while it is set.
    /// </summary>
    private IEnumerator m_placeBetProcess;

    /// <summary>
    /// Makes LoadShards run its body only once per instance.
    /// </summary>
    private bool m_initialised = false;

    /// <summary>
    /// Static event; it is checked for null before each invocation.
    /// </summary>
    public static TokenOwnerDelegate OnTokenOwnerCreated;

    public Transform GroupHidePosition { get { return m_groupHideTarget.transform; } }
    public Transform GroupCombinePosition { get { return m_groupCombineTarget.transform; } }

    /// <summary>
    /// True as soon as one shard type has a non-empty card list; an empty dictionary gives false.
    /// </summary>
    public bool AnyPendingActivations
    {
        get
        {
            foreach (KeyValuePair<string, List<Card>> cardList in m_pendingActivationShardTypes)
            {
                if (cardList.Value.Count > 0)
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Matches by CardData.Id, so a different Card instance with the same data counts as the bet; a
    /// missing bet or null card gives false.
    /// </summary>
    public bool MatchesBetType( Card a_card )
    {
        if (m_cardBet == null || a_card == null)
        {
            return false;
        }
        return m_cardBet.CardData.Id == a_card.CardData.Id;
    }

    //
    // Interface
    //
    public static string GenerateTokenName(ShardType a_shardType, int a_rewardIndex)
    {
        // For example, AssetId "Gem" and index 2 give "Gem_2"; GetOwnerForId parses the same
        // format back.
        return a_shardType.AssetId + "_" + a_rewardIndex;
    }

    public static string GetTokenID( ShardType a_shardType, TokenOwner a_owner )
    {
        // The index comes from the ShardType's own lookup of the owner, so the id encodes the
        // owner's position in Rewards.
        int rewardIndex = a_shardType.FindRewardIndex(a_owner);

        return GenerateTokenName(a_shardType, rewardIndex);
    }

    public static TokenOwner GetOwnerForId(ShardType a_shardType, string a_id)
    {
        // Splitting on the last underscore keeps asset ids that contain underscores intact:
        // "Gem_Red_3" splits into "Gem_Red" and "3".
        int underscoreIndex = a_id.LastIndexOf('_');

        if (underscoreIndex == -1)
            return null;

        string shardId = a_id.Substring(0, underscoreIndex);
        string indexStr = a_id.Substring(underscoreIndex + 1);

        // A null result covers several cases: no underscore, a prefix that is not this type's
        // AssetId, a non-integer suffix, or an index outside Rewards.
        if (shardId != a_shardType.AssetId)
            return null;

        int index = -1;
        if( !int.TryParse(indexStr, out index))
            return null;

        if (index >= a_shardType.Rewards.Length || index < 0)
            return null;

        return a_shardType.Rewards[index];
    }

    public static List<string> GetPendingTokens(ShardType a_shardType, Fentera.Data.ProfileData a_profileData)
    {
        var rewards = new List<string>();

        // This progress already includes pending shards when an instance exists, and the save
        // data's list is then added on top.
        int currentProgress = CurrentProgress(a_shardType.Id, a_profileData);
        int listCount = GetShardList(a_shardType.Id, a_profileData.SaveData.PlayerData.ShardTypeData).Count;

        // Integer division, so ShardsPerToken must be non-zero. With ShardsPerToken 3, progress 4
        // and listCount 5, current is 1 and max is 3. The loop then runs for iter 2 and 3 and adds
        // the names for reward indices 1 and 2.
        int currentRewardIndex = currentProgress / a_shardType.ShardsPerToken;
        int maxRewardIndex = (currentProgress + listCount) / a_shardType.ShardsPerToken;

        for(int iter = currentRewardIndex+1; iter <= maxRewardIndex; iter ++)
        {
            rewards.Add(GenerateTokenName(a_shardType, iter-1));
        }

        return rewards;
    }

    /// <summary>
    /// Never returns null: a missing key or null value yields a new empty list. It is stored back
    /// only when a_addToCollection is true; otherwise items added to it are lost.
    /// </summary>
    public static List<string> GetShardList( string a_key, Dictionary<string, List<string>> a_list, bool a_addToCollection = false )
    {
        List<string> shardList;
        if (!a_list.TryGetValue(a_key, out shardList) || shardList == null)
        {
            shardList = new List<string>();
            if (a_addToCollection)
            {
                a_list[a_key] = shardList;
            }
        }

        return shardList;
    }

    /// <summary>
    /// Adds floor(count / ShardsPerToken) per type; for example, 7 shards at 3 per token contribute
    /// 2. Null or empty lists and ids that AssetManager cannot resolve add nothing.
    /// </summary>
    public static int TotalShardTokensWon( Dictionary<string, List<string>> a_list )
    {
        int total = 0;
        foreach (KeyValuePair<string, List<string>> entry in a_list)
        {
            if (entry.Value != null)
            {
                int shardCount = entry.Value.Count;
                if (shardCount > 0)
                {
                    ShardType type = null;
                    type = AssetManager.Instance.ShardTypes.GetById(entry.Key);
                    if (type != null)
                    {
                        int tokenCount = (shardCount / type.ShardsPerToken);
                        total += tokenCount;
                    }
                }
            }
        }
        return total;
    }

    /// <summary>
    /// Counts every card id across all shard types, skipping null lists.
    /// </summary>
    public static int TotalShardsWon( Dictionary<string, List<string>> a_list )
    {
        int total = 0;
        foreach( KeyValuePair<string, List<string>> entry in a_list )
        {
            if (entry.Value != null)
            {
                total += entry.Value.Count;
            }
        }
        return total;
    }

    //Has the player won a shard from the given card
    public static bool ShardWon( Dictionary<string, List<string>> a_list, Card a_card )
    {
        // Reads a_card.ShardType.Id directly, so the card must have a shard type.
        List<string> shardList = GetShardList(a_card.ShardType.Id, a_list);
        if (shardList == null) return false;
        return shardList.Contains(a_card.CardData.Id);
    }

    //Is it possible for the player to win a shard
    public static bool CanGiveShard( Card a_card, Fentera.Data.ProfileData a_profileData )
    {
        // Refuses when shards are disabled, the card has no type, the type is hidden in game, or
        // the card id is already pending or already in the profile. A card data id can therefore
        // give at most one shard per type.
        if ( !DISABLE_SHARDS && a_card.ShardType != null )
        {
            //Check if the player has already won this shard, or if it is pending currently
            if (a_card.ShardType.HideInGame)
            {
                return false;
            }

            string shardType = a_card.ShardType.Id;
            string cardId = a_card.CardData.Id;

            if (GetShardList(shardType, Instance.PendingShards).Contains(cardId) ||
                GetShardList(shardType, a_profileData.ShardTypeData).Contains(cardId))
            {
                //Unchanged
            }
            else
            {
                return true;
            }
        }

        return false;
    }

    public static bool IsShardPending( Card a_card, Fentera.Data.ProfileData a_profileData )
    {
        // Looks only at this run's pending dictionary, not the profile.
        if (a_card.ShardType != null)
        {
            string shardType = a_card.ShardType.Id;
            string cardId = a_card.CardData.Id;

            return GetShardList(shardType, Instance.PendingShards).Contains(cardId);
        }
        return false;
    }

    public static void ClaimShard( Card a_card, Fentera.Data.ProfileData a_profileData )
    {
        // Gated by CanGiveShard, so repeated claims of the same card add its id only once. The
        // list is created in the dictionary if absent.
        if (CanGiveShard(a_card, a_profileData))
        {
            string shardType = a_card.ShardType.Id;
            string cardId = a_card.CardData.Id;

            var shardList = GetShardList(shardType, Instance.PendingShards, true);
            shardList.Add(cardId);

            Debug.Log("[ShardManager] Claimed " + cardId);
        }
    }

    public static int CurrentProgress(string a_shardType, Fentera.Data.ProfileData a_profileData)
    {
        // Result is profile count plus pending count minus pending activations. Pending comes from
        // the instance when one exists, otherwise from the save data. For example, 4 in the
        // profile, 2 pending and 1 activation give 5.
        int profileCount = GetShardList(a_shardType, a_profileData.ShardTypeData).Count;
        int shardListCount = 0;
        if (Instance != null && Instance.PendingShards != null)
        {
            shardListCount = GetShardList(a_shardType, Instance.PendingShards).Count;
        }
        else if (a_profileData.SaveData != null)
        {
            shardListCount = GetShardList(a_shardType, a_profileData.SaveData.PlayerData.ShardTypeData).Count;
        }

        if (Instance != null)
        {
            //remove pending activation count (if we've died, these shards are probably near the token but not
            //attached yet, so the progress doesn't show the player that they're shards have been won yet.
            shardListCount -= Instance.GetPendingActivationCount(a_shardType);
        }

        return profileCount + shardListCount;
    }

    public static TokenOwner CurrentReward( string a_shardType, Fentera.Data.ProfileData a_profileData)
    {
        int progress = CurrentProgress(a_shardType, a_profileData);
        ShardType shard = Instance.GetShardType(a_shardType);

        // With ShardsPerToken 3, progress 6 gives index 1 and so Rewards[1]. Progress 2 gives -1,
        // which logs an error and returns null. Needs a live instance and a loaded type for
        // a_shardType.
        int rewardIndex = (progress / shard.ShardsPerToken) - 1;
        if (rewardIndex >= 0 && rewardIndex < shard.Rewards.Length)
        {
            Debug.Log("Getting Shard Reward " + rewardIndex);
            return shard.Rewards[rewardIndex];
        }
        else
        {
            Debug.LogError("Error, trying to get reward " + rewardIndex + " But there are only " + shard.Rewards.Length + " rewards on " + a_shardType);
        }

        return null;
    }

    //
    // MonoBehaviour implementation
    //

    private void Awake()
    {
        // A later ShardManager's Awake replaces this reference.
        m_instance = this;
    }

    private void OnDestroy()
    {
        m_instance = null;
    }

    public void SetPendingActivations( List<Card> a_pendingList)
    {
        // A fresh dictionary drops earlier activations. Cards without a shard type are skipped,
        // and each listed card is also claimed.
        m_pendingActivationShardTypes = new Dictionary<string, List<Card>>();
        foreach (Card card in a_pendingList)
        {
            ShardType type = card.ShardType;
            if (type != null)
            {
                List<Card> cardList;
                if (!m_pendingActivationShardTypes.TryGetValue(type.Id, out cardList))
                {
                    cardList = new List<Card>();
                    m_pendingActivationShardTypes.Add(type.Id, cardList);
                }
                
                
                cardList.Add(card);

                ClaimShard(card, ProfileManager.Instance.Profile);
            }
        }

        // Moves everything pending, including the claims just made, into the profile. The
        // activation lists stay, so CurrentProgress keeps subtracting them.
        OnChallengeEnd();
    }

    public int GetPendingActivationCount( string a_shardId )
    {
        List<Card> cardList;
        // Unknown ids count as zero.
        if (m_pendingActivationShardTypes.TryGetValue(a_shardId, out cardList))
        {
            return cardList.Count;
        }
        else
        {
            return 0;
        }
    }

    public void LoadShards(SaveData a_saveData)
    {
        // Adopts the saved pending run first, then clones each ShardType asset under this
        // transform and calls UpdateBBFields on each clone. A group is summoned per type, so
        // GetShardType and GetShardGroup resolve only after this.
        if (!m_initialised)
        {
            if( a_saveData != null )
            {
                LoadRunInProgress(a_saveData.PlayerData.ShardTypeData);
            }
            //This assumes that the assetmanager knows about all shards, if that changes, this will fail
            m_shardTypes = new List<ShardType>();
            m_shardGroups = new List<ShardGroup>();

            AssetBundleManager assetBundleManager = AssetBundleManager.Instance;
           
            foreach (var shard in AssetManager.Instance.ShardTypes.Assets)
            {
                var instance = ObjectUtils.Instantiate<ShardType>(shard, transform);
                instance.UpdateBBFields();
                m_shardTypes.Add(instance);

                // SummonShard skips any type id that already has a group.
                SummonShard(instance);
            }

            m_initialised = true;
        }
    }

    private void LoadRunInProgress( Dictionary<string, List<string>> a_pendingShardTypes)
    {
        // Keeps the reference rather than copying the entries.
        m_pendingShardTypes = a_pendingShardTypes;
    }

    /// <summary>
    /// Linear search of the cloned types; first id match, or null.
    /// </summary>
    public ShardType GetShardType(string a_id)
    {
        foreach(var type in m_shardTypes)
        {
            if( type.Id == a_id)
            {
                return type;
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search; null when no group was summoned for the id.
    /// </summary>
    public ShardGroup GetShardGroup( string a_id )
    {
        foreach( var group in m_shardGroups)
        {
            if( group.Id == a_id)
            {
                return group;
            }
        }
        
        return null;
    }

    IEnumerator ShowGroup(ShardGroup a_group, Transform a_targetPosition )
    {
        // Takes the anchor's local position and derives the rotation through the group before
        // waiting for Show to finish.
        a_group.transform.localPosition = a_targetPosition.localPosition;
        a_group.transform.localRotation = a_group.GetRotation(a_targetPosition.rotation);

        yield return StartCoroutine(a_group.Show());
    }

    IEnumerator HideGroup( ShardGroup a_group)
    {
        yield return StartCoroutine(a_group.Hide());
    }

    //This is called when you retreat.
    public void OnChallengeEnd()
    {
        // Appends each type's pending card ids to the profile list, creating it if needed, without
        // checking for ids already there. It then empties the pending dictionary.
        Debug.Log("[ShardManager] OnChallengeEnd");
        foreach( var entry in PendingShards )
        {
            var pendingList = GetShardList(entry.Key, ProfileManager.Instance.Profile.ShardTypeData, true);
            Debug.Log("[ShardManager] Saving " + entry.Value.Count + " shards of type " + entry.Key + ".  Currently " + pendingList.Count);
            pendingList.AddRange(entry.Value);
        }
        PendingShards.Clear();
    }

    private bool Check_MoveCardToContainer(Card a_card)
    {
        // Encounter cards are animated where they lie; every other card is first moved to a
        // container.
        return !(a_card is EncounterCard);
    }

    private bool Check_BetImmediately( Card a_card )
    {
        // Only equipment cards are claimed during placement; other cards are claimed in WinBet.
        return a_card is EquipmentCard;
    }
    
    public CardContainer GetContainerForCard(Card a_card)
    {
        if( a_card is EquipmentCard )
        {
            return m_equipmentCardContainer;
        }
        return m_encounterCardContainer;
    }

    public void PlaceBet( Card a_card )
    {
        // Unlike PlaceAndWaitForBet this skips CanGiveShard and returns immediately.
        // a_card.ShardType must be non-null.
        if ( !DISABLE_SHARDS && !a_card.ShardType.HideInGame && m_cardBet == null )
        {
            m_cardBet = a_card;
            m_currentShardBet = Shard.Build(a_card.ShardType, a_card.ShardType.ShardInstance.CurrentProgress);

            StartCoroutine(StartPlaceBetProcess());
        }
    }

    public IEnumerator PlaceAndWaitForBet( Card a_card )
    {
        // Same bet setup as PlaceBet, but it also requires CanGiveShard and lets the caller yield
        // until placement finishes; if any check fails it completes at once.
        if ( !DISABLE_SHARDS && !a_card.ShardType.HideInGame && m_cardBet == null && CanGiveShard(a_card, ProfileManager.Instance.Profile))
        {
            m_cardBet = a_card;
            m_currentShardBet = Shard.Build(a_card.ShardType, a_card.ShardType.ShardInstance.CurrentProgress);

            yield return StartCoroutine(StartPlaceBetProcess());
        }
    }

    IEnumerator StartPlaceBetProcess()
    {
        RefreshTargetPositions();

        // The enumerator is stepped by hand rather than passed to StartCoroutine, so
        // m_placeBetProcess stays non-null until the last step. WinBet and LoseBet rely on that
        // guard.
        m_placeBetProcess = PlayPlaceBetAnimation(m_cardBet, m_currentShardBet);
        if (m_placeBetProcess != null)
        {
            while (m_placeBetProcess.MoveNext())
            {
                yield return m_placeBetProcess.Current;
            }
            m_placeBetProcess = null;
        }
    }

    IEnumerator PlayPlaceBetAnimation(Card a_card, Shard a_shardInstance)
    {
        Debug.Log("ShardManager: PlayPlaceBetAnimation for " + a_card);
        if (Check_MoveCardToContainer(a_card))
        {
            var container = GetContainerForCard(a_card);
            // The card is dealt only if it is not already in the target container; either way the
            // code waits for that container's transitions.
            if (a_card.Container != container)
            {
                Card.DealData dealData = new Card.DealData();
                dealData.Card = a_card;
                dealData.ToContainer = container;
                dealData.Duration = m_cardMoveTime;

                Card.Deal(dealData);
            }

            yield return StartCoroutine(container.WaitForCardTransitions());

        }
        else
        {
            yield return StartCoroutine(a_card.Container.WaitForCardTransitions());
        }

        // The shard appears at the card model's "shard" attach node.
        Transform shardSpawnPos = a_card.CardTemplate.GetComponent<Model>().FindAttachNode("shard");

        if (Check_BetImmediately(a_card))
        {
            // Claiming here means equipment shards enter the pending list before any win or loss.
            ClaimShard(a_card, ProfileManager.Instance.Profile);
        }

        yield return StartCoroutine(SpawnShard(a_card, a_shardInstance,  shardSpawnPos));

        // Components hear OnCardBet only after the shard has spawned.
        for (int i = 0; i < m_cardTemplateComponents.Count; ++i)
        {
            m_cardTemplateComponents[i].OnCardBet(a_card);
        }

        Transform hoverPos = m_hoverTarget.transform;
        Transform showGrpPos = m_groupShowTarget.transform;
        if( a_card is EncounterCard )
        {
            hoverPos = m_centreHoverTarget.transform;
            showGrpPos = m_centreGroupShowTarget.transform;
        }

        // An empty flight path name is passed on to CardManager's lookup.
        yield return StartCoroutine(SendMotionControllerToTarget(a_shardInstance.MotionController, hoverPos, hoverPos.localScale, hoverPos.rotation, string.Empty, m_spawnDuration));

        //Bring the group to the camera if it isn't already there (dead vs alive)
        yield return StartCoroutine(ShowGroup(GetShardGroup(a_card.ShardType.Id), showGrpPos));
    }

    IEnumerator SpawnShard( Card a_card, Shard a_shardInstance, Transform a_transform )
    {
        // Passing false keeps local values, so the world position is set explicitly afterwards.
        a_shardInstance.transform.SetParent(transform, false);
        a_shardInstance.transform.position = a_transform.position;

        a_shardInstance.AnimatedProp.TriggerEffect("token_spawn");
        a_shardInstance.AnimatedProp.Animator.SetTrigger("appear");

        a_shardInstance.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_start");
        a_card.CardTemplate.AnimatedProp.TriggerEffect(m_cardSpawnEffect);

        // The position is applied again one frame later, after the appear trigger has been set.
        yield return null;

        a_shardInstance.transform.position = a_transform.position;
    }

    IEnumerator SendMotionControllerToTarget(MotionController a_motionController, Transform a_targetPosition, Vector3 a_localScale, Quaternion a_targetRotation, string a_flightPath, float a_duration)
    {
        // The controller moves itself; this coroutine then polls HasTarget each frame until the
        // move has finished.
        a_motionController.SetTarget(new MotionTarget
        {
            ToPosition = a_targetPosition.position,
            ToRotation = a_targetRotation,
            ToScale = a_localScale,
            Transform = a_motionController.transform,
            Duration = a_duration,
            FlightPath = CardManager.Instance.GetCardFlightPath(a_flightPath)
        });
        while (a_motionController.HasTarget)
        {
            yield return null;
        }
    }

    //Player has left the challenge but still wants to keep the shard OR PlayerDeath
    public IEnumerator LoseBet( System.Action a_callback = null )
    {
        // Does nothing while placement is still running or when no bet exists, and in those cases
        // a_callback is never called.
        if (m_placeBetProcess == null)
        {
            if (m_cardBet != null)
            {
                yield return StartCoroutine(PlayLoseBetAnimation(m_cardBet, m_currentShardBet, a_callback));
            }
        }
    }

    IEnumerator PlayLoseBetAnimation(Card a_card, Shard a_currentShard, System.Action a_callback)
    {
        Debug.Log("ShardManager: PlayLoseBetAnimation for " + a_card);

        // Lose sequence: stop effects, fly back to the card's node, vanish, clear the bet, notify
        // components, wait, destroy, hide the group, then run the callback.
        a_currentShard.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
        a_currentShard.AnimatedProp.TriggerEffect("token_lose");

        Transform shardSpawnPos = a_card.CardTemplate.GetComponent<Model>().FindAttachNode("shard");
        yield return StartCoroutine(SendMotionControllerToTarget(a_currentShard.MotionController, shardSpawnPos, shardSpawnPos.localScale, shardSpawnPos.rotation, string.Empty, m_returnDuration));

        a_currentShard.AnimatedProp.TriggerEffect("token_despawn");
        a_currentShard.AnimatedProp.Animator.SetTrigger("vanish");

        a_currentShard.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
        a_card.CardTemplate.AnimatedProp.TriggerEffect(m_cardSpawnEffect);

        //Cleanup Shard
        ClearBet(a_card);

        for (int i = 0; i < m_cardTemplateComponents.Count; ++i)
        {
            m_cardTemplateComponents[i].OnCardReturn(a_card);
        }

        yield return new WaitForSeconds(m_waitAfterShardVanish);   

        DestroyBet(a_currentShard);
        Debug.Log("ShardManager: PlayLoseBetAnimation Complete");

        yield return StartCoroutine(HideGroup(GetShardGroup(a_card.ShardType.Id)));

        if (a_callback != null)
            a_callback();
    }

    //Only do this when combat has actually started
    public IEnumerator WinBet()
    {
        // Components are notified and the shard claimed before the win animation. Both bet fields
        // are reset even when there was no card.
        if (m_placeBetProcess == null)
        {
            if (m_cardBet != null)
            {
                for (int i = 0; i < m_cardTemplateComponents.Count; ++i)
                {
                    m_cardTemplateComponents[i].OnCardWin(m_cardBet);
                }

                ClaimShard(m_cardBet, ProfileManager.Instance.Profile);

                yield return StartCoroutine(PlayWinBetAnimation(m_cardBet, m_currentShardBet));
            }

            m_cardBet = null;
            m_currentShardBet = null;
        }
    }

    IEnumerator PlayWinBetAnimation(Card a_card, Shard a_shard)
    {
        a_shard.AnimatedProp.Animator.SetTrigger("idle");

        a_shard.AnimatedProp.TriggerEffect("token_win");
        a_shard.AnimatedProp.TriggerEffect("token_fly_to_bowl_stop");

        a_shard.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");

        var group = GetShardGroup(a_card.ShardType.Id);

        // The shard object is handed to the group here and is not destroyed by this class.
        yield return StartCoroutine(group.AddSlice(a_shard));

        var shard = a_card.ShardType.ShardInstance;
        // Progress is read from the type's ShardInstance after the slice is added. Only a value of
        // 0 runs the card return, token build and group clear below.
        int progress = shard.CurrentProgress;

        Debug.Log("[ShardManager] Current Progress for " + a_card.ShardType.Id + " is " + progress);

        if ( progress == 0)
        {
            if (Check_MoveCardToContainer(a_card))
            {
                //Move the card back
                a_card.Back();
            }

            // In WinBet the shard was claimed before this animation, so this progress already
            // counts it.
            var reward = CurrentReward(a_card.ShardType.Id, ProfileManager.Instance.Profile);
            if (reward != null)
            {
                reward.BuildTokenInstance();
                Token tokenInstance = reward.TokenInstance;

                Debug.Log("[ShardManager] Creating Token Owner : " + reward.Id);
                // The token joins TokenManager's pending list before it gets a node index.
                TokenManager.Instance.Pending.Add(tokenInstance);
                tokenInstance.BoneIndex = TokenManager.Instance.GetNodeIndex();
                // Freed again so that InsertBet reserves this same index for the token's node.
                TokenManager.Instance.ReturnIndex(tokenInstance.BoneIndex);
                TokenManager.Instance.InsertBet(tokenInstance);

                // Listeners hear of the new reward before the group converts into the token.
                if ( OnTokenOwnerCreated!= null)
                {
                    OnTokenOwnerCreated(reward);
                }

                //So that the CardTemplateComponent doesn't animate in the funky way it normally does
                tokenInstance.gameObject.SetActive(false);

                Voice.Instance.PostTrigger(Voice.Trigger.ShardCombine);

                //This process removes the normal card template and replaces it with the token
                yield return StartCoroutine(group.ConvertToToken(tokenInstance));

                // The group is hidden instantly and the token shown only once ConvertToToken has
                // finished.
                group.QuickHide();

                tokenInstance.gameObject.SetActive(true);


                //Setup the token instance similar to how it is setup in ShardAnimationProcessor (but without the card template nonsense)
                tokenInstance.AnimatedProp.TriggerEffect("shard_spawn");
                tokenInstance.AnimatedProp.TriggerEffect("token_spawn");
                tokenInstance.AnimatedProp.Animator.SetTrigger("appear");
                tokenInstance.AnimatedProp.TriggerEffect("shardglow_start");
                tokenInstance.Node.PlayAnimation("shard");
                // The node animator receives the bone index reserved above.
                tokenInstance.Node.Animator.SetFloat("node", tokenInstance.BoneIndex);
                tokenInstance.Node.PlayAnimation("win");

                tokenInstance.AnimatedProp.TriggerEffect("token_fly_to_bowl_start");

                AnimatedProp.AnimationMecanimHelper tokenFlyIdleHelper = null;
                // The give-tokens animation plays only when the dealer is active. In that case the
                // code waits for it to complete, otherwise it goes straight on.
                if (Dealer.Instance.gameObject.activeInHierarchy)
                {
                    tokenFlyIdleHelper = Dealer.Instance.PlayAnimation(Dealer.Animation.GiveTokens);
                }

                tokenInstance.AnimatedProp.Animator.SetTrigger("idle");

                tokenInstance.AnimatedProp.TriggerEffect("token_win");

                if (tokenFlyIdleHelper != null)
                {
                    while (!tokenFlyIdleHelper.Completed)
                    {
                        yield return null;
                    }
                }

                group.StopActivate();

                tokenInstance.AnimatedProp.TriggerEffect("token_fly_to_bowl_stop");
                tokenInstance.AnimatedProp.TriggerEffect("shardglow_stop");
            }

            // Runs whenever progress is 0, even if no reward was found.
            group.Clear();
        }

        // The group is hidden on both branches.
        yield return StartCoroutine(HideGroup(group));
    }

    public IEnumerator WinEquippedShard( Card a_card )
    {
        // Builds its own Shard, so m_cardBet and m_currentShardBet are left alone. For equipment
        // cards the claim happens inside PlayPlaceBetAnimation.
        RefreshTargetPositions();

        Shard shardInstance = Shard.Build(a_card.ShardType, a_card.ShardType.ShardInstance.CurrentProgress);
        yield return StartCoroutine(PlayPlaceBetAnimation(a_card, shardInstance));

        // The container is recorded after placement; if the win animation moved the card elsewhere
        // it is not sent back.
        CardContainer origContainer = a_card.Container;

        yield return StartCoroutine(PlayWinBetAnimation(a_card, shardInstance));

        if (a_card.Container == origContainer)
        {
            // card hasn't been sold, so return it to original container.
            a_card.Back();
        }
    }

    IEnumerator ConvertToToken()
    {
        yield return null;
    }

    void ClearBet(Card a_card)
    {
        // Only the matching card is cleared, so a call for another card leaves the current bet.
        if (m_cardBet == a_card)
        {
            Debug.Log("ShardManager: ClearBet " + m_cardBet);
            m_cardBet = null;
        }
    }

    void DestroyBet(Shard a_shardInstance)
    {
        // Destroys only the current bet's shard; the field itself is not reset here.
        if (m_currentShardBet == a_shardInstance)
        {
            Destroy(m_currentShardBet.gameObject);
        }
    }

    //If the player dies or run is successful, activate pending
    public IEnumerator ActivatePending( PlayerDeathType a_deathType = PlayerDeathType.None )
    {
        yield break;
    }

    void SummonShard( ShardType a_type )
    {
        ShardGroup group = GetShardGroup(a_type.Id);
        //If the group doesn't already exist
        if (group == null)
        {
            // Anchors are refreshed first so the hide position matches the current camera.
            RefreshTargetPositions();
            // The group is parented under m_shardGroupTransform, parked at the hide anchor and
            // hidden without animation.
            group = ShardGroup.BuildShardGroup(m_shardGroupPrefab, a_type, m_shardGroupTransform);
            m_shardGroups.Add(group);
            group.transform.position = m_groupHideTarget.transform.position;
            group.QuickHide();
        }
    }

    public void Add( ShardCardTemplateComponent a_component )
    {
        // The component receives bet, return and win callbacks until it is removed.
        m_cardTemplateComponents.Add(a_component);
    }

    public void Remove( ShardCardTemplateComponent a_component )
    {
        m_cardTemplateComponents.RemoveRef( a_component );
    }

    private void RefreshTargetPositions()
    {
        // Anchors follow the UI camera, so they are recomputed before each use.
        RefreshCameraAnchor(m_hoverTarget);
        RefreshCameraAnchor(m_groupCombineTarget);
        RefreshCameraAnchor(m_groupHideTarget);
        RefreshCameraAnchor(m_groupShowTarget);
        RefreshCameraAnchor(m_centreHoverTarget);
        RefreshCameraAnchor(m_centreGroupShowTarget);
    }

    private void RefreshCameraAnchor( CameraAnchor a_cameraAnchor )
    {
        // The UI camera is assigned only when the anchor has no camera yet.
        if( a_cameraAnchor.TargetCamera == null)
        {
            a_cameraAnchor.TargetCamera = UI3D.Instance.UICamera.cachedCamera;
        }
        a_cameraAnchor.UpdatePosition();
    }

    //Debug menu thing
    public void DebugWinCurrentBet()
    {
        // The check uses the encounter's card, but WinBet acts on m_cardBet.
        if (Encounter.Instance != null)
        {
            Card encounterCard = Encounter.Instance.Card;
            if (encounterCard != null)
            {
                if (CanGiveShard(encounterCard, ProfileManager.Instance.Profile))
                {
                    StartCoroutine(WinBet());
                }
            }
        }
    }

    public void TestFullFlow( string a_testType = "ShardType_Default" )
    {
    }

    IEnumerator DoTestFullFlow(string a_testType = "ShardType_Default")
    {
        yield return null;
    }

    public void TestFullFlow_Equipment(string a_testType = "ShardType_Default")
    {
    }

    IEnumerator DoTestFullFlow_Equipment(string a_testType = "ShardType_Default")
    {
        yield return null;
    }

    /// <summary>
    /// Runs only when the source card shows its shard and the target hides it. It then swaps the
    /// flags, spawns a shard with progress -1 at the source and flies it at half scale to the
    /// target over 2 seconds. There it vanishes and is destroyed.
    /// </summary>
    public IEnumerator TransferShard( EncounterCard a_fromCard, EncounterCard a_toCard, string a_flightPath = "shards_transfer")
    {
        yield return null;

        //From card shard hides
        if (!a_fromCard.HideShard && a_toCard.HideShard)
        {
            a_fromCard.HideShard = true;
            a_toCard.HideShard = false;

            yield return new WaitForSeconds(1f);

            foreach( var comp in m_cardTemplateComponents)
            {
                comp.Refresh(a_fromCard);
            }

            Transform shardSpawnPos = a_fromCard.CardTemplate.GetComponent<Model>().FindAttachNode("shard");
            Shard shardInstance = Shard.Build(a_toCard.ShardType, -1);

            yield return StartCoroutine(SpawnShard(a_fromCard, shardInstance, shardSpawnPos));

            shardInstance.AnimatedProp.TriggerEffect("transfer_tokens");
            float duration = 2f;
            Transform pos = a_toCard.CardTemplate.GetComponent<Model>().FindAttachNode("shard");
            //Shard appears, shard vanishes, resetting all this
            yield return StartCoroutine(SendMotionControllerToTarget(shardInstance.MotionController, pos.transform, new Vector3(0.5f, 0.5f, 0.5f), pos.transform.rotation,a_flightPath, duration));



            shardInstance.AnimatedProp.TriggerEffect("token_despawn");
            shardInstance.AnimatedProp.Animator.SetTrigger("vanish");

            shardInstance.AnimatedProp.TriggerEffect(m_cardSpawnEffect + "_start");
            a_toCard.CardTemplate.AnimatedProp.TriggerEffect(m_cardSpawnEffect);
            
            foreach (var comp in m_cardTemplateComponents)
            {
                comp.Refresh(a_toCard);
            }

            Destroy(shardInstance.gameObject);

            yield return new WaitForSeconds(1f);

            // With the cheat on, the flags are reset and the transfer repeats recursively using
            // the default flight path.
            if (DebugMenu_Cheats.LoopShards)
            {
                a_fromCard.HideShard = false;
                a_toCard.HideShard = true;
                foreach (var comp in m_cardTemplateComponents)
                {
                    comp.Refresh(a_fromCard);
                    comp.Refresh(a_toCard);
                }

                yield return StartCoroutine( TransferShard(a_fromCard, a_toCard) );
            }
        }
    }
}
