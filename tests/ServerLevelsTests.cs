/*
 * Tests the exchange of player-made levels: publishing, downloading a random level behind a
 * warning, rating it, and an admin flow that checks or bans a level. Each test gets its own
 * GameServer from Game.StartServer. Dispose quits the game scene, stops that server and points
 * HttpClient.DefaultProxy back at Game.server. The Publish and Click helpers call Game.Run right
 * after acting.
 */
using System;
using System.Net.Http;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ServerLevelsTests : IDisposable
{
    readonly GameServer server;

    public ServerLevelsTests()
    {
        Game.Start();
        Game.NewProgress();
        server = Game.StartServer();
    }

    public void Dispose()
    {
        ScenesLogic.QuitGame();
        Game.Run();
        server.Stop();
        // The proxy is reset here because a test can leave it pointing at another address.
        HttpClient.DefaultProxy = Game.server;
    }

    static void Publish(string author)
    {
        // A fresh editor level with only the author set is published. The tests expect the first
        // published level to come back with id "L1".
        var level = EditorGui.CreateNewLevel();
        level.author = author;
        ServerLevels.Publish(level);
        Game.Run();
    }

    static void Click(string key)
    {
        // Buttons are found by their localized caption, so keys go through Localization.Get.
        GUI.Click(Localization.Get(key));
        Game.Run();
    }

    [Fact]
    public void APublishedLevelIsDownloadedAndPlayed()
    {
        Publish("Ann");
        // Loading an unchecked level first shows a CheckLevelWarning confirm. Only after Ok does
        // the Game scene open with kind RandomServerLevel.
        ScenesLogic.LoadUnCheckedLevelButton();
        Game.Run();
        var warning = Game.Popup<ConfirmPopup>();
        Assert.Contains(Localization.Get("CheckLevelWarning"), warning.shown);
        warning.Ok();
        Game.Run();
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(GameKind.RandomServerLevel, The.gameKind);
        Assert.Equal("L1", The.level.id);
        Assert.Contains("[Label Ann]", GUI.screen);
        // Clicking the "4" button logs a rating of 4 for L1.
        var log = Game.Output(() => { GUI.Click("4"); Game.Run(); });
        Assert.Contains("rate L1", log);
        Assert.Contains("rating 4", log);
    }

    [Fact]
    public void WithoutLevelsThePlayerIsToldSo()
    {
        ScenesLogic.LoadCheckedLevelButton();
        Game.Run();
        Assert.Contains(Localization.Get("NoRandomLevels"), Game.Popup<ConfirmPopup>().shown);
        Game.Popup<ConfirmPopup>().Ok();
        Game.Run();
    }

    [Fact]
    public void AnAdminChecksOrBansALevelAndABannedLevelIsNeverServed()
    {
        // The private static admin flag is set by reflection. Because it is static, it is cleared
        // at the end.
        var admin = typeof(ServerLevels).GetField("admin", BindingFlags.NonPublic | BindingFlags.Static);
        admin.SetValue(null, true);
        Publish("Bob");
        // PlayRandomLevel(false) opens the unchecked level. After MarkAsChecked,
        // PlayRandomLevel(true) finds L1 as checked.
        ServerLevels.PlayRandomLevel(false);
        Game.Run();
        Click("MarkAsChecked");
        ServerLevels.PlayRandomLevel(true);
        Game.Run();
        Assert.Equal("L1", The.level.id);
        Assert.True(ServerLevels.currentLevelIsChecked);

        // Once the level is banned, even the checked request finds no level and shows
        // NoRandomLevels.
        Click("MarkAsBanned");
        ServerLevels.PlayRandomLevel(true);
        Game.Run();
        Assert.Contains(Localization.Get("NoRandomLevels"), Game.Popup<ConfirmPopup>().shown);
        Game.Popup<ConfirmPopup>().Close();
        admin.SetValue(null, false);
    }
}
