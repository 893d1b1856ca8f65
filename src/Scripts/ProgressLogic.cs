/*
 * Derives and updates player progress kept in The.progress. Each campaign record holds the highest
 * unlocked level index and each level's best score, and these are checked against the configured
 * campaigns in CampaignSetup.Campaigns to give completion, unlock state, stars and counts. A level
 * counts as completed once its best score is above zero. A level unlocks when its campaign's
 * maxUnlockedLevelIndex reaches its index, and level 1 falls back to the campaign's own state,
 * which depends on required campaigns being completed. SetLevelCompleted records a finish and
 * raises unlock indices; bought stars are spent by raising best scores; gold is kept per campaign
 * and summed. GetCampaignProgress creates missing campaign entries on read, so queries that go
 * through it can add entries to The.progress.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class ProgressLogic
{
    internal static HashSet<LevelConfig> gotStar1 = new HashSet<LevelConfig>();
    internal static HashSet<LevelConfig> gotStar2 = new HashSet<LevelConfig>();
    internal static HashSet<LevelConfig> gotStar3 = new HashSet<LevelConfig>();
    /// <summary>
    /// Bought stars that could not yet be placed on completed levels, keyed by the campaign that
    /// was highest unlocked when they were assigned.
    /// </summary>
    private static Dictionary<Campaign, int> StarsBought = new Dictionary<Campaign, int>();
    /// <summary>
    /// Gold per campaign, starting with a zero entry for Campaign.None; AddGold credits the current
    /// highest unlocked campaign and GetCurrentGold adds up every entry.
    /// </summary>
    static private Dictionary<Campaign, int> Gold = new Dictionary<Campaign, int> { { Campaign.None, 0 } };

    /// <summary>
    /// Compares campaigns by enum order and keeps the largest one that is both configured and
    /// unlocked; returns Campaign.None when no progress is loaded or none is unlocked.
    /// </summary>
    public static Campaign GetMaxUnlockedCampaign()
    {
        // Unlock checks read The.progress through GetCampaignProgress, so with no progress loaded
        // the search stops here.
        if (The.progress == null)
            return Campaign.None;
        Campaign result = Campaign.None;
        foreach (Campaign campaign in CampaignSetup.Campaigns.Keys)
            if (IsCampaignUnlocked(campaign) && result < campaign)
                result = campaign;
        return result;
    }

    /// <summary>
    /// Returns 0 for a null level or for any gap in the friend's response, so missing data reads as
    /// no score.
    /// </summary>
    public static int GetScore(FriendInfo thisFriendInfo, LevelConfig levelConfig)
    {
        if (levelConfig == null)
            return 0;
        Campaign campaign = levelConfig.Campaign;
        int index = levelConfig.Index;
        // Each test guards the lookup after it, in this order, so no dereference or key lookup
        // below can fail.
        if (thisFriendInfo.friendInfoResponse == null ||
            thisFriendInfo.friendInfoResponse.campaigns == null ||
            thisFriendInfo.friendInfoResponse.campaigns.levels == null ||
            !thisFriendInfo.friendInfoResponse.campaigns.levels.ContainsKey(campaign) ||
            thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores == null ||
            !thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores.ContainsKey(index))
            return 0;
        return thisFriendInfo.friendInfoResponse.campaigns.levels[campaign].levelScores[index];
    }

    public static long GetCurrentScore()
    {
        return The.gameLogic.score.GetValue();
    }

    /// <summary>
    /// Searches only the highest unlocked campaign and keeps overwriting the result, so it returns
    /// the last unlocked, uncompleted level in Levels order; for example, with levels 1 to 3
    /// unlocked and 1 and 2 completed it returns level 3. Returns null when every unlocked level
    /// there is completed.
    /// </summary>
    public static LevelConfig GetNextUnlockedLevel()
    {
        LevelConfig result = null;
        Campaign campaign = ProgressLogic.GetMaxUnlockedCampaign();
        if (CampaignSetup.Campaigns.ContainsKey(campaign))
        {
            foreach (LevelConfig levelConfig in CampaignSetup.Campaigns[campaign].Levels)
            {
                if (ProgressLogic.IsLevelUnlocked(levelConfig) && !ProgressLogic.IsLevelCompleted(levelConfig))
                    result = levelConfig;
            }
        }
        return result;
    }

    public static CampaignLevelIndex GetMaxUnlockedLevelAndCampaign()
    {
        // Math.Max keeps the level index at 1 or more when a campaign has maxUnlockedLevelIndex 0,
        // for example a fresh campaign gives level 1 instead of 0.
        return new CampaignLevelIndex(GetMaxUnlockedCampaign(), Math.Max(1, GetMaxUnlockedLevel(GetMaxUnlockedCampaign())));
    }

    /// <summary>
    /// Did all levels in final campaign?
    /// </summary>
    public static bool IsGameCompleted()
    {
        // Only the campaign part is used: the game counts as done when the highest unlocked
        // campaign is itself completed.
        CampaignLevelIndex max_unlocked_level_and_campaign = GetMaxUnlockedLevelAndCampaign();
        if (IsCampaignCompleted(max_unlocked_level_and_campaign.campaign))
            return true;
        return false;
    }

    internal static int GetLevelScores(Campaign campaign, int levelIndex)
    {
        LevelProgress levelProgress;
        // A level with no record scores 0; no level entry is created here.
        if (GetCampaignProgress(campaign).levelProgress.TryGetValue(levelIndex, out levelProgress))
            return levelProgress.MaxScores;
        return 0;
    }

    internal static int GetStars(LevelConfig level)
    {
        var levelScores = (float)GetLevelScores(level.Campaign, level.Index);
        return GetStars(level, levelScores);
    }

    /// <summary>
    /// Thresholds are tested in ascending order; with needed scores 100, 200 and 300, a score of
    /// 250 gives 2 stars, 99 gives 0 and 300 gives 3.
    /// </summary>
    public static int GetStars(LevelConfig level, float levelScores)
    {
        if (levelScores < level.GetNeededScoreFor(1))
            return 0;
        if (levelScores < level.GetNeededScoreFor(2))
            return 1;
        if (levelScores < level.GetNeededScoreFor(3))
            return 2;
        return 3;
    }

    public static LevelProgress GetLevelProgress(Campaign campaign, int index)
    {
        CampaignProgress campaignProgress = GetCampaignProgress(campaign);
        LevelProgress ret;
        // An existing record is returned as is so callers can write to it directly.
        if (campaignProgress.levelProgress.TryGetValue(index, out ret)) return ret;
        // A missing level gets a zero-score record stored in the campaign, which does not count as
        // completed, and the stored object is returned so later writes persist.
        ret = new LevelProgress(0);
        campaignProgress.levelProgress[index] = ret;
        return ret;
    }

    public static CampaignProgress GetCampaignProgress(Campaign campaign)
    {
        CampaignProgress ret;
        // A campaign without a record gets a new empty one added to The.progress, so the result is
        // never null as long as The.progress is set.
        if (!The.progress.ProgressByCampaign.TryGetValue(campaign, out ret))
        {
            ret = new CampaignProgress();
            The.progress.ProgressByCampaign.Add(campaign, ret);
        }
        return ret;
    }

    public static void SetLevelCompleted(Campaign campaign, int levelIndex, int scores)
    {
        CampaignProgress campaignProgress = GetCampaignProgress(campaign);
        // The next level unlocks and the index only ever grows: completing level 3 sets
        // maxUnlockedLevelIndex to at least 4.
        campaignProgress.maxUnlockedLevelIndex = Mathf.Max(campaignProgress.maxUnlockedLevelIndex, levelIndex + 1);
        Debug.Log("Level completed:" + campaign + " #" + levelIndex + ":" + scores);
        Wealth.ReturnLife();
        LevelProgress levelProgress;
        // The first result creates the record with this score; later results only raise the best
        // score, so a worse replay keeps the old value.
        if (!campaignProgress.levelProgress.TryGetValue(levelIndex, out levelProgress))
        {
            levelProgress = new LevelProgress(scores);
            campaignProgress.levelProgress[levelIndex] = levelProgress;
        }
        else
        {
            levelProgress.MaxScores = Mathf.Max(levelProgress.MaxScores, scores);
        }

        {
            // The currently loaded level in The.level is unlocked too, apart from the parameters,
            // and it is that level's index and campaign that go to the server together with the
            // given score.
            LevelConfig level = The.level;
            Debug.Log("Complete level " + level.Name);
            CampaignProgress levelCampaignProgress = GetCampaignProgress(level.Campaign);
            levelCampaignProgress.maxUnlockedLevelIndex = Mathf.Max(levelCampaignProgress.maxUnlockedLevelIndex, level.Index + 1);

            Server.UpdateLastLevel(level.Index, level.Campaign, true, scores);
        }
        // Progress is saved only after all records and unlock indices have changed.
        Saves.SaveProgressToServer();
    }

    /// <summary>
    /// Counts every completed record in the given progress, including indices that have no
    /// configured level.
    /// </summary>
    public static int GetTotalCompletedLevelsCount(Progress progress)
    {
        int num = 0;
        foreach (KeyValuePair<Campaign, CampaignProgress> campaignPair in progress.ProgressByCampaign)
        {
            foreach (KeyValuePair<int, LevelProgress> levelPair in campaignPair.Value.levelProgress)
            {
                if (IsCompleted(levelPair.Value))
                {
                    num++;
                }
            }
        }
        return num;
    }

    public static bool IsLevelCompleted(LevelConfig level)
    {
        // A null level is logged and treated as not completed instead of throwing.
        if (level == null)
        {
            Debug.LogError("Trying to get completed state for null level!");
            return false;
        }
        LevelProgress levelProgress;
        if (ProgressLogic.GetCampaignProgress(level.Campaign).levelProgress.TryGetValue(level.Index, out levelProgress))
        {
            return IsCompleted(levelProgress);
        }
        return false;
    }

    public static bool IsLevelStarted(LevelConfig level)
    {
        if (level == null)
        {
            Debug.LogError("Trying to get started state for null level!");
            return false;
        }
        LevelProgress levelProgress;
        if (GetCampaignProgress(level.Campaign).levelProgress.TryGetValue(level.Index, out levelProgress))
        {
            return IsStarted(levelProgress);
        }
        return false;
    }

    /// <summary>
    /// Order matters: a completed campaign has no current level; the level equal to
    /// maxUnlockedLevelIndex is current before the campaign unlock check runs; in an unlocked
    /// campaign with index 0, level 1 is current. For example, with maxUnlockedLevelIndex 4, level
    /// 4 is current.
    /// </summary>
    public static bool IsLevelCurrent(LevelConfig level)
    {
        if (level == null)
        {
            Debug.LogError("Trying to get current state for null level!");
            return false;
        }
        if (IsCampaignCompleted(level.Campaign)) return false;
        if (GetCampaignProgress(level.Campaign).maxUnlockedLevelIndex == level.Index) return true;
        if (!IsCampaignUnlocked(level.Campaign)) return false;
        return (GetCampaignProgress(level.Campaign).maxUnlockedLevelIndex == 0) && (level.Index == 1);
    }

    public static bool IsLevelUnlocked(LevelConfig level)
    {
        return GetLevelUnlockState(level) == UnlockState.Unlocked;
    }

    /// <summary>
    /// Levels at or below maxUnlockedLevelIndex are unlocked; beyond it, level 1 takes the
    /// campaign's state, which may be RequirementsNotMet, and any other level is Locked.
    /// </summary>
    public static UnlockState GetLevelUnlockState(LevelConfig level)
    {
        if (level == null)
        {
            Debug.LogError("Trying to get unlocked state for null level!");
            return UnlockState.Locked;
        }
        if (GetCampaignProgress(level.Campaign).maxUnlockedLevelIndex >= level.Index)
            return UnlockState.Unlocked;
        if (level.Index != 1) return UnlockState.Locked;
        return GetCampaignUnlockState(level.Campaign);
    }

    public static bool IsCampaignUnlocked(Campaign campaign)
    {
        return GetCampaignUnlockState(campaign) == UnlockState.Unlocked;
    }

    /// <summary>
    /// Campaigns unlocked by default skip all checks; otherwise every required campaign must be
    /// completed (an empty list counts as met) before IsCampaignAvailable chooses between Unlocked
    /// and RequirementsNotMet; unmet requirements give Locked.
    /// </summary>
    public static UnlockState GetCampaignUnlockState(Campaign campaign)
    {
        CampaignConfig campaignSettings = CampaignSetup.Campaigns[campaign];
        if (campaignSettings.IsUnlockedByDefault())
            return UnlockState.Unlocked;
        bool areRequirementsMet = true;
        foreach (Campaign requirementCampaign in campaignSettings.Requirements)
        {
            areRequirementsMet = areRequirementsMet && IsCampaignCompleted(requirementCampaign);
        }
        if (areRequirementsMet) return IsCampaignAvailable(campaign);
        return UnlockState.Locked;
    }

    /// <summary>
    /// Completed when maxUnlockedLevelIndex is past the level count or the last level has a
    /// positive score; with 10 levels, completing level 10 sets the index to 11, which is greater
    /// than 10.
    /// </summary>
    public static bool IsCampaignCompleted(Campaign campaign)
    {
        CampaignProgress campaignProgress = GetCampaignProgress(campaign);
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        LevelConfig lastLevel = null;
        int num = campaignConfig.Levels.Count - 1;
        // A campaign with no levels has no last level, so it is logged and never reported as
        // completed.
        if (num >= 0 && campaignConfig.Levels.Count > num)
            lastLevel = campaignConfig.Levels[num];
        else
        {
            Debug.LogError("Last level not found: " + num + " & " + campaignConfig.Levels.Count);
            return false;
        }
        bool result = campaignProgress.maxUnlockedLevelIndex > campaignConfig.Levels.Count || IsLevelCompleted(lastLevel);
        return result;
    }

    /// <summary>
    /// The map can be skipped only while no level in any campaign has been completed.
    /// </summary>
    public static bool CanSkipMap()
    {
        return GetTotalCompletedLevelsCount(The.progress) == 0;
    }

    public static int GetMaxUnlockedLevel(Campaign c)
    {
        return ProgressLogic.GetCampaignProgress(c).maxUnlockedLevelIndex;
    }

    /// <summary>
    /// Builds a snapshot of best scores for completed levels only, with lastLevel set to the
    /// highest completed index; a campaign with no completed levels still appears, with lastLevel 0
    /// and no scores.
    /// </summary>
    public static LevelsStatus GetAllLevelScores()
    {
        LevelsStatus ret = new LevelsStatus();
        ret.levels = new DictionaryFixed<Campaign, CampaignInfo>();
        foreach (KeyValuePair<Campaign, CampaignProgress> progresses in The.progress.ProgressByCampaign)
        {
            Campaign campaign = progresses.Key;
            CampaignProgress levelProgresses = progresses.Value;
            // Null campaign records are left out of the snapshot.
            if (levelProgresses != null)
            {
                var campaignInfo = new CampaignInfo();
                campaignInfo.levelScores = new DictionaryFixed<int, int>();
                int lastLevelIndex = 0;
                foreach (KeyValuePair<int, LevelProgress> levels in levelProgresses.levelProgress)
                {
                    LevelProgress level = levels.Value;
                    int index = levels.Key;
                    if (level != null && IsCompleted(level))
                    {
                        lastLevelIndex = Math.Max(lastLevelIndex, index);
                        campaignInfo.levelScores.Add(index, level.MaxScores);
                    }
                }
                campaignInfo.lastLevel = lastLevelIndex;
                ret.levels.Add(campaign, campaignInfo);
            }
        }
        return ret;
    }

    /// <summary>
    /// Any positive best score counts as completed, whatever the star thresholds are.
    /// </summary>
    private static bool IsCompleted(LevelProgress level)
    {
        return level.MaxScores > 0;
    }

    private static bool IsStarted(LevelProgress level)
    {
        return level.MaxScores > 0 || level.TimesFailed > 0;
    }

    /// <summary>
    /// Sums stars over configured levels rather than stored records, so records for unconfigured
    /// indices add nothing; reading each level goes through GetCampaignProgress and can add
    /// campaign records.
    /// </summary>
    public static int GetTotalStars()
    {
        int num = 0;
        foreach (KeyValuePair<Campaign, CampaignConfig> keyValuePair in CampaignSetup.Campaigns)
        {
            CampaignConfig value = keyValuePair.Value;
            if (value != null && value.Levels != null)
            {
                foreach (LevelConfig level in value.Levels)
                {
                    if (level != null)
                    {
                        num += ProgressLogic.GetStars(level);
                    }
                }
            }
        }
        return num;
    }

    public static int GetStarsInCampaign(Campaign campaign)
    {
        int num = 0;
        if (CampaignSetup.Campaigns.ContainsKey(campaign) && CampaignSetup.Campaigns[campaign] != null)
        {
            foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
            {
                if (level != null)
                {
                    num += ProgressLogic.GetStars(level);
                }
            }
        }
        return num;
    }

    /// <summary>
    /// Tries again to place the stored leftover stars of the current highest campaign and keeps
    /// whatever still does not fit.
    /// </summary>
    private static void AssignBoughtStars()
    {
        Campaign c = GetMaxUnlockedCampaign();
        StarsBought[c] = AssignStars(StarsBought[c]);
    }

    /// <summary>
    /// Places what it can on completed levels first; only the remainder is stored for the highest
    /// unlocked campaign, whose entry is created at 0 when missing, and star listeners are then
    /// notified.
    /// </summary>
    public static void AssignBoughtStars(int amount)
    {
        int num = AssignStars(amount);
        Campaign maxUnlockedCampaign = GetMaxUnlockedCampaign();
        if (!StarsBought.ContainsKey(maxUnlockedCampaign))
        {
            StarsBought.Add(maxUnlockedCampaign, 0);
            Debug.Log("Stars bought not found for campaign:" + maxUnlockedCampaign);
        }
        StarsBought[maxUnlockedCampaign] = StarsBought[maxUnlockedCampaign] + num;
        GuiBase.UpdateResourceListeners(ResourceType.Star, "AssignBoughtStars");
    }

    /// <summary>
    /// Walks the highest unlocked campaign's levels in order, giving each completed level up to 2
    /// stars and taking 2 off the amount per completed level. For example, 5 stars over three
    /// completed levels go 2, 2, 1 and the amount runs 5, 3, 1, -1, so 0 is returned; with only one
    /// completed level, 3 is returned.
    /// </summary>
    private static int AssignStars(int amount)
    {
        Campaign maxUnlockedCampaign = GetMaxUnlockedCampaign();
        if (CampaignSetup.Campaigns.ContainsKey(maxUnlockedCampaign))
        {
            foreach (LevelConfig levelConfig in CampaignSetup.Campaigns[maxUnlockedCampaign].Levels)
            {
                if (amount <= 0)
                    break;
                if (IsLevelCompleted(levelConfig))
                {
                    int leftAmount = Math.Min(amount, 2);
                    IncreaseStarsCount(levelConfig, leftAmount);
                    amount -= 2;
                }
            }
        }
        else
        {
            Debug.LogError("Campaign setup does not contains campaign: " + maxUnlockedCampaign);
        }
        return Mathf.Max(0, amount);
    }

    /// <summary>
    /// Each step sets the best score to exactly the next star's threshold, so one step adds one
    /// star and, since the current score is below that threshold, never lowers it; a 1-star level
    /// given 2 steps ends at the 3-star threshold.
    /// </summary>
    private static void IncreaseStarsCount(LevelConfig level, int leftAmount)
    {
        if (!IsLevelCompleted(level))
            return;
        for (int i = 0; i < leftAmount && GetStars(level) < 3; i++)
            GetLevelProgress(level.Campaign, level.Index).MaxScores = level.GetNeededScoreFor(GetStars(level) + 1);
    }

    /// <summary>
    /// TryGetValue leaves gold at 0 for a campaign with no entry, so the first credit starts from
    /// zero; a negative amount subtracts.
    /// </summary>
    public static void AddGold(int amount)
    {
        int gold;
        Gold.TryGetValue(GetMaxUnlockedCampaign(), out gold);
        Gold[GetMaxUnlockedCampaign()] = gold + amount;
        GuiBase.UpdateResourceListeners(ResourceType.Gold, "Add gold!");
    }

    public static int GetCurrentGold()
    {
        int num = 0;
        foreach (KeyValuePair<Campaign, int> keyValuePair in Gold)
        {
            num += keyValuePair.Value;
        }
        return num;
    }

    /// <summary>
    /// Campaign.None is always available; otherwise any completed or started level unlocks the
    /// campaign, and only then are the configured level requirements checked, with a failed check
    /// giving RequirementsNotMet rather than Locked.
    /// </summary>
    private static UnlockState IsCampaignAvailable(Campaign campaign)
    {
        if (campaign == Campaign.None)
        {
            Debug.Log("'None' campaign is available");
            return UnlockState.Unlocked;
        }
        if (ProgressLogic.GetCompletedLevelsCount(campaign) > 0)
        {
            return UnlockState.Unlocked;
        }
        if (IsCampaignStarted(campaign))
        {
            return UnlockState.Unlocked;
        }
        if (CampaignSetup.Campaigns[campaign].levelRequirements.Fits(campaign))
        {
            return UnlockState.Unlocked;
        }
        return UnlockState.RequirementsNotMet;
    }

    public static int GetCompletedLevelsCount(Campaign campaign)
    {
        int num = 0;
        foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
        {
            if (ProgressLogic.IsLevelCompleted(level))
            {
                num++;
            }
        }
        return num;
    }

    private static bool IsCampaignStarted(Campaign campaign)
    {
        foreach (LevelConfig level in CampaignSetup.Campaigns[campaign].Levels)
        {
            if (ProgressLogic.IsLevelStarted(level))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Scans the artifacts stored in progress and returns on the first one of the given kind.
    /// </summary>
    public static bool HasArtifact(ArtifactKind artifactKind)
    {
        foreach (KeyValuePair<int, Artifact> artifactPair in The.progress.Artifacts)
        {
            Artifact artifact = artifactPair.Value;
            if (artifact.ArtifactKind == artifactKind)
            {
                return true;
            }
        }
        return false;
    }

    public static void AddArtifact(ArtifactKind artifactKind)
    {
        // The new artifact's serial is the current artifact count, so sequential additions get 0,
        // 1, 2 and so on.
        int i = The.progress.Artifacts.Count;
        Artifact artifact = new Artifact(artifactKind, 1, i);
        The.progress.Artifacts.Add(artifact.Serial, artifact);
        // This saves locally through Saves.SaveProgress, while SetLevelCompleted uses
        // SaveProgressToServer.
        Saves.SaveProgress();
    }
}
