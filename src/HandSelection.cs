/*
 * Holds the scene's 2D interface pieces (camera, atlas, input screen, nav bars, indicators,
 * subtitles, combat HUD, card info panels, colour scheme) as serialized references and exposes
 * them through read-only properties. Other code reaches them through the static Instance. Awake
 * registers the instance and OnDestroy clears it. In the editor outside play mode, the getter
 * finds the object by searching the scene. HighlightNavBarElement saves a nav bar highlight flag
 * to the player profile and shows it on the primary nav bar.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UI2D : UI
{
    [SerializeField] UICamera m_uiCamera;
    [SerializeField] UIAtlas m_atlas;
    [SerializeField] InputScreen m_inputScreen;
    [SerializeField] RevealMapLayoutSlots m_revealMapLayoutSlots;
    [SerializeField] SelectionNavBar m_primaryNavBar;
    [SerializeField] SelectionNavBar m_inventoryNavBar;
    [SerializeField] UIIndicators m_indicators;
    [SerializeField] Subtitle m_subtitle;
    [SerializeField] CombatHUD m_combatHud;
    [SerializeField] Transition m_quickTimePrompt;
    [SerializeField] DiceRollStatus m_diceRollStatus;
    [SerializeField] CardInfoPanel m_newCardInfoPanel;
    [SerializeField] CardInfoPanel m_oldCardInfoPanel;
    [SerializeField] UIColourScheme m_colourScheme;
    [SerializeField] AltCardBrowserNavBar m_altCardBrowserNavBar;

    public override UICamera UICamera { get { return m_uiCamera; } }
    public UIAtlas Atlas { get { return m_atlas; } }
    public InputScreen InputScreen { get { return m_inputScreen; } }
    public SelectionNavBar PrimaryNavBar { get { return m_primaryNavBar; } }
    public SelectionNavBar InventoryNavBar { get { return m_inventoryNavBar; } }
    public UIIndicators Indicators { get { return m_indicators; } }
    public Subtitle Subtitle { get { return m_subtitle; } }
    public CombatHUD CombatHUD { get { return m_combatHud; } }
    public RevealMapLayoutSlots RevealMapLayoutSlots { get { return m_revealMapLayoutSlots; } }
    public Transition QuickTimePrompt { get { return m_quickTimePrompt; } }
    public DiceRollStatus DiceRollStatus { get { return m_diceRollStatus; } }
    public CardInfoPanel NewCardInfoPanel { get { return m_newCardInfoPanel; } }
    public CardInfoPanel OldCardInfoPanel { get { return m_oldCardInfoPanel; } }
    public UIColourScheme ColourScheme { get { return m_colourScheme; } }
    public AltCardBrowserNavBar AltCardBrowserNavBar { get { return m_altCardBrowserNavBar; } }

    private static UI2D m_instance;

    /// <summary>
    /// In play mode Instance is only filled by Awake, so reads before Awake return null. Outside
    /// play mode a null field triggers a FindObjectOfType search, which can still return null if
    /// the scene has no UI2D.
    /// </summary>
    public static UI2D Instance
    {
        get
        {
            if(!Application.isPlaying && m_instance == null) {
                m_instance = FindObjectOfType<UI2D>();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// The base Awake runs before registration; if a second UI2D wakes later it replaces the stored
    /// instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_instance = this;
    }
    /// <summary>
    /// Clearing the static keeps Instance from handing out a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        m_instance = null;
    }

    /// <summary>
    /// Stores 1 or 0 in the profile's key data, keyed by the tag's enum name, then applies the same
    /// state to the primary nav bar's effect.
    /// </summary>
    public void HighlightNavBarElement(NavBarControl.NavElementTag a_navBarId, bool a_show)
    {
        var keyd = ProfileManager.Instance.Profile.KeyData;
        keyd.SetInt(a_navBarId.ToString(), a_show ? 1 : 0);
        PrimaryNavBar.ToggleNavBarEffect(a_navBarId, a_show);
    }
}
