/*
 * Base for cards that bring an AI spawner into play on a team. Activation deals the card to the
 * enemy or friendly container according to its team, plays its sting, then ends activation. The
 * team can change during play and is restored to its Awake value on discard. Minigame effect names
 * get "_enemy" or "_friend" by team, and validation reports a missing spawner.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


using ParticleSystem = UnityEngine.ParticleSystem;

public abstract class SpawnerCard : Card
{
	//----------------------------------------------------------
	// PUBLIC MEMBERS
	//----------------------------------------------------------

	public delegate void AISpawnerDelegate( SpawnerCard a_card, AISpawner a_aiSpawner );

	//----------------------------------------------------------
	// PRIVATE MEMBERS
	//----------------------------------------------------------

	[SerializeField]
	private AISpawner			m_aiSpawner						= null;

	[SerializeField]
	private TeamType			m_team							= TeamType.Enemy;

	protected Light				m_light							= null;

	private float				m_lightIntensity				= 0f;

	/// <summary>
	/// This is captured in Awake so that OnDiscard can undo any team change made while the card was
	/// in play.
	/// </summary>
	private TeamType 			m_startingTeam;

	//----------------------------------------------------------
	// PUBLIC ACCESSOR METHODS
	//----------------------------------------------------------

	public AISpawner AISpawnerPrefab { get { return m_aiSpawner; } set { m_aiSpawner = value; } }

	public AISpawnerDelegate OnActiveSpawnerSet					{ get; set; }

	public TeamType Team { get { return m_team; } set { m_team = value; } }

	private AISpawner			m_activeSpawner					= null;

	private Transform 			m_specialTitle					= null;

	public AISpawner ActiveSpawner
	{
		get { return m_activeSpawner; }
		// Listeners are notified on every assignment, including null or the same spawner again.
		set { m_activeSpawner = value; if ( OnActiveSpawnerSet != null ) { OnActiveSpawnerSet( this, m_activeSpawner ); } }
	}

	public AIRef PrimaryAIRef
	{
		get
		{
			AISpawner aiSpawner = AISpawnerPrefab;

			// Only the first template's reference is used. A missing spawner, null templates or an
			// empty array give null.
			if ( aiSpawner != null && aiSpawner.Templates != null && aiSpawner.Templates.Length > 0 )
				return aiSpawner.Templates[ 0 ].Ref;

			return null;
		}
	}

	/// <summary>
	/// Any team other than Enemy or Player gets an empty effect name rather than the base name.
	/// </summary>
	public override string OnMinigameChooseEffect					{ get { switch ( Team ) { case TeamType.Enemy: { return base.OnMinigameChooseEffect + "_enemy"; } case TeamType.Player: { return base.OnMinigameChooseEffect + "_friend"; } default: { return string.Empty; } } } }

	public override string OnMinigameWheelEffect					{ get { switch ( Team ) { case TeamType.Enemy: { return base.OnMinigameWheelEffect + "_enemy"; } case TeamType.Player: { return base.OnMinigameWheelEffect + "_friend"; } default: { return string.Empty; } } } }

	//----------------------------------------------------------
	// MONOBEHAVIOUR METHODS
	//----------------------------------------------------------

	protected override void Awake()
	{
		base.Awake();
		m_startingTeam = Team;
	}

	protected override void OnDiscard()
	{
		base.OnDiscard();
		Team = m_startingTeam;
	}

	protected override void OnActivate( System.Action<Card> a_callback )
	{
		// Activation continues only after the card has been dealt to its team's container. The
		// callback is then handed on to EndActivate.
		ReadySpawnerCard( this, ( SpawnerCard c ) => { OnActivate_CardArrived( a_callback ); } );
	}

	/// <summary>
	/// Deals a_card to its team's container. When the deal completes, it plays the card's sting and
	/// then calls a_callback, which may be null.
	/// </summary>
	public static void ReadySpawnerCard( SpawnerCard a_card, System.Action<SpawnerCard> a_callback )
	{
		CardContainer cardContainer = GetAcitvationContainer( a_card );
		DealData dealData = new DealData() {
			Card = a_card,
			ToContainer = cardContainer,
			Callback = ( Card c, CardContainer cc ) => { OnReadySpawnerCard( a_card, a_callback ); }
		};

		Deal( dealData );
	}

	private static void OnReadySpawnerCard( SpawnerCard a_card, System.Action<SpawnerCard> a_callback )
	{
		a_card.TriggerSting( a_card.Sting );

		if ( a_callback != null )
			a_callback( a_card );
	}

	public static CardContainer GetAcitvationContainer( SpawnerCard a_spawnerCard )
	{
		switch ( a_spawnerCard.Team )
		{
			case TeamType.Enemy: { return DeckManager.Instance.EnemyContainer; }
			case TeamType.Player: { return DeckManager.Instance.FriendlyContainer; }
			// A team other than Enemy or Player throws here, so neither ReadySpawnerCard nor
			// OnActivate can proceed for such a card.
			default: { throw new ArgumentOutOfRangeException(); } 
		}
	}

	private void OnActivate_CardArrived( System.Action<Card> a_callback )
	{
		EndActivate( a_callback );
	}

	//----------------------------------------------------------
	// VALIDATION METHODS
	//----------------------------------------------------------

	public override IEnumerable<IValidatable>	Validatables		{ get { foreach ( IValidatable v in base.Validatables ) yield return v; } }

	public override void Validate( UnityEngine.Object a_context, System.Action<UnityEngine.Object, string> a_failCallback = null )
	{
		base.Validate( a_context, a_failCallback );

		// A missing spawner is only reported through a_failCallback. With no callback, validation
		// passes silently.
		if ( AISpawnerPrefab == null )
		{
			string text = "SpawnerCard is missing spawner";
			if ( a_failCallback != null )
				a_failCallback( this, text );
		}
	}
}
