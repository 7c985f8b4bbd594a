using System.Collections.Generic;
using WelroFen.Stats;
using WelroFen.Upgrades;

namespace WelroFen.Content;

/// <summary>The upgrade cards on offer, and the player's stats before any card is taken.</summary>
public sealed record ContentPack(IReadOnlyList<UpgradeDef> Upgrades, IReadOnlyDictionary<Stat, float> PlayerStats);
