using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Groups of selectables laid out as a screen holds them. Navigation comes as UIInputManager raises it
/// (OnNavigate); hover, click and key as the interface camera sends them (the OnHover, OnClick and
/// OnKey messages).
/// </summary>
public class UISelectionTests
{
    private static UISelectableGroup NewGroup(string a_name)
    {
        return SceneLoader.Add<UISelectableGroup>(SceneLoader.Root(a_name));
    }

    private static UISelectable AddButton(Component a_parent, string a_name, float a_x, float a_y)
    {
        UISelectable button = SceneLoader.Add<UISelectable>(a_parent.gameObject, a_name);
        // Positions decide navigation wherever a selectable has no link for the direction.
        button.transform.position = new Vector3(a_x, a_y, 0f);
        return button;
    }

    private static UISelection Main
    {
        get { return UISelectionManager.GetSelection(SelectionCategory.Main); }
    }

    private static void Fresh()
    {
        TestEngine.Fresh();
        // Selection state is static, so each test starts from a reset.
        UISelection.StaticReset();
    }

    [Fact]
    public void AGroupTakesTheSelectionAndNavigationMovesTheHoverAlongItsSelectables()
    {
        Fresh();
        UISelectableGroup group = NewGroup("Buttons");
        UISelectable top = AddButton(group, "Top", 0f, 2f);
        UISelectable middle = AddButton(group, "Middle", 0f, 1f);
        UISelectable bottom = AddButton(group, "Bottom", 0f, 0f);
        UISelectable side = AddButton(group, "Side", 5f, 1.2f);
        // Links override position. Down from Top skips Middle. Bottom's only link is up to Middle.
        top.selectOnDown = bottom;
        bottom.selectOnUp = middle;
        SceneLoader.Load();
        EngineLoop.RunFrame();

        List<string> log = new List<string>();
        group.OnFocus = (g, focus) => log.Add("focus " + focus);
        top.OnHoverEvent = (s, hovered) => log.Add("top " + hovered);

        Assert.True(UISelection.TrySetGroup(group));
        Assert.Same(top, Main.HoveredObject);

        UIInputManager.OnNavigate(InputButton.Down);
        Assert.Same(bottom, Main.HoveredObject);
        UIInputManager.OnNavigate(InputButton.Up);
        Assert.Same(middle, Main.HoveredObject);
        // Top has no right link, so Side is chosen by position.
        UIInputManager.OnNavigate(InputButton.Right);
        Assert.Same(side, Main.HoveredObject);
        // Nothing lies right of Side, so the hover stays.
        UIInputManager.OnNavigate(InputButton.Right);
        Assert.Same(side, Main.HoveredObject);

        // An inactive selectable, linked or not, is passed over.
        UIInputManager.OnNavigate(InputButton.Left);
        Assert.Same(middle, Main.HoveredObject);
        middle.gameObject.SetActive(false);
        // Deactivating the hovered selectable clears the hover.
        Assert.Null(Main.HoveredObject);
        // With nothing hovered, a press hovers Top again.
        UIInputManager.OnNavigate(InputButton.Down);
        Assert.Same(top, Main.HoveredObject);
        UIInputManager.OnNavigate(InputButton.Down);
        // Bottom's up link names the inactive Middle, so Up goes on to Top.
        UIInputManager.OnNavigate(InputButton.Up);
        Assert.Same(top, Main.HoveredObject);

        // The group's focus is heard before any hover.
        Assert.Equal(new List<string> { "focus True", "top True", "top False", "top True", "top False", "top True" }, log);
    }

    [Fact]
    public void ASelectableRunsItsOwnSelectAndCancelActionsOrElseItsGroups()
    {
        Fresh();
        UISelectableGroup group = NewGroup("Buttons");
        UISelectable own = AddButton(group, "Own", 0f, 1f);
        UISelectable shared = AddButton(group, "Shared", 0f, 0f);
        SceneLoader.Load();
        EngineLoop.RunFrame();

        List<string> log = new List<string>();
        own.SelectAction = s => log.Add("own select");
        own.CancelAction = s => log.Add("own cancel");
        group.SelectAction = s => log.Add("group select " + s.name);
        group.CancelAction = s => log.Add("group cancel " + s.name);
        UISelection.TrySetGroup(group);

        // Own is hovered once the group takes the selection, so its keys run its own actions.
        own.gameObject.SendMessage("OnKey", KeyCode.Return, SendMessageOptions.DontRequireReceiver);
        own.gameObject.SendMessage("OnKey", KeyCode.Escape, SendMessageOptions.DontRequireReceiver);
        // A click hovers the selectable and selects it.
        shared.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Assert.Same(shared, Main.HoveredObject);
        // Shared has no actions of its own, so the group's run with Shared passed to them.
        shared.gameObject.SendMessage("OnKey", KeyCode.Escape, SendMessageOptions.DontRequireReceiver);
        // Return selects only the hovered selectable.
        own.gameObject.SendMessage("OnKey", KeyCode.Return, SendMessageOptions.DontRequireReceiver);

        // With nothing hovered, cancel goes to the group's fallthrough.
        Assert.True(UISelection.TryClearHover(group));
        // The group's cancel runs with its fallthrough selectable, named "Fallthrough".
        Main.Cancel();

        Assert.Equal(new List<string> { "own select", "own cancel", "group select Shared", "group cancel Shared", "group cancel Fallthrough" }, log);
    }

    [Fact]
    public void ALockedGroupKeepsTheSelectionAndABlockDropsItUntilAGroupTakesItAgain()
    {
        Fresh();
        UISelectableGroup menu = NewGroup("Menu");
        UISelectable first = AddButton(menu, "First", 0f, 1f);
        UISelectable second = AddButton(menu, "Second", 0f, 0f);
        UISelectableGroup tabs = SceneLoader.Add<UISelectableGroup>(menu.gameObject, "Tabs");
        UISelectable tab = AddButton(tabs, "Tab", 3f, 0f);
        UISelectableGroup other = NewGroup("Other");
        UISelectable elsewhere = AddButton(other, "Elsewhere", 9f, 0f);
        SceneLoader.Load();
        EngineLoop.RunFrame();

        UISelection.TrySetGroup(menu);
        // A lock with no scope refuses every other group, including Tabs under Menu, and refuses
        // clearing Menu.
        UISelection.LockGroup(menu);
        Assert.False(UISelection.TrySetGroup(other));
        Assert.False(UISelection.TrySetGroup(tabs));
        Assert.False(UISelection.TryClearGroup(menu));
        Assert.Same(menu, Main.SelectedGroup);

        // A lock with a scope lets the selection into the groups under it, and back.
        UISelection.LockGroup(menu, menu);
        // Tabs sits under Menu, so the scoped lock lets the selection in. Other is still refused.
        Assert.True(UISelection.TrySetGroup(tabs));
        Assert.Same(tab, Main.HoveredObject);
        Assert.False(UISelection.TrySetGroup(other));
        Assert.True(UISelection.TrySetGroup(menu));
        Assert.Same(first, Main.HoveredObject);

        // With the hovered object locked, navigation and TryHover both leave the hover on First.
        UISelection.LockHoveredObject(menu);
        UIInputManager.OnNavigate(InputButton.Down);
        Assert.False(UISelection.TryHover(second));
        Assert.Same(first, Main.HoveredObject);
        UISelection.UnlockHoveredObject(menu);
        UIInputManager.OnNavigate(InputButton.Down);
        Assert.Same(second, Main.HoveredObject);

        List<string> selected = new List<string>();
        menu.SelectAction = s => selected.Add(s.name);
        // The block clears the hover, the group and the lock. Hovers and clicks are ignored until
        // a group takes the selection.
        UISelection.BlockSelection(menu);
        Assert.Null(Main.HoveredObject);
        Assert.Null(Main.SelectedGroup);
        Assert.Null(Main.LockedGroup);
        Assert.False(UISelection.TryHover(first));
        first.gameObject.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
        Assert.Empty(selected);

        // Taking the selection again lifts the block; the group goes back to its last hovered.
        Assert.True(UISelection.TrySetGroup(other));
        Assert.Same(elsewhere, Main.HoveredObject);
        // Menu goes back to Second, the last selectable it hovered.
        Assert.True(UISelection.TrySetGroup(menu));
        Assert.Same(second, Main.HoveredObject);
        second.gameObject.SendMessage("OnKey", KeyCode.Return, SendMessageOptions.DontRequireReceiver);
        Assert.Equal(new List<string> { "Second" }, selected);
    }

    [Fact]
    public void TheMouseHoversOnlyAStillSelectableUnlessItMayMoveAndAProxyPassesItOn()
    {
        Fresh();
        UISelectableGroup hand = NewGroup("Hand");
        UISelectable card = AddButton(hand, "Card", 0f, 0f);
        UISelectable model = SceneLoader.Add<UISelectable>(card.gameObject, "Model");
        // Hover on Model is passed on to Card.
        model.sendToSelectable = card;
        UISelectable other = AddButton(hand, "Other", 2f, 0f);
        SceneLoader.Load();
        // The second argument is hovered first, so Other starts hovered.
        UISelection.TrySetGroup(hand, other);

        // Card has moved this frame. A mouse hover on it, even through the proxy, is ignored.
        card.transform.position = new Vector3(0f, 1f, 0f);
        EngineLoop.RunFrame();
        model.gameObject.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        Assert.Same(other, Main.HoveredObject);

        // While marked in motion, Card takes the mouse hover anyway.
        card.SelectableInMotion = true;
        model.gameObject.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        Assert.Same(card, Main.HoveredObject);

        card.SelectableInMotion = false;
        other.gameObject.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        // A frame with no movement makes Card still again, so the hover is taken.
        EngineLoop.RunFrame();
        model.gameObject.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        Assert.Same(card, Main.HoveredObject);
    }
}
