using UnityEngine;

/// <summary>
/// The start screen's part of the "UI" scene: the start screen helper with the start screen's
/// menu (StartScreenUI, its buttons in the ready menu) and the add-on store (AddonContentUI); the
/// save slot selector and the mods dialog, menus of the menu manager; and the add-on page that the
/// menu manager holds (AddonContentPrePurchaseUI). Art is blank and the texts are missing.
/// </summary>
public static class StartScreenMenus
{
    /// <summary>
    /// The start screen's buttons, top to bottom: their StartScreenUI fields and object names.
    /// </summary>
    private static readonly string[,] k_buttons =
    {
        { "m_continueButton", "Continue" },
        { "m_newGameButton", "NewGame" },
        { "m_loadGameButton", "LoadGame" },
        { "m_endlessModeButton", "EndlessMode" },
        { "m_storeButton", "Store" },
        { "m_modsButton", "Mods" },
        { "m_settingsButton", "Settings" },
    };

    public static void Build(MenuManager a_menuManager, Menu a_readyMenu)
    {
        GameObject helperObject = SceneLoader.Root("StartScreenHelper");
        StartScreenHelper helper = SceneLoader.Add<StartScreenHelper>(helperObject);
        SceneLoader.Set(helper, "m_startScreenUI", StartScreenUI(helperObject, a_readyMenu));
        SceneLoader.Set(helper, "m_addonContentUI", SceneLoader.Add<AddonContentUI>(helperObject, "AddonContentUI"));

        SaveSlotSelector(a_menuManager.gameObject);
        ModDialog(a_menuManager.gameObject);
        SceneLoader.Set(a_menuManager, "m_addonPrePurchase", AddonPrePurchase(a_menuManager.gameObject));
    }

    /// <summary>
    /// The start screen's menu: the buttons in a vertical grid of the ready menu, the group they
    /// are selected in, the modding notice by Continue, the news feed and the anchor that follows
    /// the logo. The store has its own button (the "goblin" interface), so the content feed, the
    /// other interface's way into the store, is only a prefab here.
    /// </summary>
    private static StartScreenUI StartScreenUI(GameObject a_parent, Menu a_readyMenu)
    {
        StartScreenUI screen = SceneLoader.Add<StartScreenUI>(a_parent, "StartScreenUI");
        SceneLoader.Set(screen, "m_readyMenu", a_readyMenu);
        SceneLoader.Set(screen, "m_useGoblinUI", true);

        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(a_readyMenu.gameObject, "Buttons");
        UIGrid grid = SceneLoader.Add<UIGrid>(group.gameObject, "Grid");
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.hideInactive = true;
        SceneLoader.Set(screen, "m_selectableGroup", group);
        SceneLoader.Set(screen, "m_buttonGrid", grid);
        for (int i = 0; i < k_buttons.GetLength(0); i++)
        {
            SceneLoader.Set(screen, k_buttons[i, 0], SceneLoader.Add<UISelectable>(grid.gameObject, k_buttons[i, 1]));
        }

        SceneLoader.Set(screen, "m_moddingContinueContainer", SceneLoader.Child(a_readyMenu.gameObject, "ModdingContinue"));
        SceneLoader.Set(screen, "m_worldAnchor", SceneLoader.Add<WorldToScreenAnchor>(a_readyMenu.gameObject, "LogoAnchor"));
        SceneLoader.Set(screen, "m_newsFeedWidget", SceneLoader.Add<NewsFeedWidget>(a_readyMenu.gameObject, "NewsFeed"));

        ContentFeed contentFeed = SceneLoader.Add<ContentFeed>(SceneLoader.Prefab("ContentFeed"));
        SceneLoader.Set(contentFeed, "m_titleLabel", Widgets.Label(contentFeed.gameObject, "Title"));
        SceneLoader.Set(screen, "m_contentFeedPrefab", contentFeed);
        return screen;
    }

    /// <summary>
    /// The save slots, one button each with its label, top to bottom.
    /// </summary>
    private static void SaveSlotSelector(GameObject a_parent)
    {
        UISaveSlotSelector selector = Widgets.Menu<UISaveSlotSelector>(a_parent, "SaveSlotSelector", MenuManager.StackPriority.Primary);
        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(Widgets.Panel(selector), "Slots");
        UISelectable[] slots = new UISelectable[ProfileManager.k_slotCount];
        UILabel[] labels = new UILabel[slots.Length];
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i] = Widgets.Button(group.gameObject, "Slot" + (i + 1), i);
            labels[i] = Widgets.Label(slots[i].gameObject, "Label");
        }
        SceneLoader.Set(selector, "m_selectableGroup", group);
        SceneLoader.Set(selector, "m_slotButtons", slots);
        SceneLoader.Set(selector, "m_slotLabels", labels);
    }

    private static void ModDialog(GameObject a_parent)
    {
        UIModDialog dialog = Widgets.Menu<UIModDialog>(a_parent, "ModDialog", MenuManager.StackPriority.Primary);
        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(Widgets.Panel(dialog), "Buttons");
        SceneLoader.Set(dialog, "m_selectableGroup", group);
        SceneLoader.Set(dialog, "m_playButton", Widgets.Button(group.gameObject, "Play", 0));
        SceneLoader.Set(dialog, "m_closeButton", Widgets.Button(group.gameObject, "Close", 1));
    }

    /// <summary>
    /// An add-on's page: its texts and art, the three states it fades between (before, while and
    /// after buying), the claim and back buttons. It takes the cancel while a purchase is awaited
    /// (a selectable of its own). The wait for a purchase polls every half second for five.
    /// </summary>
    private static AddonContentPrePurchaseUI AddonPrePurchase(GameObject a_parent)
    {
        Menu menu = Widgets.Menu(a_parent, "AddonPrePurchase", MenuManager.StackPriority.Primary);
        GameObject page = menu.gameObject;
        AddonContentPrePurchaseUI prePurchase = SceneLoader.Add<AddonContentPrePurchaseUI>(page);
        SceneLoader.Add<UISelectable>(page);
        SceneLoader.Set(prePurchase, "m_menu", menu);
        SceneLoader.Set(prePurchase, "m_spinTime", 5f);
        SceneLoader.Set(prePurchase, "m_pollIncrements", 0.5f);
        SceneLoader.Set(prePurchase, "m_panelBG", SceneLoader.Add<UISprite>(page, "Background"));
        SceneLoader.Set(prePurchase, "m_featureArtContainer", SceneLoader.Child(page, "FeatureArt").transform);

        PanelAlphaTween prePurchaseState = SceneLoader.Add<PanelAlphaTween>(page, "PrePurchase");
        PanelAlphaTween postPurchaseState = SceneLoader.Add<PanelAlphaTween>(page, "PostPurchase");
        SceneLoader.Set(prePurchase, "m_prePurchaseTween", prePurchaseState);
        SceneLoader.Set(prePurchase, "m_processingTween", SceneLoader.Add<PanelAlphaTween>(page, "Processing"));
        SceneLoader.Set(prePurchase, "m_postPurchaseTween", postPurchaseState);
        SceneLoader.Set(prePurchase, "m_contentHeader", Widgets.Label(page, "Header"));
        SceneLoader.Set(prePurchase, "m_contentDescription", Widgets.Label(prePurchaseState.gameObject, "Description"));
        Transition contents = SceneLoader.Add<Transition>(prePurchaseState.gameObject, "Contents");
        SceneLoader.Set(prePurchase, "m_contentsSection", contents);
        SceneLoader.Set(prePurchase, "m_contentContentsDescription", Widgets.Label(contents.gameObject, "ContentsDescription"));
        SceneLoader.Set(prePurchase, "m_postPurchaseFlavourText", Widgets.Label(postPurchaseState.gameObject, "FlavourText"));
        SceneLoader.Set(prePurchase, "m_postPurchaseContents", Widgets.Label(postPurchaseState.gameObject, "ContentsDescription"));

        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(page, "Buttons");
        UISelectable claim = Widgets.Button(group.gameObject, "Claim", 0);
        SceneLoader.Set(prePurchase, "m_selectableGroup", group);
        SceneLoader.Set(prePurchase, "m_claimButtonSelectable", claim);
        SceneLoader.Set(prePurchase, "m_claimButtonLabel", Widgets.Label(claim.gameObject, "Label"));
        SceneLoader.Set(prePurchase, "m_backButtonSelectable", Widgets.Button(group.gameObject, "Back", 1));
        return prePurchase;
    }
}
