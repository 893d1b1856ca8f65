/*
 * Compares the ruby balance from Wealth.Get with the stored amount. GetRuby exposes that amount to
 * composites.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsRuby : LevelRequirements
{
    private int ruby;

    public LevelRequirementsRuby(int ruby)
        : base()
    {
        this.ruby = ruby;
    }

    public override bool Fits(Campaign campaign)
    {
        return Wealth.Get(WealthType.RUBIES) >= ruby;
    }

    public override bool IsRuby()
    {
        return true;
    }

    public override int GetRuby()
    {
        return ruby;
    }
}
