using System;
using System.Text;
using UnityEngine;

/// <summary>
/// What the screen would show, for the start's "show" command (nothing is drawn here): the menus
/// open on each of the menu manager's stacks, bottom to top; the visible selectables, the hovered
/// one marked (the interface camera's, which the keys go to); the visible labels with their text
/// (empty where the text content is missing), each named with its parent; and what is heard: each
/// sound channel's volume. A piece is visible when it is active in the hierarchy and no panel or
/// widget it lies in is faded out (alpha 0).
/// </summary>
public static class ScreenReport
{
    public static string Describe()
    {
        StringBuilder report = new StringBuilder();
        if (MenuManager.Instance != null)
        {
            foreach (MenuManager.StackPriority priority in Enum.GetValues(typeof(MenuManager.StackPriority)))
            {
                foreach (Menu menu in MenuManager.Instance.GetStack(priority).Stack)
                {
                    report.AppendLine("menu " + priority + ": " + menu.name);
                }
            }
        }

        foreach (UISelectable selectable in UnityEngine.Object.FindObjectsOfType<UISelectable>())
        {
            if (selectable.IsValid && !selectable.IsFallthrough && IsVisible(selectable))
            {
                report.AppendLine((selectable.gameObject == UICamera.hoveredObject ? "> " : "  ") + "selectable " + selectable.name);
            }
        }

        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
        {
            if (label.enabled && IsVisible(label))
            {
                string parent = label.transform.parent != null ? label.transform.parent.name + "/" : string.Empty;
                report.AppendLine("label " + parent + label.name + (label.text.Length > 0 ? ": " + label.text : string.Empty));
            }
        }

        if (SoundManager.Instance != null)
        {
            foreach (SoundChannel.Type type in Enum.GetValues(typeof(SoundChannel.Type)))
            {
                report.AppendLine("sound " + type + ": volume " + SoundManager.Instance.GetChannelByType(type).Volume.ToString("0.###"));
            }
        }
        return report.ToString();
    }

    private static bool IsVisible(Component a_component)
    {
        for (Transform transform = a_component.transform; transform != null; transform = transform.parent)
        {
            foreach (UIRect rect in transform.GetComponents<UIRect>())
            {
                if (rect.alpha <= 0f)
                {
                    return false;
                }
            }
        }
        return true;
    }
}
