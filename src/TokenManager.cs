/*
 * Runs the token side of a card run: a card's token is placed as a bet, flown to the bowl when
 * won, or sent back to its card and destroyed when lost. Collected tokens are then activated at
 * the end. Betting goes PlaceBet or PlaceAndWaitForBet, then StartPlaceBetProcess,
 * PlayPlaceBetAnimation and SpawnToken. WinBet moves the token into m_pending, while LoseBet runs
 * PlayLoseBetAnimation, which ends in ClearBet and DestroyBet. Challenge cards carry up to two
 * tokens in m_challengeTokens on fixed gold and silver nodes; every other token gets a node made
 * from a prefab, holding a bowl index taken from a sorted pool of free indexes. ApplyPendingData
 * moves results into the pending-activation lists, and ActivatePending drains them while the
 * activation menu is on the menu stack, handing tokens to the TokenFloater.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Data;

public class TokenManager : MonoBehaviour
{
	public delegate void CardDelegate(Card a_card);
	/// <summary>
	/// Raised from PlayWinBetAnimation with the won card, before the win voice trigger is posted.
	/// </summary>
	public static CardDelegate OnTokenWin;

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so Instance is null before this component wakes and
	/// after it is destroyed.
	/// </summary>
	private static TokenManager m_instance;

    [Header("Speed / Delay Values")]
	[SerializeField] private float m_cardMoveTime = 0.5f; // Time it takes for a card to fly to the board.
	[SerializeField] private float m_delayAfterCardArrived = 1.0f; // delay after card has arrived before spawning token
	[SerializeField] private float m_delayAfterTokenSpawn = 2.0f; // delay after spawning token before flying it back.
	[SerializeField] private float m_delayBetweenChallengeFlight = 0.25f; // Delay between launch of challenge reward and gold tokens
	[SerializeField] private float m_waitAfterFlightTime = 1.0f; // Challenge failed, time to wait after both reward and token arrive.
	[SerializeField] private float m_waitAfterVanish = 1.0f; // After vanish animation has played.
	[SerializeField] private float m_spawnLerpTime = 0.5f; // Time it takes for the token to appear at the tip of the card.
	[SerializeField] private float m_despawnLerpTime = 0.5f; // Time it takes for the token to vanish and appear back on the card.
	[SerializeField] private float m_afterWinDisableEffectsDelay = 1.0f; // Time to wait before turning off pre-win bowl effects.
    [Header("Effects")]
    [SerializeField] private string m_tokenSpawnEffect = "glow";
	[SerializeField] private string m_cardSpawnEffect = "gold_gain_small";
	[SerializeField] private string m_tokenDespawnEffect = "glow";
	[SerializeField] private string m_cardDespawnEffect = "gold_gain_small";
	[Header("Card Containers")]
    [SerializeField] private CardContainer m_challengeCardContainer;
	[SerializeField] private CardContainer m_equipmentCardContainer;
	[SerializeField] private CardContainer m_encounterCardContainer;
	[SerializeField] private CardContainer m_challengeLoseGoldContainer;
	[SerializeField] private Menu m_activationMenu;
    [Header("Music")]
    [SerializeField] private SoundSet m_tokenMusicSet;

    /// <summary>
    /// Wait in PlayLoseBetAnimation after the card is flipped back and before the lost tokens are
    /// destroyed.
    /// </summary>
    [SerializeField] private float m_waitAfterCardVanish;
    /// <summary>
    /// Supplied by RegisterCardTablePositions; ActivateTokenList reads its TokenFloater, so a table
    /// must be registered before any tokens are activated.
    /// </summary>
    private TokenPositions m_cardTablePositions;

    /// <summary>
    /// The one card whose token is currently bet; BetTokenToPending and ClearBet set it back to
    /// null when that card's bet ends.
    /// </summary>
    private Card m_cardBet;
    /// <summary>
    /// Non-null only while StartPlaceBetProcess is stepping the place animation; WinBet and LoseBet
    /// poll it so a result never plays over an unfinished placement.
    /// </summary>
    private IEnumerator m_placeBetProcess;
    /// <summary>
    /// Won tokens waiting in the bowl; ApplyPendingData and MoveAllToActivation move them to
    /// m_pendingActivation and empty this list.
    /// </summary>
    private List<Token> m_pending = new List<Token>();
    /// <summary>
    /// Tokens queued for the next ActivatePending; duplicates are logged and skipped when they are
    /// added from m_pending.
    /// </summary>
    private List<Token> m_pendingActivation = new List<Token>();


	private List<Token> m_challengeTokens = new List<Token>(); // Tokens currently attached to the active challenge card.
	private List<Token> m_pendingActivationChallengeTokens = new List<Token>(); // Challenge tokens ready to be activated
	private List<TokenOwner> m_pendingActivationTokenOwners = new List<TokenOwner>(); // Token owners ready to be activated, this will build and activate 'normal' tokens

	/// <summary>
	/// Listeners registered through Add and Remove; they are told when a card wins, when a card
	/// returns after a loss, and when a card's token sprite should refresh.
	/// </summary>
	private List<TokenCardTemplateComponent> m_cardTemplateComponents = new List<TokenCardTemplateComponent>();

    [Header("Token Nodes")]
	[SerializeField] private Transform m_nodeContainer;
	/// <summary>
	/// Fixed scene nodes for the challenge card's gold and silver tokens; they are never given back
	/// to the index pool or destroyed.
	/// </summary>
	[SerializeField] private TokenNode m_challengeGoldNode;
	[SerializeField] private TokenNode m_challengeSilverNode;
	[SerializeField] private TokenNode m_nodePrefab;
	/// <summary>
	/// Number of bowl slots; Awake fills m_nodeIndexes with 0 up to this value minus one.
	/// </summary>
	[SerializeField] private int m_numBowlPositions;
	/// <summary>
	/// Every node made by GetNewNode that ReturnNode has not yet removed.
	/// </summary>
	private List<TokenNode> m_tokenNodes;
	/// <summary>
	/// Free bowl indexes kept in ascending order, so the first entry is always the lowest free
	/// slot; with four positions it starts as 0, 1, 2, 3.
	/// </summary>
	private List<int> m_nodeIndexes;


    [Header("Debug")]
    [SerializeField] private bool m_loopSequences;

	#region interface
	// <summary>
	// Get a reference to the TokenManager instance.
	// </summary>
	public static TokenManager Instance
	{
		get { return m_instance; }
	}

	public Menu ActivationMenu
	{
		get { return m_activationMenu; }
	}

	// <summary>
	// Get a list of tokens waiting to join the token bowl.
	// </summary>
	public List<Token> Pending
	{
		// Returns the live list, not a copy, so callers that change it change the manager's state.
		get { return m_pending; }
	}

    public bool HasBet
    {
        get { return m_cardBet != null; }
    }

    public Card CurrentBet
    {
        get { return m_cardBet; }
    }

	public bool HasUnclaimedChallengeTokens
	{
		get { return m_challengeTokens.Count > 0; }
	}

	/// <summary>
	/// Returns m_challengeTokens itself, the tokens still on the challenge card, not
	/// m_pendingActivationChallengeTokens; InitialiseRunInProgress adds to the list through this
	/// property.
	/// </summary>
	public List<Token> PendingChallengeTokens
	{
		get { return m_challengeTokens; }
	}

	/// <summary>
	/// True when any of the three activation queues has an entry; ActivatePending pushes the
	/// activation menu only when this holds.
	/// </summary>
	public bool AnyPendingActivations
	{
		get {
			if(m_pendingActivationTokenOwners.Count > 0)
			{
				return true;
			}

			if(m_pendingActivationChallengeTokens.Count > 0)
			{
				return true;
			}

			if(m_pendingActivation.Count > 0)
			{
				return true;
			}

			return false;
		}
	}
	#endregion

	//unity callbacks
	#region unity_callbacks
	// <summary>
	// Unity awake.
	// </summary>
	private void Awake()
	{
		// A later Awake on another TokenManager replaces this reference.
		m_instance = this;

		m_tokenNodes = new List<TokenNode>();

		m_nodeIndexes = new List<int>();
		// Builds the free-index pool in ascending order, which GetNodeIndex and ReturnIndex rely
		// on.
		for(int i = 0; i < m_numBowlPositions; i++)
		{
			m_nodeIndexes.Add(i);
		}
    }

    // <summary>
    // Unity on destroy.
    // </summary>
    private void OnDestroy()
	{
		m_instance = null;
    }
    #endregion

    /// <summary>
    /// Replaces any earlier registration without checking it.
    /// </summary>
    public void RegisterCardTablePositions(TokenPositions a_positions)
    {
		m_cardTablePositions = a_positions;
    }

    /// <summary>
    /// Clears the reference only when the same positions object asks, so a stale table
    /// deregistering late cannot wipe the one registered after it.
    /// </summary>
    public void DeRegisterCardTablePositions(TokenPositions a_positions)
    {
		if(m_cardTablePositions == null)
		{
			return;
		}

		if(m_cardTablePositions == a_positions)
		{
			m_cardTablePositions = null;
		}
    }

    public void PlaceBet(Card a_cardBet)
    {
		// Fire and forget; callers that need to wait use PlaceAndWaitForBet instead.
		StartCoroutine( StartPlaceBetProcess(a_cardBet) );
    }

	/// <summary>
	/// Bets only when the card has a token owner and that owner is not already in play in the
	/// current profile; otherwise the coroutine ends at once. With a_buildInstance false the
	/// owner's existing TokenInstance is used, and PlayPlaceBetAnimation exits early if there is
	/// none.
	/// </summary>
	public IEnumerator PlaceAndWaitForBet(Card a_cardBet, bool a_buildInstance)
	{
		if(a_cardBet.TokenOwner != null && !TokenOwner.IsInPlay(a_cardBet.TokenOwner, ProfileManager.Instance.Profile))
		{
			if(a_buildInstance)
			{
				a_cardBet.TokenOwner.BuildTokenInstance();
			}

			yield return StartCoroutine( StartPlaceBetProcess(a_cardBet) );
		}
	}

    /// <summary>
    /// Steps the place animation by hand instead of starting it as its own coroutine, so
    /// m_placeBetProcess stays set for exactly as long as the animation runs. Each value it yields,
    /// including nested Coroutine objects, is passed on for Unity to wait on.
    /// </summary>
    private IEnumerator StartPlaceBetProcess(Card a_cardBet)
    {	
		Debug.Log("TokenManager: StartPlaceBetProcess " + a_cardBet);

		// Set before the animation starts, so CurrentBet and HasBet report the card during the
		// whole placement.
		m_cardBet = a_cardBet;
		m_currentBetHidden = false;

		m_placeBetProcess = PlayPlaceBetAnimation(m_cardBet);

		if(m_placeBetProcess != null)
		{
			while(m_placeBetProcess.MoveNext())
			{
				yield return m_placeBetProcess.Current;
			}

			m_placeBetProcess = null;
		}
	}

	/// <summary>
	/// Waits for any placement still running, tells listeners about the win, and reveals a hidden
	/// bet first with a one-second pause.
	/// </summary>
	public IEnumerator WinBet()
	{
		while(m_placeBetProcess != null)
		{
			yield return null;
		}

		if(m_cardBet != null)
		{
			for(int i = 0; i < m_cardTemplateComponents.Count; i++)
			{
				m_cardTemplateComponents[i].OnCardWin(m_cardBet);
			}

			if(m_currentBetHidden)
			{
				ShowCurrentBets();

				yield return new WaitForSeconds(1f);
			}

			// Kept because BetTokenToPending clears m_cardBet. Since CurrentBet is then null,
			// PlayWinBetAnimation also skips its own reveal step.
			Card temp = m_cardBet;

			BetTokenToPending(m_cardBet);
			yield return StartCoroutine ( PlayWinBetAnimation(temp) );
		}
	}

	/// <summary>
	/// Does nothing when no bet is held once placement ends; a_callback is then never invoked.
	/// </summary>
	public IEnumerator LoseBet(Action a_callback = null)
	{
		while(m_placeBetProcess != null)
		{
			yield return null;
		}

		if(m_cardBet != null)
		{
			yield return StartCoroutine ( PlayLoseBetAnimation(m_cardBet, a_callback) );
		}
	}

	private bool m_currentBetHidden = false;
	/// <summary>
	/// Queues the card's token for the bowl whether or not it is the current bet; the bet state is
	/// cleared only when the card matches m_cardBet.
	/// </summary>
	public void BetTokenToPending(Card a_card)
	{
		m_pending.Add(a_card.TokenOwner.TokenInstance);

		if(a_card == m_cardBet)
		{
			Debug.Log("TokenManager: BetTokenToPending " + m_cardBet);

			m_cardBet = null;
			m_currentBetHidden = false;
		}
	}

	public void OnChallengeComplete()
	{
		// Only the float state is reset here; challenge tokens and bets are left untouched.
		ResetFloats();
	}

	/// <summary>
	/// Plays the full place-then-win sequence without dealing the card to a container, because
	/// a_sendCardBack is false, and flips the card back at the end. The token is not added to
	/// m_pending here.
	/// </summary>
	public IEnumerator WinEquippedToken(Card a_card)
	{
		a_card.TokenOwner.BuildTokenInstance();

		yield return StartCoroutine ( PlayPlaceBetAnimation(a_card, false) );
		yield return StartCoroutine ( PlayWinBetAnimation(a_card) );

		a_card.Back();
	}

	/// <summary>
	/// Builds the silver reward token first and then the gold token, adding each to
	/// m_challengeTokens in that order, which is the order PlayPlaceBetAnimation spawns them. When
	/// the card offers neither, nothing is animated.
	/// </summary>
	public IEnumerator BetChallengeTokens(Challenge a_challenge)
	{
		Debug.Log("TokenManager: Betting Challenge Tokens for " + a_challenge.name);

		bool hasTokens = false;

		if(a_challenge.ChallengeCard.CanGiveRewards)
        {
			Debug.Log("TokenManager: Betting Silver");

			a_challenge.ChallengeCard.ChallengeRewardToken.BuildTokenInstance();
			hasTokens = true;
            m_challengeTokens.Add(a_challenge.ChallengeCard.ChallengeRewardToken.TokenInstance);
		}

		if(a_challenge.Card.CanGiveTokens)
        {
			Debug.Log("TokenManager: Betting Gold");

			a_challenge.Card.TokenOwner.BuildTokenInstance();
			hasTokens = true;
            m_challengeTokens.Add(a_challenge.Card.TokenOwner.TokenInstance);
		}

		if(hasTokens == false)
		{
            yield break;
        }

        yield return StartCoroutine( PlayPlaceBetAnimation(a_challenge.Card) );
	}

	/// <summary>
	/// A challenge card spawns every token in m_challengeTokens; any other card spawns only its
	/// owner's instance and exits at once, with no delays, when there is none. With a_sendCardBack
	/// the card is dealt to its container when it sits elsewhere, and the code waits for all
	/// transitions in that container plus m_delayAfterCardArrived. Tokens spawn one after another,
	/// one frame each, followed by m_delayAfterTokenSpawn, which is 2 s by default.
	/// </summary>
	public IEnumerator PlayPlaceBetAnimation(Card a_card, bool a_sendCardBack = true)
	{
		Debug.Log("TokenManager: PlayPlaceBetAnimation for " + a_card);

		CardContainer cardContainer;
		List<Token> tokenList = new List<Token>();

		// Copied into a local list so that later changes to m_challengeTokens during the yields do
		// not alter this loop.
		if(a_card is ChallengeCard)
		{
			foreach (Token token in m_challengeTokens)
			{
				tokenList.Add(token);
			}
		}
		else
		{			
			if(a_card.TokenOwner == null || a_card.TokenOwner.TokenInstance == null)
			{
				yield break;
			}

			tokenList.Add(a_card.TokenOwner.TokenInstance);
		}

		// flying back
		if(a_sendCardBack)
		{
			cardContainer = GetContainerForCard(a_card);
			
			if(a_card.Container != cardContainer)
			{
				Card.DealData dealData = new Card.DealData();
				dealData.Card = a_card;
				dealData.ToContainer = cardContainer;
				dealData.Duration = m_cardMoveTime;

				Card.Deal(dealData);
			}

			// wait for card to arrive.
			yield return StartCoroutine( cardContainer.WaitForCardTransitions() );
			
			// give the card a chance to visually rest before spawning token
            yield return new WaitForSeconds(m_delayAfterCardArrived);
		}
      
		// spawn token(s)
		Transform cardTokenNode = a_card.CardTemplate.GetComponent<Model>().FindAttachNode("token");

		for(int i = 0; i < tokenList.Count; i++)
		{
			yield return StartCoroutine( SpawnToken( a_card, tokenList[i], cardTokenNode) );
		}

		// Tokens have spawned at this point, unless the card has no flying back.
		yield return new WaitForSeconds(m_delayAfterTokenSpawn);
	}

	private IEnumerator SpawnToken(Card a_card, Token a_token, Transform a_transform)
	{
        // Challenge cards use the fixed gold or silver node; other cards reuse the token's node or
        // get a new one, and the token keeps it and its bowl index from here on.
        TokenNode node = GetTokenNode(a_card, a_token);
		a_token.Node = node;
		a_token.BoneIndex = node.NodeIndex;

		float spawnLerpTime = m_spawnLerpTime;

		Debug.Log("TokenManager: SpawnToken at bone " + node.NodeIndex);

        // Parenting with worldPositionStays false puts the token at the node's local origin; the
        // next position write then moves it onto the card's attach point.
        a_token.transform.SetParent(node.AnimationTransform, false);
        node.SetEffectSet( a_token.AnimatedProp.EffectSet );

		// move token to card primary pos (starts lerp)
		a_token.transform.position = a_transform.position;

		// The node animation is picked by card type; any other card type plays no node animation
		// here.
		if(a_card is EncounterCard)
        {
			node.PlayAnimation("encounter");
		}
        else if (a_card is EquipmentCard)
        {
			node.PlayAnimation("equipment");
        }
		else if (a_card is CompanionCard)
        {
			node.PlayAnimation("companion");
        }
		else if(a_card is ChallengeCard)
		{
			// A challenge card's own token instance is the gold one; every other token on it is
			// treated as silver. Challenge tokens also use a fixed 0.2 s lerp instead of
			// m_spawnLerpTime.
			if(a_card.TokenOwner != null && a_token == a_card.TokenOwner.TokenInstance)
			{
				node.PlayAnimation("challenge_gold");
			}
			else
			{
				node.PlayAnimation("challenge_silver");
			}

			spawnLerpTime = 0.2f;
		}

        a_token.AnimatedProp.TriggerEffect("token_spawn");

		a_token.AnimatedProp.Animator.SetTrigger("appear");
		a_token.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_start");
		a_card.CardTemplate.AnimatedProp.TriggerEffect(m_cardSpawnEffect);

		// One frame lets the node animation and appear trigger start before the token is reset
		// onto the card and its flight begins.
		yield return null;
		

		a_token.transform.position = a_transform.position;

		// Starts the flight from the card tip to the node's animation transform without waiting
		// for it to finish; the coroutine ends right after.
		SendTokenToTarget(a_token, a_token.transform, node.AnimationTransform, string.Empty, spawnLerpTime);
	}

	public IEnumerator MoveTokenToBetFloat(Card a_card)
	{
		bool hasChallengeTokens = false;

		if(a_card is ChallengeCard)
		{
			// The dealer's table animation plays only on the first challenge run.
			if(GameState_Map.FirstChallengeRun == true)
			{
				Dealer.Instance.PlayAnimation(Dealer.Animation.ChallengeTokenToTable);
			}
		}

		if(a_card is ChallengeCard)
		{
			ChallengeCard challengeCard = a_card as ChallengeCard;

			// Gold launches first and only then is m_delayBetweenChallengeFlight waited, so the
			// silver launch is staggered only when a gold token exists.
			if(challengeCard.TokenOwner != null && challengeCard.TokenOwner.TokenInstance != null)
			{
		        m_challengeGoldNode.Animator.SetTrigger("table");
				challengeCard.TokenOwner.TokenInstance.AnimatedProp.TriggerEffect("gold_token_fly_to_table_start");
				hasChallengeTokens = true;
				yield return new WaitForSeconds(m_delayBetweenChallengeFlight);
			}

			if(challengeCard.ChallengeRewardToken != null && challengeCard.ChallengeRewardToken.TokenInstance != null)
			{
		        m_challengeSilverNode.Animator.SetTrigger("table");
				challengeCard.ChallengeRewardToken.TokenInstance.AnimatedProp.TriggerEffect("silver_token_fly_to_table_start");
				hasChallengeTokens = true;
			}

			// After m_afterWinDisableEffectsDelay both tokens go idle and their glow and flight
			// effects stop; when neither token exists this whole block is skipped.
			if(hasChallengeTokens)
			{
				yield return new WaitForSeconds(m_afterWinDisableEffectsDelay);
		
				if(challengeCard.TokenOwner != null && challengeCard.TokenOwner.TokenInstance != null)
				{
					challengeCard.TokenOwner.TokenInstance.AnimatedProp.Animator.SetTrigger("idle");
					challengeCard.TokenOwner.TokenInstance.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
					challengeCard.TokenOwner.TokenInstance.AnimatedProp.TriggerEffect("gold_token_fly_to_table_stop");
				}

				if(challengeCard.ChallengeRewardToken != null && challengeCard.ChallengeRewardToken.TokenInstance != null)
				{
					challengeCard.ChallengeRewardToken.TokenInstance.AnimatedProp.Animator.SetTrigger("idle");
					challengeCard.ChallengeRewardToken.TokenInstance.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
					challengeCard.ChallengeRewardToken.TokenInstance.AnimatedProp.TriggerEffect("silver_token_fly_to_table_stop");
				}
			}
		}

		// Keeps the coroutine lasting at least one frame even for non-challenge cards.
		yield return null;
	}

	#region card_response
	/// <summary>
	/// Captures the target's position, rotation and local scale at call time, so later movement of
	/// a_target does not steer the token. An empty a_flightPath is still passed to
	/// CardManager.GetCardFlightPath.
	/// </summary>
	private void SendTokenToTarget(Token a_tokenInstance, Transform a_parent, Transform a_target, string a_flightPath, float a_duration)
	{
        MotionTarget target = new MotionTarget();

		target.ToPosition = a_target.position;
		target.ToRotation = a_target.rotation;
		target.ToScale = a_target.localScale;        
		target.Transform = a_tokenInstance.transform;
		target.Duration = a_duration;
		target.FlightPath = CardManager.Instance.GetCardFlightPath(a_flightPath);

		a_tokenInstance.MotionController.SetTarget(target);
	}
	#endregion

	#region bowl
	// <summary>
	// Animates the won token flying to the token bowl :: call from controller.
	// </summary>
	public IEnumerator PlayWinBetAnimation(Card a_card)
	{
		Debug.Log("TokenManager: PlayWinBetAnimation for " + a_card);

		if(a_card == CurrentBet && m_currentBetHidden)
		{
			ShowCurrentBets();

			yield return new WaitForSeconds(1f);
		}

		if(OnTokenWin != null)
		{
			OnTokenWin(a_card);			
		}

		Voice.Instance.PostTrigger(Voice.Trigger.TokenWin, a_card);

        Token token = a_card.TokenOwner.TokenInstance;
        TokenNode node = GetTokenNode(a_card, token);

		node.Animator.SetFloat("node", token.BoneIndex);

		node.PlayAnimation("win");
		token.AnimatedProp.TriggerEffect("token_fly_to_bowl_start");

		AnimatedProp.AnimationMecanimHelper amh = null;

        // if the dealer is triggering the win effect when the player 
        // has already returned to the map, such as in the case of a win,
        // the dealer will be deactivated
        if(Dealer.Instance.gameObject.activeInHierarchy)
        {
            amh = Dealer.Instance.PlayAnimation(Dealer.Animation.GiveTokens);
        }

        yield return new WaitForSeconds(m_afterWinDisableEffectsDelay);

		token.AnimatedProp.Animator.SetTrigger("idle");
		token.AnimatedProp.TriggerEffect("token_win");

		// Waits for the dealer's give-tokens animation to finish before stopping the flight and
		// glow effects.
		if(amh != null)
		{
			while(!amh.Completed)
			{
				yield return null;
			}
		}

        token.AnimatedProp.TriggerEffect("token_fly_to_bowl_stop");
        token.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
	}
	#endregion

	#region card_lose
	// <summary>
	// Sends the lost tokens back to their card and removes them :: call from controller.
	// </summary>
	public IEnumerator PlayLoseBetAnimation(List<Token> a_tokenList, Card a_card, Action a_callback = null)
	{
        Debug.Log("TokenManager: PlayLoseBetAnimation for " + a_card);

		CardContainer cardContainer;

		// for encounters, we dont want them flying back to the same position
		if(!(a_card is EncounterCard))
		{
			cardContainer = GetContainerForCard(a_card, true);
			
			// if we are flying back to a different container
			if(a_card.Container != cardContainer)
			{
				Card.DealData dealData = new Card.DealData();
				dealData.Card = a_card;
				dealData.ToContainer = cardContainer;
				dealData.Duration = m_cardMoveTime;

				Card.Deal(dealData);
			}

			yield return StartCoroutine( cardContainer.WaitForCardTransitions() );
		}

		// Challenge tokens get the dealer reclaim animation and their fixed nodes' "lose" trigger,
		// followed by m_waitAfterFlightTime.
		if(a_card is ChallengeCard)
		{
			Dealer.Instance.PlayAnimation(Dealer.Animation.ReclaimChallengeTokens);

			// Lose the bonus.
			foreach (Token token in a_tokenList)
			{
				TokenNode node = GetTokenNode(a_card, token);
				node.Animator.SetTrigger("lose");
			}

			yield return new WaitForSeconds(m_waitAfterFlightTime);
		}
		
		Voice.Instance.PostTrigger(Voice.Trigger.TokenLose, a_card);

		Transform cardTokenNode = a_card.CardTemplate.GetComponent<Model>().FindAttachNode("token");

		foreach(Token token in a_tokenList)
		{
			token.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
			token.AnimatedProp.TriggerEffect("token_lose");
			SendTokenToTarget(token, token.transform.parent.parent, cardTokenNode, string.Empty, m_despawnLerpTime);
		}


		// wait for tokens to travel back to the card.
		yield return new WaitForSeconds(m_despawnLerpTime);

		// Remove Tokens
		foreach (Token token in a_tokenList)
		{
			token.AnimatedProp.TriggerEffect("token_despawn");

			token.AnimatedProp.Animator.SetTrigger("vanish");
			token.AnimatedProp.TriggerEffect(m_tokenDespawnEffect + "_start");
			
			a_card.CardTemplate.AnimatedProp.TriggerEffect(m_cardDespawnEffect);
		}

        // Drops challenge tokens from m_challengeTokens and clears the current bet; the token
        // objects themselves survive until DestroyBet.
        ClearBet(a_card, a_tokenList);

        
		for(int i = 0; i < m_cardTemplateComponents.Count; i++)
		{
			m_cardTemplateComponents[i].OnCardReturn(a_card);
		}

		yield return new WaitForSeconds(m_waitAfterVanish);

		// end gold card vfx
		foreach (Token token in a_tokenList)
		{
			token.AnimatedProp.TriggerEffect(m_tokenDespawnEffect + "_stop");
		}

		// encounter cards are not flipped back
		if(!(a_card is EncounterCard))
		{
			a_card.Back();
		}

		yield return new WaitForSeconds(m_waitAfterCardVanish);

		// Challenge tokens are destroyed but their fixed nodes are kept; other tokens also give
		// their node and bowl index back.
		DestroyBet(a_card, a_tokenList);

		Debug.Log("TokenManager: PlayLoseBetAnimation Complete");

		if(a_callback != null)
		{
			a_callback();
		}
	}

	/// <summary>
	/// The token list is a copy, so ClearBet can remove entries from m_challengeTokens while the
	/// lose sequence is still iterating over the copy.
	/// </summary>
	public IEnumerator PlayLoseBetAnimation(Card a_card, Action a_callback = null)
	{
		List<Token> tokenList = GetTokenInstances(a_card);

		yield return PlayLoseBetAnimation(tokenList, a_card, a_callback);
	}
	#endregion

	/// <summary>
	/// For a non-challenge card the list holds the owner's TokenInstance even when that is null.
	/// </summary>
	private List<Token> GetTokenInstances(Card a_card)
	{
        List<Token> tokenList = new List<Token>();

		if(a_card is ChallengeCard)
		{
			foreach(Token token in m_challengeTokens)
			{
				tokenList.Add(token);
			}
		}
		else
		{
			tokenList.Add(a_card.TokenOwner.TokenInstance);
		}

		return tokenList;
	}

	/// <summary>
	/// Does nothing unless a bet exists and is hidden, so repeated calls play the "show" animation
	/// at most once.
	/// </summary>
	public void ShowCurrentBets()
	{
		if(CurrentBet != null)
		{
			if(m_currentBetHidden == true)
			{
				Token token = CurrentBet.TokenOwner.TokenInstance;

				TokenNode node = GetTokenNode(CurrentBet, token);
				
				node.PlayAnimation("show");

				m_currentBetHidden = false;
			}
		}
	}

	/// <summary>
	/// Counterpart of ShowCurrentBets; the flag keeps "hide" from playing twice in a row.
	/// </summary>
	public void HideCurrentBets()
	{
		if(CurrentBet != null)
		{
			if(m_currentBetHidden == false)
			{
				Token token = CurrentBet.TokenOwner.TokenInstance;

				TokenNode node = GetTokenNode(CurrentBet, token);
				
				node.PlayAnimation("hide");

				m_currentBetHidden = true;
			}
		}
	}

	public void ShowTokens()
	{
	}

	public void HideTokens()
	{
	}

	private void SetTokenVisibility(bool a_visible)
	{
		if(PendingChallengeTokens != null)
		{
			foreach( Token token in PendingChallengeTokens)
			{
				token.gameObject.SetActive(a_visible);
			}
		}

		foreach(Token token in Pending)
		{
			token.gameObject.SetActive(a_visible);
		}
	}

	/// <summary>
	/// Reserves a bowl index from the free pool. A requested index that is free is removed and
	/// returned: pool {0,2,3} with request 2 returns 2 and leaves {0,3}. A requested index not in a
	/// non-empty pool is logged and the lowest free index is used instead: request 1 on {0,3}
	/// returns 0. With an empty pool a request is returned without reserving anything, and with no
	/// request 0 is returned.
	/// </summary>
	public int GetNodeIndex(int a_specificIndex = -1)
	{
		if(a_specificIndex != -1)
		{
			if(m_nodeIndexes.Count > 0)
			{
				if(m_nodeIndexes.Contains(a_specificIndex))
				{
					m_nodeIndexes.Remove(a_specificIndex);
					return a_specificIndex;
				}

				Debug.Log("TokenManager: Trying to assign a specific index of " + a_specificIndex + " but index list does not contain value");
			}
			else
			{
				Debug.Log("TokenManager: Trying to assign a specific index of " + a_specificIndex + " but index list is empty");
				return a_specificIndex;
			}
		}

		if(m_nodeIndexes.Count > 0)
		{
			int index = m_nodeIndexes[0];
			m_nodeIndexes.RemoveAt(0);
			return index;
		}

		return 0;
	}

	/// <summary>
	/// An index already in the pool is ignored, so a double return cannot create duplicates;
	/// sorting keeps the lowest free index at the front.
	/// </summary>
	public void ReturnIndex(int a_tokenIndex)
	{
		if(!m_nodeIndexes.Contains(a_tokenIndex))
		{
			Debug.Log("TokenManager: node " + a_tokenIndex + " returned");

			m_nodeIndexes.Add(a_tokenIndex);
			m_nodeIndexes.Sort((a, b) => a.CompareTo(b));
		}
	}

	/// <summary>
	/// The new node is tracked in m_tokenNodes and given an index through GetNodeIndex, with the
	/// same fallbacks.
	/// </summary>
	public TokenNode GetNewNode(int a_specificIndex = -1)
	{
		TokenNode node = ObjectUtils.Instantiate<TokenNode>(m_nodePrefab, m_nodeContainer, true);

		m_tokenNodes.Add(node);

		node.NodeIndex = GetNodeIndex(a_specificIndex);

		Debug.Log("TokenManager: New node created with index " + node.NodeIndex);

		return node;
	}

	/// <summary>
	/// A null node is ignored; otherwise the node is untracked, its index is freed and its object
	/// destroyed.
	/// </summary>
	public void ReturnNode(TokenNode a_node)
	{
		if(a_node != null)
		{
			m_tokenNodes.Remove(a_node);

			ReturnIndex(a_node.NodeIndex);

			ObjectUtils.Destroy(a_node.gameObject);
		}
	}

	/// <summary>
	/// Runs only when the source card shows its token and the target hides it, and then swaps the
	/// two flags. A fresh token is built for the target's owner, spawned at the source card, played
	/// through "transfer" and flown to the target card. It is destroyed right after the vanish
	/// trigger, and its node is given back.
	/// </summary>
	public IEnumerator TransferTokens(EncounterCard a_fromCard, EncounterCard a_toCard)
	{
		if(!a_fromCard.HideToken && a_toCard.HideToken)
		{
			a_fromCard.HideToken = true;
			a_toCard.HideToken = false;

			yield return new WaitForSeconds(1f);

			for(int i = 0; i < m_cardTemplateComponents.Count; i++)
			{
				m_cardTemplateComponents[i].OnTokenSpriteRefresh(a_fromCard);
			}

			Transform fromTokenNode = a_fromCard.CardTemplate.GetComponent<Model>().FindAttachNode("token");

			Token token = Token.Build(a_toCard.GetTokenAppearance(), a_toCard.TokenOwner);

			yield return StartCoroutine( SpawnToken(a_fromCard, token, fromTokenNode) );

			TokenNode node = token.Node;

			token.AnimatedProp.TriggerEffect("transfer_tokens");

			yield return StartCoroutine( node.PlayAnimationAndWait("transfer", null) );

			SendTokenToTarget(token, token.transform.parent.parent, a_toCard.CardTemplate.GetComponent<Model>().FindAttachNode("token"), string.Empty, m_despawnLerpTime);

			yield return new WaitForSeconds(m_despawnLerpTime);

			token.AnimatedProp.TriggerEffect("token_despawn");

			token.AnimatedProp.Animator.SetTrigger("vanish");
			token.AnimatedProp.TriggerEffect(m_tokenDespawnEffect + "_start");

			a_toCard.CardTemplate.AnimatedProp.TriggerEffect(m_cardDespawnEffect);

			for(int i = 0; i < m_cardTemplateComponents.Count; i++)
			{
				m_cardTemplateComponents[i].OnTokenSpriteRefresh(a_toCard);
			}

			Destroy(token.gameObject);
			ReturnNode(node);

			yield return new WaitForSeconds(1f);
		}
	}

	#region token_float
	/// <summary>
	/// Last float state applied; FloatChallengeTokens returns early when asked for the state
	/// already held.
	/// </summary>
	private bool m_challengeTokensRaised = false;

	/// <summary>
	/// Raises or lowers whichever challenge tokens have instances and plays a single dealer
	/// animation for the pair. When the challenge has no card, the stored state is left unchanged,
	/// so a later call with the same value is tried again.
	/// </summary>
	public void FloatChallengeTokens(bool a_float)
	{
		if(a_float == m_challengeTokensRaised)
		{
			return;
		}

		Debug.Log("TokenManager: Float challenge tokens: " + a_float);

		ChallengeCard card = Challenge.Instance.ChallengeCard;

		if(card != null)
		{
			Dealer.Animation? dealerAnimation = null;

			if(card.CanGiveTokens == true)
			{
				if(card.TokenOwner.TokenInstance != null)
				{
					dealerAnimation = a_float ? Dealer.Animation.RaiseChallengeTokens : Dealer.Animation.LowerChallengeTokens;

					Token goldToken = card.TokenOwner.TokenInstance;
					goldToken.AnimatedProp.Animator.SetTrigger( a_float ? "hover" : "idle" );

					m_challengeGoldNode.Animator.SetBool("float", a_float);
					goldToken.AnimatedProp.TriggerEffect( a_float ? "token_float_down" : "token_float_up");

					// The spawn glow stops while the tokens hover and restarts when they are
					// lowered.
					string effect = a_float ? m_tokenSpawnEffect + "_stop" : m_tokenSpawnEffect + "_start";
					goldToken.AnimatedProp.TriggerEffect(effect);
				}
			}

			if(card.CanGiveRewards == true)
			{
				if(card.ChallengeRewardToken.TokenInstance != null)
				{
					dealerAnimation = a_float ? Dealer.Animation.RaiseChallengeTokens : Dealer.Animation.LowerChallengeTokens;

					Token silverToken = card.ChallengeRewardToken.TokenInstance;
					silverToken.AnimatedProp.Animator.SetTrigger( a_float ? "hover" : "idle" );

					m_challengeSilverNode.Animator.SetBool("float", a_float);

					string effect2 = a_float ? m_tokenSpawnEffect + "_stop" : m_tokenSpawnEffect + "_start";
					silverToken.AnimatedProp.TriggerEffect(effect2);			

					silverToken.AnimatedProp.TriggerEffect( a_float ? "token_float_down" : "token_float_up");
				}
			}

			if(dealerAnimation.HasValue)
			{
				Dealer.Instance.PlayAnimation(dealerAnimation.Value);
			}

			m_challengeTokensRaised = a_float;
		}
	}

	/// <summary>
	/// Resets only the node float bools and the stored state; no token triggers or dealer animation
	/// are played.
	/// </summary>
	private void ResetFloats()
	{
		m_challengeSilverNode.Animator.SetBool("float", false);
		m_challengeGoldNode.Animator.SetBool("float", false);

		m_challengeTokensRaised = false;
	}
	#endregion

	#region event_tracking
	public void Add(TokenCardTemplateComponent a_component)
	{
		m_cardTemplateComponents.Add(a_component);
	}
	
	public void Remove(TokenCardTemplateComponent a_component)
	{
		m_cardTemplateComponents.RemoveRef(a_component);
	}
	#endregion

	/// <summary>
	/// Only tokens that match one of the challenge card's own instances leave m_challengeTokens;
	/// for other cards the loop changes nothing and only the bet check below matters.
	/// </summary>
	private void ClearBet(Card a_card, List<Token> a_tokenList)
	{
		foreach(Token token in a_tokenList)
		{
			if(a_card is ChallengeCard)
			{
				ChallengeCard challengeCard = a_card as ChallengeCard;
				
				if(challengeCard.TokenOwner != null && challengeCard.TokenOwner.TokenInstance == token)
				{
					m_challengeTokens.Remove(challengeCard.TokenOwner.TokenInstance);
				}

				if(challengeCard.ChallengeRewardToken != null && challengeCard.ChallengeRewardToken.TokenInstance == token)
				{
					m_challengeTokens.Remove(challengeCard.ChallengeRewardToken.TokenInstance);
				}
			}
		}

		if(m_cardBet == a_card)
		{
			Debug.Log("TokenManager: ClearBet " + m_cardBet);

			m_cardBet = null;
			m_currentBetHidden = false;
		}
	}

	/// <summary>
	/// The node is read before the token is destroyed, because it is needed afterwards to give the
	/// index back.
	/// </summary>
	private void DestroyBet(Card a_card, List<Token> a_tokenList)
	{
		foreach(Token token in a_tokenList)
		{
			TokenNode node = token.Node;

			Destroy(token.gameObject);

			if(!(a_card is ChallengeCard))
			{
				ReturnNode(node);
			}
		}
	}

	/// <summary>
	/// Pending tokens are destroyed and their nodes returned; challenge tokens are destroyed but
	/// their fixed nodes kept. The activation queues are left as they are.
	/// </summary>
	public void DestroyPending()
	{
		foreach(Token token in Pending)
		{
			TokenNode node = token.Node;
			Destroy(token.gameObject);
			ReturnNode(node);
		}

		Pending.Clear();

		foreach(Token token in m_challengeTokens)
		{
			Destroy(token.gameObject);
		}

		m_challengeTokens.Clear();
	}

	public void AddToPendingActivation(Token a_token)
	{
		m_pendingActivation.Add(a_token);
	}

	/// <summary>
	/// Same move as the end of ApplyPendingData but without applying owner data.
	/// </summary>
	public void MoveAllToActivation()
	{
		foreach(Token token in Pending)
		{
			if(m_pendingActivation.Contains(token))
			{
				// This is a percaution to ensure we dont process the same
				// token twice if it was present in both places.
				Debug.LogException( new Exception("Pending Activation already contains token " + (token.Owner == null ? " with null owner" : token.Owner.name) ) );
				continue;
			}

			m_pendingActivation.Add(token);
		}		

		Pending.Clear();
	}

	/// <summary>
	/// Retries pushing the activation menu each frame until the menu manager accepts it. The queues
	/// then run in a fixed order: token owners, challenge tokens, then regular tokens. The menu is
	/// popped the same way at the end.
	/// </summary>
	public IEnumerator ActivatePending(PlayerDeathType a_deathType = PlayerDeathType.None)
	{
		if(AnyPendingActivations)
		{
			while(MenuManager.Instance.Push(m_activationMenu) == false)
			{
				yield return null;
			}

			if(m_pendingActivationTokenOwners.Count > 0)
			{
				// m_pendingActivationTokenOwners - build instance and send to m_pendingActivation list.
				// loop through and activate tokens using the new instance
				for(int i = 0; i < m_pendingActivationTokenOwners.Count; i++)
				{
					TokenOwner tokenOwner = m_pendingActivationTokenOwners[i];
					Card card = tokenOwner.GetComponent<Card>();
					Addon addon = tokenOwner.GetComponent<Addon>();

					// Equipment and companion owners replay the full win sequence with a forced
					// token appearance, and their token is then moved from Pending, if present,
					// into the regular queue. Addon owners are built straight into the bowl. Any
					// other owner is dropped when the list is cleared.
					if(card is EquipmentCard || card is CompanionCard)
					{
						tokenOwner.ForceTokenAppearance = true;

						yield return StartCoroutine( WinEquippedToken(card) );

						Token equippedToken = card.TokenOwner.TokenInstance;

						Pending.Remove(equippedToken);

						if(m_pendingActivation.Contains(equippedToken))
						{
							Debug.LogException( new Exception("Pending Activation already contains token " + (equippedToken.Owner == null ? " with null owner" : equippedToken.Owner.name) ) );
						}
						else
						{
							m_pendingActivation.Add(equippedToken);
						}
					}
					else if(addon != null)
					{
						AddAddonTokenToBowl(tokenOwner);
					}
				}

				m_pendingActivationTokenOwners.Clear();
			}

			if(m_pendingActivationChallengeTokens.Count > 0)
			{
				foreach(Token token in m_pendingActivationChallengeTokens)
				{
					// Null tokens and tokens without an animated prop are skipped here but still
					// reach ValidateTokenList.
					if(token == null)
					{
						Debug.Log("TokenManager: Null challenge token");
						continue;
					}

					if(token.AnimatedProp == null)
					{
						Debug.Log("TokenManager: Null Animated Prop on ChallengeToken");
						continue;
					}

					token.AnimatedProp.TriggerEffect(m_tokenSpawnEffect + "_stop");
				}

				Debug.Log("TokenManager: Activate Pending Challenge Tokens " + m_pendingActivationChallengeTokens.Count);

				// Each queue is deduplicated into a new list before being cleared, so activation
				// works on its own copy.
				List<Token> challengeTokenList = ValidateTokenList(m_pendingActivationChallengeTokens, true);

				m_pendingActivationChallengeTokens.Clear();

				yield return StartCoroutine( ActivateTokenList(challengeTokenList, a_deathType) );
			}

			if(m_pendingActivation.Count > 0)
			{
				Debug.Log("TokenManager: Activate Pending Tokens : " + m_pendingActivation.Count);

				List<Token> tokenList = ValidateTokenList(m_pendingActivation, false);

				m_pendingActivation.Clear();

				yield return StartCoroutine( ActivateTokenList(tokenList, a_deathType) );
			}

			while(MenuManager.Instance.Pop(m_activationMenu.Priority) == false)
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Keeps the first occurrence of each token in its original order and logs every extra one. For
	/// example, [A, B, A] becomes [A, B] and logs A as a duplicate. A null list is returned as it
	/// is.
	/// </summary>
	private List<Token> ValidateTokenList(List<Token> a_tokenList, bool a_isChallenge)
	{
		if(a_tokenList == null)
		{
			return a_tokenList;
		}

		List<Token> validatedList = new List<Token>();

		List<Token> failedList = new List<Token>();

		for(int i = 0; i < a_tokenList.Count; i++)
		{
			Debug.Log("Validating " + a_tokenList[i]);

			if(!validatedList.Contains(a_tokenList[i]))
			{
				validatedList.Add(a_tokenList[i]);
			}
			else
			{
				failedList.Add(a_tokenList[i]);
			}
		}

		if(failedList.Count > 0)
		{
			Debug.LogException( new Exception("Token Validation Failed on " + (a_isChallenge ? "Challenge" : "Regular") + " tokens.") );

			foreach(Token token in failedList)
			{
				Debug.LogException( new Exception("Token Validation Duplicate " + (token.Owner == null ? " With no owner" : token.Owner.name)) );
			}
		}

		return validatedList;
	}

	/// <summary>
	/// An empty list does nothing at all, with no music, voice or dealer. Otherwise tokens are
	/// reparented under UIModels, the token music replaces the current set unless the player died,
	/// and all tokens go into the floater. After a two-second pause, one token is selected per
	/// frame until the floater's list is empty.
	/// </summary>
	private IEnumerator ActivateTokenList(List<Token> a_tokenList, PlayerDeathType a_deathType)
	{
		if(a_tokenList.Count > 0)
		{
			for(int n = 0; n < a_tokenList.Count; n++)
			{
				a_tokenList[n].transform.parent = UIModels.Instance.transform;
			}

			if(a_deathType == PlayerDeathType.None)
			{
				if(MusicManager.Instance.CurrentMusic != m_tokenMusicSet)
				{
					MusicManager.Instance.Replace(m_tokenMusicSet);				
				}
			}

			Voice.Instance.PostTrigger(Voice.Trigger.TokenCollect);

			Dealer.Instance.PlayAnimation(Dealer.Animation.ActivateTokens);

			TokenFloater tokenFloater = m_cardTablePositions.TokenFloater;

			tokenFloater.BlockSelection();
			tokenFloater.CachedTokenCount = a_tokenList.Count;

			foreach(Token token in a_tokenList)
			{
				token.AnimatedProp.Animator.SetTrigger("idle");
				tokenFloater.Attach(token);
			}

			yield return new WaitForSeconds(2f); // need to play snd sfx prior to tokens flinging in

			// Ends only once the floater's Tokens list reaches zero.
			while(tokenFloater.Tokens.Count > 0)
			{
				tokenFloater.SelectNextToken();
				yield return null;
			}
		}
	}
	#region nodes
	/// <summary>
	/// Rebuilds the challenge tokens for a run being resumed: gold only when it was not lost and
	/// the card can give tokens, and silver whenever the card can give rewards. Both go straight
	/// into m_challengeTokens and onto their fixed nodes in the table state, with no flight.
	/// Listeners then refresh the challenge card's sprite.
	/// </summary>
	public void InitialiseRunInProgress(ChallengeCard a_challengeCard, bool a_goldTokenLost)
	{
		// this is so to counter the issue of the 
		// user exiting the app during a run and resulting
		// in the player not having had tokens removed properly.

		if(a_goldTokenLost == false)
		{
			if(a_challengeCard.CanGiveTokens == true)
			{
				a_challengeCard.TokenOwner.BuildTokenInstance();

            	TokenManager.Instance.PendingChallengeTokens.Add(a_challengeCard.TokenOwner.TokenInstance);

				TokenNode tokenNode = SetIdleToken(a_challengeCard, a_challengeCard.TokenOwner.TokenInstance);

                tokenNode.Animator.SetTrigger("challenge_gold_table");
			}
		}

		if(a_challengeCard.CanGiveRewards == true)
        {
			a_challengeCard.ChallengeRewardToken.BuildTokenInstance();

            TokenManager.Instance.PendingChallengeTokens.Add(a_challengeCard.ChallengeRewardToken.TokenInstance);

			TokenNode tokenNode = SetIdleToken(a_challengeCard, a_challengeCard.ChallengeRewardToken.TokenInstance);

            tokenNode.Animator.SetTrigger("challenge_silver_table");
		}

		foreach( TokenCardTemplateComponent component in m_cardTemplateComponents)
		{
			// This is to update the challenge card with the player's gold token
			component.OnTokenSpriteRefresh(a_challengeCard);
		}
	}

	/// <summary>
	/// Places a token straight into the bowl without a spawn flight. Its BoneIndex is used as the
	/// requested node index, and the node's "node" float is set from it.
	/// </summary>
	public void InsertBet(Token a_token)
	{
		TokenNode node = GetNewNode(a_token.BoneIndex);

		a_token.Node = node;

		a_token.transform.SetParent(node.AnimationTransform, false);
        node.SetEffectSet( a_token.AnimatedProp.EffectSet );

		a_token.AnimatedProp.Animator.SetTrigger("idle");

		node.Animator.SetFloat("node", a_token.BoneIndex);
	}

	/// <summary>
	/// Places the token on its node in the idle state without any flight, so it serves both resumed
	/// and directly placed tokens.
	/// </summary>
	private TokenNode SetIdleToken(Card a_card, Token a_token)
	{
		TokenNode node = GetTokenNode(a_card, a_token);

        a_token.transform.SetParent(node.AnimationTransform, false);
        node.SetEffectSet( a_token.AnimatedProp.EffectSet );

		a_token.AnimatedProp.Animator.SetTrigger("idle");

		return node;
	}

	/// <summary>
	/// For challenge cards the owner's instance maps to the gold node and anything else to the
	/// silver node. For other cards the token's own node is reused; otherwise a new node is made,
	/// which is not stored on the token here.
	/// </summary>
	private TokenNode GetTokenNode(Card a_card, Token a_token)
	{
		if(a_card is ChallengeCard)
		{
			if(a_card.TokenOwner != null && a_token == a_card.TokenOwner.TokenInstance)
			{
				return m_challengeGoldNode;
			}
			else
			{
				return m_challengeSilverNode;
			}
		}

		if(a_token.Node != null)
		{
			return a_token.Node;
		}

		return GetNewNode();
	}

	/// <summary>
	/// Success or SuccessToken on the first completion awards silver: the result is flagged,
	/// rewards are applied when the reward token has any, and its instance moves from
	/// m_challengeTokens to the challenge queue. SuccessToken also awards gold when the owner can
	/// give tokens. Pending tokens then move to the regular queue, extra owners are queued, addons
	/// are applied and the deck and loadout are saved.
	/// </summary>
	public void ApplyPendingData(Challenge a_challenge, ChallengeResultData a_challengeResultData, List<TokenOwner> a_additionalTokenOwners = null)
	{
        var ownerComponent = a_challenge.ChallengeCard;

		Debug.Log("TokenManager: ApplyPendingData " + ownerComponent.name);

		if(a_challenge.Status == Challenge.StatusType.Success || a_challenge.Status == Challenge.StatusType.SuccessToken)
		{
			if(a_challenge.Data.TimesCompleted == 1)
			{
				Debug.Log("TokenManager: Silver");

				if(a_challengeResultData != null)
				{
					a_challengeResultData.SilverToken = true;
				}
	
				if(ownerComponent.ChallengeRewardToken != null && ownerComponent.ChallengeRewardToken.TotalRewards > 0)
				{
					TokenOwner challengeRewardToken = ownerComponent.ChallengeRewardToken;

	                CardRewards.ApplyRewards( challengeRewardToken.GetRewards() );

					if(challengeRewardToken.TokenInstance != null)
					{
						if(m_challengeTokens.Contains(challengeRewardToken.TokenInstance))
						{
		                    m_pendingActivationChallengeTokens.Add(challengeRewardToken.TokenInstance);

							m_challengeTokens.Remove(challengeRewardToken.TokenInstance);

							challengeRewardToken.TokenInstance.ActivateVoiceTrigger = Voice.Trigger.ChallengeRewards;
						}
					}
				}
			}
		}

		if(a_challenge.Status == Challenge.StatusType.SuccessToken)
		{
			if(ownerComponent.TokenOwner != null && TokenOwner.CanGiveTokens(ownerComponent.TokenOwner, ProfileManager.Instance.Profile))
			{
				if(ownerComponent.TokenOwner.TokenInstance != null)
				{
					TokenOwner challengeToken = ownerComponent.TokenOwner;

					Debug.Log("TokenManager: Gold");

					if(a_challengeResultData != null)
					{
						a_challengeResultData.GoldTokenId = challengeToken.Id;
					}

					// When a silver token is already queued, the gold token is given no activation
					// voice trigger.
					if(m_pendingActivationChallengeTokens.Count > 0)
					{
						challengeToken.TokenInstance.ActivateVoiceTrigger = Voice.Trigger.None;
					}

					TokenOwner.ApplyData( challengeToken );
					
					// Adding a challengeToken to the canActivate if it hasn't already
					if(m_challengeTokens.Contains(challengeToken.TokenInstance))
					{
                        m_pendingActivationChallengeTokens.Add(challengeToken.TokenInstance);
						m_challengeTokens.Remove(challengeToken.TokenInstance);
					}
				}
			}
		}

		// Adding pending to canActivate
		foreach(Token token in Pending)
		{
			TokenOwner.ApplyData(token.Owner);

			if(m_pendingActivation.Contains(token))
			{
				// This is a percaution to ensure we dont process the same
				// token twice if it was present in both places.
				Debug.LogException( new Exception("Pending Activation already contains token " + (token.Owner == null ? " with null owner" : token.Owner.name) ) );
				continue;
			}

			m_pendingActivation.Add(token);
		}		

		Pending.Clear();

		if(a_additionalTokenOwners != null)
		{
			for(int i = 0; i < a_additionalTokenOwners.Count; i++)
			{
				TokenOwner tokenOwner = a_additionalTokenOwners[i];

				TokenOwner.ApplyData( tokenOwner );
				m_pendingActivationTokenOwners.Add(tokenOwner);
			}
		}

		AddonManager.Instance.ApplyNewAddons();

		Player.Instance.SaveDeckCardSet();
		Player.Instance.SaveLoadoutCardSet();
	}

	/// <summary>
	/// Challenge cards go to the lose-gold container only on a loss while the challenge status is
	/// Failure, falling back to the challenge container when none is set. Equipment and companion
	/// cards share one container, and every other card type goes to the encounter container.
	/// </summary>
	public CardContainer GetContainerForCard(Card a_card, bool a_isLose = false)
	{
		if(a_card is ChallengeCard)
		{
			if(a_isLose && Challenge.Instance.Status == Challenge.StatusType.Failure)
			{
				return m_challengeLoseGoldContainer != null ? m_challengeLoseGoldContainer : m_challengeCardContainer;
			}
			else
			{
				return m_challengeCardContainer;
			}
		}
		else if(a_card is EquipmentCard || a_card is CompanionCard)
		{
			return m_equipmentCardContainer;
		}
		// encounter card
		else
		{
			return m_encounterCardContainer;
		}
	}

	/// <summary>
	/// Queues the owner for ActivatePending, which builds and bowls it there when the owner has an
	/// Addon component.
	/// </summary>
	public void AddAddonToken(TokenOwner a_tokenOwner)
	{
		m_pendingActivationTokenOwners.Add(a_tokenOwner);
	}

	/// <summary>
	/// Whether a_tokenOwner waits for the next activation.
	/// </summary>
	public bool IsPendingActivation(TokenOwner a_tokenOwner)
	{
		return m_pendingActivationTokenOwners.Contains(a_tokenOwner);
	}

	private void AddAddonTokenToBowl(TokenOwner a_tokenOwner)
	{
		a_tokenOwner.BuildTokenInstance();

		// The lowest free index is picked here, and InsertBet reserves it when creating the node from this BoneIndex.
		a_tokenOwner.TokenInstance.BoneIndex = m_nodeIndexes.Count > 0 ? m_nodeIndexes[0] : 0;

		InsertBet(a_tokenOwner.TokenInstance);

		// Owner data is applied only after the token is placed, and the token then joins the
		// regular activation queue.
		TokenOwner.ApplyData(a_tokenOwner);

		m_pendingActivation.Add( a_tokenOwner.TokenInstance );
	}
	#endregion
}
