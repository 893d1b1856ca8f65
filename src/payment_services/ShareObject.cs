using UnityEngine;

/// <summary>
/// Each new member needs a case in GooglePlus.CallStreamPublish, which throws on values it does not
/// list.
/// </summary>
public enum ShareActionTypes {
    BonusDaily,
    BonusReferral,
    BonusPerDay,
    BonusOneTime,
    BonusVip,
    CollectArtifact,
    UnlockMonster,
    UnlockSpell,
    UnlockBuilding,
    UpgradeMonster,
    UpgradeSpell,
    UpgradeBuilding,
    LevelUp,
    Win
}

public class ShareObject {
    public ShareActionTypes type;
    public string title = string.Empty;
    public string message = string.Empty;
    public string imageUrl = string.Empty;
}
