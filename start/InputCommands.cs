using System;
using InControl;
using UnityEngine;

/// <summary>
/// The start's input commands, one a line: "press NAME" or "release NAME" sets the input stand-in
/// (InControl.InputManager.SetKeyPressed, SetMouseButtonPressed), NAME being one of the game's input
/// actions (an InputButton: its first key or mouse binding) or else an InControl Key; a number runs
/// that many frames. Blank lines do nothing.
/// </summary>
public static class InputCommands
{
    /// <summary>
    /// Carries out the command; false, with the reason, when the line is no command.
    /// </summary>
    public static bool Run(string a_line, out string a_error)
    {
        a_error = null;
        string[] words = a_line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
        {
            return true;
        }

        int frames;
        if (words.Length == 1 && int.TryParse(words[0], out frames) && frames >= 0)
        {
            for (int i = 0; i < frames && !EngineLoop.QuitRequested; i++)
            {
                EngineLoop.RunFrame();
            }
            return true;
        }

        if (words.Length == 2 && (words[0] == "press" || words[0] == "release"))
        {
            if (!SetPressed(words[1], words[0] == "press"))
            {
                a_error = "No input action or key named " + words[1] + " (a line: press NAME, release NAME or a number of frames)";
                return false;
            }
            return true;
        }

        a_error = "Not a command: " + a_line + " (a line: press NAME, release NAME or a number of frames)";
        return false;
    }

    /// <summary>
    /// Presses or releases the key, or the first key or mouse button bound to the action.
    /// </summary>
    private static bool SetPressed(string a_name, bool a_pressed)
    {
        if (IsName(typeof(InputButton), a_name) && a_name != InputButton.Count.ToString() && Fentera.InputManager.Instance != null)
        {
            PlayerAction action = Fentera.InputManager.Instance.GetPlayerAction((InputButton)Enum.Parse(typeof(InputButton), a_name));
            if (action != null)
            {
                foreach (BindingSource binding in action.Bindings)
                {
                    KeyBindingSource key = binding as KeyBindingSource;
                    MouseBindingSource mouse = binding as MouseBindingSource;
                    if (key != null)
                    {
                        InControl.InputManager.SetKeyPressed(key.Control.GetInclude(0), a_pressed);
                        return true;
                    }
                    if (mouse != null)
                    {
                        InControl.InputManager.SetMouseButtonPressed(mouse.Control, a_pressed);
                        return true;
                    }
                }
            }
        }
        if (IsName(typeof(Key), a_name))
        {
            InControl.InputManager.SetKeyPressed((Key)Enum.Parse(typeof(Key), a_name), a_pressed);
            return true;
        }
        return false;
    }

    private static bool IsName(Type a_enum, string a_name)
    {
        return Array.IndexOf(Enum.GetNames(a_enum), a_name) >= 0;
    }
}
