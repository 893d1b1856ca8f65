/*
 * Fits when the player owns the stored artifact, whatever the campaign. It reports itself as an
 * artifact requirement so that composites can expose the kind.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class LevelRequirementsArtifact : LevelRequirements
{
    private ArtifactKind artifact;

    public LevelRequirementsArtifact(ArtifactKind artifact)
        : base()
    {
        this.artifact = artifact;
    }

    public override bool Fits(Campaign campaign)
    {
        return ProgressLogic.HasArtifact(artifact);
    }

    public override bool IsArtifact()
    {
        return true;
    }

    public override ArtifactKind GetArtifact()
    {
        return artifact;
    }
}
