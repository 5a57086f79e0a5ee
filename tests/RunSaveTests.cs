using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// A run in progress as the profile file keeps it: GameState_Start puts it back on the table and
/// GameState_Map, back on the map, saves it again.
/// </summary>
public class RunSaveTests
{
    /// <summary>
    /// A level of two slots, the player on the first.
    /// </summary>
    private static MapLayoutData Level()
    {
        return new MapLayoutData
        {
            GridWidth = 2,
            GridHeight = 1,
            SlotData = new[]
            {
                new MapSlotData { X = 0, Y = 0, AllowedCategories = MapLayoutSlot.Category.Encounter },
                new MapSlotData { X = 1, Y = 0, AllowedCategories = MapLayoutSlot.Category.Transition },
            },
        };
    }

    private static EncounterCard EncounterWithToken(string a_id, TokenAppearance a_appearance)
    {
        return CardTableScene.EncounterCardPrefab(a_id, card =>
        {
            TokenOwner owner = card.gameObject.AddComponent<TokenOwner>();
            owner.AppearancePrefab = a_appearance;
            TestEngine.Set(card, "m_tokenOwner", owner);
        });
    }

    [Fact]
    public void ARunSavedAndResumedThroughGameStateStartKeepsTheTokensInItsBowl()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 1 });
        SaveData run = new SaveData
        {
            ChallengeCardData = new CardData { Id = "first" },
            ChallengeSaveData = new ChallengeSaveData
            {
                ChallengeSet = "ChallengeSet_Game",
                DungeonData = new DungeonData(),
                AdventuresTrackingData = new AdventuresTrackingData(),
                ShopData = new ShopData(),
            },
            MapData = new MapData { ExitSlotIndex = 1 },
        };
        run.ChallengeSaveData.DungeonData.DungeonLevelData.Add(new DungeonLevelData { MapLayoutData = Level() });
        run.PlayerData.Gold = 7;
        run.PlayerData.TokenOwnerData.Add(new TokenOwnerData { Id = "ambush", TokenInstanceData = new TokenInstanceData { BowlIndex = 3 } });
        run.PlayerData.TokenOwnerData.Add(new TokenOwnerData { Id = "chest", TokenInstanceData = new TokenInstanceData { BowlIndex = 1 } });
        profile.SaveData = run;
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        ProfileManager profileManager = CardTableScene.Globals();
        CardTableScene.Table();

        Dungeon dungeon = AdventureScene.Prefab<Dungeon>("Dungeon");
        Challenge challenge = AdventureScene.Prefab<Challenge>("Challenge first", c =>
        {
            TestEngine.Set(c, "m_data", new ChallengeData { Id = "first" });
            TestEngine.Set(c, "m_dungeonPrefab", dungeon);
        });
        ChallengeCard first = AdventureScene.CardPrefab<ChallengeCard>("first", c => TestEngine.Set(c, "m_challengePrefab", challenge));
        CardTableScene.ChallengeSet(first);
        TokenAppearance appearance = CardTableScene.TokenAppearance("gold");
        EncounterCard ambush = EncounterWithToken("ambush", appearance);
        EncounterCard chest = EncounterWithToken("chest", appearance);
        EncounterWithToken("campfire", appearance);

        CardTableScene.Game(typeof(GameState_Start), typeof(GameState_Map));
        CardTableScene.RunUntil(() => Game.Instance.ActiveGameState is GameState_Map && profileManager.Profile.SaveData != run, 30f);

        Assert.Equal(7, Player.Instance.Gold.Get());
        Assert.Equal(new[] { "ambush", "chest" }, TokenManager.Instance.Pending.Select(t => t.Owner.Id));
        Assert.Equal(new[] { 3, 1 }, TokenManager.Instance.Pending.Select(t => t.BoneIndex));
        Assert.True(TokenOwner.IsInPlay(ambush.TokenOwner, profileManager.Profile));

        // Back on the map, the run is saved with its bowl, and the next session reads it so.
        Fentera.Platform.IPlatform platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
        CardTableScene.RunUntil(() => !platform.PerformingAsyncIO);
        CardTableScene.NextSession();
        profileManager = CardTableScene.Globals();
        List<TokenOwnerData> bowl = profileManager.Profile.SaveData.PlayerData.TokenOwnerData;
        Assert.Equal(new[] { "ambush", "chest" }, bowl.Select(t => t.Id));
        Assert.Equal(new[] { 3, 1 }, bowl.Select(t => t.TokenInstanceData.BowlIndex));
    }
}
