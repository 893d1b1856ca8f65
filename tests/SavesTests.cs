/*
 * Tests how game progress is stored and restored: a local save round trip, recovery when the local
 * key is gone, member-bound encryption of protected ints, tolerant parsing of unknown enum names,
 * the comparison that picks the better save, and the text form of a save description. The
 * constructor's Game.Start and Game.NewProgress give each test a fresh The.progress. Completions
 * recorded through Game.Complete are what the later counts and comparisons judge.
 */
using UnityEngine;
using Xunit;

public class SavesTests
{
    public SavesTests()
    {
        Game.Start();
        Game.NewProgress();
    }

    [Fact]
    public void ProgressSurvivesASaveAndALoadAndTheServerKeepsTheBetterOne()
    {
        // A Game.Run follows each completion. The checks further down expect both completions to
        // come back after the local key is deleted.
        Game.Complete(Campaign.None, 1, 2500);
        Game.Run();
        Game.Complete(Campaign.None, 2, 1600);
        Game.Run();
        The.progress.Boosters[SpellKind.Hammer] = 3;
        Saves.SaveProgress();

        ScenesLogic.SetCampaignGameType();
        Game.Run();
        // After the campaign reload, the booster count written by SaveProgress reads back, and
        // scene index 1 is loaded.
        Assert.Equal(3, (int)The.progress.Boosters[SpellKind.Hammer]);
        Assert.Equal(1, Application.loadedLevel);

        // With the local "progress" key removed, the reload still yields two completed levels and
        // level 1's 2500 score. The unlocked level is 3, one past the last completed level 2.
        PlayerPrefs.DeleteKey("progress");
        ScenesLogic.SetCampaignGameType();
        Game.Run();
        Assert.Equal(2, ProgressLogic.GetTotalCompletedLevelsCount(The.progress));
        Assert.Equal(2500, (int)ProgressLogic.GetLevelProgress(Campaign.None, 1).MaxScores);
        Assert.Equal(3, ProgressLogic.GetMaxUnlockedLevel(Campaign.None));
        // Saves.LoadProgress also sees two completed levels, so the restored progress is readable
        // locally again.
        Assert.Equal(2, ProgressLogic.GetTotalCompletedLevelsCount(Saves.LoadProgress()));
    }

    [Fact]
    public void AValueSavedUnderOneMemberDoesNotReadBackUnderAnother()
    {
        pint value = 1234;
        // The saved text depends on the member name pushed on PintHelper. It parses back to 1234
        // only while "Boosters" is pushed; after PopMemberName the same text gives another value.
        PintHelper.PushMemberName("Boosters");
        var saved = value.EncryptForSave();
        Assert.NotEqual("1234", saved);
        Assert.Equal(1234, (int)pint.Parse(saved));
        PintHelper.PopMemberName();
        Assert.NotEqual(1234, (int)pint.Parse(saved));
    }

    [Fact]
    public void AnUnknownCampaignFallsBackToTheFirstWithTheErrorLogged()
    {
        Progress progress = null;
        // The JSON names a campaign the Campaign enum lacks and writes the booster key with an
        // escape sequence. Parsing logs an enum parse error but still yields a None campaign entry
        // and a Hammer booster.
        var log = Game.Output(() => progress = Progress.Deserialize("{\"ProgressByCampaign\":{\"Atlantis\":{}},\"Boosters\":{\"\\\\u0048ammer\":\"0\"}}"));
        Assert.Contains("Enum parse error", log);
        Assert.True(progress.ProgressByCampaign.ContainsKey(Campaign.None));
        Assert.True(progress.Boosters.ContainsKey(SpellKind.Hammer));
    }

    [Fact]
    public void TheSaveWithMoreCompletedLevelsIsBetter()
    {
        // The copy is taken by a serialize/deserialize round trip before any completion. One
        // completion then makes the live progress better. The reverse is false, and a progress is
        // not better than itself.
        var other = Progress.Deserialize(The.progress.Serialize());
        Game.Complete(Campaign.None, 1, 1000);
        Assert.True(The.progress.IsBetterThan(other));
        Assert.False(other.IsBetterThan(The.progress));
        Assert.False(The.progress.IsBetterThan(The.progress));
    }

    [Fact]
    public void TheDescriptionIsReadWithAndWithoutSeparators()
    {
        // The text is split on semicolons into date-time, device and level count. With no
        // separator, the whole text becomes the date-time and Device stays null.
        var description = Progress.GetDescriptionFromText("2026-12-10 20:05;Pixel;4");
        Assert.Equal("2026-12-10 20:05", description.DateTime);
        Assert.Equal("Pixel", description.Device);
        description.LevelsCompleted = "4";
        Assert.Equal("Pixel, 2026-12-10 20:05: 4 levels completed", The.progress.GetNiceDescription(description));

        var plain = Progress.GetDescriptionFromText("2026-12-10 20:05");
        Assert.Equal("2026-12-10 20:05", plain.DateTime);
        Assert.Null(plain.Device);

        Game.Complete(Campaign.None, 1, 1000);
        // The packed form ends with ";", the device model, ";" and the completed count, here 1
        // after a single completion.
        Assert.EndsWith(";" + SystemInfo.deviceModel + ";1", The.progress.GetPackedNiceDescription());
    }
}
