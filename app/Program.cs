// The start: plays the Unity host's part. It registers the levels, builds level 0, runs frames
// and takes the typed commands of shared/DESIGN.md from standard input, one a line.
using System;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") Engine.ServerUrl = args[i + 1];
            else if (args[i] == "--data") Engine.DataPath = args[i + 1];
            else if (args[i] == "--page") Engine.PageUrl = args[i + 1];
        }
        Levels.Register();
        Engine.LoadLevel(0);
        Engine.Run(Host.SettleSeconds);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            Host.Command(line);
        }
        return 0;
    }
}
