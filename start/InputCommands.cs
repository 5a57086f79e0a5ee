using System;
using InControl;
using UnityEngine;

/// <summary>
/// The start's input commands, one a line: "press NAME" or "release NAME" sets the input stand-ins
/// (InControl.InputManager.SetKeyPressed, SetMouseButtonPressed, Input.SetKey), NAME being one of
/// the game's input actions (an InputButton: its first key or mouse binding) or else a key, by its
/// InControl Key or engine KeyCode name (a key with both names is pressed for both, as one key of
/// the keyboard is); a number runs that many frames; "show" prints what the screen would show
/// (ScreenReport). Blank lines do nothing.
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

        if (words.Length == 1 && words[0] == "show")
        {
            Console.Write(ScreenReport.Describe());
            return true;
        }

        if (words.Length == 2 && (words[0] == "press" || words[0] == "release"))
        {
            if (!SetPressed(words[1], words[0] == "press"))
            {
                a_error = "No input action or key named " + words[1] + " (a line: press NAME, release NAME, show or a number of frames)";
                return false;
            }
            return true;
        }

        a_error = "Not a command: " + a_line + " (a line: press NAME, release NAME, show or a number of frames)";
        return false;
    }

    /// <summary>
    /// Presses or releases the first key or mouse button bound to the action, or else the key.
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
        bool known = false;
        if (IsName(typeof(Key), a_name))
        {
            InControl.InputManager.SetKeyPressed((Key)Enum.Parse(typeof(Key), a_name), a_pressed);
            known = true;
        }
        if (IsName(typeof(KeyCode), a_name))
        {
            Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), a_name), a_pressed);
            known = true;
        }
        return known;
    }

    private static bool IsName(Type a_enum, string a_name)
    {
        return Array.IndexOf(Enum.GetNames(a_enum), a_name) >= 0;
    }
}
