/*
 * Fits when the stars from ProgressLogic.GetTotalStars reach the threshold, ignoring the campaign
 * passed in.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsTotalStars : LevelRequirements
{
    private int stars;

    public LevelRequirementsTotalStars(int stars)
        : base()
    {
        this.stars = stars;
    }

    public override bool Fits(Campaign campaign)
    {
        return ProgressLogic.GetTotalStars() >= stars;
    }
}
