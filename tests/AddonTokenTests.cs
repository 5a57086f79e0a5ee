using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The tokens of the add-ons the player has, as GameState_Start finds them and GameState_TokenUnlock
/// activates them: an add-on's token is given once its required challenges are completed, and its
/// reward is shown face down on the reward display until the player reveals it.
/// </summary>
public class AddonTokenTests
{
    [Fact]
    public void AnAddonTokenComesOnceItsChallengesAreCompletedAndItsRewardIsRevealedOnTheDisplay()
    {
        ProfileData profile = new ProfileData();
        profile.ChallengeData.Add(new ChallengeData { Id = "first", TimesAttempted = 1, TimesCompleted = 1 });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        ChallengeCard first = CardTableScene.ChallengeCardPrefab("first");
        ChallengeCard second = CardTableScene.ChallengeCardPrefab("second");
        CardTableScene.ChallengeSet(first, second);
        EncounterCard lantern = CardTableScene.EncounterCardPrefab("lantern");
        EncounterCard rope = CardTableScene.EncounterCardPrefab("rope");
        TokenAppearance appearance = CardTableScene.TokenAppearance("gold");
        LocalStringLibrary library = AdventureScene.Prefab<LocalStringLibrary>("addon strings");
        StringLink text = new StringLink("LANTERN_REWARD");
        TokenAddon open = CardTableScene.TokenAddon("lantern_token", appearance, CardTableScene.Reward(lantern, text, library), first);
        TokenAddon locked = CardTableScene.TokenAddon("rope_token", appearance, CardTableScene.Reward(rope, text, library), second);
        CardTableScene.FreeAddonSet(open, locked);

        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        // All three conditions must hold, because the reward reaches the display only after the
        // state change, and the pending activations end later still.
        CardTableScene.RunUntil(() => Game.Instance.ActiveGameState is GameState_TokenUnlock && DeckManager.Instance.CardSetModifierContainer.Cards.Count == 1 && !TokenManager.Instance.AnyPendingActivations, 30f);
        CardSetModifierContainer display = DeckManager.Instance.CardSetModifierContainer;
        ProfileManager profileManager = ProfileManager.Instance;

        // Only "first" was completed in the profile, so only the lantern token is owned and the
        // rope reward stays out of the deck.
        Assert.Equal(new[] { "lantern_token" }, profileManager.Profile.AddonTokenOwners);
        Assert.Contains(Player.Instance.DeckCardSet.Cards, c => c.CardData.Id == "lantern");
        Assert.DoesNotContain(Player.Instance.DeckCardSet.Cards, c => c.CardData.Id == "rope");
        Card shown = display.Cards[0];
        Assert.Equal("lantern", shown.CardData.Id);
        // Flipped means the reward is still face down, waiting for the player to reveal it.
        Assert.True(shown.Flipped);
        // The shown card holds the owner's own token data instance, not an equal copy.
        Assert.Same(open.GetComponent<TokenOwner>().TokenDataCollection[0], shown.TokenData);
    }
}
