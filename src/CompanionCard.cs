/*
 * Represents a spawner card for a player companion that can be equipped through PlayerCompanion
 * and carries serialized stats, voice clips, source links and an optional campfire power
 * encounter. Activation goes through OnActivate. The current head companion is unequipped first,
 * then this card is equipped, its sting plays and EndActivate runs; if it already is the head
 * companion, it is dealt into the companion hand instead. The disabled state combines a stacked
 * counter and a step countdown. Every change to either one notifies OnDisabledUpdated, and only a
 * flip of Disabled plays an effect and repositions the container's cards. Save and Load carry the
 * stats and both counts through CompanionCardData.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using Fentera;

public class CompanionCard : SpawnerCard, IEquippableCard
{
	public delegate void CompanionCardDelegate( CompanionCard a_card );
	
	//------------------------------------------------------------------------
	[SerializeField] Fentera.Data.CompanionCardData m_cardData;

	[SerializeField] string			m_cardTitle;
	[SerializeField] CompanionStats m_stats;
	/// <summary>
	/// Card links that GetNextSource walks in list order.
	/// </summary>
	[SerializeField] List<CardLink> m_sources = new List<CardLink>();
	[SerializeField] CardMarkLink	m_encounterChainMark;

	// Universal voice clips.
	[SerializeField] VoiceClip m_spawnVoiceClip;
	[SerializeField] VoiceClip m_brimstoneSpawnVoiceClip;
	[SerializeField] VoiceClip m_inspireVoiceClip;
	[SerializeField] VoiceClip m_brimstoneInspireVoiceClip;
	[SerializeField] VoiceClip m_reviveVoiceClip;
	[SerializeField] VoiceClip m_brimstoneReviveVoiceClip;

	[SerializeField] int m_deckBuilderOrder;
	[SerializeField] StringLink m_tokenUnlockString;

	/// <summary>
	/// Asset-bundle link to an encounter prefab; HasCampfirePower is false while
	/// AssetBundleLinkAttribute.IsNull reports this link as null.
	/// </summary>
	[SerializeField, AssetBundleLink(typeof(Encounter), "encounters", true)]
	string m_campfirePowerEncounterPrefabLink;
	/// <summary>
	/// Load state handed to every ResolveEncounterPrefab call, shared by
	/// CampfirePowerEncounterPrefab and EnumerateTaskHolderProxies.
	/// </summary>
	private Encounter.PrefabLoad m_encounterPrefabLoad = new Encounter.PrefabLoad();

	/// <summary>
	/// m_disabledSteps is a countdown lowered by Step, and m_disabledCounter is a stack raised and
	/// lowered by AddDisabledCounter and SubtractDisabledCounter. The card is Disabled while either
	/// one is above zero.
	/// </summary>
	int m_disabledSteps, m_disabledCounter;

	/// <summary>
	/// Raised on every write to either disabled count, even when Disabled itself does not change,
	/// and before UpdateDisabledState runs.
	/// </summary>
	public CompanionCardDelegate OnDisabledUpdated;
	//------------------------------------------------------------------------
	public override Fentera.Data.CardData CardData
	{
		get {
			return m_cardData;
		}

		protected set {
			// The as cast stores null when the assigned data is not CompanionCardData.
			m_cardData = value as Fentera.Data.CompanionCardData;
		}
	}

	//------------------------------------------------------------------------
	public override CardType CardType
	{
		get {
			return global::CardType.Companion;
		}
	}

	//------------------------------------------------------------------------
	public override IStringLibraryReader CardTypeString
	{
		get {
			return GlobalStrings.Instance.Companion;
		}
	}

	//------------------------------------------------------------------------
	public CompanionStats Stats
	{
		get {
			return m_stats;
		}
	}
	
	//------------------------------------------------------------------------
	public int DisabledCounter
	{
		get {
			return m_disabledCounter;
		}
	}

	public CardMarkLink EncounterChainMark
	{
		get {
			return m_encounterChainMark;
		}
	}
	//------------------------------------------------------------------------
	public List<CardLink> Sources
	{
		get {
			return m_sources;
		}
	}
	//------------------------------------------------------------------------
	public VoiceClip SpawnVoiceClip
	{
		get {
			return m_spawnVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public VoiceClip BrimstoneSpawnVoiceClip
	{
		get {
			return m_brimstoneSpawnVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public VoiceClip InspireVoiceClip
	{
		get {
			return m_inspireVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public VoiceClip BrimstoneInspireVoiceClip
	{
		get {
			return m_brimstoneInspireVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public VoiceClip ReviveVoiceClip
	{
		get {
			return m_reviveVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public VoiceClip BrimstoneReviveVoiceClip
	{
		get {
			return m_brimstoneReviveVoiceClip;
		}
	}

	//------------------------------------------------------------------------
	public int DeckBuilderOrder
	{
		get {
			return m_deckBuilderOrder;
		}
	}

	//------------------------------------------------------------------------
	public StringLink TokenUnlockString
	{
		get {
			return m_tokenUnlockString;
		}
	}

	public string CampfirePowerEncounterPrefabLink
	{
		get {
			return m_campfirePowerEncounterPrefabLink;
		}
	}

	public bool HasCampfirePower
	{
		get {
			return !AssetBundleLinkAttribute.IsNull( CampfirePowerEncounterPrefabLink );
		}
	}

	public Encounter CampfirePowerEncounterPrefab
	{
		get {
			// Resolves the prefab on each access, going through the shared m_encounterPrefabLoad.
			return Encounter.ResolveEncounterPrefab( CampfirePowerEncounterPrefabLink, m_encounterPrefabLoad, this );
		}
	}

	//------------------------------------------------------------------------
	public int Count
	{
		// Uses the spawner's own count when a spawner prefab with a Templates array exists,
		// otherwise falls back to 1.
		get {
			AISpawner spawner = AISpawnerPrefab;
			if ( spawner != null 
				&& spawner.Templates != null )
			{
				return spawner.Count;
			}
			return 1;
		}
	}

	public override string Sting
	{
		get {
			// An explicit sting from the base card wins; otherwise a brimstone-rarity card gets
			// the brimstone default and every other card gets the plain one.
			var sting = base.Sting;
			if ( !string.IsNullOrEmpty( sting ) )
			{
				return sting;
			}
			
			// Attempt to default to brimstone sting if brimstone.
			if ( Rarity == CardRarity.Brimstone )
			{
				return "sting_companion_brimstone";
			}

			return "sting_companion";
		}
	}

	public override bool CanActivate
	{
		get {
			if ( !base.CanActivate )
			{
				return false;
			}

			// Can't put away if no room.
			CompanionCard headCompanion = Player.Instance.CompanionCard;
			// All three conditions must hold, so a disabled head companion outside the hand, or an
			// enabled one inside it, can still activate.
			if ( headCompanion == this 
				&& Container == DeckManager.Instance.PlayerCompanionHand.Container
				&& Disabled )
			{
				return false;
			}

			return true;
		}
	}

	public int DisabledSteps
	{
		get {
			return m_disabledSteps;
		}

		set {
			// The old Disabled value is snapshotted first, so the enable/disable effect fires only
			// on a transition. Example: with counter 1 and steps 0, setting 3 notifies listeners
			// but plays no effect, because Disabled stays true.
			bool old = Disabled;

			m_disabledSteps = value;
			// Negative assignments clamp to 0.
			if ( m_disabledSteps < 0 )
			{
				m_disabledSteps = 0;
			}

			if ( OnDisabledUpdated != null )
			{
				OnDisabledUpdated( this );
			}

			bool disabled = Disabled;
			if ( disabled != old )
			{
				UpdateDisabledState( disabled );
			}
		}
	}

	public bool Disabled
	{
		get {
			// Either count being positive disables the card, so clearing one leaves it disabled
			// while the other remains.
			if ( m_disabledCounter > 0 )
			{
				return true;
			}
				
			if ( m_disabledSteps > 0 )
			{
				return true;
			}
			return false;
		}
	}

	public CompanionType CompanionTypeMask
	{
		get {
			// ORs together the CompanionType of the CompanionRef component on every spawner
			// template; with no spawner prefab the mask is 0.
			CompanionType result = (CompanionType) 0;
			AISpawner spawner = AISpawnerPrefab;
			if ( spawner != null )
			{
				for ( int i = 0; i < spawner.Templates.Length; i++ )
				{
					CompanionRef companionRef = spawner.Templates[i].Ref.GetComponent<CompanionRef>();
					result |= companionRef.CompanionType;
				}
			}
			return result;
		}
	}

	public override IEnumerable<CardTrait> CardTraits
	{
		get {
			foreach ( var trait in base.CardTraits )
			{
				yield return trait;
			}
		}
	}

	protected override IEnumerable<ITaskHolderProxy> EnumerateTaskHolderProxies()
	{
		foreach ( var proxy in base.EnumerateTaskHolderProxies() )
		{
			yield return proxy;
		}

		// The campfire encounter prefab is yielded after all base proxies, and only when the link
		// is set.
		if ( HasCampfirePower )
		{
			var encounterPrefab = Encounter.ResolveEncounterPrefab( CampfirePowerEncounterPrefabLink, m_encounterPrefabLoad, this );
			yield return encounterPrefab;
		}
	}

	//------------------------------------------------------------------------
	public bool ContainsCompanionType( CompanionType a_companionType )
	{
		CompanionType companionTypeMask = CompanionTypeMask;
		// True when any bit overlaps, and also when both the mask and the query are 0. Example:
		// mask 0b0101 with query 0b0100 gives true; mask 0 with query 0 gives true; mask 0 with
		// query 0b0001 gives false.
		return ( ( companionTypeMask & a_companionType ) != 0 ) || ( ( companionTypeMask == (CompanionType) 0 ) && ( a_companionType == (CompanionType) 0 ) );
	}
	
	//------------------------------------------------------------------------
	public override void ReleaseFromPlayer( CardContainer a_targetContainer, System.Action<Card> a_callback  )
	{
		// An equipped card leaving for anywhere but the companion hand is unequipped instead of
		// going through the base release. a_callback receives the card from the unequip
		// completion, and a_targetContainer is not used on this path.
		if ( IsEquipped && a_targetContainer != DeckManager.Instance.PlayerCompanionHand.Container )
		{	
			// If going to a location other than the player companion container, force unequipping.
			PlayerCompanion.Unequip( this, null, ( Card c, CardContainer cc ) => 
				{ 
					a_callback( c );
				} );
		}
		else
		{		
			base.ReleaseFromPlayer( a_targetContainer, a_callback  );
		}
	}

	//------------------------------------------------------------------------
	protected override void OnActivate( System.Action<Card> a_callback ) 
	{
		// Three paths: this card is already the head companion, another card is the head
		// companion, or there is none. Every path ends in EndActivate or in base.OnActivate.
		CompanionCard headCompanion = Player.Instance.CompanionCard;
		
		// If this is the head companion, make sure we are in the companion hand first.
		if ( headCompanion == this )
		{
			if ( Container == DeckManager.Instance.PlayerCompanionHand.Container )
			{
				base.OnActivate( a_callback );
			}
			else
			{
				// When dealt into the hand from elsewhere, completion calls EndActivate directly
				// rather than base.OnActivate.
				Card.Deal( this, DeckManager.Instance.PlayerCompanionHand.Container, ( Card c, CardContainer cc ) => 
						{
							EndActivate( a_callback );
						} );
			}
		}
		else if ( headCompanion != null )
		{
			// Unequip the old companion first, and then attach this new one.
			PlayerCompanion.Unequip( headCompanion, null, (Card c, CardContainer cc) => 
					{
						OnActivate_Equip( a_callback ); 
					} );
		}
		else
		{
			// With no head companion, this card is equipped straight away.
			OnActivate_Equip( a_callback );
		}
	}

	//------------------------------------------------------------------------
	void OnActivate_Equip( System.Action<Card> a_callback )
	{
		// Stats are reinitialized before every equip, on both the replace path and the empty-slot
		// path.
		if ( Stats != null )
		{
			Stats.Init();
		}

		// When PlayerCompanion.Equip completes, control continues to OnActivate_Equipped.
		PlayerCompanion.Equip( this, (Card c, CardContainer cc) => 
				{ 
					OnActivate_Equipped( a_callback ); 
				}, 0.5f );
	}

	//------------------------------------------------------------------------
	void OnActivate_Equipped( System.Action<Card> a_callback )
	{
		// The sting plays before EndActivate hands control back through a_callback.
		TriggerSting( Sting );
		
		EndActivate( a_callback );
	}

	//------------------------------------------------------------------------
	protected override bool CanTriggerEvents( EventListener a_listener )
	{
		// Disabled companions don't trigger.
		if ( Disabled )
		{
			return false;
		}

		return base.CanTriggerEvents( a_listener );
	}

	//------------------------------------------------------------------------
	public override Fentera.Data.CardData Save()
	{
		// Wraps the base save in companion data. A missing stats component saves StatsData as
		// null, and Load then skips the stats.
		var data = new Fentera.Data.CompanionCardData( base.Save() );
		CompanionStats stats = Stats;
		if ( stats != null )
		{
			data.StatsData = stats.Save();
		}
		else
		{
			data.StatsData = null;
		}

		data.DisabledSteps = m_disabledSteps;
		data.DisabledCounter = m_disabledCounter;
		return data;
	}

	//------------------------------------------------------------------------
	public override void Load( Fentera.Data.CardData a_data )
	{
		base.Load( a_data );

		// When the data is not CompanionCardData, only the base load runs.
		Fentera.Data.CompanionCardData data = a_data as Fentera.Data.CompanionCardData;
		
		if ( data != null )
		{
			if ( data.StatsData != null && Stats != null )
			{
				Stats.Load( data.StatsData );
			}
			// The counter is replayed one AddDisabledCounter call at a time, so listeners and the
			// transition effect fire. It adds to the current counter rather than replacing it.
			for ( int i = 0; i < data.DisabledCounter; i++ )
			{
				AddDisabledCounter();
			}

			// Goes through the setter, so the value is clamped and listeners are notified.
			DisabledSteps = data.DisabledSteps;
		}
	}

	//------------------------------------------------------------------------
	public override Fentera.Data.CardData CloneCardData( Fentera.Data.CardData a_data )
	{
		// Clones by wrapping the given data in a new CompanionCardData.
		return new Fentera.Data.CompanionCardData( a_data );
	}

	public void OnCompanionSpawned( AI a_ai )
	{
		// Handle apply.
		CompanionStats stats = GetComponent<CompanionStats>();
		if ( stats != null )
		{
			stats.Apply( a_ai );
		}
	}

	public void OnCompanionCleanup( AI a_ai )
	{
		// Handle revert.
		CompanionStats stats = GetComponent<CompanionStats>();
		if ( stats != null )
		{
			stats.Revert( a_ai );
		}
	}

	//------------------------------------------------------------------------
	public void AddDisabledCounter()
	{
		// Each call stacks, so disabling is only lifted after the same number of
		// SubtractDisabledCounter calls. Example: two adds and one subtract leave the counter at 1
		// and the card still disabled. The effect fires only at 0→1 and 1→0, and only when the
		// step countdown is 0.
		bool old = Disabled;

		m_disabledCounter++;
		
		if ( OnDisabledUpdated != null )
		{
			OnDisabledUpdated( this );
		}

		bool disabled = Disabled;
		if ( disabled != old )
		{
			UpdateDisabledState( disabled );
		}
	}

	//------------------------------------------------------------------------
	public void SubtractDisabledCounter()
	{
		bool old = Disabled;

		m_disabledCounter--;

		// Extra subtracts clamp at 0 instead of going negative.
		if ( m_disabledCounter < 0 )
		{
			m_disabledCounter = 0;
		}
		
		if ( OnDisabledUpdated != null )
		{
			OnDisabledUpdated( this );
		}
		
		bool disabled = Disabled;
		if ( disabled != old )
		{
			UpdateDisabledState( disabled );
		}
	}

	//------------------------------------------------------------------------
	void UpdateDisabledState( bool a_disabled )
	{
		// Plays a named effect matching the new state.
		if ( a_disabled )
		{
			TriggerEffect( "companion_disable" );
		}
		else
		{
			TriggerEffect( "companion_enable" );
		}

		// Need to reposition cards so that anything hung off the companion gets repositioned.
		if ( Container != null )
		{
			Container.RepositionCards( null );
		}
	}

	//------------------------------------------------------------------------
	public void Step()
	{
		// Lowers the countdown by one through the setter. Reaching 0 with a zero counter
		// re-enables the card.
		if ( DisabledSteps > 0 )
		{
			DisabledSteps--;
		}
	}
	
	//------------------------------------------------------------------------
	public Card GetNextSource()
	{
		// Walks Sources in order and returns the first card that leads back to this card. A card
		// matches through its own TokenOwner or, for a ChallengeCard, its reward token. Returns
		// null if nothing matches.
		for ( int i = 0; i < Sources.Count; i++ )
		{
			var cardLink = Sources[i];
			var card = cardLink.Resolve();

			// If we have a direct match.
			if ( CheckTokenOwnerSource( card.TokenOwner ) )
			{
				return card;
			}

			ChallengeCard challengeCard = card as ChallengeCard;
			if ( challengeCard != null )
			{
				if ( CheckTokenOwnerSource( challengeCard.ChallengeRewardToken ) )
				{
					return card;
				}
			}

		}
		return null;
	}

	//------------------------------------------------------------------------
	private bool CheckTokenOwnerSource( TokenOwner a_tokenOwner )
	{
		if ( a_tokenOwner != null )
		{
			// Matching is by CardData.Id. The first matching reward entry decides the result, so
			// later entries are not checked.
			IEnumerable<CardRewards.Entry> addCards = a_tokenOwner.GetRewardAddCards();

			foreach ( var entry in addCards )
			{
				// Found the match.
				if ( entry.Card.CardData.Id == CardData.Id )
				{
					// Need to make sure this reaches a source.
					return !TokenOwner.IsInPlay( a_tokenOwner, ProfileManager.Instance.Profile );
				}
			}
		}
		return false;
	}

	//------------------------------------------------------------------------
	public bool IsEquipped
	{
		get {
			// Equipped means this exact instance is the player's head companion.
			CompanionCard headCompanion = Player.Instance.CompanionCard;
			return ( headCompanion == this );
		}
	}
	//------------------------------------------------------------------------
	public bool IsReserved
	{
		get {
			// Always false for companion cards.
			return false;
		}
	}
	//------------------------------------------------------------------------
	public override IEnumerable<IVoiceClip> VoiceClips
	{
		get {
			foreach ( var voiceClip in base.VoiceClips )
			{
				yield return voiceClip;
			}

			// All six serialized clips are yielded after the base clips in a fixed order, with no
			// filtering of unassigned fields.
			yield return SpawnVoiceClip;
			yield return BrimstoneSpawnVoiceClip;
			yield return InspireVoiceClip;
			yield return BrimstoneInspireVoiceClip;
			yield return ReviveVoiceClip;
			yield return BrimstoneReviveVoiceClip;
		}
	}
} // CompanionCard
