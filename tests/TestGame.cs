using System.IO;
using UnityEngine;

// Loads the game's scene through the host's loop, with PlayerPrefs in a file of the test's own.
public static class TestGame
{
    public static readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "game-tests-playerprefs-" + System.Guid.NewGuid() + ".txt");

    // A first launch: no saved data.
    public static GameHost Fresh()
    {
        File.Delete(PrefsFile);
        return Reload();
    }

    // The next run: reads back what the previous one saved.
    public static GameHost Reload()
    {
        PlayerPrefs.FilePath = PrefsFile;
        return new GameHost();
    }

    public static string Run(this GameHost host, params string[] commands)
    {
        string output = "";
        foreach (var command in commands) output += host.Execute(command);
        return output;
    }
}
