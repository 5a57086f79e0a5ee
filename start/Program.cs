using System;
using UnityEngine;

/// <summary>
/// The engine's part of the start: runs the frame loop and prints what the project logs.
/// Each line of the standard input is a number of frames to run; the start ends with its input.
/// </summary>
public static class Program
{
    public static int Main(string[] a_args)
    {
        EngineLoop.RunFrame();

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            int frames;
            if (int.TryParse(line.Trim(), out frames))
            {
                EngineLoop.RunFrames(frames);
            }
        }

        return 0;
    }
}
