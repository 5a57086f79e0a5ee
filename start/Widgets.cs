using UnityEngine;

/// <summary>
/// The plain interface pieces the scenes' menus are made of, as the scene loader makes them: a
/// menu on a stack of the menu manager, a button (a selectable at its place in its screen, so
/// navigation finds it) and a label (a UILabel that takes its text from the string libraries
/// through its UILocalize; the text content is missing, so it shows none).
/// </summary>
public static class Widgets
{
    /// <summary>
    /// The height of a row of buttons.
    /// </summary>
    public const float RowHeight = 50f;

    public static Menu Menu(GameObject a_parent, string a_name, MenuManager.StackPriority a_priority)
    {
        Menu menu = SceneLoader.Add<Menu>(a_parent, a_name);
        SceneLoader.Set(menu, "m_priority", a_priority);
        return menu;
    }

    /// <summary>
    /// A menu whose component T requires a Menu (RequireComponent).
    /// </summary>
    public static T Menu<T>(GameObject a_parent, string a_name, MenuManager.StackPriority a_priority) where T : Component
    {
        T screen = SceneLoader.Add<T>(a_parent, a_name);
        SceneLoader.Set(screen.GetComponent<Menu>(), "m_priority", a_priority);
        return screen;
    }

    /// <summary>
    /// The panel that a menu's content goes under, for a menu that runs its coroutines on its own
    /// object: that object stays active, and the panel, a fading Transition that deactivates what
    /// it hides, shows and hides the content.
    /// </summary>
    public static GameObject Panel(Component a_menu)
    {
        SceneLoader.Set(a_menu.GetComponent<Menu>(), "m_deactivateOnHide", false);
        Transition panel = SceneLoader.Add<Transition>(a_menu.gameObject, "Panel");
        SceneLoader.Add<UIPanel>(panel.gameObject);
        return panel.gameObject;
    }

    /// <summary>
    /// A button in the a_row'th row of its screen, counted from the top.
    /// </summary>
    public static UISelectable Button(GameObject a_parent, string a_name, int a_row)
    {
        UISelectable button = SceneLoader.Add<UISelectable>(a_parent, a_name);
        button.transform.localPosition = new Vector3(0f, -RowHeight * a_row, 0f);
        return button;
    }

    public static UILabel Label(GameObject a_parent, string a_name)
    {
        UILabel label = SceneLoader.Add<UILabel>(a_parent, a_name);
        SceneLoader.Add<UILocalize>(label.gameObject);
        return label;
    }
}
