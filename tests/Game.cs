using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine is static state: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the example's game as a new install would, and catches what it prints.
/// </summary>
public static class Game
{
    static readonly StringWriter output = new StringWriter();

    static Game()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS", Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json"));
        Console.SetOut(output);
    }

    /// <summary>
    /// A new install, run for the given seconds of game time (Home is up after 4).
    /// </summary>
    public static void Start(float seconds = 4)
    {
        PlayerPrefs.DeleteAll();
        APIManager.isLogin = false;
        APIManager.token = string.Empty;
        Music.isMusic = Sound.isSound = 1;
        Scenes.Start();
        Engine.Run(seconds);
    }

    /// <summary>
    /// What was printed since the last call.
    /// </summary>
    public static string Printed()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>
    /// A backend sign-in as a new user; its reply arrives the next frame.
    /// </summary>
    public static void Login()
    {
        APIService.LoginFB(Guid.NewGuid().ToString());
        Engine.Frame();
    }
}
