/*
 * Describes the campaigns and finds their levels. CampaignSetup holds one CampaignConfig per
 * campaign, each with an unlock flag, a requirement tree and the campaigns it depends on. A config
 * loads its levels from Resources on first use and caches them. CampaignLevelIndex names a level
 * by campaign and 1-based index, and moves on to the next enum value's campaign after a campaign's
 * last level.
 */
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public enum Campaign
{
    None = 0,
    Meadow,
    Mountains
}

public enum GameKind
{
    Campaign = 0,
    Editor,
    RandomServerLevel
}

public enum UnlockState
{
    Unlocked,
    Locked,
    RequirementsNotMet
}

public static class CampaignSetup
{
    /// <summary>
    /// Only None is unlocked by default. Meadow depends on None and an Or of three requirements.
    /// Mountains depends on Meadow and an And of a total-stars requirement with an inner Or, so
    /// requirement nodes can nest.
    /// </summary>
    public static readonly DictionaryFixed<Campaign, CampaignConfig> Campaigns = new DictionaryFixed<Campaign, CampaignConfig>
    {
        { Campaign.None, new CampaignConfig(Campaign.None, true, new LevelRequirementsNone()) },
        { Campaign.Meadow, new CampaignConfig(Campaign.Meadow, false, new LevelRequirementsOr
            {
                new LevelRequirementsTotalStars(6),
                new LevelRequirementsRuby(50),
                new LevelRequirementsFriends(3)
            }, Campaign.None) },
        { Campaign.Mountains, new CampaignConfig(Campaign.Mountains, false, new LevelRequirementsAnd
            {
                new LevelRequirementsTotalStars(12),
                new LevelRequirementsOr
                {
                    new LevelRequirementsArtifact(ArtifactKind.GoldenKey),
                    new LevelRequirementsVip(),
                    new LevelRequirementsStars(3)
                }
            }, Campaign.Meadow) },
    };
}

public class CampaignConfig
{
    public readonly Campaign campaign;
    public readonly LevelRequirements levelRequirements;
    public readonly List<Campaign> Requirements;
    private readonly bool unlockedByDefault;
    private List<LevelConfig> levels;

    public CampaignConfig(Campaign campaign, bool unlockedByDefault, LevelRequirements levelRequirements, params Campaign[] requirements)
    {
        this.campaign = campaign;
        this.unlockedByDefault = unlockedByDefault;
        this.levelRequirements = levelRequirements;
        Requirements = new List<Campaign>(requirements);
    }

    public bool IsUnlockedByDefault()
    {
        return unlockedByDefault;
    }

    /// <summary>
    /// Levels of the campaign, read from Resources/Levels/Campaign/N in the JSON LevelConfig.Serialize writes.
    /// </summary>
    public List<LevelConfig> Levels
    {
        get
        {
            if (levels == null)
            {
                levels = new List<LevelConfig>();
                TextAsset file;
                // Files are named 1, 2, 3 and so on. Loading stops at the first number with no
                // file, so a gap hides every later level.
                while ((file = Resources.Load<TextAsset>("Levels/" + campaign + "/" + (levels.Count + 1))) != null)
                {
                    var go = new GameObject(file.name);
                    // The level objects outlive scene loads because the list caches them for the
                    // whole run.
                    Object.DontDestroyOnLoad(go);
                    var level = LevelConfig.Deserialize(file.text, go.AddComponent<LevelConfig>());
                    // The JSON carries neither field, so the file's folder and position supply
                    // them.
                    level.Campaign = campaign;
                    level.Index = levels.Count + 1;
                    levels.Add(level);
                }
            }
            return levels;
        }
    }
}

public class CampaignLevelIndex
{
    public Campaign campaign;
    public int index;

    public CampaignLevelIndex(Campaign campaign, int index)
    {
        this.campaign = campaign;
        this.index = index;
    }

    public static CampaignLevelIndex ConvertLevelConfig(LevelConfig level)
    {
        return new CampaignLevelIndex(level.Campaign, level.Index);
    }

    /// <summary>
    /// The level after this one: the next in its campaign, or the next campaign's first after the last.
    /// </summary>
    public static CampaignLevelIndex GetNextLevelConfig(LevelConfig level)
    {
        if (level.Index < CampaignSetup.Campaigns[level.Campaign].Levels.Count)
            return new CampaignLevelIndex(level.Campaign, level.Index + 1);
        // Relies on Campaign values being consecutive. After Meadow's last level comes Mountains
        // 1; after Mountains' last there is no next key, so the same level is returned.
        if (CampaignSetup.Campaigns.ContainsKey(level.Campaign + 1))
            return new CampaignLevelIndex(level.Campaign + 1, 1);
        return ConvertLevelConfig(level);
    }

    public LevelConfig GetLevelConfig()
    {
        // Converts the 1-based index to the list's 0-based position.
        return CampaignSetup.Campaigns[campaign].Levels[index - 1];
    }

    public override string ToString()
    {
        return campaign + " #" + index;
    }
}
