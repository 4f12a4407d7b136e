using System;
using System.IO;
using Player;
using UnityEngine;

// The start: dotnet run --project player [-- --prefs FILE] [--screen WIDTHxHEIGHT]
// Reads one command a line from standard input until quit or the end of input.
string prefs = "player-prefs.txt";
for (int i = 0; i + 1 < args.Length; i += 2)
{
    if (args[i] == "--prefs")
        prefs = args[i + 1];
    else if (args[i] == "--screen")
    {
        string[] size = args[i + 1].Split('x');
        Screen.width = int.Parse(size[0]);
        Screen.height = int.Parse(size[1]);
    }
}

PlayerPrefs.UseFile(Path.GetFullPath(prefs));
Scene.Load();
Console.WriteLine(Commands.Help);

string line;
while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
{
    try
    {
        string output = Commands.Run(line);
        if (output.Length > 0)
            Console.WriteLine(output);
    }
    catch (Exception e)
    {
        Console.WriteLine("error: " + e);
    }
}
Commands.Run("quit");
