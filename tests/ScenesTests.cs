/*
 * Tests scene navigation and the prefab library that supplies popups and faces. The first two
 * tests follow a level from load to quit, then into replay and next-level offers; the scene
 * reached on quitting depends on how the level was opened. The rest check that PrefabLibrary picks
 * popup variants by screen width, hands back a reused preloaded popup, keeps popups across several
 * configs and finds faces by name. Tests that change Screen.width or the library's contents put
 * them back before ending.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScenesTests
{
    public ScenesTests()
    {
        Game.Start();
        Game.NewProgress();
    }

    [Fact]
    public void LevelsOpenInTheGameSceneAndQuittingLeadsWhereTheGameKindSays()
    {
        var level = Game.Level(Campaign.None, 1);
        ScenesLogic.LoadLevel(level);
        Game.Run();
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Same(level, The.level);
        ScenesLogic.QuitGame();
        Game.Run();
        // Quitting a level opened with LoadLevel leads to scene index 3.
        Assert.Equal(3, Application.loadedLevel);

        ScenesLogic.LoadEditorLevel(level);
        Game.Run();
        ScenesLogic.QuitGame();
        Game.Run();
        // Quitting a level opened through the editor leads to scene index 4.
        Assert.Equal(4, Application.loadedLevel);

        ScenesLogic.LoadRandomServerLevel(level);
        Game.Run();
        ScenesLogic.QuitGame();
        Game.Run();
        // Quitting a random server level leads to scene 1 with the game kind back at Campaign and
        // progress still present.
        Assert.Equal(1, Application.loadedLevel);
        Assert.Equal(GameKind.Campaign, The.gameKind);
        Assert.NotNull(The.progress);
        Assert.True(ScenesLogic.CanLoadEditor());
    }

    [Fact]
    public void ReplayAndNextLevelOfferThisLevelAndTheNextCampaignsFirst()
    {
        // Setting The.level directly, without loading it, is enough for Replay. Replay logs a
        // rate-us request and offers level 3 of the None campaign.
        The.level = Game.Level(Campaign.None, 3);
        var log = Game.Output(ScenesLogic.Replay);
        Assert.Contains("rate-us", log);
        Assert.StartsWith("None 3:", Game.Popup<ReplayLevelPopup>().shown);
        // From the third None level, NextLevel offers Meadow 1, and Play then loads that same
        // level object.
        ScenesLogic.NextLevel();
        Assert.StartsWith("Meadow 1:", Game.Popup<ReplayLevelPopup>().shown);
        Game.Popup<ReplayLevelPopup>().Play();
        Game.Run();
        Assert.Same(Game.Level(Campaign.Meadow, 1), The.level);
    }

    [Fact]
    public void ThePopupIsChosenByScreenWidthWidestFirst()
    {
        // Variants are matched by minWideScreenWidth, widest first. At a width of 1280 the 1024
        // variant fits; at 800 only the 0 variant does.
        Screen.width = 1280;
        Assert.Equal(1024, PrefabLibrary.GetPopup(typeof(ConfirmPopup)).minWideScreenWidth);
        Screen.width = 800;
        Assert.Equal(0, PrefabLibrary.GetPopup(typeof(ConfirmPopup)).minWideScreenWidth);
        // A negative width matches no variant. The library logs "noone is matching" and returns
        // the widest variant, 1024.
        Screen.width = -1;
        Assert.Contains("noone is matching", Game.Output(() => PrefabLibrary.GetPopup(typeof(ConfirmPopup))));
        Assert.Equal(1024, PrefabLibrary.GetPopup(typeof(ConfirmPopup)).minWideScreenWidth);
        Screen.width = 1280;
    }

    [Fact]
    public void APreloadedPopupIsHandedBackAfterReset()
    {
        // A preloaded popup sits under the GuiBase popup parent. Asking again returns the same
        // instance deactivated, even after it was set active.
        var popup = PrefabLibrary.GetPreloadedPopup(typeof(CompletedGamePopup));
        Assert.Same(GuiBase.GetPopupParent(), popup.gameObject.parent);
        popup.gameObject.SetActive(true);
        Assert.Same(popup, PrefabLibrary.GetPreloadedPopup(typeof(CompletedGamePopup)));
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void EveryPrefabConfigKeepsItsPopups()
    {
        var configs = (Resources.Load("PrefabConfigList") as GameObject).GetComponent<PrefabConfigList>().PrefabConfigs;
        // The extra config reuses the first config's first popup and has empty face and music
        // lists. Adding it beside the originals must not lose CompletedGamePopup.
        var extra = new GameObject("PrefabConfig").AddComponent<PrefabConfig>();
        extra.Popups = new List<IngamePopup> { configs[0].Popups[0] };
        extra.DialogFaces = new List<Texture2D>();
        extra.MusicTracks = new List<MusicConfig>();
        PrefabLibrary.Clear();
        PrefabLibrary.Add(new List<PrefabConfig>(configs) { extra });
        Assert.NotNull(PrefabLibrary.GetPopup(typeof(CompletedGamePopup)));
        // The library is rebuilt from the original configs so later tests see the usual set.
        PrefabLibrary.Clear();
        PrefabLibrary.Add(configs);
    }

    [Fact]
    public void FacesAreFoundByName()
    {
        // The face whose name matches is returned, and null is returned for an unknown name.
        Assert.Equal("Hero", PrefabLibrary.GetFace("Hero").name);
        Assert.Null(PrefabLibrary.GetFace("Nobody"));
    }
}
