using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh world for each test: the engine reset, its own persistent folder, the output captured and
/// the web stand-in listening where http_proxy points, serving stubs/web.
/// </summary>
public static class World
{
    public static readonly string web = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/web"));
    public static readonly WebServer server = new WebServer(new Uri(Environment.GetEnvironmentVariable("http_proxy")).Port, web);
    public static StringWriter log;
    static readonly string seed = Application.streamingAssetsPath;

    static World()
    {
        server.start();
    }

    public static void reset()
    {
        Engine.reset();
        server.folder = web;
        Application.streamingAssetsPath = seed;
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "dino-tests", Guid.NewGuid().ToString());
        Directory.CreateDirectory(Application.persistentDataPath);
        Console.SetOut(log = new StringWriter());
        Program.register();
    }

    /// <summary>The menu scene loaded and its first frames run.</summary>
    public static void menu()
    {
        reset();
        Engine.load(0);
        Engine.run(0.5f);
    }

    /// <summary>Play pressed in the menu and the game scene loaded, before its first frame.</summary>
    public static GameManager game()
    {
        menu();
        Program.command("click btnPlay");
        Engine.frame();
        return UnityEngine.Object.FindObjectOfType<GameManager>();
    }

    public static GameObject find(string name) => Engine.objects.First(o => o.name == name);
}
