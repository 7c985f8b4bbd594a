namespace WelroFen.Stats;

/// <summary>
/// Every stat the player carries. The pause menu walks them by number, 0 to 16, so the order is part of
/// the contract: a new stat goes at the end.
/// </summary>
public enum Stat
{
    Damage,
    FireRate,
    ShotSpeed,
    Projectiles,
    ShotLifetime,
    MoveSpeed,
    MaximumHealth,
    DodgeCooldown,
    PickupRadius,
    ExperienceMultiplier,
    Armour,
    DodgeDistance,
    DodgeInvulnerability,
    HitInvulnerability,
    Pierce,
    Spread,
    BlastRadius,
}
