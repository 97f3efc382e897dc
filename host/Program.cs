// The start: does Unity's part for "GameScene" and takes typed commands (see README).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        PlayerPrefs.UseFile(Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "player.prefs");
        SceneManager.SetBuilder(GameScene.Build);
        EngineLoop.LoadFirstScene("GameScene");
        EngineLoop.Step();
        // With a path argument the commands come from that file, otherwise from standard input;
        // the loop ends at end of input or when Execute returns false.
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        var console = new HostConsole(Console.Out);
        Console.WriteLine(HostConsole.Help);
        string line;
        while ((line = input.ReadLine()) != null)
        {
            try
            {
                if (!console.Execute(line))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                // A failing command prints the inner exception's message when there is one, and
                // the loop goes on to the next line, so one bad command does not end the session.
                Console.WriteLine("! " + (e.InnerException ?? e).Message);
            }
        }
        EngineLoop.Quit();
        return 0;
    }
}
