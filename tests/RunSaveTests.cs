using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// A run in progress as the profile file keeps it: GameState_Start puts it back on the table (the
/// player, the companion, the tokens in the bowl) and the map, focused again after the player's
/// step, saves it again.
/// </summary>
public class RunSaveTests
{
    private static EncounterCard EncounterWithToken(string a_id, TokenAppearance a_appearance)
    {
        return CardTableScene.EncounterCardPrefab(a_id, card =>
        {
            TokenOwner owner = card.gameObject.AddComponent<TokenOwner>();
            owner.AppearancePrefab = a_appearance;
            TestEngine.Set(card, "m_tokenOwner", owner);
        });
    }

    /// <summary>
    /// The game's content that the run needs: the companion, the challenge, the path's card, the
    /// encounters with their tokens; returns the ambush.
    /// </summary>
    private static EncounterCard Content()
    {
        CardTableScene.CompanionCardPrefab("hound", CompanionType.Ariadne);
        CardTableScene.EncounterCardPrefab("path");
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first"));
        TokenAppearance appearance = CardTableScene.TokenAppearance("gold");
        EncounterWithToken("chest", appearance);
        return EncounterWithToken("ambush", appearance);
    }

    [Fact]
    public void ARunSavedAndResumedThroughGameStateStartKeepsTheTokensInItsBowl()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 1 });
        SaveData run = CardTableScene.SavedRun(profile);
        run.PlayerData.Gold = 7;
        run.CompanionCardData = new CompanionCardData { Id = "hound", DisabledSteps = 3 };
        run.PlayerData.TokenOwnerData.Add(new TokenOwnerData { Id = "ambush", TokenInstanceData = new TokenInstanceData { BowlIndex = 3 } });
        run.PlayerData.TokenOwnerData.Add(new TokenOwnerData { Id = "chest", TokenInstanceData = new TokenInstanceData { BowlIndex = 1 } });
        run.ChallengeSaveData.DungeonData.DungeonLevelData[0].MapLayoutData.SlotData[1].CardData.Add(new EncounterCardData { Id = "path" });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        EncounterCard ambush = Content();
        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        CardTableScene.RunUntil(CardTableScene.OnTheMap, 30f);
        ProfileManager profileManager = ProfileManager.Instance;

        Assert.Equal(7, Player.Instance.Gold.Get());
        Assert.Equal(3, ((CompanionCardData)Player.Instance.CompanionCard.CardData).DisabledSteps);
        Assert.Equal(new[] { "ambush", "chest" }, TokenManager.Instance.Pending.Select(t => t.Owner.Id));
        Assert.Equal(new[] { 3, 1 }, TokenManager.Instance.Pending.Select(t => t.BoneIndex));
        Assert.True(TokenOwner.IsInPlay(ambush.TokenOwner, profileManager.Profile));

        // The player steps to the path's slot beside him (the first key shows the hover on it);
        // back on the map, the run is saved there with its bowl, and the next session reads it so.
        MapLayoutSlot path = Map.Instance.MapLayout.GetSlot(1, 0);
        CardTableScene.RunUntil(() => path.Selectable.IsValid);
        RunScene.Choose(path.Selectable, InControl.Key.D);
        CardTableScene.RunUntil(() => Map.Instance.PlayerCounter.CurrentSlot == path && !UISelectionManager.GetSelection(SelectionCategory.Main).IsBlocked, 30f);
        Fentera.Platform.IPlatform platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
        CardTableScene.RunUntil(() => !platform.PerformingAsyncIO);
        CardTableScene.NextSession();
        Content();
        CardTableScene.Boot();
        profileManager = ProfileManager.Instance;
        List<TokenOwnerData> bowl = profileManager.Profile.SaveData.PlayerData.TokenOwnerData;
        Assert.Equal(new[] { "ambush", "chest" }, bowl.Select(t => t.Id));
        Assert.Equal(new[] { 3, 1 }, bowl.Select(t => t.TokenInstanceData.BowlIndex));
        Assert.Equal(3, Assert.IsType<CompanionCardData>(profileManager.Profile.SaveData.CompanionCardData).DisabledSteps);
        Assert.Equal(1, profileManager.Profile.SaveData.MapData.CurrentSlotIndex);
    }
}
