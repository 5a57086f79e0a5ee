/*
 * Drives the start screen. It swaps the logo to the current language, loads and shows the player's
 * customised character once a profile is ready, and steps an animated prop through the
 * StartSequence states. SetSequence plays each state's animation by name, and OnAnimationEvent
 * reacts to the "ready", "display_dlc", "display_load" and "done" events those animations raise.
 * Menu actions fade the logo out with TransitionLogo, wait until MenuManager stops transitioning,
 * then choose the next state. m_menuShown and m_displayModDialog decide what the next "ready"
 * does.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using Fentera.EnvironmentalStates;
using UnityEngine;

public class StartScreenController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance is null before this object wakes and
    /// after it is destroyed.
    /// </summary>
    private static StartScreenController m_instance;

    [Header("Logo Speeds")]
    [SerializeField]
    private FadeTimes m_logoFadeTime;

    [SerializeField]
    private FadeTimes m_2FadeTime;

    [Header("Components")]
    [SerializeField]
    private CustomisedModelDisplay m_customisedModelDisplay;

    [SerializeField]
    private Camera m_startScreenCamera;

    [SerializeField]
    private AnimatedProp m_sequence;

    [SerializeField]
    private CameraAnchor m_cameraAnchor;

    [SerializeField]
    private EnvironmentStateManager m_environmentStateManager;

    [Header("Containers")]
    [SerializeField]
    private Transform m_logoTargetPosition;

    [SerializeField]
    private Transform m_logoStartPosition;

    [Header("Objects")]
    [SerializeField]
    private Transform m_logoTransform;

    [SerializeField]
    private ShaderPropertyTween m_logoTween;

    [SerializeField]
    private ShaderPropertyTween m_logoTween2;

    [SerializeField]
    private MaterialColourTween m_logoTween3;

    [SerializeField]
    private Light[] m_logoLights;

    [SerializeField]
    private Logo m_defaultLogo;

    [SerializeField]
    private Logo m_chineseLogo;

    [SerializeField]
    private bool m_allowLanguageSwitching;

    [Header("Customisation")]
    [SerializeField]
    [AssetBundleLink(typeof(PlayerGenderSet), "player_gender_female", true)]
    private string m_femaleGenderSet;

    [SerializeField]
    [AssetBundleLink(typeof(PlayerGenderSet), "player_gender_male", true)]
    private string m_maleGenderSet;

    [Header("Audio")]
    [SerializeField]
    private GameObject m_audioContainer;

    [SerializeField]
    private SceneMusic m_sceneMusic;

    // Input variables
    [SerializeField]
    private Vector2 m_rightAnchor = new Vector2(0.75f, 0.5f);
    /// <summary>
    /// OnProfileReady passes m_rightAnchor to the camera anchor for an existing game and this
    /// centre value for a new one.
    /// </summary>
    [SerializeField]
    private Vector2 m_centreAnchor = new Vector2(0.5f, 0.5f);

    // Local Variables
    private StartSequence m_sequencePosition;
    /// <summary>
    /// Set true only by the "done" event or the invalid-state branch of StartGame; IsWaiting
    /// returns its inverse.
    /// </summary>
    private bool m_sequenceComplete;
    private bool m_isFirstRun;

    /// <summary>
    /// When true, the next "ready" event starts the game instead of showing the menu. DisplayMenuUI
    /// sets it, and the paths that play LoadGame_Back clear it.
    /// </summary>
    private bool m_menuShown;
    /// <summary>
    /// Set when a loaded slot uses mods, so the next "ready" event opens the mods dialog directly.
    /// </summary>
    private bool m_displayModDialog;
    /// <summary>
    /// Holds the last TransitionLogo direction; LateUpdate moves the camera anchor only while it is
    /// true.
    /// </summary>
    private bool m_logoVisible;

    private Logo m_currentLogo;
    /// <summary>
    /// Becomes true after the first hide; from then on every TransitionLogo call runs at half its
    /// configured times.
    /// </summary>
    private bool m_logoDisplayed;

    #region Getters
    public static StartScreenController Instance
    {
        get { return m_instance; }
    }

    public StartSequence Sequence
    {
        get { return m_sequencePosition; }
    }

    public bool IsFirstRun
    {
        get { return m_isFirstRun; }
    }
    #endregion

    #region Unity Methods
    void Awake()
    {
        m_instance = this;
        m_sequenceComplete = false;
        m_menuShown = false;

        // The Chinese logo starts hidden and the default logo is current, so SetLogo only swaps
        // when the language is "zh".
        m_chineseLogo.LogoContainer.SetActive(false);
        m_currentLogo = m_defaultLogo;

        // Detect language
        UpdateLanguage();

        foreach (Light light in m_logoLights)
        {
            light.enabled = false;
        }

        if (StartScreenHelper.Instance != null)
        {
            StartScreenHelper.Instance.StartScreen.InitAnchors();
        }
    }

    void OnDestroy()
    {
        m_instance = null;
    }

    private void LateUpdate()
    {
        if(m_logoVisible)
        {
            // The camera anchor is refreshed each frame only in these three states while the logo
            // is visible.
            if(m_sequencePosition == StartSequence.StartScreen_FoolVignette || m_sequencePosition == StartSequence.StartScreen_Ready || m_sequencePosition == StartSequence.StartScreen_Loading)
            {
                m_cameraAnchor.UpdatePosition();
            }
        }
    }
    #endregion

    #region Initialisation
    /// <summary>
    /// Preloads the male model and then the female model, each with its gender set; the second
    /// starts only after the first finishes.
    /// </summary>
    public IEnumerator Preload()
    {
        yield return StartCoroutine(m_customisedModelDisplay.Preload(PlayerGender.Male, m_maleGenderSet, PlayerEthnicity.African, 1));
        yield return StartCoroutine(m_customisedModelDisplay.Preload(PlayerGender.Female, m_femaleGenderSet, PlayerEthnicity.African, 1));
    }

    void UpdateLanguage()
    {
        // Update the logo to the correct language.
        if (LanguageManager.Instance != null)
        {
            string currentLanguage = LanguageManager.Instance.CurrentLanguage;
            // Only "zh" selects the Chinese logo and any other code selects the default. With no
            // LanguageManager the logo is left as it is.
            switch (currentLanguage)
            {
                case "zh":
                    SetLogo(m_chineseLogo);
                    break;
                default:
                    SetLogo(m_defaultLogo);
                    break;
            }
        }
    }

    void SetLogo(Logo a_logo)
    {
        // Logos are compared by container, so setting the current logo again does nothing. If the
        // current container is null, there is nothing to deactivate and only the new one is
        // activated.
        if (m_currentLogo.LogoContainer == a_logo.LogoContainer)
        {
            return;
        }
        if (m_currentLogo.LogoContainer != null)
        {
            m_currentLogo.LogoContainer.SetActive(false);
            m_currentLogo = a_logo;
            m_currentLogo.LogoContainer.SetActive(true);
        }
        else
        {
            m_currentLogo = a_logo;
            m_currentLogo.LogoContainer.SetActive(true);
        }
    }

    public void Display()
    {
        // Picks the logo again so a language change since Awake is reflected.
        UpdateLanguage();

        // Display a blank screen showing the background and logo.
        m_startScreenCamera.enabled = true;

        // Set initial environment state.
        m_environmentStateManager.SetFirstState();

        // Turn on the audio
        m_audioContainer.gameObject.SetActive(true);

        // Fade the menu in
        UIManager.Instance.TriggerEffect("start_screen_display");
    }

    /// <summary>
    /// An existing game loads the character and reaches StartScreen_Ready through LoadCharacter. A
    /// new game hides the character display and goes straight to the FoolVignette sequence.
    /// </summary>
    public void OnProfileReady()
    {
        // Set this that we want now
        if (!ProfileUtils.IsNewGame(ProfileManager.Instance.ProfileCollection))
        {
            m_cameraAnchor.SetRelativeOffset(m_rightAnchor);
            m_isFirstRun = false;
            StartCoroutine(LoadCharacter());
        }
        else
        {
            m_cameraAnchor.SetRelativeOffset(m_centreAnchor);
            m_customisedModelDisplay.gameObject.SetActive(false);

            m_isFirstRun = true;
            UIManager.Instance.TriggerEffect("start_screen_profile_ready_first");
            SetSequence(StartSequence.StartScreen_FoolVignette);
        }
    }

    /// <summary>
    /// Builds the start screen character and logs the time each stage takes. With save data, it
    /// sets the player up for the saved challenge card, or the first campaign card if that id
    /// matches no card, and equips visible gear. It then waits for the customisation cache and the
    /// model display, and half a second later raises "start_screen_profile_ready" and enters
    /// StartScreen_Ready.
    /// </summary>
    IEnumerator LoadCharacter()
    {
        float timer = Time.realtimeSinceStartup;
        float startTimer = Time.realtimeSinceStartup;

        // True when the profile has save data; then the player's inventory is passed to the model
        // display, otherwise null is passed.
        bool useDefaultData = ProfileManager.Instance.Profile.SaveData != null;
        timer = Time.realtimeSinceStartup;

        // Initialise the default profile
        if (useDefaultData)
        {
            ChallengeCard challengeCard = CardManager.Instance.GetCardById(ProfileManager.Instance.Profile.SaveData.ChallengeCardData.Id) as ChallengeCard;
            if (challengeCard == null)
            {
                challengeCard = ChallengeManager.Instance.FirstCampaignChallengeCard;
            }

            Player.Instance.InitForCustomisation(challengeCard.ChallengePrefab);

            // Equip top level gear
            EquipVisibleGear();
        }

        startTimer = Time.realtimeSinceStartup;
        Debug.Log("[TIME] Init Run in Progress: " + (startTimer - timer));

        timer = Time.realtimeSinceStartup;
        // Check the cache for this players own assets
        Player.Instance.Customisation.Init();
        yield return StartCoroutine(Player.Instance.Customisation.WaitForCache());

        startTimer = Time.realtimeSinceStartup;
        Debug.Log("[TIME] Customistion Cache: " + (startTimer - timer));

        timer = Time.realtimeSinceStartup;
        // Enable
        m_customisedModelDisplay.gameObject.SetActive(true);
        yield return StartCoroutine(m_customisedModelDisplay.InitStartScreenModel(!useDefaultData ? null : Player.Instance.InventoryData));

        if (!useDefaultData)
        {
            // With no save data, a hood is attached only while the profile has no ethnicity set.
            if (!ProfileManager.Instance.Profile.CustomisationData.EthnicitySet)
            {
                m_customisedModelDisplay.AttachHood();
            }
        }

        // To cut cost on skinned meshes when the character is no longer visible
        if (m_customisedModelDisplay.CurrentModel != null && m_customisedModelDisplay.CurrentModel.Animator != null)
        {
            m_customisedModelDisplay.CurrentModel.Animator.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
        }
        StartCoroutine(m_customisedModelDisplay.SetIdleAnimation());
        if (!m_customisedModelDisplay.FoolDisguise)
        {
            m_customisedModelDisplay.CurrentModel.ToggleHeadMover(true);
        }

        startTimer = Time.realtimeSinceStartup;
        Debug.Log("[TIME] Customised Model Display: " + (startTimer - timer));

        yield return new WaitForSeconds(0.5f);

        UIManager.Instance.TriggerEffect("start_screen_profile_ready");
        SetSequence(StartSequence.StartScreen_Ready);
    }

    /// <summary>
    /// Equips only the armour and helm cards from the saved inventory onto the player's inventory
    /// data. Ids with no matching card, and cards that are not equipment, are skipped.
    /// </summary>
    void EquipVisibleGear()
    {
        if (ProfileManager.Instance.Profile.SaveData != null)
        {
            List<CardData> armour = ProfileManager.Instance.Profile.SaveData.InventoryCardData;
            foreach (CardData data in armour)
            {
                Card card = CardManager.Instance.GetCardById(data.Id);
                if (card != null)
                {
                    EquipmentCard equipCard = card as EquipmentCard;
                    if (equipCard != null)
                    {
                        if (equipCard.EquipmentCategory == Equipment.EquipmentType.Armour || equipCard.EquipmentCategory == Equipment.EquipmentType.Helm)
                        {
                            EquipmentCard ec = CardManager.Instance.GetCardById(equipCard.CardData.Id) as EquipmentCard;

                            Inventory.Equip(Player.Instance.InventoryData, ec.EquipmentCategory, ec.Equipment);
                        }
                    }
                }
            }
        }
    }

    public void SetLogoAnchors(ref WorldToScreenAnchor a_UIAnchor)
    {
        a_UIAnchor.Set(m_startScreenCamera, m_logoTargetPosition.gameObject);
    }
    #endregion

    #region Animation
    /// <summary>
    /// Handles string events from the sequence animations. "ready" checks three cases in order: it
    /// starts the game if the menu was already shown, or opens the mods dialog at once if a modded
    /// slot was loaded. Otherwise it fades the logo in and shows the menu when the fade ends.
    /// </summary>
    private void OnAnimationEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_event)
    {
        string eventName = a_event.stringParameter;
        switch(eventName)
        {
            case "ready":
            {
                if (m_menuShown)
                {
                    StartGame();
                }
                else if (m_displayModDialog)
                {
                    m_displayModDialog = false;
                    OpenMods(ProfileManager.Instance.SaveSlot, a_instantDisplay: true);
                }
                else
                {
                    UIManager.Instance.TriggerEffect("start_screen_ready");

                    UpdateLanguage();

                    TransitionLogo(true, DisplayMenuUI);
                }
                break;
            }

            case "display_dlc":
            {
                StartScreenHelper.Instance.AddonContent.Open(HandleOnAddonContentClose);
                break;
            }

            case "display_load":
            {
                DoLoadGame();
                break;
            }

            // Marks the sequence as finished, so IsWaiting returns false.
            case "done":
            {
                m_sequenceComplete = true;
                break;
            }
        }
    }

    /// <summary>
    /// Runs when the logo fade-in ends. It marks the menu as shown, posts the save-scum voice line
    /// if SaveScum.Check reports one, and clears it either way.
    /// </summary>
    void DisplayMenuUI()
    {
        StartScreenHelper.Instance.StartScreen.OnReady();
        m_menuShown = true;

        if (SaveScum.Check())
        {
            Voice.Instance.PostTrigger(Voice.Trigger.SaveScum);
        }

        SaveScum.Clear();
    }

    public void SetSequence(StartSequence a_sequence)
    {
        Debug.Log("[StartScreenController] Setting sequence to " + a_sequence);
        m_sequencePosition = a_sequence;
        // The enum name is the animation name, so each StartSequence member needs a matching
        // animation on the prop; its events return through OnAnimationEvent.
        m_sequence.PlayAnimation(m_sequencePosition.ToString(), OnAnimationEvent);
    }

    public bool IsWaiting()
    {
        return !m_sequenceComplete;
    }
    #endregion

    #region Transitions
    /// <summary>
    /// Starts the NEW game. Asks to hide the logo and menu.
    /// </summary>
    public void NewGame()
    {
        // From the vignette the game starts once the menu transition ends, and from Ready or
        // LoadGame_Back NewGame_Out is played. Any other state only hides the logo.
        m_isFirstRun = true;
        TransitionLogo(false, OnLogoHide);

        if (m_sequencePosition == StartSequence.StartScreen_FoolVignette)
        {
            StartCoroutine(WaitForTransition(() =>
            {
                StartGame();
            }));
        }
        else if(m_sequencePosition == StartSequence.StartScreen_Ready || m_sequencePosition == StartSequence.StartScreen_LoadGame_Back)
        {
            StartCoroutine(WaitForTransition(() =>
            {
                SetSequence(StartSequence.StartScreen_NewGame_Out);
            }));
        }
    }

    /// <summary>
    /// Assumes the logo has been hidden. This actually kicks off the transition to the game.
    /// </summary>
    public void StartGame()
    {
        UIManager.Instance.TriggerEffect("start_screen_exiting");

        m_sceneMusic.TriggerLevelOut();

        // Maps the current state to its exit animation; NewGame_Out is already an exit, so nothing
        // more is played. Any other state logs an error, plays Ready_Out and marks the sequence
        // complete.
        switch(m_sequencePosition)
        {
            case StartSequence.StartScreen_LoadGame:
            {
                SetSequence(StartSequence.StartScreen_LoadGame_Out);
                break;
            }

            case StartSequence.StartScreen_FoolVignette:
            {
                SetSequence(StartSequence.StartScreen_FoolVignette_Out);
                break;
            }

            case StartSequence.StartScreen_Ready:
            case StartSequence.StartScreen_LoadGame_Back:
            {
                SetSequence(StartSequence.StartScreen_Ready_Out);
                break;
            }

            case StartSequence.StartScreen_NewGame_Out:
            {
                break;
            }

            default:
            {
                Debug.LogError("Trying to start game from invalid state : " + m_sequencePosition);
                SetSequence(StartSequence.StartScreen_Ready_Out);
                m_sequenceComplete = true;
                break;
            }
        }
    }

    public void LoadGame()
    {
        TransitionLogo(false, OnLogoHide);

        StartCoroutine(WaitForTransition(() =>
        {
            // The slot selector opens later, from the "display_load" event handled by DoLoadGame.
            SetSequence(StartSequence.StartScreen_LoadGame);
        }));
    }

    /// <summary>
    /// Method to display the mods dialog. This only asks for to display the logo to hide for the first display. (Slot Selection)
    /// </summary>
    /// <param name="a_specificSlot">If set, it goes straight to displaying the specific slot we want.</param>
    /// <param name="a_instantDisplay">If true it will show the mods UI straight away without going through the logo.</param>
    public void OpenMods(int a_specificSlot = -1, bool a_instantDisplay = false)
    {
        // The slot, -1 by default, passes to the dialog unchanged. The "ready" handler uses
        // instant display after a modded slot loads, when the logo is already hidden.
        if(!a_instantDisplay)
        {
            TransitionLogo(false, OnLogoHide);

            StartCoroutine(WaitForTransition(() =>
            {
                UIModDialog.Instance.Display(OnCloseMods, OnPlayMods, a_specificSlot);
            }));
        }
        else
        {
            UIModDialog.Instance.Display(OnCloseMods, OnPlayMods, a_specificSlot);
        }
    }

    /// <summary>
    /// Callback for when closing the mods. At this point we assume the logo is already hidden so we can re-show it.
    /// </summary>
    private void OnCloseMods()
    {
        TransitionLogo(true, DisplayMenuUI);
    }

    /// <summary>
    /// Callback for when the player is to play the game with the mods. At this point we assume the logo is already hidden also.
    /// </summary>
    private void OnPlayMods()
    {
        // A negative save slot means none was chosen, and nothing happens. An empty slot counts as
        // a first run and plays NewGame_Out; a slot with profile data starts the game.
        if (ProfileManager.Instance.SaveSlot >= 0)
        {
            SlotData currentSlot = ProfileManager.Instance.ProfileCollection.Slots[ProfileManager.Instance.SaveSlot];
            m_isFirstRun = currentSlot.ProfileData == null;
            ProfileManager.Instance.SetPlayerProfile(ProfileManager.Instance.SaveSlot);

            if(m_isFirstRun)
            {
                SetSequence(StartSequence.StartScreen_NewGame_Out);
            }
            else
            {
                StartGame();
            }
        }
    }


    /// <summary>
    /// Tell the start screen to open the store. This will take the logo away and then display the store when done.
    /// </summary>
    public void OpenStore(Action a_postTransitionCallback)
    {
        TransitionLogo(false, OnLogoHide);

        StartCoroutine(WaitForTransition(() =>
        {
            // The caller's callback runs before the DLC sequence is set.
            a_postTransitionCallback();
            SetSequence(StartSequence.StartScreen_DLC);
        }));
    }

    /// <summary>
    /// Clearing m_menuShown makes the "ready" after LoadGame_Back show the logo and menu again
    /// instead of starting the game.
    /// </summary>
    private void HandleOnAddonContentClose()
    {
        m_menuShown = false;
        SetSequence(StartSequence.StartScreen_LoadGame_Back);
    }

    /// <summary>
    /// Checks once per frame until MenuManager stops transitioning, then runs the callback. If no
    /// transition is running, the callback runs inside StartCoroutine itself.
    /// </summary>
    IEnumerator WaitForTransition(Action a_callback)
    {
        while (MenuManager.Instance.IsTransitioning)
        {
            yield return null;
        }

        a_callback();
    }

    void DoLoadGame()
    {
        // The slot held before selection is captured so it can be restored if the player backs
        // out.
        int currentSlot = ProfileManager.Instance.SaveSlot;
        // Load game
        UISaveSlotSelector.Instance.Init();
        UISaveSlotSelector.Instance.ChooseSlot(() => { OnLoadGameComplete(currentSlot); }, false);
    }

    void OnLoadGameComplete(int a_originalSlot)
    {
        // A negative slot after selection means the player cancelled, so the original slot and
        // profile are restored. Otherwise an empty slot goes to NewGame_Out, and a modded slot
        // returns to the menu with the mods dialog flagged. Any other slot starts the game.
        if (ProfileManager.Instance.SaveSlot < 0)
        {
            // Go back to the start screen
            m_menuShown = false;
            ProfileManager.Instance.SaveSlot = a_originalSlot;
            ProfileManager.Instance.SetPlayerProfile(ProfileManager.Instance.SaveSlot);
            SetSequence(StartSequence.StartScreen_LoadGame_Back);
        }
        else
        {
            SlotData currentSlot = ProfileManager.Instance.ProfileCollection.Slots[ProfileManager.Instance.SaveSlot];
            m_isFirstRun = currentSlot.ProfileData == null;
            ProfileManager.Instance.SetPlayerProfile(ProfileManager.Instance.SaveSlot);

            if (m_isFirstRun)
            {
                SetSequence(StartSequence.StartScreen_NewGame_Out);
            }
            else if (currentSlot.UsesMods)
            {
                m_menuShown = false;
                m_displayModDialog = true;
                SetSequence(StartSequence.StartScreen_LoadGame_Back);
            }
            else
            {
                StartGame();
            }
        }
    }
    
    /// <summary>
    /// Fades both shader tweens and the colour tween in or out, and raises the matching UI effects
    /// after each tween's delay. The callback goes to the second tween. A hide leaves the lights
    /// on; OnLogoHide, the hide callback, turns them off.
    /// </summary>
    public void TransitionLogo(bool a_show, Action a_callback = null)
    {
        m_logoVisible = a_show;
        if (a_show)
        {
            foreach (Light light in m_logoLights)
            {
                light.enabled = true;
            }
        }
        float fadeTime1 = !a_show ? m_logoFadeTime.FadeOutDelay : m_logoFadeTime.FadeInDelay;
        float fadeTime2 = !a_show ? m_2FadeTime.FadeOutDelay : m_2FadeTime.FadeInDelay;

        float inTime1 = !a_show ? m_logoFadeTime.FadeOutTime : m_logoFadeTime.FadeInTime;
        float inTime2 = !a_show ? m_2FadeTime.FadeOutTime : m_2FadeTime.FadeInTime;

        // Example: when showing with a second delay of 1 and a fade-in of 2, the colour tween gets
        // 3. Once the logo has been hidden before, every time is halved, giving 1.5.
        float hideTime = !a_show ? 0f : fadeTime2 + m_2FadeTime.FadeInTime;

        if (m_logoDisplayed) // This is to make it a little quicker in-case of users hitting specific buttons multiple times
        {
            fadeTime1 /= 2;
            fadeTime2 /= 2;

            inTime1 /= 2;
            inTime2 /= 2;

            hideTime /= 2;
        }
        m_currentLogo.m_logoTween.LerpToValue(!a_show ? 0f : 1f, inTime1, fadeTime1);
        m_currentLogo.m_logoTween2.LerpToValue(!a_show ? 0f : 1f, inTime2, fadeTime2, a_callback);

        if (a_show)
        {
            m_currentLogo.m_logoTween3.Show(hideTime);
        }
        else
        {
            m_currentLogo.m_logoTween3.Hide();
        }

        StartCoroutine(TriggerEffect(!a_show ? "start_screen_logo_hide" : "start_screen_logo_show", fadeTime1));
        StartCoroutine(TriggerEffect(!a_show ? "start_screen_logo_2_hide" : "start_screen_logo_2_show", fadeTime2));

        if(!a_show)
        {
            m_logoDisplayed = true;
        }
    }

    /// <summary>
    /// Counts scaled frame time up to the delay, then triggers the effect. A delay of zero or less
    /// triggers it without waiting a frame.
    /// </summary>
    IEnumerator TriggerEffect(string a_effect, float a_delay)
    {
        float timer = 0f;
        while (timer < a_delay)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        UIManager.Instance.TriggerEffect(a_effect);
    }

    /// <summary>
    /// Turns the logo lights off; it is the callback for each menu action that hides the logo.
    /// </summary>
    void OnLogoHide()
    {
        foreach (Light light in m_logoLights)
        {
            light.enabled = false;
        }
    }
    #endregion

    #region Structures
    /// <summary>
    /// TriggerEffect counts delays in seconds; TransitionLogo picks the in or out pair by
    /// direction.
    /// </summary>
    [Serializable]
    struct FadeTimes
    {
        public float FadeInDelay;
        public float FadeInTime;
        public float FadeOutDelay;
        public float FadeOutTime;
    }

    /// <summary>
    /// One logo per language: the container that SetLogo toggles and the three tweens that
    /// TransitionLogo drives.
    /// </summary>
    [Serializable]
    struct Logo
    {
        public GameObject LogoContainer;
        public ShaderPropertyTween m_logoTween;
        public ShaderPropertyTween m_logoTween2;
        public MaterialColourTween m_logoTween3;
    }

    /// <summary>
    /// SetSequence uses member names as animation names.
    /// </summary>
    public enum StartSequence
    {
        StartScreen_Loading,
        StartScreen_Ready,
        StartScreen_Ready_Out,
        StartScreen_FoolVignette,
        StartScreen_FoolVignette_Out,
        StartScreen_LoadGame,
        StartScreen_LoadGame_Out,
        StartScreen_LoadGame_Back,
        StartScreen_NewGame_Out,

        StartScreen_DLC
    }
    #endregion
}
