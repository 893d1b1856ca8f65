/*
 * Fits when the stars earned within the given campaign alone reach the threshold.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsStars : LevelRequirements
{
    private int stars;

    public LevelRequirementsStars(int stars)
        : base()
    {
        this.stars = stars;
    }

    public override bool Fits(Campaign campaign)
    {
        return ProgressLogic.GetStarsInCampaign(campaign) >= stars;
    }
}
