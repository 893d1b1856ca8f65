/*
 * Fits only for a premium account as reported by Wealth, whatever the campaign.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsVip : LevelRequirements
{
    public LevelRequirementsVip()
        : base()
    {
    }

    public override bool Fits(Campaign campaign)
    {
        return Wealth.IsPremiumAccount();
    }
}
