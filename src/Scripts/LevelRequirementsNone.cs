/*
 * Fits every campaign unconditionally, so it adds no condition at all.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsNone : LevelRequirements
{
    public LevelRequirementsNone()
        : base()
    {
    }

    public override bool Fits(Campaign campaign)
    {
        return true;
    }
}
