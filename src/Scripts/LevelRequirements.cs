using UnityEngine;
using Boomlagoon.JSON;

public abstract class LevelRequirements
{
    public LevelRequirements()
    {
    }

    public abstract bool Fits(Campaign campaign);

    public virtual bool IsFriends()
    {
        return false;
    }

    public virtual bool IsRuby()
    {
        return false;
    }

    public virtual bool IsArtifact()
    {
        return false;
    }

    public virtual int GetFriends()
    {
        return 0;
    }

    public virtual int GetRuby()
    {
        return 0;
    }

    public virtual ArtifactKind GetArtifact()
    {
        return ArtifactKind.None;
    }
}
