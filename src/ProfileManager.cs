using System.Collections.Generic;
using Fentera;
using Fentera.Data;
using Fentera.Platform;
using Fentera.Platform.Models;
using UnityEngine;

/// <summary>
/// The profile collection of this machine and the profile being played: loads the collection
/// through the platform, creates the collection and a slot's profile when they do not exist yet,
/// saves them back, and saves and restores the run in progress. One instance lives for the whole
/// game session.
/// </summary>
public class ProfileManager : MonoBehaviour, IGlobalSingleton
{
    /// <summary>
    /// The number of save slots a new collection gets.
    /// </summary>
    public const int k_slotCount = 3;

    /// <summary>
    /// What the platform shows of the player outside a challenge.
    /// </summary>
    [SerializeField]
    private PlatformPresence m_menuPresence = new PlatformPresence();

    private static ProfileManager m_instance;

    private ProfileCollectionData m_profileCollection;
    private ProfileData m_profile;
    private int m_saveSlot = -1;
    private bool m_isProfileLoaded;
    private bool m_profileLoadFailed;
    private bool m_isLoadingProgress;

    public static ProfileManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
    }

    /// <summary>
    /// Null until loaded, and after loading when this machine has none.
    /// </summary>
    public ProfileCollectionData ProfileCollection
    {
        get { return m_profileCollection; }
    }

    /// <summary>
    /// The profile of the chosen slot; null while none is chosen.
    /// </summary>
    public ProfileData Profile
    {
        get { return m_profile; }
    }

    /// <summary>
    /// The chosen slot, -1 for none. Setting it does not change the profile; SetPlayerProfile does.
    /// </summary>
    public int SaveSlot
    {
        get { return m_saveSlot; }
        set { m_saveSlot = value; }
    }

    /// <summary>
    /// The chosen slot, null while no slot is chosen.
    /// </summary>
    public SlotData SaveSlotData
    {
        get { return m_profileCollection != null && m_saveSlot >= 0 ? m_profileCollection.Slots[m_saveSlot] : null; }
    }

    /// <summary>
    /// True once LoadAsync has finished, whether or not a collection was found.
    /// </summary>
    public bool IsProfileLoaded
    {
        get { return m_isProfileLoaded; }
    }

    /// <summary>
    /// True while LoadProgress restores a run, so restoring makes no announcements.
    /// </summary>
    public bool IsLoadingProgress
    {
        get { return m_isLoadingProgress; }
    }

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    #region Collection
    /// <summary>
    /// Reads the collection back through the platform. IsProfileLoaded turns true when it is in,
    /// and ProfileCollection stays null when this machine has none. A collection that cannot be
    /// read is no collection either, but it is kept: nothing is saved over it.
    /// </summary>
    public void LoadAsync()
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();
        m_isProfileLoaded = false;

        PlatformProfileDelegate handler = null;
        handler = (a_successful, a_message, a_data) =>
        {
            platform.OnProfileLoaded -= handler;
            m_profileCollection = a_data;
            m_profileLoadFailed = !a_successful;
            m_isProfileLoaded = true;
            if (a_successful)
            {
                Debug.Log(a_data == null ? "No profile collection found" : "Profile collection loaded");
            }
        };

        platform.OnProfileLoaded += handler;
        platform.LoadProfileAsync();
    }

    /// <summary>
    /// Writes the collection through the platform, with the current control bindings and the
    /// build it was saved with. With a_setAsMostRecent the chosen slot becomes the one that
    /// LoadMostRecentSave picks.
    /// </summary>
    public void SaveAsync(bool a_setAsMostRecent = false)
    {
        if (m_profileLoadFailed)
        {
            Debug.LogError("The profile collection could not be read, so nothing is saved over it");
            return;
        }

        if (m_profile != null && BuildStampManager.Instance != null && BuildStampManager.Instance.Stamp != null)
        {
            m_profile.LastSaveSVNBuild = BuildStampManager.Instance.Stamp.SvnRevision;
        }

        if (a_setAsMostRecent && m_saveSlot >= 0)
        {
            m_profileCollection.MostRecentSlot = m_saveSlot;
        }

        if (InputManager.Instance != null)
        {
            m_profileCollection.ControlBindings = InputManager.Instance.SaveBindings();
        }

        PlatformLocator.GetCurrentPlatform().SaveProfileAsync(m_profileCollection);
    }

    /// <summary>
    /// Starts again from a new, empty collection, playing its first slot.
    /// </summary>
    public void Reset()
    {
        m_profileCollection = CreateCollection();
        SetPlayerProfile(0);
        SaveAsync(true);
    }

    /// <summary>
    /// Chooses a_slot and plays its profile, which a slot without one gets new. A machine without
    /// a collection gets a new one first.
    /// </summary>
    public void SetPlayerProfile(int a_slot)
    {
        if (m_profileCollection == null)
        {
            m_profileCollection = CreateCollection();
        }

        m_saveSlot = a_slot;
        SlotData slot = m_profileCollection.Slots[a_slot];
        if (slot.ProfileData == null)
        {
            slot.ProfileData = new ProfileData();
            Debug.Log("New profile in slot " + a_slot);
        }
        m_profile = slot.ProfileData;
    }

    /// <summary>
    /// Stops playing the chosen profile; the slot stays chosen.
    /// </summary>
    public void UnloadProfile()
    {
        m_profile = null;
    }

    /// <summary>
    /// Plays the slot saved most recently, or the first slot with a profile.
    /// </summary>
    public void LoadMostRecentSave()
    {
        int slot = m_profileCollection.MostRecentSlot;
        if (slot < 0 || slot >= m_profileCollection.Slots.Count || m_profileCollection.Slots[slot].ProfileData == null)
        {
            slot = ProfileUtils.GetFirstFilledSlot(m_profileCollection);
        }
        SetPlayerProfile(slot);
    }

    /// <summary>
    /// Brings the profile up to date with the game's current content (cards, tokens, challenges);
    /// true when that changed it, and the changed profile is saved.
    /// </summary>
    public bool CheckForUpdate()
    {
        bool updated = ProfileUpdateHelper.Process();
        if (updated)
        {
            SaveAsync(true);
        }
        return updated;
    }

    /// <summary>
    /// Tells the platform what the player is doing: the current challenge, or the menus.
    /// </summary>
    public void SetCurrentGamePresence()
    {
        Challenge challenge = Challenge.Instance;
        PlatformPresence presence = challenge != null && challenge.ChallengeCard != null ? challenge.ChallengeCard.PlatformPresence : m_menuPresence;
        PlatformLocator.GetCurrentPlatform().SetPresence(presence);
    }

    private static ProfileCollectionData CreateCollection()
    {
        ProfileCollectionData collection = new ProfileCollectionData();
        for (int i = 0; i < k_slotCount; i++)
        {
            collection.Slots.Add(new SlotData());
        }
        return collection;
    }
    #endregion

    #region Progress
    /// <summary>
    /// Forgets the run in progress; the next save keeps none.
    /// </summary>
    public void ClearProgress()
    {
        m_profile.SaveData = null;
    }

    /// <summary>
    /// Saves the run in progress, with the tokens waiting in the bowl, into the profile, and the
    /// profile with it.
    /// </summary>
    public void SaveProgress()
    {
        Challenge challenge = Challenge.Instance;
        Player player = Player.Instance;
        Inventory.Data inventory = player.InventoryData;

        SaveData saveData = new SaveData();
        saveData.ChallengeCardData = challenge.ChallengeCard.Save();
        saveData.ChallengeSaveData = challenge.SaveProgress();
        saveData.PlayerData = player.Save();
        saveData.PlayerData.ShardTypeData = ShardManager.Instance.PendingShards;
        foreach (Token token in TokenManager.Instance.Pending)
        {
            saveData.PlayerData.TokenOwnerData.Add(new TokenOwnerData { Id = token.Owner.Id, TokenInstanceData = new TokenInstanceData { BowlIndex = token.BoneIndex } });
        }

        if (player.CompanionCard != null)
        {
            saveData.CompanionCardData = player.CompanionCard.Save();
        }
        foreach (EquipmentCard card in inventory.EquippedCards)
        {
            saveData.InventoryCardData.Add(card.Save());
        }
        foreach (EquipmentCard card in inventory.Reserve)
        {
            saveData.ReserveCardData.Add(card.Save());
        }
        SaveModifiers(player.ModifiersData.Blessings, saveData.ModifierCardData);
        SaveModifiers(player.ModifiersData.Curses, saveData.ModifierCardData);
        foreach (UtilityCard card in player.UtilitiesData.UtilityCards)
        {
            saveData.UtilityCardData.Add(card.Save());
        }
        foreach (TrialCard card in player.TrialsData.TrialCards)
        {
            saveData.TrialsCardData.Add(card.Save());
        }

        saveData.DeckData = SaveDecks();
        saveData.MapData = Map.Instance.Save();

        m_profile.SaveData = saveData;
        SaveAsync(true);
    }

    /// <summary>
    /// Restores the run a_saveData holds: the challenge and its progress, the player and the
    /// tokens in the bowl, what the player wears, carries and follows, the table's decks, the
    /// player's stat cards and the map, in that order.
    /// </summary>
    public void LoadProgress(SaveData a_saveData)
    {
        m_isLoadingProgress = true;

        DeckManager deckManager = DeckManager.Instance;
        Player player = Player.Instance;

        ChallengeCard challengeCard = Card.Create(a_saveData.ChallengeCardData, deckManager.TableChallengeContainer, true) as ChallengeCard;
        Challenge challenge = challengeCard.CreateChallenge();
        challenge.LoadProgress(a_saveData.ChallengeSaveData);

        player.Load(a_saveData.PlayerData);
        foreach (TokenOwnerData tokenOwnerData in a_saveData.PlayerData.TokenOwnerData)
        {
            LoadBowlToken(tokenOwnerData);
        }

        if (a_saveData.CompanionCardData != null)
        {
            player.CompanionCard = Card.Create(a_saveData.CompanionCardData, deckManager.PlayerCompanionHand.Container, true) as CompanionCard;
        }
        foreach (CardData cardData in a_saveData.InventoryCardData)
        {
            Inventory.Equip(player.InventoryData, (EquipmentCard)Card.Create(cardData, deckManager.InventoryContainer, true));
        }
        foreach (CardData cardData in a_saveData.ReserveCardData)
        {
            Inventory.Reserve(player.InventoryData, (EquipmentCard)Card.Create(cardData, deckManager.ReserveDeck, true));
        }
        foreach (CardData cardData in a_saveData.ModifierCardData)
        {
            ModifierCard card = (ModifierCard)Card.Create(cardData, deckManager.InventoryContainer, true);
            Modifiers.ModifierData modifier = new Modifiers.ModifierData { Prefab = card.Modifier, Card = card };
            if (card.Type == ModifierCard.ModifierType.Blessing)
            {
                player.ModifiersData.Blessings.Add(modifier);
            }
            else
            {
                player.ModifiersData.Curses.Add(modifier);
            }
        }
        foreach (CardData cardData in a_saveData.UtilityCardData)
        {
            Utilities.Add(player.UtilitiesData, (UtilityCard)Card.Create(cardData, deckManager.InventoryContainer, true));
        }
        foreach (CardData cardData in a_saveData.TrialsCardData)
        {
            Trials.Equip(player.TrialsData, (TrialCard)Card.Create(cardData, deckManager.PlayerTrialDeck, true));
        }

        LoadDecks(a_saveData.DeckData);
        deckManager.StatHand.Init();
        Map.Instance.Load(a_saveData.MapData);

        m_isLoadingProgress = false;
    }

    /// <summary>
    /// Puts the token of a_data's owner back in its place in the bowl, waiting there as it was.
    /// </summary>
    private static void LoadBowlToken(TokenOwnerData a_data)
    {
        TokenOwner tokenOwner = TokenOwner.GetTokenOwnerById(a_data.Id);
        if (tokenOwner == null)
        {
            return;
        }

        tokenOwner.BuildTokenInstance();
        Token token = tokenOwner.TokenInstance;
        token.BoneIndex = a_data.TokenInstanceData.BowlIndex;
        TokenManager.Instance.InsertBet(token);
        TokenManager.Instance.Pending.Add(token);
    }

    private static void SaveModifiers(List<Modifiers.ModifierData> a_modifiers, List<CardData> a_cardData)
    {
        foreach (Modifiers.ModifierData modifier in a_modifiers)
        {
            if (modifier.Card != null)
            {
                a_cardData.Add(modifier.Card.Save());
            }
        }
    }

    /// <summary>
    /// The decks as DeckData names them and the DeckManager holds them; the supply deck is the
    /// gain deck.
    /// </summary>
    private static IEnumerable<KeyValuePair<CardContainer, List<CardData>>> Decks(DeckData a_deckData)
    {
        DeckManager deckManager = DeckManager.Instance;
        yield return Deck(deckManager.EncounterDeck, a_deckData.EncounterDeck);
        yield return Deck(deckManager.MonsterDeck, a_deckData.MonsterDeck);
        yield return Deck(deckManager.CompanionDeck, a_deckData.CompanionDeck);
        yield return Deck(deckManager.EquipmentDeck, a_deckData.EquipmentDeck);
        yield return Deck(deckManager.BlessingDeck, a_deckData.BlessingDeck);
        yield return Deck(deckManager.CurseDeck, a_deckData.CurseDeck);
        yield return Deck(deckManager.GainDeck, a_deckData.SupplyDeck);
        yield return Deck(deckManager.PainDeck, a_deckData.PainDeck);
        yield return Deck(deckManager.EncounterDiscardDeck, a_deckData.EncounterDiscardDeck);
        yield return Deck(deckManager.MonsterDiscardDeck, a_deckData.MonsterDiscardDeck);
        yield return Deck(deckManager.EquipmentDiscardDeck, a_deckData.EquipmentDiscardDeck);
        yield return Deck(deckManager.BlessingDiscardDeck, a_deckData.BlessingDiscardDeck);
        yield return Deck(deckManager.CurseDiscardDeck, a_deckData.CurseDiscardDeck);
        yield return Deck(deckManager.SupplyDiscardDeck, a_deckData.SupplyDiscardDeck);
        yield return Deck(deckManager.PainDiscardDeck, a_deckData.PainDiscardDeck);
        yield return Deck(deckManager.GenericDiscardDeck, a_deckData.GenericDiscardDeck);
        yield return Deck(deckManager.BanishDeck, a_deckData.BanishDeck);
        yield return Deck(deckManager.RewardDeck, a_deckData.RewardDeck);
        yield return Deck(deckManager.TrialBossDeck, a_deckData.TrialBossDeck);
        yield return Deck(deckManager.TrialDeck, a_deckData.TrialDeck);
        yield return Deck(deckManager.TrialDiscardDeck, a_deckData.TrialDiscardDeck);
        yield return Deck(deckManager.EncounterStockpile, a_deckData.EncounterStockpile);
        yield return Deck(deckManager.EncounterStockpileDiscard, a_deckData.EncounterStockpileDiscard);
        yield return Deck(deckManager.EquipmentStockpile, a_deckData.EquipmentStockpile);
        yield return Deck(deckManager.EquipmentStockpileDiscard, a_deckData.EquipmentStockpileDiscard);
    }

    private static KeyValuePair<CardContainer, List<CardData>> Deck(CardContainer a_container, List<CardData> a_cardData)
    {
        return new KeyValuePair<CardContainer, List<CardData>>(a_container, a_cardData);
    }

    private static DeckData SaveDecks()
    {
        DeckData deckData = new DeckData();
        foreach (KeyValuePair<CardContainer, List<CardData>> deck in Decks(deckData))
        {
            deck.Value.AddRange(deck.Key.Save());
        }
        return deckData;
    }

    private static void LoadDecks(DeckData a_deckData)
    {
        foreach (KeyValuePair<CardContainer, List<CardData>> deck in Decks(a_deckData))
        {
            deck.Key.Load(deck.Value);
        }
    }
    #endregion
}
