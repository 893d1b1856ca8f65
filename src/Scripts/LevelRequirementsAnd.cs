/*
 * Fits only when every child requirement fits, stopping at the first failure; an empty list fits.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsAnd : LevelRequirementsComposite
{
    public LevelRequirementsAnd()
        : base()
    {
    }

    public override bool Fits(Campaign campaign)
    {
        foreach (var r in requirements)
        {
            if (!r.Fits(campaign))
                return false;
        }
        return true;
    }
}
