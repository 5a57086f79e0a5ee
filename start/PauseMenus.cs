using UnityEngine;

/// <summary>
/// The pause menu of the "UI" scene, which the menu manager holds: the pause menu manager and its
/// menu (on the Pause stack) with the pause screen (blank: nothing on it is reached from the start
/// screen) and the settings page. The settings page lists the settings sections as buttons (made
/// from a button prefab when it first shows) and draws the settings of the section in view as rows
/// (made from a row prefab) beside them, inside the page's selection lock.
/// </summary>
public static class PauseMenus
{
    public static PauseMenuManager Build(GameObject a_parent)
    {
        PauseMenuManager manager = SceneLoader.Add<PauseMenuManager>(a_parent, "PauseMenuManager");
        PauseMenu pauseMenu = Widgets.Menu<PauseMenu>(manager.gameObject, "PauseMenu", MenuManager.StackPriority.Pause);
        SceneLoader.Set(pauseMenu, "m_pauseScreen", SceneLoader.Child(pauseMenu.gameObject, "PauseScreen"));
        SceneLoader.Set(pauseMenu, "m_settingsMenu", SettingsPage(pauseMenu.gameObject));
        SceneLoader.Set(manager, "m_pauseMenu", pauseMenu);
        return manager;
    }

    private static PauseMenuSettingsSubMenu SettingsPage(GameObject a_parent)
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
        SceneLoader.Set(settings, "m_menuContents", contents);
        return settings;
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
