/*
 * These tests check how Sim combines base stats with taken cards, and that BossTuning leaves any
 * value not named at its default.
 */
using System.Collections.Generic;
using System.Linq;
using WelroFen.Content;
using WelroFen.Run;
using WelroFen.Stats;
using WelroFen.Upgrades;
using Xunit;

namespace WelroFen.Tests;

public class ContentTests
{
    [Fact]
    public void StatValueIsTheBasePlusEachCardTimesItsStacks()
    {
        var pack = new ContentPack(
            new[]
            {
                new UpgradeDef("Heavy", "", Rarity.Common, Stat.Damage, 2f),
                new UpgradeDef("Pierce", "", Rarity.Rare, Stat.Pierce, 1f),
            },
            new Dictionary<Stat, float> { [Stat.Damage] = 10f, [Stat.MaximumHealth] = 100f });
        var sim = new Sim(pack);
        // Three takes: card 1 once, then card 0 twice. Damage reads 10 + 2 × 2 = 14. Pierce has no
        // base, so it reads 0 + 1 × 1 = 1.
        sim.TakeUpgrade(1);
        sim.TakeUpgrade(0);
        sim.TakeUpgrade(0);

        // PlayerHealth is read from MaximumHealth when Sim is built, before any take.
        Assert.Equal(100f, sim.PlayerHealth);
        Assert.Equal(10f, sim.BaseStatValue(Stat.Damage));
        Assert.Equal(14f, sim.StatValue(Stat.Damage));
        Assert.Equal(0f, sim.BaseStatValue(Stat.Pierce));
        Assert.Equal(1f, sim.StatValue(Stat.Pierce));
        Assert.Equal(new[] { 2, 1 }, sim.UpgradeStacks);
        Assert.Equal(new[] { 1, 0, 0 }, sim.UpgradesTaken.Select(t => t.UpgradeIndex));
    }

    [Fact]
    public void BossTuningLeavesUnnamedValuesAtZero()
    {
        // Only two values are named. Every other field must equal default(BossTuning).
        var tuning = new BossTuning(SlamRadius: 3f, VentDamageTwo: 7f);

        Assert.Equal(0, tuning.SlamIntervalTicks);
        Assert.Equal(0f, tuning.VentDamage);
        Assert.Equal(default(BossTuning) with { SlamRadius = 3f, VentDamageTwo = 7f }, tuning);
    }
}
