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
    /// <summary>
    /// A challenge card prefab, in the bundle of the asset manager's cards, whose dungeon needs no
    /// companion and whose challenge has an introduction: the splash of its picture (in the bundle
    /// of the challenges' splashes).
    /// </summary>
    private static ChallengeCard ChallengeCardPrefab(string a_id, IntroCutscene a_intro)
    {
        return CardTableScene.ChallengeCardPrefab(a_id, a_setFields: c =>
        {
            SceneLoader.Set(c.DungeonPrefab, "m_companionRequirement", Dungeon.CompanionRequirementType.Optional);
            SceneLoader.Set(c, "m_challengeSetup", new Challenge.ChallengeSetupData { HasIntro = true, Intro = a_intro });
            SceneLoader.Set(c, "m_firstTimeSplashData", new SplashScreenUI.SplashData { FirstTimeSplashImage = "challengesplash:" + a_id, Title = new StringLink() });
        });
    }

    /// <summary>
    /// A player who has not yet played the first challenge, at the card table's attract screen
    /// (Continue, GameState_Profile, GameState_Start), starts with its button: the challenge map.
    /// The challenge set has two tiers of one challenge each, the second opened by one completion;
    /// their dungeons take no companion.
    /// </summary>
    [Fact]
    public void AnOpenChallengeChosenOnTheMapOpensTheDeckBuilderWhoseStartSetsItUpALockedOneNothing()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first" });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        Texture2D splashPicture = new Texture2D(64, 32);
        CardTableScene.Bundle("challengesplash", "first", splashPicture);
        IntroCutscene intro = SceneLoader.Add<ChallengeSplashIntro>(SceneLoader.Prefab("Intro"));
        ChallengeCard first = ChallengeCardPrefab("first", intro);
        ChallengeCard second = ChallengeCardPrefab("second", intro);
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
        CardTableScene.Content("challengesets", set);

        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.ToChallengeMap();
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        Game game = Game.Instance;
        GameState mapState = game.GetGameState<GameState_ChallengeMap>();
        UIChallengeNav nav = Object.FindObjectOfType<UIChallengeNav>();
        UISelectableGroup navGroup = nav.GetComponent<UISelectableGroup>();
        ChallengeMap map = ChallengeMap.Instance;
        DeckBuilder deckBuilder = DeckBuilder.Instance;
        UISelectableGroup modeGroup = deckBuilder.GetComponentsInChildren<UISelectableGroup>(true).First(g => g.name == "Modes");
        CompanionDeckBuilderMode companionMode = deckBuilder.GetComponentInChildren<CompanionDeckBuilderMode>(true);
        SplashScreenUI splash = Object.FindObjectOfType<SplashScreenUI>();
        UITexture splashTexture = splash.GetComponentInChildren<UITexture>(true);
        GameState setupState = game.GetGameState<GameState_ChallengeSetup>();
        EngineLoop.RunFrames(120);
        CardTableScene.AssertNoErrors();
        Assert.Same(mapState, game.ActiveGameState);
        UIChallengeNavTab[] tabs = nav.GetComponentsInChildren<UIChallengeNavTab>();
        Assert.Equal(new[] { first, second }, tabs.Select(t => t.ChallengeCardPrefab).ToArray());
        Assert.Null(Challenge.Instance);

        // The second tier is not open: its tab (D moves the hover there, Return chooses) makes
        // nothing; the first's makes its challenge and opens the deck builder.
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.D, p));
        Assert.Same(tabs[1].Selectable, selection.HoveredObject);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        Assert.Null(Challenge.Instance);
        Assert.False(deckBuilder.IsActive);
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.A, p));
        Assert.Same(tabs[0].Selectable, selection.HoveredObject);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        CardTableScene.AssertNoErrors();
        Assert.Equal("first", Challenge.Instance.Id);
        Assert.True(deckBuilder.IsActive);
        Assert.Same(modeGroup, selection.SelectedGroup);

        // Backing out of the deck builder with the nav bar's cancel button returns to the map,
        // where the challenge is chosen again, in place of the last.
        CardTableScene.PointAndClick(UI2D.Instance.PrimaryNavBar.GetComponentsInChildren<NavBarButton>().First(b => b.name == "m_cancelButton" && b.gameObject.activeInHierarchy));
        EngineLoop.RunFrames(60);
        Assert.False(deckBuilder.gameObject.activeSelf);
        Assert.Same(navGroup, selection.SelectedGroup);
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.A, p));
        Assert.Same(nav.GetComponentsInChildren<UIChallengeNavTab>()[0].Selectable, selection.HoveredObject);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(120);
        CardTableScene.AssertNoErrors();
        Assert.Equal("first", Challenge.Instance.Id);
        Assert.Equal(new Card[] { Challenge.Instance.Card }, map.ChallengeCardContainer.Cards);
        Assert.True(deckBuilder.IsActive);
        // No companion is owned: the companion deck takes none and stays hidden.
        Assert.False(companionMode.gameObject.activeSelf);

        NavBarButton start = UI2D.Instance.PrimaryNavBar.GetComponentsInChildren<NavBarButton>().First(b => b.name == "m_f3Button" && b.gameObject.activeInHierarchy);
        CardTableScene.PointAndClick(start);
        EngineLoop.RunFrames(120);
        CardTableScene.AssertNoErrors();
        Assert.Same(setupState, game.ActiveGameState);
        Assert.Equal(1, ProfileManager.Instance.Profile.ChallengeData.Single(c => c.Id == "first").TimesAttempted);

        // A first attempt plays the challenge's introduction: its splash.
        Assert.True(splash.IsVisible);
        Assert.Same(splashPicture, splashTexture.mainTexture);
        Assert.Single(setupState.GetComponentsInChildren<IntroCutscene>());
        EngineLoop.RunFrames(300);
        CardTableScene.AssertNoErrors();
        Assert.False(splash.IsVisible);
        Assert.Empty(setupState.GetComponentsInChildren<IntroCutscene>());
    }
}
