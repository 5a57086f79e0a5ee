using UnityEngine;
using Xunit;

/// <summary>
/// Card links as tasks and decks keep them: to a card prefab through the asset manager's card
/// library, or to a card on the table by its instance.
/// </summary>
public class AssetLinkTests
{
    [Fact]
    public void CardLinksResolveSpawnedCardsByInstanceAndPrefabsThroughTheLibrary()
    {
        CardFixture.Setup();
        UtilityCard torch = CardFixture.Prefab<UtilityCard>("torch");
        CardContainer hand = CardFixture.Container("Hand", Vector3.zero);
        Card spawned = Card.Create(torch, hand);
        CardLink toPrefab = new CardLink(torch);
        CardLink toSpawned = new CardLink(spawned);

        Assert.Same(torch, toPrefab.Resolve());
        Assert.Same(spawned, toSpawned.Resolve());
        Assert.Equal(new CardLink(spawned), toSpawned);
        Assert.NotEqual(toPrefab, toSpawned);
        // A guid the library does not know falls back to the id.
        Assert.Same(torch, new CardLink { m_id = "torch", m_assetGuid = "stale" }.Resolve());

        Object.Destroy(spawned.gameObject);
        EngineLoop.RunFrame();
        // A link to a card that is gone does not fall back to its prefab.
        Assert.Null(toSpawned.Resolve());
        Assert.Empty(CardFixture.Errors);
    }

    [Fact]
    public void TheFirstCardLoadedUnderAnIdKeepsItAndTheDuplicateIsReported()
    {
        CardFixture.Setup();
        UtilityCard first = CardFixture.Prefab<UtilityCard>("torch");
        UtilityCard duplicate = CardFixture.Prefab<UtilityCard>("torch");

        Assert.Same(first, AssetManager.Instance.Cards.GetById("torch"));
        Assert.Same(first, new CardLink(duplicate).Resolve());
        Assert.Equal(2, CardFixture.Errors.Count);
    }
}
