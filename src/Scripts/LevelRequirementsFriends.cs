/*
 * Fits when the player's friend count reaches the stored threshold, whatever the campaign.
 * GetFriends exposes that threshold to composites.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsFriends : LevelRequirements
{
    private int friends;

    public LevelRequirementsFriends(int friends)
        : base()
    {
        this.friends = friends;
    }

    public override bool Fits(Campaign campaign)
    {
        return Friends.GetFriendsCount() >= friends;
    }

    public override bool IsFriends()
    {
        return true;
    }

    public override int GetFriends()
    {
        return friends;
    }
}
