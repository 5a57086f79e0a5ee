using System;
using UnityEngine;

/// <summary>
/// Keeps a MenuStack for each StackPriority and changes them through the menus' transitions. A
/// push is refused (false) while any stack is still transitioning, a pop while its own stack is,
/// so callers retry each frame.
/// Holds the game's standing menus and dialogue prefabs, and the pause flag that stops game time.
/// </summary>
public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Stacks by height: a menu of a higher priority shows over those below.
    /// </summary>
    public enum StackPriority
    {
        Primary,
        Pause,
        Dialogue,
    }

    /// <summary>
    /// The controller tutorial to show for one make of controller.
    /// </summary>
    [Serializable]
    public class ControlTutorial
    {
        public InControl.InputDeviceStyle DeviceStyle;
        public Dialogue Prefab;
    }

    #region Serialized variables

    [SerializeField] private Menu m_loadingMenu;
    [SerializeField] private Menu m_mapMenu;
    [SerializeField] private Menu m_mapViewMenu;
    [SerializeField] private Menu m_encounterMenu;
    [SerializeField] private Menu m_scoreMenu;
    [SerializeField] private Menu m_wheelMenu;
    [SerializeField] private Menu m_pendulumMenu;
    [SerializeField] private Menu m_diceTaskMenu;
    [SerializeField] private Menu m_fameUnlockMenu;
    [SerializeField] private Menu m_deckBuilderSelectModeMenu;
    [SerializeField] private Transition m_loadSpinner;
    [SerializeField] private Dialogue m_encounterPromptDialoguePrefab;
    [SerializeField] private Dialogue m_apprenticeModePromptDialoguePrefab;
    [SerializeField] private Dialogue m_keyboardMouseTutorialPrefab;
    [SerializeField] private ControlTutorial[] m_controllerTutorials = new ControlTutorial[0];
    [SerializeField] private PauseMenuManager m_pauseMenuManager;
    [SerializeField] private EndRunMenuManager m_endRunMenuManager;
    [SerializeField] private AddonContentPrePurchaseUI m_addonPrePurchase;

    #endregion

    private static MenuManager m_instance;

    private MenuStack[] m_stacks;
    private bool m_paused;

    public static MenuManager Instance
    {
        get { return m_instance; }
    }

    #region Properties

    public Menu LoadingMenu { get { return m_loadingMenu; } }
    public Menu MapMenu { get { return m_mapMenu; } }
    public Menu MapViewMenu { get { return m_mapViewMenu; } }
    public Menu EncounterMenu { get { return m_encounterMenu; } }
    public Menu ScoreMenu { get { return m_scoreMenu; } }
    public Menu WheelMenu { get { return m_wheelMenu; } }
    public Menu PendulumMenu { get { return m_pendulumMenu; } }
    public Menu DiceTaskMenu { get { return m_diceTaskMenu; } }
    public Menu FameUnlockMenu { get { return m_fameUnlockMenu; } }
    public Menu DeckBuilderSelectModeMenu { get { return m_deckBuilderSelectModeMenu; } }
    public Transition LoadSpinner { get { return m_loadSpinner; } }
    public Dialogue EncounterPromptDialoguePrefab { get { return m_encounterPromptDialoguePrefab; } }
    public Dialogue ApprenticeModePromptDialoguePrefab { get { return m_apprenticeModePromptDialoguePrefab; } }
    public PauseMenuManager PauseMenuManager { get { return m_pauseMenuManager; } }
    public EndRunMenuManager EndRunMenuManager { get { return m_endRunMenuManager; } }
    public AddonContentPrePurchaseUI AddonPrePurchase { get { return m_addonPrePurchase; } }

    public bool IsTransitioning
    {
        get
        {
            foreach (MenuStack stack in Stacks)
            {
                if (stack.IsTransitioning)
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Stops game time (time scale 0) while set; clearing it gives the game back its own time scale.
    /// </summary>
    public bool Paused
    {
        get { return m_paused; }
        set
        {
            m_paused = value;
            if (value)
                Time.timeScale = 0f;
            else
                Time.timeScale = Game.Instance != null ? Game.Instance.TimeScale : 1f;
        }
    }

    private MenuStack[] Stacks
    {
        get
        {
            if (m_stacks == null)
            {
                m_stacks = new MenuStack[Enum.GetValues(typeof(StackPriority)).Length];
                for (int i = 0; i < m_stacks.Length; ++i)
                    m_stacks[i] = new MenuStack();
            }
            return m_stacks;
        }
    }

    #endregion

    #region Lifecycle

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        if (m_instance == this)
            m_instance = null;
    }

    private void Update()
    {
        float deltaTime = RealTime.deltaTime;
        foreach (MenuStack stack in Stacks)
            stack.Update(deltaTime);
    }

    #endregion

    #region Stacks

    public MenuStack GetStack(StackPriority a_priority)
    {
        return Stacks[(int)a_priority];
    }

    public Menu CurrentMenu(StackPriority a_priority)
    {
        return GetStack(a_priority).CurrentMenu();
    }

    /// <summary>
    /// True when no stack above the priority holds a menu, so its menus are the ones on top.
    /// </summary>
    public bool CheckPriority(StackPriority a_priority)
    {
        for (int i = (int)a_priority + 1; i < Stacks.Length; ++i)
        {
            if (Stacks[i].Stack.Count > 0)
                return false;
        }
        return true;
    }

    public bool Push(Menu a_menu)
    {
        if (IsTransitioning)
            return false;

        GetStack(a_menu.Priority).Push(a_menu);
        return true;
    }

    /// <summary>
    /// Refused only while that stack is still changing.
    /// </summary>
    public bool Pop(StackPriority a_priority = StackPriority.Primary)
    {
        MenuStack stack = GetStack(a_priority);
        if (stack.IsTransitioning)
            return false;

        stack.Pop();
        return true;
    }

    /// <summary>
    /// Refused only while that stack is still changing.
    /// </summary>
    public bool PopAll(StackPriority a_priority)
    {
        MenuStack stack = GetStack(a_priority);
        if (stack.IsTransitioning)
            return false;

        stack.PopAll();
        return true;
    }

    public bool PopAndPush(Menu a_menu)
    {
        if (IsTransitioning)
            return false;

        GetStack(a_menu.Priority).PopAndPush(a_menu);
        return true;
    }

    /// <summary>
    /// Takes the menu out of its stack wherever it is; on top it is popped once the stack is free.
    /// </summary>
    public void RemoveMenu(Menu a_menu)
    {
        GetStack(a_menu.Priority).Remove(a_menu);
    }

    #endregion

    /// <summary>
    /// The controls tutorial for the device in use: the keyboard and mouse one, or the one for the
    /// controller's make (null when there is none for it).
    /// </summary>
    public Dialogue GetControlTutorialPrefab(InControl.InputDevice a_device, bool a_isController)
    {
        if (!a_isController)
            return m_keyboardMouseTutorialPrefab;

        foreach (ControlTutorial tutorial in m_controllerTutorials)
        {
            if (a_device != null && tutorial.DeviceStyle == a_device.DeviceStyle)
                return tutorial.Prefab;
        }
        return null;
    }
}
