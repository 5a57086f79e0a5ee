using System;
using UnityEngine;

/// <summary>
/// The engine's part of the start: builds the boot scenes (Boot), runs the frame loop until the
/// game reaches its start screen, then follows the standard input, one command a line:
///   press ACTION, release ACTION   one of the game's input actions (an InputButton name, e.g.
///                                  Dodge): its first key or mouse binding is pressed or released
///   press KEY, release KEY         a key (an InControl Key name, e.g. Space)
///   N                              runs N frames
/// A press or release takes effect on the next frame run. The start ends when its input ends and
/// the last command's frames have run, or when the game quits. The engine stand-in prints what the
/// game logs; the start prints each game state entered.
/// </summary>
public static class Program
{
    /// <summary>
    /// The frames the boot may take to reach the start screen (a minute at 60 frames a second).
    /// </summary>
    private const int k_maxBootFrames = 3600;

    public static int Main(string[] a_args)
    {
        Boot.Build();
        if (!Boot.RunToStartScreen(k_maxBootFrames))
        {
            if (EngineLoop.QuitRequested)
            {
                return 0;
            }
            Console.Error.WriteLine("The game did not reach GameState_StartScreen within " + k_maxBootFrames + " frames.");
            return 1;
        }

        string line;
        while ((line = Console.ReadLine()) != null && !EngineLoop.QuitRequested)
        {
            string error;
            if (!InputCommands.Run(line, out error))
            {
                Console.Error.WriteLine(error);
                return 1;
            }
        }
        return 0;
    }
}
