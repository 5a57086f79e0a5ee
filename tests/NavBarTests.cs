using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// A selection nav bar as the 2D interface holds it: a title, a fade, and a control set for each kind
/// of device with select, cancel and F2 buttons (each a selectable outside every group).
/// </summary>
public class NavBarTests
{
    /// <summary>
    /// Each button's object name matches the bar field it is set into. Each button gets its own
    /// UISelectable outside every group.
    /// </summary>
    private static SelectionNavBar.ControlSet AddControlSet(GameObject a_bar, string a_name)
    {
        SelectionNavBar.ControlSet set = SceneLoader.Add<SelectionNavBar.ControlSet>(a_bar, a_name);
        foreach (string button in new[] { "m_selectButton", "m_cancelButton", "m_f2Button" })
        {
            NavBarButton control = SceneLoader.Add<NavBarButton>(set.gameObject, button);
            SceneLoader.Add<UISelectable>(control.gameObject);
            SceneLoader.Set(set, button, control);
        }
        return set;
    }

    private static void Click(NavBarButton a_button)
    {
        // DontRequireReceiver keeps the send quiet when no component on the button handles
        // OnClick.
        a_button.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
    }

    [Fact]
    public void TheBarShowsTheHoveredSelectablesPromptsAndHidesWhenNoneIsNeeded()
    {
        TestEngine.Fresh();
        // Selection state is static and would otherwise carry over from earlier tests.
        UISelection.StaticReset();
        // The interface's string library, which the labels read, is the UI manager's.
        UIManager ui = SceneLoader.Add<UIManager>(SceneLoader.Root("UIManager"));
        SceneLoader.Set(ui, "m_uiEffects", SceneLoader.Add<EffectSet>(ui.gameObject, "Effects"));
        SceneLoader.Set(ui, "m_dummyModelPrefab", SceneLoader.Add<Model>(SceneLoader.Prefab("DummyModel")));
        GameObject barObject = SceneLoader.Root("NavBar");
        SelectionNavBar bar = SceneLoader.Add<SelectionNavBar>(barObject);
        UILabel title = SceneLoader.Add<UILabel>(barObject, "Title");
        SceneLoader.Add<UILocalize>(title.gameObject);
        SceneLoader.Set(bar, "m_title", title);
        Transition fade = SceneLoader.Add<Transition>(barObject, "Fade");
        SceneLoader.Set(bar, "m_transition", fade);
        SceneLoader.Set(bar, "m_controllerControlSet", AddControlSet(barObject, "Controller"));
        SceneLoader.Set(bar, "m_kmControlSet", AddControlSet(barObject, "KeyboardMouse"));

        UISelectableGroup hand = SceneLoader.Add<UISelectableGroup>(SceneLoader.Root("Hand"));
        UISelectable card = SceneLoader.Add<UISelectable>(hand.gameObject, "Card");
        SceneLoader.Load();
        EngineLoop.RunFrames(2);
        // With no group selected there are no prompts, so the bar hides every control and its
        // fade.
        Assert.True(bar.AllControlsHidden);
        Assert.False(fade.IsShowing);

        List<string> log = new List<string>();
        card.SelectContextText = new StringLink("inspect");
        card.SelectAction = s => log.Add("select " + s.name);
        hand.CancelContextText = new StringLink("back");
        hand.CancelAction = s => log.Add("cancel " + s.name);
        // A hover change to nothing is logged as "none".
        bar.OnObjectSelected = s => log.Add("hovered " + (s != null ? s.name : "none"));
        UISelection.TrySetGroup(hand);
        EngineLoop.RunFrames(2);
        SelectionNavBar.ControlSet controls = ((NavBar<SelectionNavBar.ControlSet>)bar).ControlSet;
        Assert.True(controls.SelectButton.gameObject.activeSelf);
        Assert.True(controls.CancelButton.gameObject.activeSelf);
        // No F2 data has been given yet, so its button stays hidden while select and cancel show.
        Assert.False(controls.F2Button.gameObject.activeSelf);
        Assert.True(fade.IsShowing);

        // F2 data is set on the bar itself, not on a selectable. It survives the selection leaving
        // the card.
        bar.SetF2Button(new NavBarButton.Data { Action = s => log.Add("f2 " + s.name), Text = new StringLink("sort") });
        EngineLoop.RunFrames(2);
        Click(controls.SelectButton);
        Click(controls.CancelButton);
        // The selection has left the card: the F2 button still acts on the last one hovered.
        Assert.True(UISelection.TryClearGroup(hand));
        EngineLoop.RunFrames(2);
        Assert.False(controls.SelectButton.gameObject.activeSelf);
        Assert.True(controls.F2Button.gameObject.activeSelf);
        // Logs "f2 Card", acting on the last selectable hovered even though nothing is hovered
        // now.
        Click(controls.F2Button);
        Assert.True(fade.IsShowing);

        bar.ClearF2Button();
        // Thirty frames give the fade time to run out. After that its object is deactivated as
        // well.
        EngineLoop.RunFrames(30);
        Assert.True(bar.AllControlsHidden);
        Assert.False(fade.IsShowing);
        Assert.False(fade.gameObject.activeSelf);
        Assert.Equal(new List<string> { "hovered Card", "select Card", "cancel Card", "hovered none", "f2 Card" }, log);
    }
}
