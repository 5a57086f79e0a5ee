using System;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// Builds, as the scene loader would, the objects of the game scene that the adventure tests need:
/// card prefabs in the asset library, card containers, the map with its slot prefab, and the
/// player. The start's SceneLoader gives the serialized fields left unset their empty values.
/// </summary>
internal static class AdventureScene
{
    /// <summary>
    /// A scene object: made inactive, its component added and its fields set, then loaded
    /// (Awake).
    /// </summary>
    internal static T Create<T>(string a_name, Action<T> a_setFields = null) where T : Component
    {
        T component = SceneLoader.Add<T>(SceneLoader.Root(a_name));
        if (a_setFields != null)
        {
            a_setFields(component);
        }
        SceneLoader.Load();
        return component;
    }

    /// <summary>
    /// A prefab with the component, its fields set and the rest given their empty values.
    /// </summary>
    internal static T Prefab<T>(string a_name, Action<T> a_setFields = null) where T : Component
    {
        T component = SceneLoader.Add<T>(SceneLoader.Prefab(a_name));
        if (a_setFields != null)
        {
            a_setFields(component);
        }
        SceneLoader.Load();
        return component;
    }

    /// <summary>
    /// A card prefab of kind T with the asset id a_id, in the asset manager's card library.
    /// </summary>
    internal static T CardPrefab<T>(string a_id, Action<T> a_setFields = null) where T : Card
    {
        T prefab = Prefab<T>(a_id, card =>
        {
            card.gameObject.AddComponent<MotionController>();
            card.gameObject.AddComponent<LocalStringLibrary>();
            TestEngine.Set(card, "m_cardData", new CardData { Id = a_id });
            TestEngine.Set(card, "m_assetGuid", "guid-" + a_id);
            if (a_setFields != null)
            {
                a_setFields(card);
            }
        });
        AssetManager.Instance.Cards.Add(prefab);
        return prefab;
    }

    internal static CardContainerLayout LayoutPrefab()
    {
        return Prefab<CardContainerLayout>("Layout");
    }

    internal static CardContainer Container(string a_name)
    {
        CardContainerLayout layout = LayoutPrefab();
        return Create<CardContainer>(a_name, container => TestEngine.Set(container, "m_layoutPrefab", layout));
    }

    /// <summary>
    /// The map: its selectable group, its path finder, a slot prefab (a selectable card container
    /// with a path node) and the player's counter, made as a new dungeon starts
    /// (with the player and the profile).
    /// </summary>
    internal static Map Map()
    {
        CardContainerLayout layout = LayoutPrefab();
        MapLayoutSlot slotPrefab = Prefab<MapLayoutSlot>("MapLayoutSlot", slot =>
        {
            slot.gameObject.AddComponent<UISelectable>();
            slot.gameObject.AddComponent<SimplePathNode>();
            TestEngine.Set(slot, "m_layoutPrefab", layout);
        });

        GameObject mapObject = SceneLoader.Root("Map");
        SceneLoader.Add<UISelectableGroup>(mapObject);
        Map map = SceneLoader.Add<Map>(mapObject);
        SceneLoader.Set(map, "m_pathfinder", new SimplePathFinder());
        SceneLoader.Set(map, "m_layoutLocation", mapObject.transform);
        SceneLoader.Set(map, "m_mapLayoutSlotPrefab", slotPrefab);
        SceneLoader.Set(map, "m_playerCounterPrefab", Prefab<PlayerCounter>("PlayerCounter"));
        SceneLoader.Set(map, "m_playerCounterStartPos", SceneLoader.Child(mapObject, "CounterStart").transform);
        SceneLoader.Load();

        // The counter the map makes for the player (of the first profile) as a new dungeon starts.
        if (ProfileManager.Instance == null)
        {
            Create<ProfileManager>("ProfileManager").SetPlayerProfile(0);
        }
        if (global::Player.Instance == null)
        {
            Player();
        }
        map.Reset();
        return map;
    }

    internal static Player Player()
    {
        return Create<Player>("Player");
    }

    /// <summary>
    /// A spice prefab in the asset manager's spice library.
    /// </summary>
    internal static Spice SpicePrefab(string a_id, Spice.ActivationTriggerType a_trigger, bool a_blocksPlayer, bool a_repeatable)
    {
        Spice prefab = Prefab<Spice>(a_id, spice =>
        {
            TestEngine.Set(spice, "m_id", a_id);
            TestEngine.Set(spice, "m_assetGuid", "guid-" + a_id);
            TestEngine.Set(spice, "m_activationTrigger", a_trigger);
            TestEngine.Set(spice, "m_blocksPlayer", a_blocksPlayer);
            TestEngine.Set(spice, "m_repeatable", a_repeatable);
        });
        AssetManager.Instance.Spices.Add(prefab);
        return prefab;
    }
}
