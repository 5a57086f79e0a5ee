using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// Choosing a challenge on the challenge map: the map's tab for an open challenge makes the
/// challenge and opens the deck builder, a locked one's makes nothing, and starting from the deck
/// builder sets the challenge up.
/// </summary>
public class ChallengeChoiceTests
{
    private static void Click(Component a_component)
    {
        a_component.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    private static void Press(System.Action<bool> a_key)
    {
        a_key(true);
        EngineLoop.RunFrame();
        a_key(false);
        EngineLoop.RunFrames(2);
    }

    /// <summary>
    /// A challenge card prefab whose challenge plays a_dungeon and needs no companion.
    /// </summary>
    private static ChallengeCard ChallengeCardPrefab(string a_id, Dungeon a_dungeonPrefab, IntroCutscene a_intro)
    {
        Challenge challenge = SceneLoader.Add<Challenge>(SceneLoader.Prefab("Challenge " + a_id));
        SceneLoader.Set(challenge, "m_data", new ChallengeData { Id = a_id });
        SceneLoader.Set(challenge, "m_dungeonPrefab", a_dungeonPrefab);
        SceneLoader.Set(challenge, "m_challengeSetup", new Challenge.ChallengeSetupData { HasIntro = true, Intro = a_intro });
        SceneLoader.Set(challenge, "m_firstTimeSplashData", new SplashScreenUI.SplashData { FirstTimeSplashImage = "challengesplash:" + a_id, Title = new StringLink() });
        return CardFixture.Prefab<ChallengeCard>(a_id, c => SceneLoader.Set(c, "m_challengePrefab", challenge));
    }

    [Fact]
    public void AnOpenChallengeChosenOnTheMapOpensTheDeckBuilderWhoseStartSetsItUpALockedOneNothing()
    {
        TableScene.Fresh();
        using (AssetBundleTests.BundleFolder folder = new AssetBundleTests.BundleFolder())
        {
            ChooseAndStart(folder);
        }
    }

    private static void ChooseAndStart(AssetBundleTests.BundleFolder folder)
    {
        TableScene.Interface("m_deckBuilderSelectModeMenu");
        TableScene.Cameras("m_challengeMapCamera", "m_deckBuilderCamera");
        TableScene.TableCast();
        SceneLoader.Add<Player>(SceneLoader.Root("Player"));
        SceneLoader.Add<GlobalStrings>(SceneLoader.Root("GlobalStrings"));
        SceneLoader.Add<UIInputManager>(SceneLoader.Add<Fentera.InputManager>(SceneLoader.Root("InputManager")).gameObject);
        SceneLoader.Add<AddonManager>(SceneLoader.Root("AddonManager"));
        SceneLoader.Add<CardTableChallengeProps>(SceneLoader.Root("CardTableChallengeProps"));
        SceneLoader.Add<CardTableLoader>(SceneLoader.Root("CardTableLoader"));

        // The challenges' splash screen, its pictures in their bundle.
        Texture2D splashPicture = new Texture2D(64, 32);
        folder.Register("challengesplash", "first", splashPicture);
        SceneLoader.Add<AssetBundleManager>(SceneLoader.Root("AssetBundleManager"));
        GameObject splashObject = SceneLoader.Root("SplashScreen");
        SplashScreenUI splash = SceneLoader.Add<SplashScreenUI>(splashObject);
        SceneLoader.Set(SceneLoader.Add<Menu>(splashObject), "m_deactivateOnHide", false);
        SceneLoader.Set(SceneLoader.Add<Transition>(splashObject, "Fade"), "m_deactivateOnHide", false);
        UITexture splashTexture = SceneLoader.Add<UITexture>(splashObject, "Picture");
        SceneLoader.Set(splash, "m_texture", splashTexture);
        UILabel splashTitle = SceneLoader.Add<UILabel>(splashObject, "Title");
        SceneLoader.Add<UILocalize>(splashTitle.gameObject);
        SceneLoader.Set(splash, "m_label", splashTitle);

        // The challenge set: two tiers of one challenge each, the second opened by one completion;
        // their dungeons take no companion.
        Dungeon dungeonPrefab = SceneLoader.Add<Dungeon>(SceneLoader.Prefab("Dungeon"));
        SceneLoader.Set(dungeonPrefab, "m_companionRequirement", Dungeon.CompanionRequirementType.Optional);
        IntroCutscene intro = SceneLoader.Add<ChallengeSplashIntro>(SceneLoader.Prefab("Intro"));
        ChallengeCard first = ChallengeCardPrefab("first", dungeonPrefab, intro);
        ChallengeCard second = ChallengeCardPrefab("second", dungeonPrefab, intro);
        ChallengeSet set = SceneLoader.Add<ChallengeSet>(SceneLoader.Prefab("ChallengeSet_Game"));
        SceneLoader.Set(set, "m_id", "ChallengeSet_Game");
        SceneLoader.Set(set, "m_assetGuid", "ChallengeSet_Game-guid");
        foreach (ChallengeCard card in new[] { first, second })
        {
            ChallengeTier tier = SceneLoader.Add<ChallengeTier>(set.gameObject, "Tier " + card.name);
            SceneLoader.Set(tier, "m_requisite", set.ChallengeTiers.Count);
            SceneLoader.Set(tier, "m_challengeCardPrefabs", new List<ChallengeCard> { card });
            set.ChallengeTiers.Add(tier);
        }
        AssetManager.Instance.ChallengeSets.Add(set);
        ChallengeManager challengeManager = SceneLoader.Add<ChallengeManager>(SceneLoader.Root("ChallengeManager"));

        // The map: the container its challenge cards lie in and its places.
        GameObject mapObject = SceneLoader.Root("ChallengeMap");
        SceneLoader.Add<UISelectableGroup>(mapObject);
        ChallengeMap map = SceneLoader.Add<ChallengeMap>(mapObject);
        SceneLoader.Set(map, "m_challengeCardContainer", TableScene.Container(mapObject, "ChallengeCards"));
        ChallengeMapLocations locations = SceneLoader.Add<ChallengeMapLocations>(mapObject, "Locations");
        SceneLoader.Set(map, "m_locations", locations);
        ChallengeMapUnlockSequence unlockSequence = SceneLoader.Add<ChallengeMapUnlockSequence>(mapObject, "UnlockSequence");
        SceneLoader.Set(unlockSequence, "m_challengeMap", map);
        SceneLoader.Set(unlockSequence, "m_locations", locations);
        SceneLoader.Set(map, "m_unlockSequence", unlockSequence);

        // The map's menu: its section buttons and the row of challenge tabs.
        Menu unlockMenu = TableScene.Menu("UnlockMenu");
        Menu challengeMapMenu = TableScene.Menu("ChallengeMapMenu");
        GameObject navObject = SceneLoader.Root("ChallengeNav");
        UIChallengeNav nav = SceneLoader.Add<UIChallengeNav>(navObject);
        UISelectableGroup navGroup = SceneLoader.Add<UISelectableGroup>(navObject);
        SceneLoader.Set(nav, "m_selectableGroup", navGroup);
        SceneLoader.Set(nav, "m_grid", SceneLoader.Add<UIGrid>(navObject, "Grid"));
        SceneLoader.Set(nav, "m_defaultDisplay", SceneLoader.Add<UIChallengeNavDisplay>(navObject, "Display"));
        GameObject tabPrefab = SceneLoader.Prefab("ChallengeTab");
        UIChallengeNavTab tab = SceneLoader.Add<UIChallengeNavTab>(tabPrefab);
        SceneLoader.Set(tab, "m_selectable", SceneLoader.Add<UISelectable>(tabPrefab));
        UILabel tabTitle = SceneLoader.Add<UILabel>(tabPrefab, "Title");
        SceneLoader.Add<UILocalize>(tabTitle.gameObject);
        SceneLoader.Set(tab, "m_titleLabel", tabTitle);
        SceneLoader.Set(nav, "m_tabPrefab", tab);

        GameObject menuObject = SceneLoader.Root("ChallengeMapMenuUI");
        UIChallengeMapMenu menuUI = SceneLoader.Add<UIChallengeMapMenu>(menuObject);
        SceneLoader.Set(menuUI, "m_challengeMapMenu", challengeMapMenu);
        SceneLoader.Set(menuUI, "m_unlockMenu", unlockMenu);
        SceneLoader.Set(menuUI, "m_challengeNav", nav);
        SceneLoader.Set(menuUI, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(menuObject));
        UISelectableGroup buttonGroup = SceneLoader.Add<UISelectableGroup>(menuObject, "Buttons");
        SceneLoader.Set(menuUI, "m_gridSelectableGroup", buttonGroup);
        SceneLoader.Set(menuUI, "m_buttonGrid", SceneLoader.Add<UIGrid>(buttonGroup.gameObject));
        GameObject sections = SceneLoader.Child(menuObject, "SectionData");
        SceneLoader.Set(menuUI, "m_sectionLocation", sections.transform);
        SceneLoader.Add<UIChallengeMapSection>(sections, "Game");
        GameObject buttonPrefab = SceneLoader.Prefab("SectionButton");
        UIChallengeMapMenuButton button = SceneLoader.Add<UIChallengeMapMenuButton>(buttonPrefab);
        SceneLoader.Add<UISelectable>(buttonPrefab);
        SceneLoader.Add<Transition>(buttonPrefab);
        foreach (string label in new[] { "m_titleLabel", "m_subheadingLabel" })
        {
            UILabel buttonLabel = SceneLoader.Add<UILabel>(buttonPrefab, label);
            SceneLoader.Add<UILocalize>(buttonLabel.gameObject);
            SceneLoader.Set(button, label, buttonLabel);
        }
        SceneLoader.Set(button, "m_sprite", SceneLoader.Add<UISprite>(buttonPrefab, "Sprite"));
        SceneLoader.Set(menuUI, "m_sectionButtonPrefab", button);

        // The deck builder: its select-mode and start states, and its one mode, the companion's.
        GameObject builderObject = SceneLoader.Root("DeckBuilder");
        DeckBuilder deckBuilder = SceneLoader.Add<DeckBuilder>(builderObject);
        DeckBuilderStateMachine stateMachine = SceneLoader.Add<DeckBuilderStateMachine>(builderObject, "States");
        DeckBuilderState_SelectMode selectMode = SceneLoader.Add<DeckBuilderState_SelectMode>(stateMachine.gameObject, "SelectMode");
        DeckBuilderState_StartGame startGame = SceneLoader.Add<DeckBuilderState_StartGame>(stateMachine.gameObject, "StartGame");
        Transition description = SceneLoader.Add<Transition>(builderObject, "ChallengeDescription");
        SceneLoader.Set(selectMode, "m_challengeDescriptionTransition", description);
        SceneLoader.Set(startGame, "m_challengeDescriptionTransition", description);
        SceneLoader.Set(stateMachine, "m_states", new DeckBuilderState[] { selectMode, startGame });
        SceneLoader.Set(deckBuilder, "m_stateMachine", stateMachine);
        UISelectableGroup modeGroup = SceneLoader.Add<UISelectableGroup>(builderObject, "Modes");
        SceneLoader.Set(deckBuilder, "m_modeSelectableGroup", modeGroup);
        CompanionDeckBuilderMode companionMode = SceneLoader.Add<CompanionDeckBuilderMode>(modeGroup.gameObject, "Companion");
        companionMode.gameObject.SetActive(false);
        DeckBuilderDeck companionDeck = SceneLoader.Add<DeckBuilderDeck>(companionMode.gameObject, "Deck");
        SceneLoader.Set(companionDeck, "m_container", TableScene.Container(companionDeck.gameObject, "Cards"));
        SceneLoader.Set(companionMode, "m_deck", companionDeck);
        SceneLoader.Set(deckBuilder, "m_modes", new DeckBuilderMode[] { companionMode });

        // The game, entering the challenge map.
        GameObject gameObject = SceneLoader.Root("Game");
        Game game = SceneLoader.Add<Game>(gameObject);
        GameState_ChallengeMap mapState = SceneLoader.Add<GameState_ChallengeMap>(gameObject, "ChallengeMap");
        SceneLoader.Set(mapState, "m_challengeMapMenu", challengeMapMenu);
        SceneLoader.Set(mapState, "m_unlockMenu", unlockMenu);
        SceneLoader.Set(mapState, "m_challengeMapMenuUI", menuUI);
        SceneLoader.Set(mapState, "m_challengeNav", nav);
        GameState_ChallengeSetup setupState = SceneLoader.Add<GameState_ChallengeSetup>(gameObject, "ChallengeSetup");
        SceneLoader.Set(game, "m_gameStates", new GameState[] { mapState, setupState });
        SceneLoader.Set(game, "m_initialGameState", mapState);
        SceneLoader.Load();
        // As GameState_Profile and GameState_Start do once the profile is loaded.
        challengeManager.PopulateChallengeSets();
        Player.Instance.Init();

        EngineLoop.RunFrames(120);
        TableScene.AssertNoErrors();
        Assert.Same(mapState, game.ActiveGameState);
        UIChallengeNavTab[] tabs = nav.GetComponentsInChildren<UIChallengeNavTab>();
        Assert.Equal(new[] { first, second }, tabs.Select(t => t.ChallengeCardPrefab).ToArray());
        Assert.Null(Challenge.Instance);

        // The second tier is not open: its tab (D moves the hover there, Return chooses) makes
        // nothing; the first's makes its challenge and opens the deck builder.
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
        Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
        Assert.Same(tabs[1].Selectable, selection.HoveredObject);
        Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        Assert.Null(Challenge.Instance);
        Assert.False(deckBuilder.IsActive);
        Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.A, p));
        Assert.Same(tabs[0].Selectable, selection.HoveredObject);
        Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        TableScene.AssertNoErrors();
        Assert.Equal("first", Challenge.Instance.Id);
        Assert.True(deckBuilder.IsActive);
        Assert.Same(modeGroup, selection.SelectedGroup);

        // Backing out of the deck builder (the interface camera's Escape falls through to the
        // mode group) returns to the map, where the challenge is chosen again, in place of the last.
        modeGroup.FallthroughSelectable.gameObject.SendMessage("OnKey", KeyCode.Escape, SendMessageOptions.DontRequireReceiver);
        EngineLoop.RunFrames(60);
        Assert.False(deckBuilder.gameObject.activeSelf);
        Assert.Same(navGroup, selection.SelectedGroup);
        Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.A, p));
        Assert.Same(nav.GetComponentsInChildren<UIChallengeNavTab>()[0].Selectable, selection.HoveredObject);
        Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        TableScene.AssertNoErrors();
        Assert.Equal("first", Challenge.Instance.Id);
        Assert.Equal(new Card[] { Challenge.Instance.Card }, map.ChallengeCardContainer.Cards);
        Assert.True(deckBuilder.IsActive);
        // No companion is owned: the companion deck takes none and stays hidden.
        Assert.False(companionMode.gameObject.activeSelf);

        NavBarButton start = UI2D.Instance.PrimaryNavBar.GetComponentsInChildren<NavBarButton>().First(b => b.name == "m_f3Button" && b.gameObject.activeInHierarchy);
        Click(start);
        EngineLoop.RunFrames(120);
        TableScene.AssertNoErrors();
        Assert.Same(setupState, game.ActiveGameState);
        Assert.Equal(1, ProfileManager.Instance.Profile.ChallengeData.Single(c => c.Id == "first").TimesAttempted);

        // A first attempt plays the challenge's introduction: its splash.
        Assert.True(splash.IsVisible);
        Assert.Same(splashPicture, splashTexture.mainTexture);
        Assert.Single(setupState.GetComponentsInChildren<IntroCutscene>());
        EngineLoop.RunFrames(300);
        TableScene.AssertNoErrors();
        Assert.False(splash.IsVisible);
        Assert.Empty(setupState.GetComponentsInChildren<IntroCutscene>());
    }
}
