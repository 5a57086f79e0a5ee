using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pause menu of the "UI" scene, which the menu manager holds: the pause menu manager and its
/// menu (on the Pause stack, stopping the game's time while open) with its two pages, the pause
/// screen and the settings page. The settings page lists the settings sections as buttons (made
/// from a button prefab when it first shows) and draws the settings of the section in view as rows
/// (made from a row prefab) beside them, inside the page's selection lock. Two of its rows open
/// pages of their own, over it on the Dialogue stack: the control bindings page (the Controls
/// section) and the profile reset dialogue (the General section). The groups of its pages and
/// dialogues are of the pause menu's selection (SelectionCategory.Pause).
/// </summary>
public static class PauseMenus
{
    /// <summary>
    /// The pause screen's buttons, top to bottom: their PauseScreen fields, object names and the
    /// pause menu state that their PauseMenuButton (of the screen's button set) names; None where
    /// the button has none.
    /// </summary>
    private static readonly object[,] k_pauseButtons =
    {
        { "m_resume", "Resume", PauseMenuManager.State.StateName.None },
        { "m_controls", "Controls", PauseMenuManager.State.StateName.Controls_Bindings },
        { "m_consoleControls", "ConsoleControls", PauseMenuManager.State.StateName.Controls_Console },
        { "m_forfeit", "Forfeit", PauseMenuManager.State.StateName.None },
        { "m_settings", "Settings", PauseMenuManager.State.StateName.Audio },
        { "m_exit", "Exit", PauseMenuManager.State.StateName.None },
        { "m_leaderboard", "Leaderboard", PauseMenuManager.State.StateName.None },
        { "m_switchUser", "SwitchUser", PauseMenuManager.State.StateName.None },
        { "m_help", "Help", PauseMenuManager.State.StateName.None },
    };

    public static PauseMenuManager Build(GameObject a_parent)
    {
        PauseMenuManager manager = SceneLoader.Add<PauseMenuManager>(a_parent, "PauseMenuManager");
        PauseMenu pauseMenu = Widgets.Menu<PauseMenu>(manager.gameObject, "PauseMenu", MenuManager.StackPriority.Pause);
        SceneLoader.Set(pauseMenu.Menu, "m_pauseOnOpen", true);
        SceneLoader.Set(pauseMenu, "m_pauseScreen", PauseScreen(pauseMenu.gameObject).gameObject);
        SceneLoader.Set(pauseMenu, "m_settingsMenu", SettingsPage(pauseMenu.gameObject, manager.gameObject));
        SceneLoader.Set(manager, "m_pauseMenu", pauseMenu);
        PauseSelection(manager.gameObject);
        return manager;
    }

    /// <summary>
    /// Puts the selectable groups under a_root in the pause menu's selection.
    /// </summary>
    private static void PauseSelection(GameObject a_root)
    {
        foreach (UISelectableGroup group in a_root.GetComponentsInChildren<UISelectableGroup>(true))
        {
            SceneLoader.Set(group, "m_selectionCategory", SelectionCategory.Pause);
        }
    }

    /// <summary>
    /// The pause screen, a page of the pause menu (a menu of its own, which the pause menu shows and
    /// hides): its buttons in a vertical grid of its selectable group, the button set that names
    /// those which open another page, and the dialogues it shows (the forfeit refused, the forfeit
    /// and switch user prompts, whose first option goes on, and the quit prompt).
    /// </summary>
    private static PauseScreen PauseScreen(GameObject a_pauseMenu)
    {
        Menu page = Widgets.Menu(a_pauseMenu, "PauseScreen", MenuManager.StackPriority.Pause);
        SceneLoader.Set(page, "m_deactivateOnHide", false);
        PauseScreen screen = SceneLoader.Add<PauseScreen>(page.gameObject);
        SceneLoader.Set(screen, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(screen.gameObject));
        UIGrid grid = Column(screen.gameObject, "Grid");
        SceneLoader.Set(screen, "m_grid", grid);
        PauseMenuButtonSet buttonSet = SceneLoader.Add<PauseMenuButtonSet>(grid.gameObject);
        List<PauseMenuButton> buttons = new List<PauseMenuButton>();
        for (int i = 0; i < k_pauseButtons.GetLength(0); i++)
        {
            UISelectable button = SceneLoader.Add<UISelectable>(grid.gameObject, (string)k_pauseButtons[i, 1]);
            SceneLoader.Set(screen, (string)k_pauseButtons[i, 0], button);
            if ((PauseMenuManager.State.StateName)k_pauseButtons[i, 2] != PauseMenuManager.State.StateName.None)
            {
                PauseMenuButton pauseButton = SceneLoader.Add<PauseMenuButton>(button.gameObject);
                SceneLoader.Set(pauseButton, "m_targetStateName", k_pauseButtons[i, 2]);
                buttons.Add(pauseButton);
            }
        }
        SceneLoader.Set(buttonSet, "m_buttons", buttons.ToArray());
        SceneLoader.Set(screen, "m_buttonSet", buttonSet);
        SceneLoader.Set(screen, "m_forfeitErrorDialoguePrefab", PauseDialogue("ForfeitErrorDialogue", "Ok"));
        SceneLoader.Set(screen, "m_forfeitPromptDialoguePrefab", PauseDialogue("ForfeitPromptDialogue", "Forfeit", "Cancel"));
        SceneLoader.Set(screen, "m_switchUserDialoguePrefab", PauseDialogue("SwitchUserDialogue", "SwitchUser", "Cancel"));
        SceneLoader.Set(screen, "m_quitDialoguePrefab", PauseDialogue("QuitDialogue", "Quit", "Cancel"));
        return screen;
    }

    /// <summary>
    /// A dialogue prefab of the pause screen, its options in the pause menu's selection.
    /// </summary>
    private static Dialogue PauseDialogue(string a_name, params string[] a_options)
    {
        Dialogue dialogue = Widgets.Dialogue(a_name, a_options);
        PauseSelection(dialogue.gameObject);
        return dialogue;
    }

    private static PauseMenuSettingsSubMenu SettingsPage(GameObject a_parent, GameObject a_pagesParent)
    {
        PauseMenuSettingsSubMenu settings = SceneLoader.Add<PauseMenuSettingsSubMenu>(a_parent, "Settings");
        settings.gameObject.SetActive(false);
        UISelectableGroup page = SceneLoader.Add<UISelectableGroup>(settings.gameObject, "Page");
        UISelectableGroup sections = SceneLoader.Add<UISelectableGroup>(page.gameObject, "Sections");
        SceneLoader.Set(settings, "m_selectableGroup", page);
        SceneLoader.Set(settings, "m_gridSelectableGroup", sections);
        SceneLoader.Set(settings, "m_grid", Column(sections.gameObject, "Grid"));
        SceneLoader.Set(settings, "m_buttonPrefab", SectionButton());
        SceneLoader.Set(settings, "m_unsavedChangesContainer", SceneLoader.Child(settings.gameObject, "UnsavedChanges"));

        PauseMenuSettingsContents contents = SceneLoader.Add<PauseMenuSettingsContents>(page.gameObject, "Contents");
        contents.transform.localPosition = new Vector3(400f, 0f, 0f);
        UIGrid rows = Column(contents.gameObject, "Rows");
        SceneLoader.Set(contents, "m_contentRoot", rows.transform);
        SceneLoader.Set(contents, "m_grid", rows);
        SceneLoader.Set(contents, "m_selectableGroup", SceneLoader.Add<UISelectableGroup>(contents.gameObject, "Content"));
        SceneLoader.Set(contents, "m_rowPrefab", SettingRow());
        SceneLoader.Set(contents, "m_controlsMenu", BindingsPage(a_pagesParent));
        SceneLoader.Set(contents, "m_resetProfileMenu", ResetProfileDialogue(a_pagesParent));
        SceneLoader.Set(settings, "m_menuContents", contents);
        return settings;
    }

    /// <summary>
    /// The control bindings page: a row of an action with its two binding fields (keyboard and
    /// mouse, then controller), in the group that holds the selection while the page shows.
    /// </summary>
    private static Menu BindingsPage(GameObject a_parent)
    {
        ControlsScreen page = Widgets.Menu<ControlsScreen>(a_parent, "Controls", MenuManager.StackPriority.Dialogue);
        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(page.gameObject, "Bindings");
        SceneLoader.Set(page, "m_selectableGroup", group);
        ControlBindElement row = SceneLoader.Add<ControlBindElement>(group.gameObject, "Binding");
        SceneLoader.Set(row, "m_actionLabel", Widgets.Label(row.gameObject, "Action"));
        SceneLoader.Set(row, "m_bindingFields", new[] { BindingField(row, "KeyboardMouse", 1), BindingField(row, "Controller", 2) });
        return page.GetComponent<Menu>();
    }

    /// <summary>
    /// A binding field in the a_column'th column of its row: its button and the binding's name.
    /// </summary>
    private static ControlBindElement.BindingField BindingField(ControlBindElement a_row, string a_name, int a_column)
    {
        ControlBindElement.BindingField field = new ControlBindElement.BindingField();
        field.Selectable = SceneLoader.Add<UISelectable>(a_row.gameObject, a_name);
        field.Selectable.transform.localPosition = new Vector3(Widgets.ColumnWidth * a_column, 0f, 0f);
        field.Button = SceneLoader.Add<UIButton>(field.Selectable.gameObject);
        SceneLoader.Set(field, "m_label", Widgets.Label(field.Selectable.gameObject, "Label"));
        return field;
    }

    /// <summary>
    /// The profile reset dialogue: Reset (restarts the game on a new profile) and Cancel.
    /// </summary>
    private static Menu ResetProfileDialogue(GameObject a_parent)
    {
        ResetProfileScreen dialogue = Widgets.Menu<ResetProfileScreen>(a_parent, "ResetProfile", MenuManager.StackPriority.Dialogue);
        UISelectableGroup group = SceneLoader.Add<UISelectableGroup>(dialogue.gameObject, "Buttons");
        SceneLoader.Set(dialogue, "m_selectableGroup", group);
        SceneLoader.Set(dialogue, "m_resetSelectable", Widgets.Button(group.gameObject, "Reset", 0));
        SceneLoader.Set(dialogue, "m_cancelSelectable", Widgets.Button(group.gameObject, "Cancel", 1));
        return dialogue.GetComponent<Menu>();
    }

    private static UIGrid Column(GameObject a_parent, string a_name)
    {
        UIGrid grid = SceneLoader.Add<UIGrid>(a_parent, a_name);
        grid.arrangement = UIGrid.Arrangement.Vertical;
        grid.cellHeight = Widgets.RowHeight;
        return grid;
    }

    /// <summary>
    /// A settings section's button: its title and description and its icon.
    /// </summary>
    private static SpriteLabelButton SectionButton()
    {
        SpriteLabelButton button = SceneLoader.Add<SpriteLabelButton>(SceneLoader.Prefab("SectionButton"));
        SceneLoader.Set(button, "m_titleLabel", Widgets.Label(button.gameObject, "Title"));
        SceneLoader.Set(button, "m_descriptionLabel", Widgets.Label(button.gameObject, "Description"));
        SceneLoader.Set(button, "m_iconSprite", SceneLoader.Add<UISprite>(button.gameObject, "Icon"));
        return button;
    }

    /// <summary>
    /// A setting's row: its name, then its value.
    /// </summary>
    private static UISelectable SettingRow()
    {
        UISelectable row = SceneLoader.Add<UISelectable>(SceneLoader.Prefab("SettingRow"));
        Widgets.Label(row.gameObject, "Name");
        Widgets.Label(row.gameObject, "Value");
        return row;
    }
}
