/*
 * Defines the saved progress and the score tables read from the server. CampaignProgress keeps a
 * campaign's highest unlocked level and a LevelProgress per level index, each holding pint
 * counters. Both classes write JSON through SerializeJson and rebuild from it through
 * DeserializeJson, storing every pint through EncryptForSave and reading it through pint.Parse.
 * LevelsStatus maps campaign names to a last level and a table of scores by level number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public enum SpellKind
{
    None = 0,
    Hammer,
    Shuffle,
    ExtraMoves
}

public enum ArtifactKind
{
    None = 0,
    GoldenKey,
    MagicLamp
}

public class Artifact
{
    public ArtifactKind ArtifactKind;
    public int Level;
    public int Serial;

    public Artifact(ArtifactKind artifactKind, int level, int serial)
    {
        ArtifactKind = artifactKind;
        Level = level;
        Serial = serial;
    }
}

public class CampaignProgress
{
    public pint maxUnlockedLevelIndex;
    public DictionaryFixed<int, LevelProgress> levelProgress = new DictionaryFixed<int, LevelProgress>();

    public static CampaignProgress DeserializeJson(JsonObject source)
    {
        var res = new CampaignProgress();
        if (source == null)
            return res;
        // Every pint is read and written between PushMemberName and PopMemberName, with the same
        // name on both sides. Keep the pairs matched and the names equal when adding a field.
        PintHelper.PushMemberName("maxUnlockedLevelIndex");
        // A missing key leaves the counter at its default, unlike LevelProgress, which reads both
        // of its keys unconditionally.
        if (source.ContainsKey("maxUnlockedLevelIndex"))
            res.maxUnlockedLevelIndex = pint.Parse(source["maxUnlockedLevelIndex"]);
        PintHelper.PopMemberName();
        var levels = source.GetObject("levelProgress");
        if (levels != null)
        {
            foreach (var levelPair in levels)
            {
                PintHelper.PushMemberName(levelPair.Key);
                // Level keys are the index as a decimal string, such as "3", written by
                // SerializeJson below and parsed back with int.Parse.
                res.levelProgress[int.Parse(levelPair.Key)] = LevelProgress.DeserializeJson(levelPair.Value.Obj);
                PintHelper.PopMemberName();
            }
        }
        return res;
    }

    public JsonObject SerializeJson()
    {
        var source = new JsonObject();
        PintHelper.PushMemberName("maxUnlockedLevelIndex");
        source.Add("maxUnlockedLevelIndex", maxUnlockedLevelIndex.EncryptForSave());
        PintHelper.PopMemberName();
        var levels = new JsonObject();
        foreach (var levelPair in levelProgress)
        {
            // The level key is pushed before the level's own member names, mirroring the load
            // order in DeserializeJson.
            PintHelper.PushMemberName(levelPair.Key.ToString());
            levels.Add(levelPair.Key.ToString(), levelPair.Value.SerializeJson());
            PintHelper.PopMemberName();
        }
        source.Add("levelProgress", levels);
        return source;
    }
}

public class LevelProgress
{
    public pint MaxScores;
    public pint TimesFailed;

    public LevelProgress(int maxScores)
    {
        MaxScores = maxScores;
    }

    public static LevelProgress DeserializeJson(JsonObject source)
    {
        // A null source gives MaxScores 0, with TimesFailed left at its default.
        var res = new LevelProgress(0);
        if (source == null)
            return res;
        PintHelper.PushMemberName("MaxScores");
        res.MaxScores = pint.Parse(source["MaxScores"]);
        PintHelper.PopMemberName();
        PintHelper.PushMemberName("TimesFailed");
        res.TimesFailed = pint.Parse(source["TimesFailed"]);
        PintHelper.PopMemberName();
        return res;
    }

    public JsonObject SerializeJson()
    {
        var source = new JsonObject();
        PintHelper.PushMemberName("MaxScores");
        source.Add("MaxScores", MaxScores.EncryptForSave());
        PintHelper.PopMemberName();
        PintHelper.PushMemberName("TimesFailed");
        source.Add("TimesFailed", TimesFailed.EncryptForSave());
        PintHelper.PopMemberName();
        return source;
    }
}

public class SaveNiceDescription
{
    public string DateTime;
    public string Device;
    public string LevelsCompleted;
}

/// <summary>
/// Best scores by campaign and level: the player's (ProgressLogic.GetAllLevelScores) or a friend's, from the server.
/// </summary>
public class LevelsStatus
{
    public DictionaryFixed<Campaign, CampaignInfo> levels;

    public static LevelsStatus DeserializeJson(JsonObject source)
    {
        var res = new LevelsStatus();
        res.levels = new DictionaryFixed<Campaign, CampaignInfo>();
        // A null source or a missing levels object yields an empty table, never null.
        var levels = source == null ? null : source.GetObject("levels");
        if (levels == null)
            return res;
        foreach (var campaignPair in levels)
        {
            var info = new CampaignInfo();
            // Numbers are cast to int, dropping fractions toward zero.
            info.lastLevel = (int)campaignPair.Value.Obj.GetNumber("lastLevel");
            info.levelScores = new DictionaryFixed<int, int>();
            foreach (var score in campaignPair.Value.Obj.GetObject("levelScores"))
                info.levelScores[int.Parse(score.Key)] = (int)score.Value.Number;
            // Campaign keys are enum names. Enum.Parse throws on a name that Campaign lacks, so an
            // unknown campaign fails the whole read.
            res.levels[(Campaign)Enum.Parse(typeof(Campaign), campaignPair.Key)] = info;
        }
        return res;
    }
}

public class CampaignInfo
{
    public DictionaryFixed<int, int> levelScores;
    public int lastLevel;
}
