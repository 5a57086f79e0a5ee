/*
 * Drives the customisation flow and the first-time gender choice, keeping a static instance that
 * Awake sets and OnDestroy clears. SetupSceneCustomisation must run first: it creates the UI and
 * camera and subscribes to completion. StartSceneCustomisation then plays an introduction, deals
 * cards and starts customisation, while DoSceneCustomisation pushes the menu and waits until the
 * completion event clears the waiting flag. TransitionSceneOut and CleanCustomisation tear the UI
 * and manager down. The gender-choice coroutine spawns, shuffles and deals gender cards to a
 * carousel, waits for the front card to be selected, stores the gender in the profile and applies
 * default appearance options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera;
using Fentera.Cameras;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// This manages the built-in Customisation state of the game, which supports
///  assigning UI screens to an array that can share a common prefab for the
///  customisation tool.
/// </summary>
public class CustomisationHelper : MonoBehaviour
{
    #region Variables

    /// <summary>
    /// Source for RandomCustomisationScene, so it must hold at least one scene for that property to
    /// index it.
    /// </summary>
    [SerializeField] private Scene[]           m_CustomisationScenes;

    [SerializeField] private Menu              m_CustomisationMenu;
    [SerializeField] private Menu              m_StartOutMenu;

    [SerializeField] private Transform         m_dialog3DContainer;
    [SerializeField] private Transform         m_cameraContainer;

    [Header("Initial Gender Choice"), SerializeField]
    private Menu              m_genderChoiceMenu;

    [SerializeField]
    private CardContainer      m_startingContainer;
    [SerializeField]
    private CarouselBrowser    m_carouselBrowser;
    [SerializeField] private CardSet           m_genderCardSet;
    /// <summary>
    /// Seconds over which LerpChoiceDealerLook blends the dealer's look parameter toward the chosen
    /// card.
    /// </summary>
    [SerializeField] private float            m_genderLookTime = 1.5f;

    [SerializeField] private FixedCamera       m_genderChoiceCamera;

    [SerializeField] private Transition        m_topBarTransition;
    [SerializeField] private Transition        m_bottomBarTransition;

    [Header("Default Equipment Cards"), SerializeField]
    private EquipmentCard m_hoodDisguise;
    [SerializeField]
    private EquipmentCard m_armorDisguise;
    [SerializeField]
    private EquipmentCard m_defaultArmor;

    /// <summary>
    /// Awake sets this and OnDestroy nulls it unconditionally, so with two instances the last to
    /// wake is stored, and destroying either one clears it.
    /// </summary>
    private static CustomisationHelper  m_instance;
    /// <summary>
    /// True from StartSceneCustomisation until the UI raises OnCustomisationComplete;
    /// DoSceneCustomisation polls it every frame.
    /// </summary>
    private bool                        m_waitForCusomisation = false;
    private UICustomisation             m_customisationUI;

    /// <summary>
    /// Gender cards created by SpawnCards; OnCardChosen discards them and then sets this to null.
    /// </summary>
    private List<Card>                  mCards;
    /// <summary>
    /// Polled by InitialGenderChoice and cleared by OnAcceptZoom once the front card is selected.
    /// </summary>
    private bool                        mWaitingForGenderChoice;

    private PlayerCamera                m_customisationCamera;

    private Coroutine                   m_dealerLookCoroutine;
    /// <summary>
    /// Look target for the dealer: -1 when the chosen card is the container's TopCard, otherwise 1.
    /// </summary>
    private float                       m_targetGenderLookDirection;
    private float                       m_currentGenderLookDirection;

    #endregion Variables

    #region Properties

    public static CustomisationHelper Instance          { get { return m_instance; } }
    public Scene[] CustomisationScenes                  { get { return m_CustomisationScenes; } }
    public CardSet GenderCardSet                        { get { return m_genderCardSet; } }
    public EquipmentCard HoodDisguise                   { get { return m_hoodDisguise; } }
    public EquipmentCard ArmorDisguise                  { get { return m_armorDisguise; } }
    public EquipmentCard DefaultArmor                   { get { return m_defaultArmor; } }
    public PlayerCamera CustomisationCamera             { get { return m_customisationCamera; } }

    /// <summary>
    /// If we want to persist the ability to access the current
    /// scene if the ProfileManager hasn't been initialised.
    /// </summary>
    public Scene CurrentCustomisationScene              { get; set; } = null;

    /// <summary>
    /// Random.Range with int bounds excludes the upper bound, so with 3 scenes it returns index 0,
    /// 1 or 2.
    /// </summary>
    public Scene RandomCustomisationScene               { get { return m_CustomisationScenes[ UnityEngine.Random.Range(0, m_CustomisationScenes.Length)]; } }

    public Menu CustomisationMenu                       { get { return m_CustomisationMenu; } }

    public FixedCamera GenderChoiceCamera               { get { return m_genderChoiceCamera; } }

#endregion Properties

#region Unity_Functions

    private void Awake()
	{
        m_instance = this;
	}

    private void OnDestroy()
    {
        m_instance = null;
    }

#endregion Unity_Functions

#region Fentera_Functions

    /// <summary>
    /// Completion callback that releases the wait loop in DoSceneCustomisation.
    /// </summary>
    private void HandleOnCustomisationComplete()
    {
        m_waitForCusomisation = false;
    }

    /// <summary>
    /// Creates the customisation UI and camera and initialises them from the given settings.
    /// </summary>
    /// <param name="a_Settings">The customisation settings.</param>
    public void SetupSceneCustomisation(UICustomisation.CustomisationSettings a_Settings)
    {
        // Turns off the UI3D camera before the customisation camera is created.
        UI3D.Instance.UICamera.enabled = false;

        // Both prefabs come from CustomisationManager, which CleanCustomisation later destroys, so
        // a new manager is needed before this can run again.
        m_customisationUI = ObjectUtils.Instantiate(CustomisationManager.Instance.UICustomisationPrefab, CustomisationManager.Instance.CardContainer, true);
        m_customisationCamera = GameObject.Instantiate(CustomisationManager.Instance.CustomisationCameraPrefab);

        // DoSceneCustomisation removes this handler after its wait ends.
        m_customisationUI.OnCustomisationComplete += HandleOnCustomisationComplete;
        m_customisationUI.InitFromSettings(a_Settings);
    }

    public void StartSceneCustomisation()
    {
        // Must be true before DoSceneCustomisation reaches its wait loop, or that loop exits at
        // once.
        m_waitForCusomisation = true;

        StartCoroutine(DoTransitionIn());
    }

    private IEnumerator DoTransitionIn()
    {
        // Check for First Time Flow
        if (!ProfileManager.Instance.Profile.CustomisationData.EthnicitySet)
        {
            // Profiles whose ethnicity has never been set take the first-time introduction; others
            // take the default one.
            yield return StartCoroutine(m_customisationUI.DoFoolIntroduction());
        }
        else
        {
            yield return StartCoroutine(m_customisationUI.DoDefaultIntroduction());
        }

        m_customisationUI.ShowCharacter(true);
        m_customisationUI.DealCardsToStacks();

        // Started rather than yielded, so DoTransitionIn ends while the UI is still waiting on its
        // cards.
        StartCoroutine(WaitForCards());
    }

    private IEnumerator WaitForCards()
    {
        yield return StartCoroutine(m_customisationUI.WaitForCards());

        // Head movement and customisation begin only after the UI's own WaitForCards coroutine
        // completes.
        m_customisationUI.Model.ToggleHeadMover(true);
        m_customisationUI.StartCustomisation();
    }

    public IEnumerator DoSceneCustomisation()
    {
        // Push returns false while the menu cannot be pushed yet, so it is retried once per frame
        // until accepted.
        while (!MenuManager.Instance.Push(m_CustomisationMenu))
        {
            yield return null;
        }

        while (m_waitForCusomisation)
        {
            yield return null;
        }

        // Removes the handler added in SetupSceneCustomisation once completion has been seen.
        m_customisationUI.OnCustomisationComplete -= HandleOnCustomisationComplete;

        // Holds the caller until the menu transition has finished.
        while (MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }
    }

    public void TransitionSceneOut()
    {
        m_customisationUI.TransitionSceneOut();
    }

    public void CleanCustomisation()
    {
        // Cards are destroyed explicitly before the UI object itself.
        m_customisationUI.DestroyCards();
        Destroy(m_customisationUI.gameObject);

        if (CustomisationManager.Instance != null)
        {
            Destroy(CustomisationManager.Instance.gameObject);
        }
        // Only the reference is cleared here; the camera object is not destroyed by this method.
        m_customisationCamera = null;

        CurrentCustomisationScene = null;
    }

    /// <summary>
    /// Sets the customisation.
    /// </summary>
    /// <param name="a_settings">Which options were set by the user.</param>
    /// <param name="a_values">The chosen values.</param>
    public static void SetCustomisation(UICustomisation.CustomisationSettings a_settings, CustomisationValues a_values)
    {
        // Each option writes into the profile's customisation data through ref parameters.
        var cCustomisationData = ProfileManager.Instance.Profile.CustomisationData;

        // An option is written only if its settings flag says the user could set it; HairColour,
        // Warpaint and WarpaintColour are gated by the Style flag.
        SetCustomisationOption(CustomisationCard.CustomisationType.Gender, a_settings.Gender, a_values.GetValue(CustomisationCard.CustomisationType.Gender), ref cCustomisationData.Gender, ref cCustomisationData.GenderSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.Origin, a_settings.Origin, a_values.GetValue(CustomisationCard.CustomisationType.Origin), ref cCustomisationData.Ethnicity, ref cCustomisationData.EthnicitySet);
        SetCustomisationOption(CustomisationCard.CustomisationType.Style, a_settings.Style, a_values.GetValue(CustomisationCard.CustomisationType.Style), ref cCustomisationData.Style, ref cCustomisationData.StyleSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.Sigil, a_settings.Sigil, a_values.GetValue(CustomisationCard.CustomisationType.Sigil), ref cCustomisationData.Sigil, ref cCustomisationData.SigilSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.Colour, a_settings.Colour, a_values.GetValue(CustomisationCard.CustomisationType.Colour), ref cCustomisationData.Colour, ref cCustomisationData.ColourSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.HairColour, a_settings.Style, a_values.GetValue(CustomisationCard.CustomisationType.HairColour), ref cCustomisationData.HairColour, ref cCustomisationData.HairColourSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.Warpaint, a_settings.Style, a_values.GetValue(CustomisationCard.CustomisationType.Warpaint), ref cCustomisationData.Warpaint, ref cCustomisationData.WarpaintSet);
        SetCustomisationOption(CustomisationCard.CustomisationType.WarpaintColour, a_settings.Style, a_values.GetValue(CustomisationCard.CustomisationType.WarpaintColour), ref cCustomisationData.WarpaintColour, ref cCustomisationData.WarpaintColourSet);

        UnityEngine.Debug.Log("Saving Customisation");
        // After an asynchronous save, the player's customisation is rebuilt with Clear then Init.
        ProfileManager.Instance.SaveAsync(true);

        Player.Instance.Customisation.Clear();
        Player.Instance.Customisation.Init();
    }

    public static void SetCustomisationOption(CustomisationCard.CustomisationType a_type, bool a_setByUser, int a_value, ref int a_profileValue, ref bool a_profileSet)
    {
        if (a_setByUser)
        {
            // Writes and posts analytics when the value differs or the option was never set,
            // passing whether this is a first set. Example: stored 2, set, new 2 does nothing;
            // unset with stored 0 and new 0 still posts and marks it set.
            if (a_value != a_profileValue || !a_profileSet)
            {
                Analytics.PostCustomisationChange(a_type, a_value, !a_profileSet);
                if (!a_profileSet) a_profileSet = true;

                a_profileValue = a_value;
            }
        }
    }

    public IEnumerator InitialGenderChoice()
    {
        // The dealer's selection blend parameter starts centred at 0; LerpChoiceDealerLook later
        // moves it toward -1 or 1.
        Dealer.Instance.PlayAnimation(Dealer.Animation.GenderCardSelection);
        Dealer.Instance.Animator.SetFloat("GenderCardSelectionValue", 0);

        // This camera is removed again at the end of the coroutine.
        CardCamera.Instance.Add(m_genderChoiceCamera, 4f);

        while (!MenuManager.Instance.Push(m_genderChoiceMenu))
        {
            yield return null;
        }

        // Cards are created in the table challenge container, and one frame passes before they are
        // dealt to the carousel.
        SpawnCards();
        yield return null;

        DealCards();

        // Waits on transitions in both the carousel and the table container, then for any playing
        // voice clip to finish.
        yield return StartCoroutine(m_carouselBrowser.Container.WaitForCardTransitions());
        yield return StartCoroutine(DeckManager.Instance.TableChallengeContainer.WaitForCardTransitions());

        while (Voice.Instance.CurrentClip != null)
        {
            yield return null;
        }

        // Turns off auto-hide on both bars for the duration of the choice.
        m_topBarTransition.SetAutoHide(false);
        m_bottomBarTransition.SetAutoHide(false);

        // Needs at least one dealt card, since Cards[0] becomes the default selection before input
        // is attached.
        m_carouselBrowser.Container.SelectableGroup.DefaultSelectable = m_carouselBrowser.Container.Cards[0].Selectable;
        SetupBrowser();

        this.mWaitingForGenderChoice = true;

        while (this.mWaitingForGenderChoice)
        {
            yield return null;
        }

        // OnAcceptZoom has already stored the gender by the time the wait loop exits.
        yield return StartCoroutine(OnCardChosen());

        Dealer.Instance.PlayAnimation(Dealer.Animation.GenderCardSelectionComplete);

        // PopAll is retried once per frame until it succeeds.
        while (!MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary))
        {
            yield return null;
        }

        Map.Instance.RefreshPlayerCounter();

        // Runs after the gender is stored, since it reads Player.Instance.Customisation.Gender.
        SetDefaultCustomisationOptions();

        Intro.Instance.EndAttract();
        Intro.Instance.Clean();
        DeckManager.Instance.HidePlayerHand(false, false);

        CardCamera.Instance.Remove(m_genderChoiceCamera, 3f, 0f);
        yield return StartCoroutine(CardCamera.Instance.WaitForBlend());
    }

    private void SetDefaultCustomisationOptions()
    {
        int ethnicityCount = Enum.GetValues(typeof(PlayerEthnicity)).Length;
        // With N enum values, Range(0, N) yields 0 to N-1, which matches the enum only if its
        // values run from 0 without gaps.
        ProfileManager.Instance.Profile.CustomisationData.Ethnicity = UnityEngine.Random.Range(0, ethnicityCount);
        ProfileManager.Instance.Profile.CustomisationData.Colour = 0;

        Player.Instance.Customisation.ClearEthnicity();

        if (Player.Instance.Customisation.Gender == PlayerGender.Male)
        {
            ProfileManager.Instance.Profile.CustomisationData.Style = 1;
            Player.Instance.Customisation.ClearStyle();
        }
        else
        {
            ProfileManager.Instance.Profile.CustomisationData.Style = 1;
            Player.Instance.Customisation.ClearStyle();
        }

        // Re-initialises the player's customisation after ethnicity and style were cleared.
        Player.Instance.Customisation.Init();
    }

    private IEnumerator OnCardChosen()
    {
        var frontCard = m_carouselBrowser.FrontCard;
        // Turns the dealer toward the chosen card, discards the others at once and the chosen card
        // one second later.
        LookAtChosenCard(frontCard);

        foreach (var card in mCards)
        {
            if (card != frontCard)
            {
                Card.Discard(card);
            }
        }

        yield return new WaitForSeconds(1f);
        Card.Discard(frontCard);

        yield return new WaitForSeconds(0.5f);

        this.mCards = null;
    }

    private void SpawnCards()
    {
        mCards = new List<Card>();

        foreach (var card in m_genderCardSet.Cards)
        {
            // Null entries in the card set are skipped, so mCards can hold fewer cards than the
            // set.
            if (card != null)
            {
                var generatedCard = Card.Create(card, DeckManager.Instance.TableChallengeContainer, true);
                mCards.Add(generatedCard);
            }
        }

        this.mCards.Shuffle();
    }

    private void DealCards()
    {
        // Deals every spawned card into the carousel container with a Duration of 1.75.
        CardBatchDeal.Data dealerData = new CardBatchDeal.Data
        {
            Cards = mCards,
            ToContainer = m_carouselBrowser.Container,
            Duration = 1.75f
        };

        Card.Deal(dealerData);
    }

    private void SetupBrowser()
    {
        m_carouselBrowser.AttachInput();
        m_carouselBrowser.OnFrontCardSelectedEvent += OnFrontCardSelected;

        var selectableGroup = m_carouselBrowser.Container.SelectableGroup;
        // The group is unlocked before TrySetGroup and locked again only if that call succeeds.
        UISelection.UnlockGroup(selectableGroup);

        if (UISelection.TrySetGroup(selectableGroup))
        {
            UISelection.LockGroup(selectableGroup, null);
        }
    }

    private void LookAtChosenCard(Card a_card)
    {
        if (a_card == m_carouselBrowser.Container.TopCard)
        {
            m_targetGenderLookDirection = -1f;
        }
        else
        {
            m_targetGenderLookDirection = 1f;
        }

        // Stops any earlier blend so two coroutines never write the same animator parameter.
        if (m_dealerLookCoroutine != null)
        {
            StopCoroutine(m_dealerLookCoroutine);
        }

        m_dealerLookCoroutine = StartCoroutine(LerpChoiceDealerLook());
    }

    private IEnumerator LerpChoiceDealerLook()
    {
        // Each frame moves time/m_genderLookTime of the remaining distance from the current value;
        // from 0 toward 1 with 1.5 s, a frame at time 0.75 moves it halfway. The exact target is
        // set after the loop.
        m_currentGenderLookDirection = Dealer.Instance.Animator.GetFloat("GenderCardSelectionValue");

        for (float time = 0f; time < m_genderLookTime; )
        {
            m_currentGenderLookDirection = Mathf.Lerp(m_currentGenderLookDirection, m_targetGenderLookDirection, time / m_genderLookTime);
            Dealer.Instance.Animator.SetFloat("GenderCardSelectionValue", m_currentGenderLookDirection);

            time += Time.deltaTime;

            yield return null;
        }

        Dealer.Instance.Animator.SetFloat("GenderCardSelectionValue", m_targetGenderLookDirection);
    }

    #endregion Fentera_Functions

    #region Callbacks

    private void OnFrontCardSelected(Card a_card)
    {
        // Blocks selection in the carousel group before the choice is stored.
        UISelection.BlockSelection(m_carouselBrowser.Container.SelectableGroup);
        OnAcceptZoom(a_card);
    }

    private void OnAcceptZoom(Card a_card)
    {
        // The selected card must be a CustomisationCard; any other type gives null here and fails
        // at the Gender read.
        var customisationCard = a_card as CustomisationCard;

        var cCustomisationData = ProfileManager.Instance.Profile.CustomisationData;

        // Passed as user-set, so the gender is written and analytics posted whenever it differs or
        // was never set.
        SetCustomisationOption(CustomisationCard.CustomisationType.Gender, true, (int)customisationCard.Gender, ref cCustomisationData.Gender, ref cCustomisationData.GenderSet);

        Player.Instance.Customisation.ClearGender();
        Player.Instance.Customisation.Init();

        // Deactivate selections
        m_carouselBrowser.DetachInput();
        m_carouselBrowser.OnFrontCardSelectedEvent -= OnFrontCardSelected;

        // Releases the wait loop in InitialGenderChoice.
        mWaitingForGenderChoice = false;
    }

    /// <summary>
    /// Enters customisation through the game state machine with default settings and returns to the
    /// start state when GameState_Customisation_Out completes.
    /// </summary>
    public void TestCustomisation()
    {
        MenuManager.Instance.PopAll(MenuManager.StackPriority.Primary);

        GameState_Customisation_In.Origin = GameState_Customisation_In.CustomisationOrigin.ChallengeMap;
        GameState_Customisation_In.Target = this.transform;
        GameState_Customisation_In.Settings = UICustomisation.DEFAULT_SETTINGS;

        GameState_Customisation_Out.OnComplete += HandleOnCustomisationTestComplete;

        Game.Instance.SetActiveGameState<GameState_Customisation_In>();
    }

    private void HandleOnCustomisationTestComplete()
    {
        // The static event is unsubscribed first so later completions do not call this handler
        // again.
        GameState_Customisation_Out.OnComplete -= HandleOnCustomisationTestComplete;

        Game.Instance.SetActiveGameState<GameState_Start>();
    }

    #endregion Callbacks
}
