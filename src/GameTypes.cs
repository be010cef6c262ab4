public interface ISaveDataAsset
{
    void Init();
    void Save();
}

/// <summary>
/// Gear upgrades are written under GearHitPoint / GearStrength and read under Weapon / Armor.
/// The int values are keys in the save file.
/// </summary>
public enum UpgradeType
{
    HeroHitPoint,
    HeroStrength,
    HeroConstitution,
    GearHitPoint,
    GearStrength,
    Weapon = GearHitPoint,
    Armor = GearStrength
}

/// <summary>
/// The values are keys in the save file.
/// </summary>
public enum ResourceCode
{
    Glory = 0,
    Iron = 1
}

public enum GlobalBuffType
{
    Melee,
    Projectile,
    Defence,
    HitPoint
}

public enum PuzzleNotificationType
{
    NoAllyOnField,
    FlagManAttacked
}

public enum StageStatus
{
    Undiscovered,
    Selectable,
    Cleared
}

public enum CountryCode
{
    English,
    Korean,
    Japanese
}

public enum TargetCameraType
{
    Yup,
    Zup
}
