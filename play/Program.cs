// The start: does the engine's part of a Unity player. It builds the game's one scene in code (Scene.Build), loads
// it, and plays it frame by frame from session commands read one a line from the files named as arguments or from
// standard input (Session; README, "Start"). The engine's log is printed as it happens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string missing = args.FirstOrDefault(a => !File.Exists(a));
        if (missing != null)
        {
            Console.Error.WriteLine("no session file " + missing);
            return 1;
        }
        EngineHost.Reset();
        EngineHost.LogSink = Console.WriteLine;
        EngineHost.LoadScene(Scene.Build);
        foreach (string line in args.Length > 0 ? args.SelectMany(File.ReadLines) : Lines(Console.In))
        {
            if (!Session.Run(line))
            {
                break;
            }
        }
        return 0;
    }

    private static IEnumerable<string> Lines(TextReader reader)
    {
        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            yield return line;
        }
    }
}
