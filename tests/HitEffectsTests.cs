/*
 * These tests feed SimEvents to HitEffects and check what they become: a flash and a punch per
 * damaged actor, and a flare with a spark per block. An impact leaves a chip. Each Age call moves
 * every effect one step towards gone, and Clear drops them all.
 */
using Godot;
using WelroFen.Game;
using WelroFen.Run;
using Xunit;

namespace WelroFen.Tests;

public class HitEffectsTests
{
    private static SimEvent Damaged(long target, float landed) => new(SimEventKind.Damaged, target, landed, default, default);

    private static void Age(HitEffects effects, int times)
    {
        for (int i = 0; i < times; i++) effects.Age();
    }

    [Fact]
    public void EventsBecomeAFlashAFlareWithItsSparkAndChips()
    {
        var effects = new HitEffects();
        effects.Consume(new[]
        {
            Damaged(1, 30f),
            new SimEvent(SimEventKind.Blocked, 2, 0f, new(5f, 6f), new(0.6f, 0.8f)),
            new SimEvent(SimEventKind.Impact, 3, 0f, new(7f, 8f), new(0.6f, -0.8f)),
        });

        Assert.True(effects.TryHit(1, 100f, out float flash, out float punch));
        // These are the flash and punch for 30 landed out of 100 health.
        Assert.Equal(0.685f, flash, 0.0001f);
        Assert.Equal(0.19f, punch, 0.0001f);
        Assert.Equal(1f, effects.BlockFlare(2));
        // A blocked actor gets a flare but no hit.
        Assert.False(effects.TryHit(2, 100f, out _, out _));
        // Both the spark and the chip take the event's position and point opposite the event's
        // direction.
        Assert.Equal(new HitEffects.Spark(new Vector2(5f, 6f), new Vector2(-0.6f, -0.8f), 1f), Assert.Single(effects.Sparks));
        Assert.Equal(new HitEffects.Spark(new Vector2(7f, 8f), new Vector2(-0.6f, 0.8f), 1f), Assert.Single(effects.Chips));
    }

    [Fact]
    public void TheHarderHitIsKeptAndItsFlashEndsOnTheFifthAge()
    {
        var effects = new HitEffects();
        effects.Consume(new[] { Damaged(1, 30f) });
        // A weaker hit on the same actor does not replace the stronger one. The flash below
        // matches the 30 hit.
        effects.Consume(new[] { Damaged(1, 10f) });

        Age(effects, 4);
        Assert.True(effects.TryHit(1, 100f, out float flash, out _));
        // After four ages a fifth of the flash is left, 0.2 × 0.685. The fifth age ends the hit.
        Assert.Equal(0.2f * 0.685f, flash, 0.0001f);
        effects.Age();
        Assert.False(effects.TryHit(1, 100f, out flash, out _));
        Assert.Equal(0f, flash);
    }

    [Fact]
    public void SparksFadeOutOverAboutTwelveAgesAndClearDropsEverything()
    {
        var effects = new HitEffects();
        var block = new SimEvent(SimEventKind.Blocked, 2, 0f, default, new(1f, 0f));
        effects.Consume(new[] { block });
        Age(effects, 11);
        // After 11 ages the spark is still present, faded to between 0.05 and 0.1, while the flare
        // is already 0.
        Assert.InRange(Assert.Single(effects.Sparks).Fade, 0.05f, 0.1f);
        Assert.Equal(0f, effects.BlockFlare(2));
        Age(effects, 2);
        Assert.Empty(effects.Sparks);

        // This is one of each event kind, so Clear is checked against every effect.
        effects.Consume(new[] { block, Damaged(1, 30f), new SimEvent(SimEventKind.Impact, 3, 0f, default, default) });
        effects.Clear();
        Assert.Empty(effects.Sparks);
        Assert.Empty(effects.Chips);
        Assert.Equal(0f, effects.BlockFlare(2));
        Assert.False(effects.TryHit(1, 100f, out _, out _));
    }
}
