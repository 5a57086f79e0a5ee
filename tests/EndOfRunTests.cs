using System.IO;
using System.Linq;
using Fentera.Data;
using InControl;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The end of a run as GameState_Post plays it, after a forfeit through the pause screen: the run
/// is scored into the profile and shown on the scoreboard, the tokens waiting are activated, the
/// profile file keeps the run ended, the platform's leaderboard its score, and a restart takes the
/// companion picked on the scoreboard.
/// </summary>
public class EndOfRunTests
{
    /// <summary>
    /// The game's content that the run needs: the scored challenge, and two add-ons' tokens: one
    /// whose reward is the two companions, and one found when the run is taken up again and again
    /// when it ends.
    /// </summary>
    private static void Content()
    {
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first", true));
        TokenAppearance appearance = CardTableScene.TokenAppearance("gold");
        Token.Data companions = CardTableScene.Reward(CardTableScene.CompanionCardPrefab("hound", CompanionType.Ariadne), new StringLink(), null);
        companions.Rewards.Add.AddRange(CardTableScene.Reward(CardTableScene.CompanionCardPrefab("falcon", CompanionType.Colbjorn), new StringLink(), null).Rewards.Add);
        EncounterCard lantern = CardTableScene.EncounterCardPrefab("lantern");
        CardTableScene.FreeAddonSet(CardTableScene.TokenAddon("kennel_token", appearance, companions), CardTableScene.TokenAddon("lantern_token", appearance, CardTableScene.Reward(lantern, new StringLink(), null)));
    }

    [Fact]
    public void AForfeitedRunIsScoredOnTheScoreboardAndARestartTakesTheCompanionPickedThere()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 1 });
        SaveData run = CardTableScene.SavedRun(profile);
        run.PlayerData.RunScore.ChallengeCard = "first";
        run.PlayerData.RunScore.Entries.Add(new ScoreData.Entry { Category = ScoreCategoryEnum.CompletedAdventureCards, Id = "chest", Value = 40 });
        // The player's deck holds two companions, the reward of an add-on's token owned.
        profile.TokenOwners.Add("kennel_token");
        profile.AddonTokenOwners.Add("kennel_token");
        profile.DeckCardSetData.CardData.Add(new CompanionCardData { Id = "hound" });
        profile.DeckCardSetData.CardData.Add(new CompanionCardData { Id = "falcon" });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        Content();
        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.RunUntil(CardTableScene.OnTheMap, 30f);
        ProfileManager profileManager = ProfileManager.Instance;

        // The player forfeits from the pause menu: Pause, Down to Forfeit (the first Down hovers
        // Resume), Return, and Return on the prompt's first option.
        CardTableScene.RunUntil(() => !MenuManager.Instance.IsTransitioning);
        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.P, p));
        CardTableScene.RunUntil(() => !MenuManager.Instance.IsTransitioning);
        for (int i = 0; i < 4; i++)
        {
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        }
        Assert.Equal("Forfeit", UICamera.hoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        CardTableScene.RunUntil(() => MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Dialogue) != null && !MenuManager.Instance.IsTransitioning);
        Assert.Same(MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Dialogue), UICamera.hoveredObject.transform.GetComponentInParent<Dialogue>());
        Assert.Equal("Forfeit", UICamera.hoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        UIScoreDisplay scoreboard = MenuManager.Instance.ScoreMenu.GetComponentInChildren<UIScoreDisplay>(true);
        CardTableScene.RunUntil(() => MenuManager.Instance.CurrentMenu(MenuManager.StackPriority.Primary) == MenuManager.Instance.ScoreMenu, 30f);

        Assert.Null(profileManager.Profile.SaveData);
        Assert.Equal(40, ScoreUtils.CalculateTotal(Assert.Single(profileManager.Profile.ScoreHistory)));
        Assert.Equal(40, ScoreUtils.CalculateTotal(Assert.Single(profileManager.Profile.HighScores)));
        Assert.Equal(new[] { "kennel_token", "lantern_token" }, profileManager.Profile.AddonTokenOwners);
        Assert.Equal("lantern", Assert.Single(DeckManager.Instance.CardSetModifierContainer.Cards).CardData.Id);

        // The board counts the score up, then takes the selection. The player steps the
        // companion on twice (its button, the third, Down from the first), to the second of the
        // deck, and restarts (Up).
        UISelectable[] buttons = scoreboard.GetComponentsInChildren<UISelectable>();
        CardTableScene.RunUntil(() => UISelectionManager.GetSelection(SelectionCategory.Main).SelectedGroup == buttons[0].Group);
        Assert.Equal("40", scoreboard.GetComponentsInChildren<UILabel>()[0].text);
        RunScene.Choose(buttons[2], Key.S, Key.S, Key.S);
        RunScene.Choose(buttons[2]);
        Assert.Equal("falcon", scoreboard.CurrentCompanion.CardData.Id);
        RunScene.Choose(buttons[1], Key.W);
        // The table is swept: the cards orbiting the sweep pass through its trigger (the engine's
        // physics, which the stand-in has not), and the run starts again.
        CardTableDiscard sweep = UnityEngine.Object.FindObjectOfType<CardTableDiscard>();
        CardContainer orbit = sweep.GetComponentsInChildren<CardParticleContainerController>()[0].Container;
        CardTableScene.RunUntil(() =>
        {
            foreach (Card card in orbit.Cards.ToArray())
            {
                sweep.gameObject.SendMessage("OnTriggerEnter", card.GetComponentInChildren<Collider>(), SendMessageOptions.DontRequireReceiver);
            }
            return Challenge.Instance.PlayerDeckData.CompanionCardData.Count > 0;
        }, 30f);
        Assert.Equal("falcon", Assert.Single(Challenge.Instance.PlayerDeckData.CompanionCardData).Id);

        // The next session finds the run ended and scored in the profile file.
        Fentera.Platform.IPlatform platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
        CardTableScene.RunUntil(() => !platform.PerformingAsyncIO);
        CardTableScene.NextSession();
        Content();
        CardTableScene.Boot();
        profileManager = ProfileManager.Instance;
        Assert.Null(profileManager.Profile.SaveData);
        Assert.Equal(40, ScoreUtils.CalculateTotal(Assert.Single(profileManager.Profile.ScoreHistory)));

        // The platform keeps the run's score on its leaderboard, the challenge's and the
        // companion's number (none: 0).
        JObject stats = JObject.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "SteamLocalStats.json")));
        JToken board = stats["Leaderboards"].Single(b => (string)b["Name"] == "first_0");
        Assert.Equal(40, (int)Assert.Single(board["Entries"])["Score"]);
    }
}
