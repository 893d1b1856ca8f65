/*
 * Collects child requirements through Add. Together with IEnumerable, Add lets instances be built
 * with collection-initializer syntax. Subclasses decide how Fits combines the children. The Is*
 * queries return true if any child reports that kind. The Get* queries return the value of the
 * first such child in insertion order, or 0 or ArtifactKind.None when no child matches. Both kinds
 * of query call the child's own overrides, so nested composites are searched too.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Boomlagoon.JSON;

public abstract class LevelRequirementsComposite : LevelRequirements, IEnumerable<LevelRequirements>
{
    protected List<LevelRequirements> requirements;

    public LevelRequirementsComposite()
        : base()
    {
        requirements = new List<LevelRequirements>();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public void Add(LevelRequirements requirements)
    {
        this.requirements.Add(requirements);
    }

    public new IEnumerator<LevelRequirements> GetEnumerator()
    {
        return requirements.GetEnumerator();
    }

    public override bool IsFriends()
    {
        foreach (var r in requirements)
        {
            if (r.IsFriends())
                return true;
        }
        return false;
    }

    public override bool IsRuby()
    {
        foreach (var r in requirements)
        {
            if (r.IsRuby())
                return true;
        }
        return false;
    }

    public override bool IsArtifact()
    {
        foreach (var r in requirements)
        {
            if (r.IsArtifact())
                return true;
        }
        return false;
    }

    /// <summary>
    /// Only the first friends child counts: children Friends(3) then Friends(5) give 3, even inside
    /// an And.
    /// </summary>
    public override int GetFriends()
    {
        foreach (var r in requirements)
        {
            if (r.IsFriends())
                return r.GetFriends();
        }
        return 0;
    }

    public override int GetRuby()
    {
        foreach (var r in requirements)
        {
            if (r.IsRuby())
                return r.GetRuby();
        }
        return 0;
    }

    public override ArtifactKind GetArtifact()
    {
        foreach (var r in requirements)
        {
            if (r.IsArtifact())
                return r.GetArtifact();
        }
        return ArtifactKind.None;
    }
}
