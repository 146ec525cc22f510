// The start: loads the game's scene, runs the player loop on game time and reads the host's commands
// (see README.md) from standard input, one a line, until `quit` or the end of the input.
using System;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        var host = new GameHost();
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            Console.Write(host.Execute(line));
        Application.Quit();
    }
}
