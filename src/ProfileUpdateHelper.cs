/*
 * Rebuilds a saved player profile against the currently loaded game assets, keeping what the
 * player has still earned and moving the rest into removed collections. Process copies the profile
 * into a ProcessData and regrows the deck, loadout and customisation card sets from the player's
 * starting cards. It then walks challenge sets, addons, dungeons and cards to reclaim challenge
 * records, token owners and shards, and applies their card rewards. Each reclaimed item is taken
 * out of its Old collection, so whatever remains there afterwards counts as lost. The rebuilt data
 * is written back onto the profile, and a running save is cleared when it still needs lost cards
 * or challenges, or when its in-play card or challenge versions no longer match the assets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

public static class ProfileUpdateHelper
{
	/// <summary>
	/// Inputs for one Process run: the profile to rebuild, the player whose starting deck and
	/// loadout seed the card sets, and the asset queries used to resolve ids. Silent suppresses the
	/// warning logs.
	/// </summary>
	public class ProcessContext
	{
		public ProfileData Profile;
		public Player Player;
		public IAssetQuery<Card> CardQuery;
		public IAssetQuery<AddonSet> AddonSetQuery;
		public IAssetQuery<ShardType> ShardTypeQuery;
		public IEnumerable<ChallengeTier> ChallengeTiers;
		public IEnumerable<ChallengeSet> ChallengeSets;
		public bool Silent;
	}

	/// <summary>
	/// Working state for one target card set. NewData is rebuilt from scratch. OldData is the
	/// previous list and loses each entry a new card matches, so its leftovers are the lost cards.
	/// CardsToProcess is a first-in-first-out queue of new entries still to be matched and walked.
	/// The Pending lists hold remove and unpin rewards that found no card yet; they are retried
	/// once after every queue drains.
	/// </summary>
	public class CardSetInfo
	{
		public CardRewards.TargetType Type;
		public List<Card> InitialCards;
		public CardSetData OldData;
		public CardSetData NewData;
		public List<CardData> CardsToProcess;
		public List<CardRewards.Entry> PendingRemoveTokens;
		public List<CardRewards.Entry> PendingUnpinTokens;

		/// <summary>
		/// a_oldData is kept by reference, so matching removes entries straight from the
		/// ProcessData copy that HasCardsRemoved and LogChanges read.
		/// </summary>
		public CardSetInfo(CardRewards.TargetType a_type, List<Card> a_initialCards, CardSetData a_oldData)
		{
			Type = a_type;
			InitialCards = a_initialCards;
			OldData = a_oldData;
			CardsToProcess = new List<CardData>();
			PendingRemoveTokens = new List<CardRewards.Entry>();
			PendingUnpinTokens = new List<CardRewards.Entry>();
			NewData = new CardSetData
			{
				CardData = new List<CardData>()
			};
		}
	}

	/// <summary>
	/// A saved card whose Version differs from the loaded asset's. CurrentVersion is -1 when the id
	/// no longer resolves to any asset.
	/// </summary>
	public class VersionConflict
	{
		public CardData CardData;
		public int CurrentVersion;

		/// <summary>
		/// Used for in-play cards, whose conflict clears the save. GetBBReport is used for
		/// out-of-play cards, whose blackboard is reset instead.
		/// </summary>
		public string GetClearReport()
		{
			return string.Format("    - Invalid {0} {1} (Current: {2})", CardData.Id, CardData.Version, CurrentVersion);
		}

		public string GetBBReport()
		{
			return string.Format("    - Resetting Blackboard {0} {1} (Current: {2})", CardData.Id, CardData.Version, CurrentVersion);
		}
	}

	/// <summary>
	/// Before-and-after bookkeeping for one run. Old* start as copies of the profile's current data
	/// and Removed* as copies of its previously removed data. When processing reclaims an item, it
	/// moves from whichever list holds it into New*. It also goes into Added* when it came from
	/// Removed* or was not owned before. After the walk, Old* hold what was lost and UsedCards
	/// holds the saved card entries that were matched.
	/// </summary>
	public class ProcessData
	{
		public List<string> OldTokenOwners;
		public List<string> NewTokenOwners;
		public List<string> AddedTokenOwners;
		public List<string> RemovedTokenOwners;
		public List<string> AddonTokenOwners;
		public Dictionary<string, List<string>> OldShardTypes;
		public Dictionary<string, List<string>> NewShardTypes;
		public Dictionary<string, List<string>> AddedShardTypes;
		public Dictionary<string, List<string>> RemovedShardTypes;
		public List<CardData> AddedCards;
		public List<CardData> UsedCards;
		public CardSetData OldDeckCardData;
		public CardSetData OldLoadoutCardData;
		public CardSetData OldCustomisationCardData;
		public List<ChallengeData> OldChallengeData;
		public List<ChallengeData> NewChallengeData;
		public List<ChallengeData> AddedChallengeData;
		public List<ChallengeData> RemovedChallengeData;
		public List<EquipmentData> EquipmentData;
		/// <summary>
		/// Read from the profile's key data. When it is nonzero, ProcessRewardData skips every
		/// Remove reward.
		/// </summary>
		public bool DebugDeckbuilder;

		/// <summary>
		/// The lists are new lists over the same objects, so consuming them leaves the profile's
		/// own lists untouched until Process assigns the results back. For the shard dictionaries,
		/// the lambda copies each inner list and turns a null list into an empty one, so later
		/// Contains and Remove calls have a list to work on.
		/// </summary>
		public ProcessData(ProfileData a_profileData)
		{
			OldTokenOwners = new List<string>(a_profileData.TokenOwners);
			NewTokenOwners = new List<string>();
			AddedTokenOwners = new List<string>();
			RemovedTokenOwners = new List<string>(a_profileData.RemovedTokenOwners);
			AddonTokenOwners = new List<string>();
			NewShardTypes = new Dictionary<string, List<string>>();
			AddedShardTypes = new Dictionary<string, List<string>>();
			OldShardTypes = TypeUtils.DeepCloneDictionary<string, List<string>>(a_profileData.ShardTypeData, (List<string> list) => (list == null) ? new List<string>() : new List<string>(list));
			RemovedShardTypes = TypeUtils.DeepCloneDictionary<string, List<string>>(a_profileData.RemovedShardTypeData, (List<string> list) => (list == null) ? new List<string>() : new List<string>(list));
			AddedCards = new List<CardData>();
			UsedCards = new List<CardData>();
			OldDeckCardData = new CardSetData
			{
				CardData = new List<CardData>(a_profileData.DeckCardSetData.CardData)
			};
			OldLoadoutCardData = new CardSetData
			{
				CardData = new List<CardData>(a_profileData.LoadoutCardSetData.CardData)
			};
			OldCustomisationCardData = new CardSetData
			{
				CardData = new List<CardData>(a_profileData.CustomisationCardSetData.CardData)
			};
			OldChallengeData = new List<ChallengeData>(a_profileData.ChallengeData);
			NewChallengeData = new List<ChallengeData>();
			AddedChallengeData = new List<ChallengeData>();
			RemovedChallengeData = new List<ChallengeData>(a_profileData.RemovedChallengeData);
			EquipmentData = new List<EquipmentData>(a_profileData.EquipmentData);
			DebugDeckbuilder = a_profileData.KeyData.GetInt("DebugDeckbuilder", 0) != 0;
		}

		public bool HasCardsAdded
		{
			get
			{
				return AddedCards.Count > 0;
			}
		}

		public bool HasTokenOwnersAdded
		{
			get
			{
				return AddedTokenOwners.Count > 0;
			}
		}

		public bool HasChallengeDataAdded
		{
			get
			{
				return AddedChallengeData.Count > 0;
			}
		}

		/// <summary>
		/// True when any previous card entry in any of the three sets was left unmatched. It only
		/// has meaning once ProcessCards has consumed the Old lists.
		/// </summary>
		public bool HasCardsRemoved
		{
			get
			{
				return OldDeckCardData.CardData.Count > 0 || OldLoadoutCardData.CardData.Count > 0 || OldCustomisationCardData.CardData.Count > 0;
			}
		}

		/// <summary>
		/// Counts only token owners lost in this run. Owners already in RemovedTokenOwners from
		/// earlier runs do not count.
		/// </summary>
		public bool HasTokenOwnersRemoved
		{
			get
			{
				return OldTokenOwners.Count > 0;
			}
		}

		public bool HasChallengeDataRemoved
		{
			get
			{
				return OldChallengeData.Count > 0;
			}
		}

		public bool HasShardAdded
		{
			get
			{
				return TotalShards(AddedShardTypes) > 0;
			}
		}

		/// <summary>
		/// Uses TotalShards, so keys that GetCardsForShard inserted with empty lists do not count
		/// as removals.
		/// </summary>
		public bool HasShardRemoved
		{
			get
			{
				return TotalShards(OldShardTypes) > 0;
			}
		}

		/// <summary>
		/// A change in either direction. Process uses it to decide whether the profile's token,
		/// shard and challenge data are replaced at all.
		/// </summary>
		public bool HasModifications
		{
			get
			{
				return HasCardsAdded || HasTokenOwnersAdded || HasChallengeDataAdded || HasCardsRemoved || HasTokenOwnersRemoved || HasChallengeDataRemoved || HasShardAdded || HasShardRemoved;
			}
		}

		/// <summary>
		/// Sums the card ids across all shard types. For example, {a:[x,y], b:[]} gives 2. Every
		/// value must be non-null, which the cloning lambda and GetCardsForShard arrange.
		/// </summary>
		public static int TotalShards(Dictionary<string, List<string>> a_collection)
		{
			int total = 0;
			foreach (KeyValuePair<string, List<string>> entry in a_collection)
			{
				total += entry.Value.Count;
			}
			return total;
		}
	}

	/// <summary>
	/// Cards whose ProcessCard call is still running, used as a recursion stack to stop cycles of
	/// referenced cards. Each normal return pops its own entry, so the list is empty between runs.
	/// Because it is static, every Process call shares it.
	/// </summary>
	private static List<Card> m_reentrantProcessCards = new List<Card>();

	/// <summary>
	/// Runs against the live profile, player and asset manager singletons.
	/// </summary>
	public static bool Process(bool a_silent = false)
	{
		return Process(new ProcessContext
		{
			Profile = ProfileManager.Instance.Profile,
			Player = Player.Instance,
			CardQuery = AssetManager.Instance.Cards,
			AddonSetQuery = AssetManager.Instance.AddonSets,
			ShardTypeQuery = AssetManager.Instance.ShardTypes,
			ChallengeSets = AssetManager.Instance.ChallengeSets.Assets,
			Silent = a_silent
		});
	}

	/// <summary>
	/// Returns true when the profile changed or the save was cleared. Order matters: the card sets
	/// must be rebuilt before the challenge decks and the save are checked, because those checks
	/// read the Old card lists for whatever ProcessCards left unmatched.
	/// </summary>
	public static bool Process(ProcessContext a_processContext)
	{
		ProfileData profile = a_processContext.Profile;
		// Stays -1 when no build stamp is available. The revision is only logged.
		int currentRevision = -1;
		if (BuildStampManager.Instance != null && BuildStampManager.Instance.Stamp != null)
		{
			currentRevision = BuildStampManager.Instance.Stamp.SvnRevision;
		}
		if (!a_processContext.Silent)
		{
			Debug.LogWarning("Checking for profile update from " + profile.LastSaveSVNBuild + " to " + currentRevision);
		}
		// Snapshot taken before any change. Later steps read its Old lists rather than the
		// profile.
		ProcessData processData = new ProcessData(profile);
		Player player = a_processContext.Player;
		CardSetInfo deckSetInfo = new CardSetInfo(CardRewards.TargetType.Deck, player.InitialDeck.Cards.ToList(), processData.OldDeckCardData);
		CardSetInfo loadoutSetInfo = new CardSetInfo(CardRewards.TargetType.Loadout, player.InitialLoadout.Cards.ToList(), processData.OldLoadoutCardData);
		// Customisation has no starting cards, so only rewards fill it.
		CardSetInfo customisationSetInfo = new CardSetInfo(CardRewards.TargetType.Customisation, new List<Card>(), processData.OldCustomisationCardData);
		List<CardSetInfo> cardSetInfos = new List<CardSetInfo>();
		cardSetInfos.Add(deckSetInfo);
		cardSetInfos.Add(loadoutSetInfo);
		cardSetInfos.Add(customisationSetInfo);
		ProcessCards(cardSetInfos, processData, a_processContext);
		// The three card sets are always replaced, whether or not anything changed. Matched
		// entries carry their saved instance ids and scores.
		profile.DeckCardSetData = deckSetInfo.NewData;
		profile.LoadoutCardSetData = loadoutSetInfo.NewData;
		profile.CustomisationCardSetData = customisationSetInfo.NewData;
		bool clearSave = false;
		if (processData.HasModifications)
		{
			if (!a_processContext.Silent)
			{
				LogChanges(processData);
			}
			// Each of these replaces the profile's collection with the New* one and appends the
			// leftovers from the Old* one to the matching removed collection.
			UpdateTokenOwners(profile, processData);
			UpdateShards(profile, processData, a_processContext);
			UpdateChallengeData(profile, processData);
			// clearSave marks the running save for clearing.
			for (int i = 0; i < profile.ChallengeData.Count; i++)
			{
				ChallengeData challengeData = profile.ChallengeData[i];
				// Each challenge's stored player deck loses the instance ids of lost cards. A true
				// result means the save holds a lost card that can no longer be resolved.
				clearSave |= UpdateChallengePlayerDecks(challengeData, profile.SaveData, processData, a_processContext);
			}
			// The save is also dropped when its challenge card no longer resolves, or when its
			// challenge record is still among the Old challenges, meaning the challenge itself was
			// lost.
			if (!clearSave && profile.SaveData != null)
			{
				ChallengeCard challengeCard = a_processContext.CardQuery.GetById(profile.SaveData.ChallengeCardData.Id) as ChallengeCard;
				if (challengeCard != null)
				{
					string challengeId = challengeCard.ChallengePrefab.Id;
					clearSave = processData.OldChallengeData.Any((ChallengeData c) => c.Id == challengeId);
				}
				else
				{
					clearSave = true;
				}
			}
		}
		// These checks run even with no modifications, because asset versions can change without
		// any change in what the player owns.
		if (profile.SaveData != null)
		{
			// Only an in-play version conflict returns true. Out-of-play conflicts just reset
			// blackboards.
			if (UpdateSavedCardData(profile.SaveData, a_processContext))
			{
				clearSave = true;
			}
			ChallengeCard savedChallengeCard = a_processContext.CardQuery.GetById(profile.SaveData.ChallengeCardData.Id) as ChallengeCard;
			// A challenge prefab whose version differs from the one recorded in the save
			// invalidates the run.
			if (savedChallengeCard == null || savedChallengeCard.ChallengePrefab.Version != profile.SaveData.ChallengeSaveData.Version)
			{
				clearSave = true;
			}
			if (clearSave)
			{
				profile.SaveData = null;
				if (!a_processContext.Silent)
				{
					Debug.LogWarning("Profile save has been cleared due to update");
				}
			}
		}
		return processData.HasModifications || clearSave;
	}

	/// <summary>
	/// Seeds each set with its starting cards, then restores challenges, addon challenges and addon
	/// tokens, whose rewards queue further cards. Processing a card can queue cards into any set,
	/// so the outer loop checks all three sets again until every queue is empty. Remove and unpin
	/// rewards that could not find their card are retried once at the end. The retry iterates over
	/// copies because a failed retry appends to the same pending list.
	/// </summary>
	private static void ProcessCards(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		for (int i = 0; i < a_cardSetInfo.Count; i++)
		{
			CardSetInfo cardSetInfo = a_cardSetInfo[i];
			AddInitialCards(cardSetInfo.InitialCards, cardSetInfo.CardsToProcess, cardSetInfo.NewData);
		}
		ProcessChallenges(a_cardSetInfo, a_processData, a_processContext);
		// ProcessChallenges already ran this pass once. Running it again catches addons whose
		// requirements were met only by a challenge restored later in the first pass.
		ProcessAddonChallenges(a_cardSetInfo, a_processData, a_processContext);
		ProcessAddonTokens(a_cardSetInfo, a_processData, a_processContext);
		while (a_cardSetInfo.Where((CardSetInfo i) => i.CardsToProcess.Count > 0).Any())
		{
			// Takes the first set with queued cards and drains it fully, including cards queued
			// into it meanwhile. Cards queued into a later set wait until the earlier sets are
			// empty.
			CardSetInfo queuedSetInfo = a_cardSetInfo.First((CardSetInfo i) => i.CardsToProcess.Count > 0);
			List<CardData> cardsToProcess = queuedSetInfo.CardsToProcess;
			while (cardsToProcess.Count > 0)
			{
				CardData cardToProcess = cardsToProcess[0];
				cardsToProcess.RemoveAt(0);
				// Saved entries are matched by card id, first match wins, and each is removed once
				// used, so two copies of a card pair with two different saved entries. For
				// example, saved [A#1, A#2] and three new A cards: the first gets #1, the second
				// #2, and the third finds none and counts as added.
				CardData savedCardData = queuedSetInfo.OldData.CardData.FirstOrDefault((CardData c) => c.Id == cardToProcess.Id);
				// Looked up by instance id, which the queued entry shares with its NewData entry.
				CardData newCardData = queuedSetInfo.NewData.CardData.FirstOrDefault((CardData c) => c.InstanceId == cardToProcess.InstanceId);
				if (savedCardData != null)
				{
					// Copying the saved instance id keeps references from challenge decks and the
					// save pointing at this card, and the saved scores carry over.
					newCardData.InstanceId = savedCardData.InstanceId;
					newCardData.ScoreValue = savedCardData.ScoreValue;
					newCardData.ModifiedScoreValue = savedCardData.ModifiedScoreValue;
					queuedSetInfo.OldData.CardData.Remove(savedCardData);
					a_processData.UsedCards.Add(savedCardData);
				}
				else
				{
					a_processData.AddedCards.Add(newCardData);
				}
				// Walking the card asset reclaims any token owner or shard it carries, which can
				// queue more cards.
				Card card = a_processContext.CardQuery.GetById(cardToProcess.Id);
				if (card != null)
				{
					ProcessCard(a_cardSetInfo, a_processData, card);
				}
			}
		}
		for (int j = 0; j < a_cardSetInfo.Count; j++)
		{
			CardSetInfo cardSetInfo = a_cardSetInfo[j];
			List<CardRewards.Entry> pendingRemoves = new List<CardRewards.Entry>(cardSetInfo.PendingRemoveTokens);
			for (int k = 0; k < pendingRemoves.Count; k++)
			{
				CardRewards.Entry tokenRemoveInfo = pendingRemoves[k];
				ProcessRemoveCard(tokenRemoveInfo, a_cardSetInfo, a_processData);
			}
			List<CardRewards.Entry> pendingUnpins = new List<CardRewards.Entry>(cardSetInfo.PendingUnpinTokens);
			for (int l = 0; l < pendingUnpins.Count; l++)
			{
				CardRewards.Entry tokenUnpinInfo = pendingUnpins[l];
				ProcessUnpinCard(tokenUnpinInfo, a_cardSetInfo, a_processData);
			}
		}
	}

	/// <summary>
	/// Writes a one-line summary, then per-category detail. Removed cards, shards and challenges
	/// are read from the Old collections, which by now hold only what was not reclaimed. For
	/// shards, the previously removed ones are listed as well.
	/// </summary>
	private static void LogChanges(ProcessData a_processData)
	{
		string cardsAdded = "Cards added?" + a_processData.HasCardsAdded;
		string tokenOwnersAdded = "Token Owners added? " + a_processData.HasTokenOwnersAdded;
		string challengesAdded = "Challenges added? " + a_processData.HasChallengeDataAdded;
		string shardsAdded = "Shards added? " + a_processData.HasShardAdded;
		string cardsRemoved = "Cards removed? " + a_processData.HasCardsRemoved;
		string tokenOwnersRemoved = "Token Owners removed? " + a_processData.HasTokenOwnersRemoved;
		string challengesRemoved = "Challenges removed? " + a_processData.HasChallengeDataRemoved;
		string shardsRemoved = "Shards removed? " + a_processData.HasShardRemoved;
		// The printed order puts shards before challenges, which differs from the declaration
		// order above.
		Debug.LogWarning(string.Format("{0}, {1}, {2}, {3}, {4}, {5}, {6}, {7}", cardsAdded, tokenOwnersAdded, shardsAdded, challengesAdded, cardsRemoved, tokenOwnersRemoved, shardsRemoved, challengesRemoved));
		if (a_processData.HasCardsAdded)
		{
			Debug.LogWarning("-Added cards:");
			foreach (CardData addedCard in a_processData.AddedCards)
			{
				Debug.LogWarning("--" + addedCard.Id);
			}
		}
		if (a_processData.HasTokenOwnersAdded)
		{
			Debug.LogWarning("-Added token owners:");
			foreach (string addedTokenOwner in a_processData.AddedTokenOwners)
			{
				Debug.LogWarning("--" + addedTokenOwner);
			}
		}
		if (a_processData.HasShardAdded)
		{
			Debug.LogWarning("-Added shards:");
			foreach (KeyValuePair<string, List<string>> addedShardType in a_processData.AddedShardTypes)
			{
				Debug.LogWarning("--" + addedShardType.Key);
				foreach (string cardId in addedShardType.Value)
				{
					Debug.LogWarning("---" + cardId);
				}
			}
		}
		if (a_processData.HasChallengeDataAdded)
		{
			Debug.LogWarning("-Added challenges:");
			foreach (ChallengeData addedChallengeDatum in a_processData.AddedChallengeData)
			{
				Debug.LogWarning("--" + addedChallengeDatum.Id);
			}
		}
		if (a_processData.HasCardsRemoved)
		{
			Debug.LogWarning("-Removed cards:");
			foreach (CardData cardDatum in a_processData.OldDeckCardData.CardData)
			{
				Debug.LogWarning("--" + cardDatum.Id);
			}
			foreach (CardData cardDatum in a_processData.OldLoadoutCardData.CardData)
			{
				Debug.LogWarning("--" + cardDatum.Id);
			}
			foreach (CardData cardDatum in a_processData.OldCustomisationCardData.CardData)
			{
				Debug.LogWarning("--" + cardDatum.Id);
			}
		}
		if (a_processData.HasTokenOwnersRemoved)
		{
			Debug.LogWarning("-Removed tokens:");
			foreach (string removedTokenOwner in a_processData.RemovedTokenOwners)
			{
				Debug.LogWarning("--" + removedTokenOwner);
			}
		}
		if (a_processData.HasShardRemoved)
		{
			Debug.LogWarning("-Removed shards:");
			foreach (KeyValuePair<string, List<string>> oldShardType in a_processData.OldShardTypes)
			{
				Debug.LogWarning("--" + oldShardType.Key);
				foreach (string cardId in oldShardType.Value)
				{
					Debug.LogWarning("---" + cardId);
				}
			}
			foreach (KeyValuePair<string, List<string>> removedShardType in a_processData.RemovedShardTypes)
			{
				Debug.LogWarning("--" + removedShardType.Key);
				foreach (string cardId in removedShardType.Value)
				{
					Debug.LogWarning("---" + cardId);
				}
			}
		}
		if (a_processData.HasChallengeDataRemoved)
		{
			Debug.LogWarning("-Removed challenges:");
			foreach (ChallengeData oldChallengeDatum in a_processData.OldChallengeData)
			{
				Debug.LogWarning("--" + oldChallengeDatum.Id);
			}
		}
	}

	/// <summary>
	/// The profile takes the ProcessData lists themselves, not copies. Owners still left in
	/// OldTokenOwners, the ones lost in this run, are appended to the previously removed ones.
	/// </summary>
	private static void UpdateTokenOwners(ProfileData a_profile, ProcessData a_processData)
	{
		a_profile.TokenOwners = a_processData.NewTokenOwners;
		a_profile.AddonTokenOwners = a_processData.AddonTokenOwners;
		a_profile.RemovedTokenOwners = a_processData.RemovedTokenOwners;
		foreach (string oldTokenOwner in a_processData.OldTokenOwners)
		{
			a_profile.RemovedTokenOwners.Add(oldTokenOwner);
		}
	}

	/// <summary>
	/// Replaces the shard data and merges each type's lost card ids into that type's removed list.
	/// When a save is running, it then brings the save's token bowl in line with ShardManager's
	/// pending tokens for every owned shard type.
	/// </summary>
	private static void UpdateShards(ProfileData a_profile, ProcessData a_processData, ProcessContext a_processContext)
	{
		a_profile.ShardTypeData = a_processData.NewShardTypes;
		a_profile.RemovedShardTypeData = a_processData.RemovedShardTypes;
		foreach (KeyValuePair<string, List<string>> oldShardType in a_processData.OldShardTypes)
		{
			List<string> removedCardIds;
			// OldShardTypes can hold keys with empty lists that GetCardsForShard inserted, and
			// such keys create empty removed entries here.
			if (!a_profile.RemovedShardTypeData.TryGetValue(oldShardType.Key, out removedCardIds))
			{
				removedCardIds = new List<string>();
				a_profile.RemovedShardTypeData.Add(oldShardType.Key, removedCardIds);
			}
			foreach (string cardId in oldShardType.Value)
			{
				removedCardIds.Add(cardId);
			}
		}
		if (a_profile.SaveData == null)
		{
			return;
		}
		// The bowl is the save's player token list and is edited in place.
		List<TokenOwnerData> tokenOwnerData = a_profile.SaveData.PlayerData.TokenOwnerData;
		foreach (KeyValuePair<string, List<string>> shardType in a_profile.ShardTypeData)
		{
			ShardType shardTypeAsset = a_processContext.ShardTypeQuery.GetById(shardType.Key);
			List<string> pendingTokens = ShardManager.GetPendingTokens(shardTypeAsset, a_profile);
			// Iterates backwards so RemoveAt does not skip the next entry. A bowl id belongs to a
			// shard type when its text before the last underscore equals the type's key; for
			// example, 'abc_2' has the prefix 'abc'. Ids without an underscore are never removed
			// here.
			for (int i = tokenOwnerData.Count - 1; i >= 0; i--)
			{
				string id = tokenOwnerData[i].Id;
				int underscoreIndex = id.LastIndexOf("_");
				if (underscoreIndex != -1)
				{
					string prefix = id.Substring(0, underscoreIndex);
					if (prefix == shardType.Key && !pendingTokens.Contains(id))
					{
						Debug.LogWarning("Removing " + id + " from token bowl");
						tokenOwnerData.RemoveAt(i);
					}
				}
			}
			// Pending tokens missing from the bowl are added with BowlIndex -1. Ids already
			// present are left alone, so repeated runs do not duplicate them.
			foreach (string s in pendingTokens)
			{
				if (!tokenOwnerData.Any((TokenOwnerData bowlToken) => bowlToken.Id == s))
				{
					Debug.LogWarning("Adding " + s + " to token bowl");
					tokenOwnerData.Add(new TokenOwnerData
					{
						Id = s,
						TokenInstanceData = new TokenInstanceData { BowlIndex = -1 },
					});
				}
			}
		}
	}

	/// <summary>
	/// The rebuilt list replaces ChallengeData, and records left in OldChallengeData are appended
	/// to the removed list. The same record objects are kept, so a later restore gets their
	/// completion counts back.
	/// </summary>
	private static void UpdateChallengeData(ProfileData a_profile, ProcessData a_processData)
	{
		a_profile.ChallengeData = a_processData.NewChallengeData;
		a_profile.RemovedChallengeData = a_processData.RemovedChallengeData;
		foreach (ChallengeData oldChallengeDatum in a_processData.OldChallengeData)
		{
			a_profile.RemovedChallengeData.Add(oldChallengeDatum);
		}
	}

	/// <summary>
	/// Strips lost cards from one challenge's stored player deck: lost loadout cards from its
	/// loadout list, and lost deck cards from its encounter, equipment and companion lists. Every
	/// call runs because |= does not short-circuit, and any true result makes the method return
	/// true.
	/// </summary>
	private static bool UpdateChallengePlayerDecks(ChallengeData a_challengeData, SaveData a_saveData, ProcessData a_processData, ProcessContext a_processContext)
	{
		bool result = false;
		foreach (CardData cardDatum in a_processData.OldLoadoutCardData.CardData)
		{
			result |= UpdateChallengePlayerDeck(a_challengeData.PlayerDeckData.LoadoutCardData, cardDatum, a_saveData, a_processContext);
		}
		foreach (CardData cardDatum in a_processData.OldDeckCardData.CardData)
		{
			result |= UpdateChallengePlayerDeck(a_challengeData.PlayerDeckData.EncounterCardData, cardDatum, a_saveData, a_processContext);
			result |= UpdateChallengePlayerDeck(a_challengeData.PlayerDeckData.EquipmentCardData, cardDatum, a_saveData, a_processContext);
			result |= UpdateChallengePlayerDeck(a_challengeData.PlayerDeckData.CompanionCardData, cardDatum, a_saveData, a_processContext);
		}
		return result;
	}

	/// <summary>
	/// Returns true when the card was in this list and no longer resolves. It also returns true
	/// when the card was not in the list but the save still holds a card with its id that no longer
	/// resolves. A lost card that still resolves gives false, so the save survives.
	/// </summary>
	private static bool UpdateChallengePlayerDeck(List<CardData> a_deckData, CardData a_cardData, SaveData a_saveData, ProcessContext a_processContext)
	{
		// The challenge deck holds copies of the player's cards, so they are matched by InstanceId.
		if (a_deckData.RemoveAll((CardData c) => c.InstanceId == a_cardData.InstanceId) > 0)
		{
			return !CanResolve(a_cardData, a_processContext);
		}
		if (a_saveData != null && ContainsCard(a_cardData, a_saveData) && !CanResolve(a_cardData, a_processContext))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the id maps to a loaded card and, for addon content, that addon is unlocked. A
	/// missing asset or a locked addon both give false.
	/// </summary>
	private static bool CanResolve(CardData a_cardData, ProcessContext a_processContext)
	{
		Card byId = a_processContext.CardQuery.GetById(a_cardData.Id);
		bool num = byId != null;
		if (num && byId.AddonContentComponent != null)
		{
			return byId.AddonContentComponent.IsUnlocked();
		}
		return num;
	}

	/// <summary>
	/// Yields every deck and discard list of the save, then the map deck, in a fixed order. It is
	/// lazy, so each list is read only when the caller reaches it.
	/// </summary>
	public static IEnumerable<List<CardData>> EnumerateDecks(SaveData a_saveData)
	{
		yield return a_saveData.DeckData.EncounterDeck;
		yield return a_saveData.DeckData.MonsterDeck;
		yield return a_saveData.DeckData.CompanionDeck;
		yield return a_saveData.DeckData.EquipmentDeck;
		yield return a_saveData.DeckData.BlessingDeck;
		yield return a_saveData.DeckData.CurseDeck;
		yield return a_saveData.DeckData.SupplyDeck;
		yield return a_saveData.DeckData.PainDeck;
		yield return a_saveData.DeckData.EncounterDiscardDeck;
		yield return a_saveData.DeckData.MonsterDiscardDeck;
		yield return a_saveData.DeckData.EquipmentDiscardDeck;
		yield return a_saveData.DeckData.BlessingDiscardDeck;
		yield return a_saveData.DeckData.CurseDiscardDeck;
		yield return a_saveData.DeckData.SupplyDiscardDeck;
		yield return a_saveData.DeckData.PainDiscardDeck;
		yield return a_saveData.DeckData.GenericDiscardDeck;
		yield return a_saveData.DeckData.BanishDeck;
		yield return a_saveData.DeckData.RewardDeck;
		yield return a_saveData.DeckData.TrialBossDeck;
		yield return a_saveData.DeckData.TrialDeck;
		yield return a_saveData.DeckData.TrialDiscardDeck;
		yield return a_saveData.DeckData.EncounterStockpile;
		yield return a_saveData.DeckData.EncounterStockpileDiscard;
		yield return a_saveData.DeckData.EquipmentStockpile;
		yield return a_saveData.DeckData.EquipmentStockpileDiscard;
		yield return a_saveData.MapData.MapDeck;
	}

	/// <summary>
	/// Cards in active use: the challenge and companion cards when set, the inventory, reserve,
	/// modifier, utility and trials lists, and the encounters whose ActivationCount is zero or
	/// more. Only the dungeon level at LevelIndex is read, and enumeration stops early when there
	/// is no challenge save or dungeon.
	/// </summary>
	private static IEnumerable<CardData> EnumerateInPlayCardData(SaveData a_saveData)
	{
		if (a_saveData.ChallengeCardData != null)
		{
			yield return a_saveData.ChallengeCardData;
		}
		if (a_saveData.CompanionCardData != null)
		{
			yield return a_saveData.CompanionCardData;
		}
		for (int i = 0; i < a_saveData.InventoryCardData.Count; i++)
		{
			yield return a_saveData.InventoryCardData[i];
		}
		for (int j = 0; j < a_saveData.ReserveCardData.Count; j++)
		{
			yield return a_saveData.ReserveCardData[j];
		}
		for (int k = 0; k < a_saveData.ModifierCardData.Count; k++)
		{
			yield return a_saveData.ModifierCardData[k];
		}
		for (int l = 0; l < a_saveData.UtilityCardData.Count; l++)
		{
			yield return a_saveData.UtilityCardData[l];
		}
		for (int m = 0; m < a_saveData.TrialsCardData.Count; m++)
		{
			yield return a_saveData.TrialsCardData[m];
		}
		ChallengeSaveData challengeSaveData = a_saveData.ChallengeSaveData;
		if (challengeSaveData == null)
		{
			yield break;
		}
		DungeonData dungeonData = challengeSaveData.DungeonData;
		if (dungeonData == null)
		{
			yield break;
		}
		MapSlotData[] slotData = dungeonData.DungeonLevelData[dungeonData.LevelIndex].MapLayoutData.SlotData;
		foreach (MapSlotData mapSlotData in slotData)
		{
			foreach (CardData cardDatum in mapSlotData.CardData)
			{
				if (cardDatum is EncounterCardData encounterCardData && encounterCardData.ActivationCount >= 0)
				{
					yield return encounterCardData;
				}
			}
		}
	}

	/// <summary>
	/// Every card in every deck plus every card on the current dungeon level. In-play encounters on
	/// the map are therefore visited by both enumerations.
	/// </summary>
	private static IEnumerable<CardData> EnumerateOutOfPlayCardData(SaveData a_saveData)
	{
		foreach (List<CardData> deck in EnumerateDecks(a_saveData))
		{
			foreach (CardData card in deck)
			{
				yield return card;
			}
		}
		ChallengeSaveData challengeSaveData = a_saveData.ChallengeSaveData;
		if (challengeSaveData == null)
		{
			yield break;
		}
		DungeonData dungeonData = challengeSaveData.DungeonData;
		if (dungeonData == null)
		{
			yield break;
		}
		MapSlotData[] slotData = dungeonData.DungeonLevelData[dungeonData.LevelIndex].MapLayoutData.SlotData;
		foreach (MapSlotData mapSlotData in slotData)
		{
			foreach (CardData cardDatum in mapSlotData.CardData)
			{
				yield return cardDatum;
			}
		}
	}

	/// <summary>
	/// Dedupes the in-play lists first, so duplicates are neither checked nor kept. An in-play card
	/// with a version conflict makes the method return true, which clears the save. An out-of-play
	/// card with a conflict only has its BlackboardData nulled. Both kinds go into one warning.
	/// UpdateCardData also refreshes encounter repeat states along the way.
	/// </summary>
	private static bool UpdateSavedCardData(SaveData a_saveData, ProcessContext a_processContext)
	{
		string report = string.Empty;
		bool result = false;
		RemoveDuplicates(a_saveData.InventoryCardData);
		RemoveDuplicates(a_saveData.ReserveCardData);
		RemoveDuplicates(a_saveData.ModifierCardData);
		RemoveDuplicates(a_saveData.UtilityCardData);
		RemoveDuplicates(a_saveData.TrialsCardData);
		foreach (CardData cardData in EnumerateInPlayCardData(a_saveData))
		{
			VersionConflict versionConflict = null;
			UpdateCardData(cardData, a_processContext, out versionConflict);
			if (versionConflict != null)
			{
				result = true;
				report = report + "\n" + versionConflict.GetClearReport();
			}
		}
		foreach (CardData cardData in EnumerateOutOfPlayCardData(a_saveData))
		{
			VersionConflict versionConflict = null;
			UpdateCardData(cardData, a_processContext, out versionConflict);
			if (versionConflict != null)
			{
				cardData.BlackboardData = null;
				report += versionConflict.GetBBReport();
			}
		}
		if (!string.IsNullOrEmpty(report))
		{
			Debug.LogWarning("CardData Version Conflicts found:" + report);
		}
		return result;
	}

	/// <summary>
	/// Keeps the first entry for each InstanceId and deletes later ones in place. For example, with
	/// instance ids [a,b,a,a]: at i=0 the entry at j=2 is removed; j steps back, so the entry that
	/// moved into index 2 from index 3 is checked next and also removed, leaving [a,b].
	/// </summary>
	private static void RemoveDuplicates(List<CardData> a_cardData)
	{
		for (int i = 0; i < a_cardData.Count; i++)
		{
			CardData cardData = a_cardData[i];
			for (int j = i + 1; j < a_cardData.Count; j++)
			{
				CardData otherCardData = a_cardData[j];
				if (otherCardData.InstanceId == cardData.InstanceId)
				{
					Debug.LogWarning("Removing duplicate CardData " + cardData.Id + " " + cardData.InstanceId);
					a_cardData.RemoveAt(j);
					j--;
				}
			}
		}
	}

	/// <summary>
	/// For each challenge addon in an unlocked addon set, restores its challenge when the player
	/// had a record of it, current or removed, and the challenges restored so far meet the addon's
	/// requirements. Addons for challenges never played get nothing here.
	/// </summary>
	private static void ProcessAddonChallenges(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		IEnumerable<AddonSet> assets = a_processContext.AddonSetQuery.Assets;
		foreach (AddonSet item in assets)
		{
			if (!item.IsUnlocked)
			{
				continue;
			}
			foreach (Addon addon in item.Addons)
			{
				if (!(addon is ChallengeAddon challengeAddon) || !(challengeAddon.ChallengeCard != null))
				{
					continue;
				}
				string challengeId = challengeAddon.ChallengeCard.CardData.Id;
				ChallengeData challengeData = a_processData.OldChallengeData.FirstOrDefault((ChallengeData c) => c.Id == challengeId);
				ChallengeData challengeData2 = a_processData.RemovedChallengeData.FirstOrDefault((ChallengeData c) => c.Id == challengeId);
				if ((challengeData != null || challengeData2 != null) && challengeAddon.HasMetRequirements(a_processData.NewChallengeData))
				{
					ProcessChallengeCard(a_cardSetInfo, a_processData, a_processContext, challengeAddon.ChallengeCard);
				}
			}
		}
	}

	/// <summary>
	/// Walks each base challenge set tier by tier, skipping the DLC and mod sets by name. A tier is
	/// entered only while its Requisite is no more than the completed challenges counted so far in
	/// that set, and the first tier that fails stops the set. For example, if tier 0 has two
	/// completed challenges, tier 1 with Requisite 2 is entered, but tier 2 with Requisite 5 is
	/// reached only if tier 1 adds three more completions.
	/// </summary>
	private static void ProcessChallenges(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		foreach (ChallengeSet challengeSet in a_processContext.ChallengeSets)
		{
			if (challengeSet.name == ChallengeManager.ChallengeSetNames.ChallengeSet_DLC.ToString() || challengeSet.name == ChallengeManager.ChallengeSetNames.ChallengeSet_Mod.ToString())
			{
				continue;
			}
			int completedChallenges = 0;
			foreach (ChallengeTier challengeTier in challengeSet.ChallengeTiers)
			{
				if (challengeTier.Requisite > completedChallenges)
				{
					break;
				}
				foreach (ChallengeCard challengeCardPrefab in challengeTier.ChallengeCardPrefabs)
				{
					completedChallenges = ProcessChallengeCard(a_cardSetInfo, a_processData, a_processContext, challengeCardPrefab, completedChallenges);
				}
			}
		}
		// Challenge tokens and unlock rewards read NewChallengeData, so they must come after the
		// tier walk has filled it.
		ProcessAddonChallenges(a_cardSetInfo, a_processData, a_processContext);
		ProcessChallengeTokens(a_cardSetInfo, a_processData, a_processContext);
		ProcessChallengeUnlocks(a_cardSetInfo, a_processData, a_processContext);
	}

	/// <summary>
	/// Restores the challenge record, then walks every card the challenge uses: the campfire card,
	/// deck cards and the cards of both dungeons. The walk runs even for a challenge with no
	/// record, so shards and token owners on its cards can still be reclaimed. Returns the count
	/// passed in, plus one if the challenge has been completed.
	/// </summary>
	private static int ProcessChallengeCard(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext, ChallengeCard a_challengeCard, int a_completedChallenges = 0)
	{
		if (ProcessChallenge(a_cardSetInfo, a_processData, a_challengeCard))
		{
			a_completedChallenges++;
		}
		EncounterCard campfireCardPrefab = a_challengeCard.ChallengePrefab.CampfireCardPrefab;
		if (campfireCardPrefab != null)
		{
			ProcessCard(a_cardSetInfo, a_processData, campfireCardPrefab);
		}
		foreach (CardSet deck in a_challengeCard.ChallengePrefab.Decks)
		{
			foreach (Card card in deck.Cards)
			{
				ProcessCard(a_cardSetInfo, a_processData, card);
			}
		}
		ProcessDungeon(a_cardSetInfo, a_processData, a_processContext, a_challengeCard.ChallengePrefab.DungeonPrefab);
		ProcessDungeon(a_cardSetInfo, a_processData, a_processContext, a_challengeCard.ChallengePrefab.TutorialDungeonPrefab);
		return a_completedChallenges;
	}

	/// <summary>
	/// Moves the record from Old to New when it is still current, or from Removed to New and Added
	/// when it had been removed. Returns whether the record shows at least one completion; no
	/// record gives false.
	/// </summary>
	private static bool ProcessChallenge(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ChallengeCard a_challengeCard)
	{
		string challengeId = a_challengeCard.ChallengePrefab.Id;
		ChallengeData challengeData = a_processData.OldChallengeData.FirstOrDefault((ChallengeData c) => c.Id == challengeId);
		if (challengeData != null)
		{
			a_processData.NewChallengeData.Add(challengeData);
			a_processData.OldChallengeData.Remove(challengeData);
		}
		else
		{
			challengeData = a_processData.RemovedChallengeData.FirstOrDefault((ChallengeData c) => c.Id == challengeId);
			if (challengeData != null)
			{
				a_processData.NewChallengeData.Add(challengeData);
				a_processData.RemovedChallengeData.Remove(challengeData);
				a_processData.AddedChallengeData.Add(challengeData);
			}
		}
		if (challengeData != null)
		{
			return challengeData.TimesCompleted > 0;
		}
		return false;
	}

	/// <summary>
	/// Restores the token owner of each previously owned challenge card whose challenge is now in
	/// NewChallengeData. Both loops run backwards because ProcessTokenOwner removes the current id
	/// from the list being walked.
	/// </summary>
	private static void ProcessChallengeTokens(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		for (int i = a_processData.OldTokenOwners.Count - 1; i >= 0; i--)
		{
			string cardId = a_processData.OldTokenOwners[i];
			ChallengeCard challengeCard = a_processContext.CardQuery.GetById(cardId) as ChallengeCard;
			if (challengeCard != null && challengeCard.TokenOwner != null && a_processData.NewChallengeData.Any((ChallengeData c) => c.Id == challengeCard.ChallengePrefab.Id))
			{
				ProcessTokenOwner(a_cardSetInfo, a_processData, challengeCard.TokenOwner);
			}
		}
		for (int i = a_processData.RemovedTokenOwners.Count - 1; i >= 0; i--)
		{
			string cardId = a_processData.RemovedTokenOwners[i];
			ChallengeCard challengeCard = a_processContext.CardQuery.GetById(cardId) as ChallengeCard;
			if (challengeCard != null && challengeCard.TokenOwner != null && a_processData.NewChallengeData.Any((ChallengeData c) => c.Id == challengeCard.ChallengePrefab.Id))
			{
				ProcessTokenOwner(a_cardSetInfo, a_processData, challengeCard.TokenOwner);
			}
		}
	}

	/// <summary>
	/// Applies again the reward-token rewards of every completed restored challenge, queueing their
	/// cards. Challenges with no reward token, or with TotalRewards of zero or less, are skipped.
	/// </summary>
	private static void ProcessChallengeUnlocks(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		for (int i = 0; i < a_processData.NewChallengeData.Count; i++)
		{
			ChallengeData challengeData = a_processData.NewChallengeData[i];
			if (challengeData.TimesCompleted <= 0)
			{
				continue;
			}
			ChallengeCard challengeCard = a_processContext.CardQuery.GetById(challengeData.Id) as ChallengeCard;
			if (!(challengeCard.ChallengeRewardToken != null) || challengeCard.ChallengeRewardToken.TotalRewards <= 0)
			{
				continue;
			}
			foreach (CardRewards rewards in challengeCard.ChallengeRewardToken.GetRewards())
			{
				ProcessRewardData(rewards, a_cardSetInfo, a_processData);
			}
		}
	}

	/// <summary>
	/// Restores token owners granted by token addons in unlocked sets. It does so only for owners
	/// the player had before, current or removed, and only once the restored challenges meet the
	/// addon's requirements.
	/// </summary>
	private static void ProcessAddonTokens(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext)
	{
		IEnumerable<AddonSet> assets = a_processContext.AddonSetQuery.Assets;
		foreach (AddonSet item in assets)
		{
			if (!item.IsUnlocked)
			{
				continue;
			}
			foreach (Addon addon in item.Addons)
			{
				if (addon is TokenAddon tokenAddon && tokenAddon.TokenOwner != null && (a_processData.OldTokenOwners.Contains(tokenAddon.TokenOwner.Id) || a_processData.RemovedTokenOwners.Contains(tokenAddon.TokenOwner.Id)) && tokenAddon.HasMetRequirements(a_processData.NewChallengeData))
				{
					ProcessTokenOwner(a_cardSetInfo, a_processData, tokenAddon.TokenOwner);
				}
			}
		}
	}

	/// <summary>
	/// Walks every card id on every map layout of the dungeon, plus its entrance, level-exit and
	/// end cards. A null dungeon returns at once, so a challenge without a tutorial dungeon passes
	/// through. Slot ids that are empty or do not resolve are ignored.
	/// </summary>
	private static void ProcessDungeon(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, ProcessContext a_processContext, Dungeon a_dungeon)
	{
		if (a_dungeon == null)
		{
			return;
		}
		foreach (MapLayoutSet mapLayoutSet in a_dungeon.AllMapLayoutSets)
		{
			foreach (MapLayoutSet.Entry entry in mapLayoutSet.Entries)
			{
				if (entry.Definition == null)
				{
					continue;
				}
				MapSlotData[] slotData = entry.Definition.Data.SlotData;
				foreach (MapSlotData mapSlotData in slotData)
				{
					foreach (CardData cardDatum in mapSlotData.CardData)
					{
						string id = cardDatum.Id;
						if (!string.IsNullOrEmpty(id))
						{
							Card card = a_processContext.CardQuery.GetById(id);
							if (card != null)
							{
								ProcessCard(a_cardSetInfo, a_processData, card);
							}
						}
					}
				}
			}
		}
		EncounterCard entranceCardPrefab = a_dungeon.EntranceCardPrefab;
		if (entranceCardPrefab != null)
		{
			ProcessCard(a_cardSetInfo, a_processData, entranceCardPrefab);
		}
		foreach (EncounterCard levelExitCard in a_dungeon.LevelExitCards)
		{
			ProcessCard(a_cardSetInfo, a_processData, levelExitCard);
		}
		foreach (EncounterCard dungeonEndCard in a_dungeon.DungeonEndCards)
		{
			ProcessCard(a_cardSetInfo, a_processData, dungeonEndCard);
		}
	}

	/// <summary>
	/// Reclaims what a card carries: its token owner if the player had it before, and its shard if
	/// its id was among the old or removed shards of that type. Encounter cards recurse into their
	/// referenced cards, except challenge cards. The guard only blocks a card already on the
	/// current call path, so another branch can visit the same card again. The New-list checks in
	/// ProcessTokenOwner and ProcessShard make such repeats change nothing.
	/// </summary>
	private static void ProcessCard(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, Card a_card)
	{
		if (m_reentrantProcessCards.Contains(a_card))
		{
			return;
		}
		m_reentrantProcessCards.Add(a_card);
		if (a_card.TokenOwner != null && (a_processData.OldTokenOwners.Contains(a_card.TokenOwner.Id) || a_processData.RemovedTokenOwners.Contains(a_card.TokenOwner.Id)))
		{
			ProcessTokenOwner(a_cardSetInfo, a_processData, a_card.TokenOwner);
		}
		ShardType shardType = a_card.ShardType;
		if (shardType != null)
		{
			// These lookups insert an empty list for a shard type not seen before, which is how
			// OldShardTypes gains empty keys.
			List<string> oldShardCards = GetCardsForShard(a_processData.OldShardTypes, shardType.Id);
			List<string> removedShardCards = GetCardsForShard(a_processData.RemovedShardTypes, shardType.Id);
			if (oldShardCards.Contains(a_card.CardData.Id) || removedShardCards.Contains(a_card.CardData.Id))
			{
				ProcessShard(a_cardSetInfo, a_processData, a_card, shardType);
			}
		}
		if (a_card is EncounterCard encounterCard)
		{
			IEnumerable<Card> referencedCards = encounterCard.ReferencedCards;
			foreach (Card referencedCard in referencedCards)
			{
				if (!(referencedCard is ChallengeCard))
				{
					ProcessCard(a_cardSetInfo, a_processData, referencedCard);
				}
			}
		}
		// Pops the entry pushed above. Recursive calls pop their own entries first, so the last
		// entry is this card.
		m_reentrantProcessCards.RemoveAt(m_reentrantProcessCards.Count - 1);
	}

	/// <summary>
	/// Returns the live list for a shard id, creating and storing an empty one when the key is
	/// missing or null. Callers can then add or remove through the returned reference.
	/// </summary>
	private static List<string> GetCardsForShard(Dictionary<string, List<string>> a_shardCollection, string a_shardId)
	{
		List<string> cardIds = null;
		if (!a_shardCollection.TryGetValue(a_shardId, out cardIds) || cardIds == null)
		{
			cardIds = new List<string>();
			a_shardCollection[a_shardId] = cardIds;
		}
		return cardIds;
	}

	/// <summary>
	/// Records that the player owns this card's shard, once per id. An id found in the old list is
	/// kept; any other id counts as added and leaves the removed list if it was there. Each time
	/// the owned count for the type reaches a multiple of ShardsPerToken, the next reward token
	/// owner in order is granted.
	/// </summary>
	private static void ProcessShard(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, Card a_card, ShardType a_shardType)
	{
		string id = a_card.CardData.Id;
		List<string> newShardCards = GetCardsForShard(a_processData.NewShardTypes, a_shardType.Id);
		List<string> oldShardCards = GetCardsForShard(a_processData.OldShardTypes, a_shardType.Id);
		List<string> removedShardCards = GetCardsForShard(a_processData.RemovedShardTypes, a_shardType.Id);
		List<string> addedShardCards = GetCardsForShard(a_processData.AddedShardTypes, a_shardType.Id);
		if (newShardCards.Contains(id))
		{
			return;
		}
		newShardCards.Add(id);
		if (oldShardCards.Contains(id))
		{
			oldShardCards.Remove(id);
		}
		else
		{
			if (removedShardCards.Contains(id))
			{
				removedShardCards.Remove(id);
			}
			addedShardCards.Add(id);
		}
		// The count already includes this card. For example, with ShardsPerToken 3, the sixth
		// shard gives index 6/3-1 = 1, so Rewards[1] is granted.
		if (newShardCards.Count % a_shardType.ShardsPerToken == 0)
		{
			int index = newShardCards.Count / a_shardType.ShardsPerToken - 1;
			TokenOwner tokenOwner = a_shardType.Rewards[index];
			ProcessTokenOwner(a_cardSetInfo, a_processData, tokenOwner);
		}
	}

	/// <summary>
	/// Marks a token owner as owned, once per id, and applies all of its card rewards. Addon owners
	/// are also recorded in AddonTokenOwners. An owner already in OldTokenOwners is kept; any other
	/// owner is added and leaves RemovedTokenOwners if it was there.
	/// </summary>
	private static void ProcessTokenOwner(List<CardSetInfo> a_cardSetInfo, ProcessData a_processData, TokenOwner a_tokenOwner)
	{
		if (a_processData.NewTokenOwners.Contains(a_tokenOwner.Id))
		{
			return;
		}
		a_processData.NewTokenOwners.Add(a_tokenOwner.Id);
		if (a_tokenOwner.Addon != null)
		{
			a_processData.AddonTokenOwners.Add(a_tokenOwner.Id);
		}
		if (a_processData.OldTokenOwners.Contains(a_tokenOwner.Id))
		{
			a_processData.OldTokenOwners.Remove(a_tokenOwner.Id);
		}
		else
		{
			if (a_processData.RemovedTokenOwners.Contains(a_tokenOwner.Id))
			{
				a_processData.RemovedTokenOwners.Remove(a_tokenOwner.Id);
			}
			a_processData.AddedTokenOwners.Add(a_tokenOwner.Id);
		}
		IEnumerable<CardRewards> rewards = a_tokenOwner.GetRewards();
		foreach (CardRewards cardRewards in rewards)
		{
			ProcessRewardData(cardRewards, a_cardSetInfo, a_processData);
		}
	}

	/// <summary>
	/// Applies one reward block: adds first, then removes unless the debug deckbuilder flag is set,
	/// then unpins. Because adds come first, a remove or unpin in the same block can find a card
	/// added by it.
	/// </summary>
	private static void ProcessRewardData(CardRewards rewardData, List<CardSetInfo> a_cardSetInfo, ProcessData a_processData)
	{
		if (rewardData.IgnoreRewards)
		{
			return;
		}
		for (int i = 0; i < rewardData.Add.Count; i++)
		{
			CardRewards.Entry tokenAddInfo = rewardData.Add[i];
			ProcessAddCard(tokenAddInfo, a_cardSetInfo, a_processData);
		}
		if (!a_processData.DebugDeckbuilder)
		{
			for (int j = 0; j < rewardData.Remove.Count; j++)
			{
				CardRewards.Entry tokenRemoveInfo = rewardData.Remove[j];
				ProcessRemoveCard(tokenRemoveInfo, a_cardSetInfo, a_processData);
			}
		}
		for (int k = 0; k < rewardData.Unpin.Count; k++)
		{
			CardRewards.Entry tokenUnpinInfo = rewardData.Unpin[k];
			ProcessUnpinCard(tokenUnpinInfo, a_cardSetInfo, a_processData);
		}
	}

	/// <summary>
	/// Saves the reward card into a new entry in its target set, gives it a fresh GUID instance id
	/// and queues it. The queue loop later swaps in a saved instance id if one matches. First
	/// throws when no set has the target type.
	/// </summary>
	private static void ProcessAddCard(CardRewards.Entry a_tokenAddInfo, List<CardSetInfo> a_cardSetInfo, ProcessData a_processData)
	{
		CardSetInfo cardSetInfo = a_cardSetInfo.First((CardSetInfo c) => c.Type == a_tokenAddInfo.Target);
		CardData cardData = a_tokenAddInfo.Card.Save();
		cardData.InstanceId = Guid.NewGuid().ToString();
		cardSetInfo.NewData.CardData.Add(cardData);
		cardSetInfo.CardsToProcess.Add(cardData);
	}

	/// <summary>
	/// Finds one card with the reward's id to remove. It prefers a card recorded as added, then one
	/// still queued in the target set, then any entry in the target set's NewData. Removing a card
	/// that had matched a saved entry puts that saved entry back into OldData, so it counts as lost
	/// unless a later card matches it again. When nothing matches yet, the reward is parked for the
	/// retry pass.
	/// </summary>
	private static void ProcessRemoveCard(CardRewards.Entry a_tokenRemoveInfo, List<CardSetInfo> a_cardSetInfo, ProcessData a_processData)
	{
		CardSetInfo cardSetInfo = a_cardSetInfo.First((CardSetInfo c) => c.Type == a_tokenRemoveInfo.Target);
		CardData cardToRemove = a_tokenRemoveInfo.Card.Save();
		CardData cardData = a_processData.AddedCards.FirstOrDefault((CardData c) => c.Id == cardToRemove.Id);
		if (cardData == null)
		{
			cardData = cardSetInfo.CardsToProcess.FirstOrDefault((CardData c) => c.Id == cardToRemove.Id);
			// A queued card is resolved to its NewData entry by instance id.
			cardData = ((cardData != null) ? cardSetInfo.NewData.CardData.First((CardData c) => c.InstanceId == cardData.InstanceId) : cardSetInfo.NewData.CardData.FirstOrDefault((CardData c) => c.Id == cardToRemove.Id));
		}
		if (cardData != null)
		{
			cardSetInfo.NewData.CardData.Remove(cardData);
			a_processData.AddedCards.Remove(cardData);
			CardData queuedCardData = cardSetInfo.CardsToProcess.FirstOrDefault((CardData c) => c.InstanceId == cardData.InstanceId);
			if (queuedCardData != null)
			{
				cardSetInfo.CardsToProcess.Remove(queuedCardData);
			}
			CardData usedCardData = a_processData.UsedCards.FirstOrDefault((CardData c) => c.InstanceId == cardData.InstanceId);
			if (usedCardData != null)
			{
				cardSetInfo.OldData.CardData.Add(usedCardData);
			}
		}
		else
		{
			cardSetInfo.PendingRemoveTokens.Add(a_tokenRemoveInfo);
		}
	}

	/// <summary>
	/// Clears Pinned on the first still-pinned entry with the reward's id in the target set. If
	/// there is none yet, the reward is parked for the retry pass.
	/// </summary>
	private static void ProcessUnpinCard(CardRewards.Entry a_tokenUnpinInfo, List<CardSetInfo> a_cardSetInfo, ProcessData a_processData)
	{
		CardSetInfo cardSetInfo = a_cardSetInfo.First((CardSetInfo c) => c.Type == a_tokenUnpinInfo.Target);
		CardData cardToUnpin = a_tokenUnpinInfo.Card.Save();
		CardData cardData = cardSetInfo.NewData.CardData.FirstOrDefault((CardData c) => c.Id == cardToUnpin.Id && c.Pinned);
		if (cardData != null)
		{
			cardData.Pinned = false;
		}
		else
		{
			cardSetInfo.PendingUnpinTokens.Add(a_tokenUnpinInfo);
		}
	}

	/// <summary>
	/// Searches by card id, not instance id, across every save deck and then every level of the
	/// dungeon, not only the current one.
	/// </summary>
	private static bool ContainsCard(CardData a_cardData, SaveData a_saveData)
	{
		foreach (List<CardData> deck in EnumerateDecks(a_saveData))
		{
			if (deck.Any((CardData c) => c.Id == a_cardData.Id))
			{
				return true;
			}
		}
		if (ContainsCard(a_cardData, a_saveData.ChallengeSaveData.DungeonData))
		{
			return true;
		}
		return false;
	}

	private static bool ContainsCard(CardData a_cardData, DungeonData a_dungeonData)
	{
		foreach (DungeonLevelData dungeonLevelDatum in a_dungeonData.DungeonLevelData)
		{
			if (dungeonLevelDatum.MapLayoutData.SlotData.Any((MapSlotData s) => s.CardData.Any((CardData c) => c.Id == a_cardData.Id)))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Null slots in the starting list are skipped. Each card gets a new GUID instance id, which
	/// the queue loop replaces when a saved entry matches.
	/// </summary>
	private static void AddInitialCards(List<Card> a_cards, List<CardData> a_cardsToProcess, CardSetData a_newCardSetData)
	{
		for (int i = 0; i < a_cards.Count; i++)
		{
			Card card = a_cards[i];
			if (card != null)
			{
				CardData cardData = card.Save();
				cardData.InstanceId = Guid.NewGuid().ToString();
				a_newCardSetData.CardData.Add(cardData);
				a_cardsToProcess.Add(cardData);
			}
		}
	}

	/// <summary>
	/// Checks each card in the list and collects conflicts only when a list is supplied. Passing
	/// null still runs the checks and the encounter updates.
	/// </summary>
	private static void UpdateCardData(List<CardData> a_cardData, ProcessContext a_processContext, List<VersionConflict> a_versionConflicts)
	{
		foreach (CardData cardDatum in a_cardData)
		{
			VersionConflict versionConflict = null;
			UpdateCardData(cardDatum, a_processContext, out versionConflict);
			if (a_versionConflicts != null && versionConflict != null)
			{
				a_versionConflicts.Add(versionConflict);
			}
		}
	}

	/// <summary>
	/// A null card yields no conflict. The saved Version is compared with the loaded asset's, using
	/// -1 when the id no longer resolves, so a card whose asset is gone conflicts unless its own
	/// version is -1. Encounter data is refreshed whether or not there was a conflict.
	/// </summary>
	private static void UpdateCardData(CardData a_cardData, ProcessContext a_processContext, out VersionConflict a_versionConflict)
	{
		VersionConflict versionConflict = null;
		if (a_cardData != null)
		{
			Card currentCard = a_processContext.CardQuery.GetById(a_cardData.Id);
			int versionID = -1;
			if (currentCard != null)
			{
				versionID = currentCard.CardData.Version;
			}
			if (a_cardData.Version != versionID)
			{
				versionConflict = new VersionConflict
				{
					CardData = a_cardData,
					CurrentVersion = versionID
				};
			}
			if (a_cardData is EncounterCardData encounterCardData)
			{
				UpdateEncounterCardData(encounterCardData, a_processContext);
			}
		}
		a_versionConflict = versionConflict;
	}

	/// <summary>
	/// Only the CanRepeat and None states are refreshed from the current asset's CanRepeat flag;
	/// any other stored state is kept. For example, a saved None encounter whose asset now allows
	/// repeats becomes CanRepeat. Nothing changes if the id does not resolve to an EncounterCard.
	/// </summary>
	private static void UpdateEncounterCardData(EncounterCardData a_encounterCardData, ProcessContext a_processContext)
	{
		switch ((EncounterCard.RepeatableStateType)a_encounterCardData.Repeatable)
		{
		case EncounterCard.RepeatableStateType.CanRepeat:
		case EncounterCard.RepeatableStateType.None:
		{
			if (a_processContext.CardQuery.GetById(a_encounterCardData.Id) is EncounterCard encounterCard)
			{
				EncounterCard.RepeatableStateType repeatableStateType = (encounterCard.CanRepeat ? EncounterCard.RepeatableStateType.CanRepeat : EncounterCard.RepeatableStateType.None);
				a_encounterCardData.Repeatable = (int)repeatableStateType;
			}
			break;
		}
		}
	}
}
