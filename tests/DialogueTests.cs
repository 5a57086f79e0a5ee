using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A dialogue prefab as the game's are made: a menu of the Dialogue stack, made on demand, with a fade,
/// an option group and two options; shown over a screen whose group holds the selection.
/// </summary>
public class DialogueTests
{
    private MenuManager m_manager;
    private Menu m_screenMenu;
    private UISelectableGroup m_screen;
    private UISelectable m_play;

    private void BuildScreen()
    {
        TestEngine.Fresh();
        UISelection.StaticReset();
        m_manager = SceneLoader.Add<MenuManager>(SceneLoader.Root("MenuManager"));
        m_screenMenu = SceneLoader.Add<Menu>(m_manager.gameObject, "Screen");
        SceneLoader.Add<Transition>(m_screenMenu.gameObject, "Fade");
        m_screen = SceneLoader.Add<UISelectableGroup>(SceneLoader.Root("ScreenButtons"));
        m_play = SceneLoader.Add<UISelectable>(m_screen.gameObject, "Play");
        // The input, which the interface's input poller turns into navigation, and the interface
        // camera, which sends Return to the hovered object.
        SceneLoader.Add<GlobalStrings>(SceneLoader.Root("GlobalStrings"));
        SceneLoader.Add<UIInputManager>(SceneLoader.Add<Fentera.InputManager>(SceneLoader.Root("InputManager")).gameObject);
        SceneLoader.Add<UICamera>(SceneLoader.Add<Camera>(SceneLoader.Root("UICamera")).gameObject);
        SceneLoader.Load();
        EngineLoop.RunFrame();

        // The screen group holds and locks the selection. The dialogue has to take it over, and
        // the screen must get it back on close.
        UISelection.TrySetGroup(m_screen);
        UISelection.LockGroup(m_screen);
    }

    private static Dialogue DialoguePrefab()
    {
        GameObject prefab = SceneLoader.Prefab("Dialogue");
        Dialogue dialogue = SceneLoader.Add<Dialogue>(prefab);
        SceneLoader.Set(dialogue, "m_priority", MenuManager.StackPriority.Dialogue);
        SceneLoader.Set(dialogue, "m_instantiatedOnDemand", true);
        SceneLoader.Set(dialogue, "m_externalTransitions", new Transition[0]);
        SceneLoader.Set(dialogue, "m_externalSetAutoTransitions", new Transition[0]);
        SceneLoader.Add<Transition>(prefab, "Fade");
        UISelectableGroup options = SceneLoader.Add<UISelectableGroup>(prefab, "Options");
        UISelectable yes = SceneLoader.Add<UISelectable>(options.gameObject, "Yes");
        UISelectable no = SceneLoader.Add<UISelectable>(options.gameObject, "No");
        // "No" sits below "Yes" so that Down (S) moves from one to the other.
        no.transform.localPosition = new Vector3(0f, -1f, 0f);
        SceneLoader.Set(dialogue, "m_optionGroup", options);
        SceneLoader.Set(dialogue, "m_options", new[] { yes, no });
        return dialogue;
    }

    private static UISelection Main
    {
        get { return UISelectionManager.GetSelection(SelectionCategory.Main); }
    }

    [Fact]
    public void ADialogueHoldsTheSelectionWhileOpenAndAnOptionWithoutAnActionClosesIt()
    {
        BuildScreen();
        List<string> chosen = new List<string>();

        Dialogue dialogue = Dialogue.Show(DialoguePrefab());
        dialogue.SetOptionAction(0, () => chosen.Add("yes"));
        Assert.True(Dialogue.IsOpen(dialogue));
        Assert.Same(dialogue, m_manager.CurrentMenu(MenuManager.StackPriority.Dialogue));
        UISelectable yes = Main.HoveredObject;
        Assert.Equal("Yes", yes.name);
        // While the dialogue is open, the screen cannot take the selection back.
        Assert.False(UISelection.TrySetGroup(m_screen));
        // Lets the dialogue's showing finish before input is sent.
        EngineLoop.RunFrames(20);

        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        Assert.Equal(new List<string> { "yes" }, chosen);
        // An option with an action runs it and leaves the dialogue open.
        Assert.True(Dialogue.IsOpen(dialogue));

        CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(InControl.Key.S, p));
        Assert.Equal("No", Main.HoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        // "No" has no action, so choosing it closes the dialogue.
        Assert.False(Dialogue.IsOpen(dialogue));
        Assert.Same(m_play, Main.HoveredObject);
        Assert.Same(m_screen, Main.LockedGroup);

        EngineLoop.RunFrames(20);
        // Unity's == reports a destroyed object as null, which a plain reference check would not.
        Assert.True(dialogue == null);
    }

    [Fact]
    public void ADialogueShownWhileTheMenusChangeWaitsForThemAndClosingItBeforeDropsIt()
    {
        BuildScreen();
        // The push starts a menu change that the next dialogue has to wait for.
        m_manager.Push(m_screenMenu);

        Dialogue waiting = Dialogue.Show(DialoguePrefab());
        Assert.True(Dialogue.IsOpen(waiting));
        // The waiting dialogue is open but not yet on the stack.
        Assert.Null(m_manager.CurrentMenu(MenuManager.StackPriority.Dialogue));
        Dialogue dropped = Dialogue.Show(DialoguePrefab());
        // Closed before the menus settle, it is dropped without ever being shown.
        dropped.Close();
        Assert.False(Dialogue.IsOpen(dropped));

        EngineLoop.RunFrames(20);
        Assert.True(dropped == null);
        Assert.Same(waiting, m_manager.CurrentMenu(MenuManager.StackPriority.Dialogue));
        Assert.Equal("Yes", Main.HoveredObject.name);

        // Closed as soon as it is shown, it leaves once its showing is over.
        waiting.Close();
        // Still open while its showing is in progress. It leaves only after that finishes.
        Assert.True(Dialogue.IsOpen(waiting));
        EngineLoop.RunFrames(40);
        Assert.False(Dialogue.IsOpen(waiting));
        Assert.True(waiting == null);
        Assert.Same(m_play, Main.HoveredObject);
    }
}
