using System.Collections.Generic;
using Fentera.Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The decks a challenge is played with, built from the player's cards: recommended when the player
/// asks for it, brought up to date when the challenge starts.
/// </summary>
public class DeckGeneratorTests
{
    private static Challenge ChallengePrefab()
    {
        return EngineLoop.CreatePrefab("Challenge").AddComponent<Challenge>();
    }

    private static Dungeon DungeonPrefab(int a_encounterCards, params Dungeon.CardRarityRule[] a_rules)
    {
        Dungeon dungeon = EngineLoop.CreatePrefab("Dungeon").AddComponent<Dungeon>();
        TestEngine.Set(dungeon, "m_encounterCardCount", a_encounterCards);
        TestEngine.Set(dungeon, "m_equipmentCardCount", 0);
        TestEngine.Set(dungeon, "m_loadoutCardCount", 0);
        TestEngine.Set(dungeon, "m_companionRequirement", Dungeon.CompanionRequirementType.None);
        TestEngine.Set(dungeon, "m_rarityRules", a_rules);
        return dungeon;
    }

    /// <summary>
    /// Encounter cards are Common unless a rarity is given.
    /// </summary>
    private static EncounterCard Encounter(string a_id, CardRarity a_rarity = CardRarity.Common)
    {
        return CardFixture.Prefab<EncounterCard>(a_id, c => TestEngine.Set(c, "m_rarity", a_rarity));
    }

    private static List<string> Ids(List<CardData> a_deck)
    {
        return a_deck.ConvertAll(d => d.Id);
    }

    [Fact]
    public void RecommendedDeckTakesTheRecommendedThenUnseenThenOtherCardsWithinTheRarityRules()
    {
        CardFixture.Setup();
        CardFixture.Profile();
        Player player = CardFixture.Player(10f);
        player.Init();
        EncounterCard goblin = Encounter("goblin");
        EncounterCard bridge = Encounter("bridge");
        EncounterCard shrine = Encounter("shrine", CardRarity.Platinum);
        EncounterCard crypt = Encounter("crypt");
        EncounterCard well = Encounter("well", CardRarity.Platinum);
        foreach (Card prefab in new Card[] { goblin, bridge, shrine, crypt, well })
        {
            player.DeckCardSet.AddCard(prefab, true);
        }
        ProfileData profile = ProfileManager.Instance.Profile;
        // "crypt" and "well" stay unseen.
        profile.SeenCards.AddRange(new[] { "goblin", "bridge", "shrine" });
        Challenge challenge = ChallengePrefab();
        TestEngine.Set(challenge.RecommendedDeckConfig, "m_recommendedCardLinks", new List<CardLink> { new CardLink(crypt) });
        TestEngine.Set(challenge.RecommendedDeckConfig, "m_deprecatedCardLinks", new List<CardLink> { new CardLink(goblin) });
        TestEngine.Set(challenge.RecommendedDeckConfig, "m_newCardQuota", 1);
        // A deck of 4 encounter cards with at most one Platinum card. Crypt comes first as
        // recommended. Well is the one unseen card (quota 1) and uses the Platinum allowance.
        // Bridge comes next. Goblin is deprecated and shrine would be a second Platinum, so the
        // deck stays at three.
        Dungeon dungeon = DungeonPrefab(4, new Dungeon.CardRarityRule { Type = Dungeon.DeckType.Encounter, Rarity = CardRarity.Platinum, Requirement = Dungeon.RarityType.Limited, Limit = 1 });
        PlayerDeckData decks = new PlayerDeckData();

        PlayerDeckUtils.RecommendDeck(profile, decks, challenge, dungeon, player.DeckCardSet.Cards, player.LoadoutCardSet.Cards);

        Assert.Equal(new List<string> { "crypt", "well", "bridge" }, Ids(decks.EncounterCardData));
        Assert.True(decks.AutoEncounter);
        Assert.False(decks.AutoEquipment);
        // Crypt is the fourth card held, and the deck entry carries that instance's id.
        Assert.Equal(player.DeckCardSet.Cards[3].CardData.InstanceId, decks.EncounterCardData[0].InstanceId);
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void StartingAChallengeDropsDeckEntriesThePlayerNoLongerHoldsAndRefreshesTheRest()
    {
        CardFixture.Setup();
        CardFixture.Profile();
        Player player = CardFixture.Player(10f);
        player.Init();
        EncounterCard crypt = Encounter("crypt");
        player.DeckCardSet.AddCard(crypt, true);
        // Two copies of the same prefab become separate instances with separate instance ids.
        player.DeckCardSet.AddCard(crypt, true);
        Card held = player.DeckCardSet.Cards[0];
        Card sold = player.DeckCardSet.Cards[1];
        ChallengeData data = new ChallengeData();
        CardData heldEntry = new CardData(held.CardData);
        // The entry's override rarity must survive the refresh.
        heldEntry.OverrideRarity = (int)CardRarity.Platinum;
        data.PlayerDeckData.EncounterCardData.Add(heldEntry);
        // Both entries are copied before the second card is removed, so the deck names a card the
        // player no longer holds.
        data.PlayerDeckData.EncounterCardData.Add(new CardData(sold.CardData));
        player.DeckCardSet.RemoveCard(sold);
        // The score changes after the entry was copied. The refreshed entry must take 40 from the
        // held card.
        held.CardData.ScoreValue = 40;

        Challenge.InitDecks(ChallengePrefab(), data);

        List<CardData> deck = data.PlayerDeckData.EncounterCardData;
        Assert.Single(deck);
        Assert.Equal(held.CardData.InstanceId, deck[0].InstanceId);
        Assert.Equal(40, deck[0].ScoreValue);
        Assert.Equal((int)CardRarity.Platinum, deck[0].OverrideRarity);
        Assert.Empty(CardFixture.Errors);
    }
}
