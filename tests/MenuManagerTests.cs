using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;

/// <summary>
/// The menu manager with menus as the UI scene holds them: menus under the manager, each with a fading
/// Transition of its own (the default 0.25 s), loaded by the engine's loader and run by the frame loop.
/// </summary>
public class MenuManagerTests
{
    /// <summary>
    /// Resets UISelection's static state left over from earlier tests.
    /// </summary>
    private static MenuManager NewMenuManager()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        return SceneLoader.Add<MenuManager>(SceneLoader.Root("MenuManager"));
    }

    private static Menu AddMenu(MenuManager a_manager, string a_name, MenuManager.StackPriority a_priority = MenuManager.StackPriority.Primary)
    {
        Menu menu = SceneLoader.Add<Menu>(a_manager.gameObject, a_name);
        SceneLoader.Set(menu, "m_priority", a_priority);
        // Each menu shows through a child "Fade" Transition, whose UIPanel alpha the tests read.
        SceneLoader.Add<UIPanel>(SceneLoader.Add<Transition>(menu.gameObject, "Fade").gameObject);
        return menu;
    }

    /// <summary>A Transition outside the menus (a backdrop several menus show).</summary>
    private static Transition AddBackdrop(MenuManager a_manager)
    {
        Transition backdrop = SceneLoader.Add<Transition>(a_manager.gameObject, "Backdrop");
        SceneLoader.Add<UIPanel>(backdrop.gameObject);
        return backdrop;
    }

    private static float Alpha(Menu a_menu)
    {
        // Inactive children are included, so the alpha can be read while the menu is hidden.
        return a_menu.GetComponentInChildren<UIPanel>(true).alpha;
    }

    [Fact]
    public void PushShowsTheMenuThroughItsTransitionAndRefusesChangesUntilItEnds()
    {
        MenuManager manager = NewMenuManager();
        Menu first = AddMenu(manager, "First");
        Menu second = AddMenu(manager, "Second");
        SceneLoader.Load();
        EngineLoop.RunFrame();
        // After loading, menus stay hidden until pushed.
        Assert.False(first.gameObject.activeSelf);

        List<bool> completed = new List<bool>();
        // The flag is true when a show completes and false when a hide completes.
        first.OnTransitionsComplete = (m, showing) => completed.Add(showing);

        Assert.True(manager.Push(first));
        Assert.True(first.gameObject.activeSelf);
        Assert.True(manager.IsTransitioning);
        // Both calls are refused while a transition runs, and neither changes the stack.
        Assert.False(manager.Push(second));
        Assert.False(manager.Pop());

        EngineLoop.RunFrames(8);
        // Eight frames is partway through the 0.25 s fade.
        Assert.InRange(Alpha(first), 0.1f, 0.9f);
        Assert.Empty(completed);

        EngineLoop.RunFrames(10);
        Assert.False(manager.IsTransitioning);
        Assert.Equal(new List<bool> { true }, completed);
        Assert.Equal(1f, Alpha(first));

        Assert.True(manager.Push(second));
        EngineLoop.RunFrames(40);
        Assert.Same(second, manager.CurrentMenu(MenuManager.StackPriority.Primary));
        Assert.False(first.gameObject.activeSelf);
        // Pushing a menu hides the one below it, and the hidden menu then reports false.
        Assert.Equal(new List<bool> { true, false }, completed);

        Assert.True(manager.Pop());
        EngineLoop.RunFrames(40);
        Assert.Same(first, manager.CurrentMenu(MenuManager.StackPriority.Primary));
        Assert.True(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);
        Assert.Equal(1f, Alpha(first));
    }

    [Fact]
    public void EachPriorityKeepsItsOwnStackAndAPopWaitsOnlyForItsOwn()
    {
        MenuManager manager = NewMenuManager();
        Menu primary = AddMenu(manager, "Primary");
        Menu dialogue = AddMenu(manager, "Dialogue", MenuManager.StackPriority.Dialogue);
        Menu replacement = AddMenu(manager, "Replacement");
        SceneLoader.Load();
        EngineLoop.RunFrame();

        manager.Push(primary);
        EngineLoop.RunFrames(20);
        Assert.True(manager.CheckPriority(MenuManager.StackPriority.Primary));

        Assert.True(manager.Push(dialogue));
        // A menu on a higher-priority stack makes the Primary check fail. The primary menu stays
        // on its stack and stays visible.
        Assert.False(manager.CheckPriority(MenuManager.StackPriority.Primary));
        Assert.True(manager.CheckPriority(MenuManager.StackPriority.Dialogue));
        Assert.Same(primary, manager.CurrentMenu(MenuManager.StackPriority.Primary));
        Assert.True(primary.gameObject.activeSelf);

        // The dialogue stack is busy, the primary one is not.
        Assert.True(manager.PopAll(MenuManager.StackPriority.Primary));
        // Refused: the dialogue push is still transitioning.
        Assert.False(manager.Pop(MenuManager.StackPriority.Dialogue));
        EngineLoop.RunFrames(20);
        Assert.Null(manager.CurrentMenu(MenuManager.StackPriority.Primary));
        Assert.False(primary.gameObject.activeSelf);

        Assert.True(manager.Pop(MenuManager.StackPriority.Dialogue));
        EngineLoop.RunFrames(20);
        Assert.True(manager.CheckPriority(MenuManager.StackPriority.Primary));
        Assert.False(dialogue.gameObject.activeSelf);

        // One change replaces the top menu of its stack.
        manager.Push(primary);
        EngineLoop.RunFrames(20);
        Assert.True(manager.PopAndPush(replacement));
        // Refused: the replacement above is still transitioning.
        Assert.False(manager.PopAndPush(primary));
        EngineLoop.RunFrames(20);
        // PopAndPush leaves only the new menu on the stack, not both.
        Assert.Equal(new[] { replacement }, manager.GetStack(MenuManager.StackPriority.Primary).Stack);
        Assert.False(primary.gameObject.activeSelf);
        Assert.True(replacement.gameObject.activeSelf);
    }

    [Fact]
    public void AMenuThatPausesStopsGameTimeAndSoundWhileItsTransitionsRunOnRealTime()
    {
        MenuManager manager = NewMenuManager();
        Menu play = AddMenu(manager, "Play");
        Menu pause = AddMenu(manager, "Pause", MenuManager.StackPriority.Pause);
        SceneLoader.Set(pause, "m_pauseOnOpen", true);

        SoundManager sound = SceneLoader.Add<SoundManager>(SceneLoader.Root("SoundManager"));
        AudioMixer mixer = new AudioMixer();
        SceneLoader.Set(sound, "m_mixer", mixer);
        SoundChannel sfx = new SoundChannel();
        SoundChannel voice = new SoundChannel();
        SceneLoader.Set(sfx, "m_type", SoundChannel.Type.SFX);
        SceneLoader.Set(voice, "m_type", SoundChannel.Type.Voice);
        // The channels are given empty attenuation lists.
        SceneLoader.Set(sfx, "m_attenuateVariables", new string[0]);
        SceneLoader.Set(voice, "m_attenuateVariables", new string[0]);
        SceneLoader.Set(sound, "m_channels", new[] { sfx, voice });
        SceneLoader.Load();
        EngineLoop.RunFrame();

        manager.Push(play);
        EngineLoop.RunFrames(20);
        Assert.False(manager.Paused);

        manager.Push(pause);
        Assert.True(manager.Paused);
        // The pause takes effect as soon as the menu is pushed, before its transition runs.
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.RunFrames(20);
        // The transition completes with timeScale at 0, so it runs on real time.
        Assert.False(manager.IsTransitioning);
        Assert.Equal(1f, Alpha(pause));
        Assert.True(sfx.Paused);
        Assert.True(voice.Paused);

        // Popping the top pause menu leaves the play menu below visible: the game runs again.
        manager.Pop(MenuManager.StackPriority.Pause);
        Assert.False(manager.Paused);
        // Game time returns at the pop itself, not at the end of the hide.
        Assert.Equal(1f, Time.timeScale);
        EngineLoop.RunFrames(20);
        Assert.False(sfx.Paused);
        Assert.False(pause.gameObject.activeSelf);
    }

    [Fact]
    public void ATransitionSharedByTheMenusBeforeAndAfterAChangeStaysShown()
    {
        MenuManager manager = NewMenuManager();
        Menu map = AddMenu(manager, "Map");
        Menu view = AddMenu(manager, "View");
        Menu prompt = AddMenu(manager, "Prompt", MenuManager.StackPriority.Dialogue);
        Transition backdrop = AddBackdrop(manager);
        SceneLoader.Set(map, "m_externalTransitions", new[] { backdrop });
        SceneLoader.Set(view, "m_externalTransitions", new[] { backdrop });
        SceneLoader.Set(prompt, "m_externalTransitions", new[] { backdrop });
        SceneLoader.Load();
        EngineLoop.RunFrame();
        // A shared backdrop stays inactive until a menu that lists it is shown.
        Assert.False(backdrop.gameObject.activeSelf);

        manager.Push(map);
        Assert.True(backdrop.IsTransitioning);
        EngineLoop.RunFrames(20);
        Assert.True(backdrop.IsShowing);

        manager.Push(view);
        // The menus before and after the push both list the backdrop, so it neither hides nor
        // shows again.
        Assert.False(backdrop.IsTransitioning);
        EngineLoop.RunFrames(40);
        manager.Pop();
        Assert.False(backdrop.IsTransitioning);
        EngineLoop.RunFrames(40);

        // A menu of a higher priority, popped to nothing, leaves what the menu below shows.
        manager.Push(prompt);
        EngineLoop.RunFrames(40);
        manager.Pop(MenuManager.StackPriority.Dialogue);
        Assert.False(backdrop.IsTransitioning);
        EngineLoop.RunFrames(40);
        Assert.True(backdrop.IsShowing);
        Assert.Equal(1f, backdrop.GetComponent<UIPanel>().alpha);

        manager.Pop();
        // With no open menu listing it, the backdrop fades out and is deactivated.
        Assert.True(backdrop.IsTransitioning);
        EngineLoop.RunFrames(40);
        Assert.False(backdrop.IsShowing);
        Assert.False(backdrop.gameObject.activeSelf);
    }

    [Fact]
    public void AMenuAutoShowsItsTransitionsWhileOpenAndPutsThemBackWhenItCloses()
    {
        MenuManager manager = NewMenuManager();
        Menu map = AddMenu(manager, "Map");
        Menu shop = AddMenu(manager, "Shop");
        Menu inventory = AddMenu(manager, "Inventory");
        Transition hud = AddBackdrop(manager);
        SceneLoader.Set(map, "m_externalSetAutoTransitions", new[] { hud });
        SceneLoader.Set(shop, "m_externalSetAutoTransitions", new[] { hud });
        SceneLoader.Load();
        EngineLoop.RunFrame();

        manager.Push(map);
        Assert.True(hud.AutoShow);
        EngineLoop.RunFrames(40);
        manager.Push(shop);
        Assert.True(hud.AutoShow);
        // The shop lists the same Transition, so pushing it over the map starts no transition on
        // the HUD.
        Assert.False(hud.IsTransitioning);
        EngineLoop.RunFrames(40);

        manager.Push(inventory);
        // The inventory does not list the HUD, so AutoShow is turned off while it is open.
        Assert.False(hud.AutoShow);
        EngineLoop.RunFrames(40);
        Assert.False(hud.gameObject.activeSelf);

        manager.Pop();
        // Popping the inventory puts back the value the shop set.
        Assert.True(hud.AutoShow);
        EngineLoop.RunFrames(40);
        manager.Pop();
        Assert.True(hud.AutoShow);
        EngineLoop.RunFrames(40);
        manager.Pop();
        // Closing the last menu restores the value from before the map opened.
        Assert.False(hud.AutoShow);
        EngineLoop.RunFrames(40);
        Assert.False(hud.gameObject.activeSelf);
    }
}
