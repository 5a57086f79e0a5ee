using System;
using System.Collections.Generic;
using System.Linq;
using Fentera.Data;
using UnityEngine;

/// <summary>
/// The card table's scene as the adventure tests need it, built as the scene loader would: the
/// menus and the interface (the primary nav bar), the table's camera and its views, the dealer, the
/// voice and the music, the profile and the player, the card and asset managers. Art and content
/// are missing: a model is bare, a view is an empty object. Made after Fresh, loaded by Load.
/// </summary>
internal static class TableScene
{
    public static MenuManager Menus;
    public static UI2D Interface2D;
    public static UISelectableGroup NavGroup;

    /// <summary>
    /// A fresh engine, selection and card table, with the profile of the first slot.
    /// </summary>
    public static void Fresh()
    {
        CardFixture.Fresh();
        UISelection.StaticReset();
        Encounter.EncounterStack.Clear();
        CardFixture.Manager();
        SceneLoader.Add<AssetManager>(SceneLoader.Root("AssetManager"));
        SceneLoader.Add<ModManager>(SceneLoader.Root("ModManager"));
        SceneLoader.Add<ProfileManager>(SceneLoader.Root("ProfileManager"));
        SceneLoader.Load();
        ProfileManager.Instance.SetPlayerProfile(0);

        // The card manager's high score traits: a blank trait of the asset library.
        Trait trait = SceneLoader.Add<Trait>(SceneLoader.Prefab("HighScoreTrait"));
        SceneLoader.Set(trait, "m_assetGuid", "HighScoreTrait-guid");
        AssetManager.Instance.Traits.Add(trait);
        TraitLink traitLink = new TraitLink();
        traitLink.Set(trait);
        SceneLoader.Set(CardManager.Instance, "m_highScoreCardTrait", new Card.CardTrait { TraitLink = traitLink });
        SceneLoader.Set(CardManager.Instance, "m_highScoreShortCardTrait", new Card.CardTrait { TraitLink = traitLink });
        // The dealer's mark on the cards it deals.
        CardMark dealerMark = (CardMark)ScriptableObject.CreateInstance(typeof(CardMark));
        dealerMark.name = "DealerMark";
        SceneLoader.Set(dealerMark, "m_id", "DealerMark");
        SceneLoader.Set(dealerMark, "m_assetGuid", "DealerMark-guid");
        AssetManager.Instance.CardMarks.Add(dealerMark);
        SceneLoader.Set(CardManager.Instance, "m_dealerCardMark", dealerMark);
        EngineLoop.RunFrame();
    }

    /// <summary>
    /// Fails with what the project logged as errors since Fresh.
    /// </summary>
    public static void AssertNoErrors()
    {
        Xunit.Assert.True(CardFixture.Errors.Count == 0, string.Join("\n", CardFixture.Errors));
    }

    /// <summary>
    /// A menu of the Primary stack under the menu manager.
    /// </summary>
    public static Menu Menu(string a_name)
    {
        Menu menu = SceneLoader.Add<Menu>(Menus.gameObject, a_name);
        SceneLoader.Add<Transition>(menu.gameObject, "Fade");
        return menu;
    }

    /// <summary>
    /// The interface: the menu manager with the menus named (fields of MenuManager), the UI manager,
    /// the 3D interface's camera and fade, and the 2D interface with its primary nav bar.
    /// </summary>
    public static void Interface(params string[] a_menuFields)
    {
        Menus = SceneLoader.Add<MenuManager>(SceneLoader.Root("MenuManager"));
        foreach (string field in a_menuFields)
        {
            SceneLoader.Set(Menus, field, Menu(field));
        }

        UIManager ui = SceneLoader.Add<UIManager>(SceneLoader.Root("UIManager"));
        SceneLoader.Set(ui, "m_uiEffects", SceneLoader.Add<EffectSet>(ui.gameObject, "Effects"));
        SceneLoader.Set(ui, "m_dummyModelPrefab", SceneLoader.Add<Model>(SceneLoader.Prefab("DummyModel")));

        GameObject ui3DObject = SceneLoader.Root("UI3D");
        UI3D ui3D = SceneLoader.Add<UI3D>(ui3DObject);
        GameObject cameraObject = SceneLoader.Child(SceneLoader.Child(ui3DObject, "CameraRig"), "Camera");
        SceneLoader.Add<Camera>(cameraObject);
        SceneLoader.Set(ui3D, "m_uiCamera", SceneLoader.Add<UICamera>(cameraObject));
        TransitionCounter blackFade = SceneLoader.Add<TransitionCounter>(ui3DObject, "BlackFade");
        SceneLoader.Set(blackFade, "m_transition", SceneLoader.Add<Transition>(blackFade.gameObject));
        SceneLoader.Set(ui3D, "m_blackFade", blackFade);

        GameObject ui2DObject = SceneLoader.Root("UI2D");
        UI2D ui2D = SceneLoader.Add<UI2D>(ui2DObject);
        Interface2D = ui2D;
        SelectionNavBar bar = SceneLoader.Add<SelectionNavBar>(ui2DObject, "PrimaryNavBar");
        UILabel title = SceneLoader.Add<UILabel>(bar.gameObject, "Title");
        SceneLoader.Add<UILocalize>(title.gameObject);
        SceneLoader.Set(bar, "m_title", title);
        SceneLoader.Set(bar, "m_transition", SceneLoader.Add<Transition>(bar.gameObject, "Fade"));
        SceneLoader.Set(bar, "m_controllerControlSet", NavControlSet(bar.gameObject, "Controller"));
        SceneLoader.Set(bar, "m_kmControlSet", NavControlSet(bar.gameObject, "KeyboardMouse"));
        SceneLoader.Set(ui2D, "m_primaryNavBar", bar);
    }

    /// <summary>
    /// A control set of a nav bar, with its select, cancel, F2 and F3 buttons.
    /// </summary>
    internal static SelectionNavBar.ControlSet NavControlSet(GameObject a_bar, string a_name)
    {
        SelectionNavBar.ControlSet set = SceneLoader.Add<SelectionNavBar.ControlSet>(a_bar, a_name);
        foreach (string button in new[] { "m_selectButton", "m_cancelButton", "m_f2Button", "m_f3Button" })
        {
            NavBarButton control = SceneLoader.Add<NavBarButton>(set.gameObject, button);
            SceneLoader.Add<UISelectable>(control.gameObject);
            SceneLoader.Set(set, button, control);
        }
        return set;
    }

    /// <summary>
    /// The table's camera with a view for each field named (fields of CardCamera) and its start
    /// view.
    /// </summary>
    public static CardCamera Cameras(params string[] a_viewFields)
    {
        CardCamera cardCamera = SceneLoader.Add<CardCamera>(SceneLoader.Root("CardCamera"));
        SceneLoader.Set(cardCamera, "m_startCamera", SceneLoader.Add<FixedCamera>(cardCamera.gameObject, "m_startCamera"));
        foreach (string field in a_viewFields)
        {
            SceneLoader.Set(cardCamera, field, SceneLoader.Add<FixedCamera>(cardCamera.gameObject, field));
        }
        return cardCamera;
    }

    /// <summary>
    /// The dealer (a bare model with its animator, whose controller has the clips named), the voice
    /// and the music.
    /// </summary>
    public static Dealer TableCast(params string[] a_dealerClips)
    {
        GameObject dealerObject = SceneLoader.Root("Dealer");
        Dealer dealer = SceneLoader.Add<Dealer>(dealerObject);
        Model model = SceneLoader.Add<Model>(dealerObject, "Model");
        Animator animator = SceneLoader.Add<Animator>(model.gameObject);
        animator.runtimeAnimatorController = Controller(a_dealerClips);
        SceneLoader.Set(model, "m_animator", animator);
        SceneLoader.Set(dealer, "m_model", model);
        SceneLoader.Set(dealer, "m_twitchDiscoBallModelOff", SceneLoader.Child(dealerObject, "DiscoBallOff").transform);
        SceneLoader.Add<Voice>(SceneLoader.Root("Voice"));
        MusicManager music = SceneLoader.Add<MusicManager>(SceneLoader.Root("MusicManager"));
        SoundGroup[] channels = new SoundGroup[2];
        for (int i = 0; i < channels.Length; i++)
        {
            channels[i] = SceneLoader.Add<SoundGroup>(music.gameObject, "Channel" + i);
            SceneLoader.Set(channels[i], "m_instances", new[] { SceneLoader.Add<AudioSource>(channels[i].gameObject) });
        }
        SceneLoader.Set(music, "m_channels", channels);
        return dealer;
    }

    /// <summary>
    /// An animator controller with a clip of half a second for each state named.
    /// </summary>
    public static RuntimeAnimatorController Controller(params string[] a_clips)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        controller.animationClips = a_clips.Select(c => new AnimationClip { name = c, length = 0.5f }).ToArray();
        return controller;
    }

    /// <summary>
    /// A card container on its own object, with a layout.
    /// </summary>
    public static CardContainer Container(GameObject a_parent, string a_name)
    {
        CardContainerLayout layout = SceneLoader.Add<CardContainerLayout>(SceneLoader.Prefab(a_name + "Layout"));
        CardContainer container = SceneLoader.Add<CardContainer>(a_parent, a_name);
        SceneLoader.Set(container, "m_layoutPrefab", layout);
        return container;
    }

    /// <summary>
    /// The deck manager with a container of its own for each of its containers, a stat hand and a
    /// companion hand, under one root.
    /// </summary>
    public static DeckManager Decks()
    {
        GameObject root = SceneLoader.Root("Decks");
        DeckManager decks = SceneLoader.Add<DeckManager>(root);
        foreach (System.Reflection.FieldInfo field in typeof(DeckManager).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(CardContainer))
            {
                SceneLoader.Set(decks, field.Name, Container(root, field.Name));
            }
        }
        StatHand statHand = SceneLoader.Add<StatHand>(root, "StatHand");
        SceneLoader.Set(statHand, "m_container", Container(statHand.gameObject, "Cards"));
        SceneLoader.Set(statHand, "m_hiddenContainer", Container(statHand.gameObject, "Hidden"));
        SceneLoader.Set(decks, "m_statHand", statHand);
        CompanionHand companionHand = SceneLoader.Add<CompanionHand>(root, "CompanionHand");
        SceneLoader.Set(companionHand, "m_container", Container(companionHand.gameObject, "Cards"));
        SceneLoader.Set(companionHand, "m_hiddenContainer", Container(companionHand.gameObject, "Hidden"));
        SceneLoader.Set(decks, "m_playerCompanionHand", companionHand);
        return decks;
    }

    /// <summary>
    /// The event manager with a child for each kind of event the game raises and the agents it
    /// hands out, one of each kind.
    /// </summary>
    public static Fentera.EventManager Events()
    {
        GameObject root = SceneLoader.Root("EventManager");
        foreach (Type type in typeof(Fentera.Event).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Fentera.Event)) && !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            SceneLoader.Add(SceneLoader.Child(root, type.Name), type);
        }
        foreach (Type type in typeof(ValueTypeAgent).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ValueTypeAgent)) && !t.IsAbstract && !t.IsGenericTypeDefinition))
        {
            SceneLoader.Add(root, type);
        }
        return SceneLoader.Add<Fentera.EventManager>(root);
    }
}
