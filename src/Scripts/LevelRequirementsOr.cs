/*
 * Fits as soon as any child fits; an empty list never fits.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsOr : LevelRequirementsComposite
{
    public LevelRequirementsOr()
        : base()
    {
    }

    public override bool Fits(Campaign campaign)
    {
        foreach (var r in requirements)
        {
            if (r.Fits(campaign))
                return true;
        }
        return false;
    }
}
