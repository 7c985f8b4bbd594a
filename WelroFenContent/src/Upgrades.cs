using WelroFen.Stats;

namespace WelroFen.Upgrades;

/// <summary>Indexes the game's rarity colours, so the order here is the order of that table.</summary>
public enum Rarity
{
    Common,
    Uncommon,
    Rare,
}

/// <summary>One upgrade card: it moves a single stat by Amount for each stack taken.</summary>
public sealed record UpgradeDef(string Name, string Description, Rarity Rarity, Stat Stat, float Amount);

/// <summary>One take of a card, by its index into the content pack's upgrades.</summary>
public readonly record struct TakenUpgrade(int UpgradeIndex);
