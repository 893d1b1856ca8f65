/*
 * Each test starts from an empty default save and drives campaign progress through ProgressLogic.
 * The Game helpers complete levels, and the test then checks stars, level and campaign unlock
 * states, requirement checks, game completion, and bought stars and gold. xUnit builds a new
 * instance for each test, so the constructor runs before every test. The started game is shared,
 * and tests that change rubies, the premium account or friends set them back before they end.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CampaignTests
{
    /// <summary>
    /// Game.Start only forces Game's static constructor to run once. NewProgress runs frames until
    /// idle and then swaps in a default save, so stars and unlocks left by an earlier test are
    /// gone.
    /// </summary>
    public CampaignTests()
    {
        Game.Start();
        Game.NewProgress();
    }

    /// <summary>
    /// Completes levels 1 to 3 of the campaign, each with exactly the score GetNeededScoreFor gives
    /// for that star count. The campaign needs at least three levels, or Game.Level throws.
    /// </summary>
    static void CompleteCampaign(Campaign campaign, int stars)
    {
        for (int i = 1; i <= 3; i++)
            Game.Complete(campaign, i, Game.Level(campaign, i).GetNeededScoreFor(stars));
    }

    /// <summary>
    /// Level 1 scored at 1500 gives 1 star, and that unlocks level 2. Three levels at 1 star each
    /// leave Meadow at RequirementsNotMet. Replaying them at 2 stars gives a total of 6, not
    /// 1+1+1+2+2+2, so each level counts only its best score. Six stars open Meadow, while
    /// Mountains stays Locked.
    /// </summary>
    [Fact]
    public void WinsGiveStarsUnlockTheNextLevelAndOpenTheNextCampaignWhenItsRequirementsFit()
    {
        var level2 = Game.Level(Campaign.None, 2);
        Assert.Equal(UnlockState.Locked, ProgressLogic.GetLevelUnlockState(level2));
        Game.Complete(Campaign.None, 1, 1500);
        Assert.Equal(1, Game.Stars(Campaign.None, 1));
        Assert.True(ProgressLogic.IsLevelUnlocked(level2));
        Assert.Equal(level2, ProgressLogic.GetNextUnlockedLevel());
        Assert.Equal(UnlockState.Locked, ProgressLogic.GetCampaignUnlockState(Campaign.Meadow));

        CompleteCampaign(Campaign.None, 1);
        Assert.Equal(UnlockState.RequirementsNotMet, ProgressLogic.GetCampaignUnlockState(Campaign.Meadow));
        Assert.Equal(Campaign.None, ProgressLogic.GetMaxUnlockedCampaign());

        CompleteCampaign(Campaign.None, 2);
        Assert.Equal(6, ProgressLogic.GetTotalStars());
        Assert.Equal(Campaign.Meadow, ProgressLogic.GetMaxUnlockedCampaign());
        Assert.Equal(UnlockState.Locked, ProgressLogic.GetCampaignUnlockState(Campaign.Mountains));
    }

    [Fact]
    public void EachRequirementFailsThenFits()
    {
        // Every requirement is built with a threshold that the empty save cannot meet: 2 stars, 2
        // total stars, 50 rubies, 1 friend, the golden key and a premium account.
        var stars = new LevelRequirementsStars(2);
        var totalStars = new LevelRequirementsTotalStars(2);
        var ruby = new LevelRequirementsRuby(50);
        var friends = new LevelRequirementsFriends(1);
        var artifact = new LevelRequirementsArtifact(ArtifactKind.GoldenKey);
        var vip = new LevelRequirementsVip();
        var all = new LevelRequirements[] { stars, totalStars, ruby, friends, artifact, vip };
        Assert.All(all, r => Assert.False(r.Fits(Campaign.None)));
        Assert.True(new LevelRequirementsNone().Fits(Campaign.None));

        // Each step meets one requirement: 2000 on level 1 reaches the 2-star mark, then 50
        // rubies, one friend, the golden key and a premium account.
        Game.Complete(Campaign.None, 1, 2000);
        Wealth.Set(WealthType.RUBIES, 50, TransactionType.Game);
        Friends.UpdateFriends(new List<FriendInfo> { new FriendInfo() });
        ProgressLogic.AddArtifact(ArtifactKind.GoldenKey);
        Wealth.Set(WealthType.PREMIUM_ACCOUNT, 1, TransactionType.Purchase);
        Assert.All(all, r => Assert.True(r.Fits(Campaign.None)));
        // The stars requirement is counted per campaign, and Meadow has no completed levels, so it
        // fails there even though it fits for Campaign.None.
        Assert.False(stars.Fits(Campaign.Meadow));

        // Sets rubies, the premium account and friends back to none, because the constructor only
        // replaces the progress save.
        Wealth.Set(WealthType.RUBIES, 0, TransactionType.Game);
        Wealth.Set(WealthType.PREMIUM_ACCOUNT, 0, TransactionType.Game);
        Friends.UpdateFriends(new List<FriendInfo>());
    }

    [Fact]
    public void AndNeedsEveryRequirementOrNeedsOne()
    {
        // The And group holds None, 10 rubies and 2 friends. The query methods look through its
        // members, so it reports a ruby need of 10, a friends need of 2 and no artifact.
        var and = new LevelRequirementsAnd { new LevelRequirementsNone(), new LevelRequirementsRuby(10), new LevelRequirementsFriends(2) };
        var or = new LevelRequirementsOr { new LevelRequirementsVip(), new LevelRequirementsRuby(10) };
        Assert.False(and.Fits(Campaign.None));
        Assert.False(or.Fits(Campaign.None));
        Assert.True(and.IsRuby() && and.IsFriends() && !and.IsArtifact());
        Assert.Equal(10, and.GetRuby());
        Assert.Equal(2, and.GetFriends());

        // With 10 rubies the Or group fits through its ruby member. The And group still fails,
        // because its 2-friend member is unmet.
        Wealth.Set(WealthType.RUBIES, 10, TransactionType.Game);
        Assert.True(or.Fits(Campaign.None));
        Assert.False(and.Fits(Campaign.None));
        Wealth.Set(WealthType.RUBIES, 0, TransactionType.Game);
    }

    /// <summary>
    /// The game counts as completed once the highest unlocked campaign is done. Three stars on
    /// every level of Campaign.None open Meadow, so the game is not completed yet. Completing
    /// Meadow leaves Mountains at RequirementsNotMet, so the game is completed. A premium account
    /// then unlocks Mountains, which makes the game incomplete again until Mountains is completed
    /// at 1 star per level.
    /// </summary>
    [Fact]
    public void TheGameIsCompletedWithTheHighestUnlockedCampaign()
    {
        Assert.False(ProgressLogic.IsGameCompleted());
        CompleteCampaign(Campaign.None, 3);
        Assert.False(ProgressLogic.IsGameCompleted());
        CompleteCampaign(Campaign.Meadow, 3);
        Assert.Equal(UnlockState.RequirementsNotMet, ProgressLogic.GetCampaignUnlockState(Campaign.Mountains));
        Assert.True(ProgressLogic.IsGameCompleted());
        Wealth.Set(WealthType.PREMIUM_ACCOUNT, 1, TransactionType.Purchase);
        Assert.Equal(Campaign.Mountains, ProgressLogic.GetMaxUnlockedCampaign());
        Assert.False(ProgressLogic.IsGameCompleted());
        CompleteCampaign(Campaign.Mountains, 1);
        Assert.True(ProgressLogic.IsGameCompleted());
        Wealth.Set(WealthType.PREMIUM_ACCOUNT, 0, TransactionType.Game);
    }

    /// <summary>
    /// Levels 1 and 2 are completed at 1000 and 3000. Three bought stars raise both to 3 stars.
    /// Level 3, never completed, stays at 0, so bought stars go only to completed levels.
    /// </summary>
    [Fact]
    public void BoughtStarsRaiseCompletedLevelsUpToThreeStarsAndGoldGoesToTheUnlockedCampaign()
    {
        Game.Complete(Campaign.None, 1, 1000);
        Game.Complete(Campaign.None, 2, 3000);
        ProgressLogic.AssignBoughtStars(3);
        Assert.Equal(3, Game.Stars(Campaign.None, 1));
        Assert.Equal(3, Game.Stars(Campaign.None, 2));
        Assert.Equal(0, Game.Stars(Campaign.None, 3));

        CompleteCampaign(Campaign.None, 2);
        // Reads gold before adding to it, so the check holds whatever gold the earlier completions
        // gave.
        var gold = ProgressLogic.GetCurrentGold();
        ProgressLogic.AddGold(5);
        Assert.Equal(gold + 5, ProgressLogic.GetCurrentGold());
    }
}
