// Starts the game once for all tests, as the Player does: scene table, scene 0, frames; the servers'
// stand-in runs in the test process and HttpClient.DefaultProxy points the game's addresses at it.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Game
{
    static Game()
    {
        // A new temporary file per run keeps saves from being shared between runs.
        PlayerPrefs.path = Path.Combine(Path.GetTempPath(), "match3-tests-" + Guid.NewGuid() + ".json");
        StartServer();
        // The first server's proxy is kept so tests that swap DefaultProxy can put it back.
        server = HttpClient.DefaultProxy;
        Program.RegisterScenes();
        Application.LoadLevelAsync(0);
        Run();
        // The start-up scene is recorded here because tests change loadedLevel later.
        sceneAfterStart = Application.loadedLevel;
    }

    public static readonly int sceneAfterStart;

    // Points the game's addresses back at the servers' stand-in the game signed in with.
    public static readonly IWebProxy server;

    public static void Start() { }

    public static void Run() { PlayerLoop.RunUntilIdle(); }

    // A servers' stand-in of its own, with nothing stored yet, for the game's addresses.
    public static GameServer StartServer()
    {
        // Port 0 makes the system pick a free port. The listener is stopped so the server can bind
        // that port.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        var server = new GameServer();
        server.Start(port);
        // All game requests go through this proxy, so the game's addresses reach the local server.
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port);
        return server;
    }

    public static void NewProgress()
    {
        // Pending frames run first, so queued work ends before the progress is replaced.
        Run();
        The.gameKind = GameKind.Campaign;
        The.progress = Progress.CreateDefaultSave();
    }

    public static LevelConfig Level(Campaign campaign, int index)
    {
        // index is 1-based, so level 1 is at position 0.
        return CampaignSetup.Campaigns[campaign].Levels[index - 1];
    }

    public static int Stars(Campaign campaign, int index)
    {
        return ProgressLogic.GetStars(Level(campaign, index), ProgressLogic.GetLevelProgress(campaign, index).MaxScores);
    }

    public static void Complete(Campaign campaign, int index, int score)
    {
        The.level = Level(campaign, index);
        ProgressLogic.SetLevelCompleted(campaign, index, score);
    }

    public static AbstractPaymentService AddCheatsPaymentService()
    {
        return (AbstractPaymentService)Integration.instance.gameObject.AddComponent(typeof(The).Assembly.GetType("CheatsPaymentService"));
    }

    public static T Popup<T>() where T : IngamePopup
    {
        return (T)UnityEngine.Object.FindObjectOfType(typeof(T));
    }

    /// <summary>
    /// Console output is captured, and the console is restored even if the action throws.
    /// </summary>
    public static string Output(Action action)
    {
        var output = new StringWriter();
        var console = Console.Out;
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(console); }
        return output.ToString();
    }
}
