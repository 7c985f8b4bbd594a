using System;
using System.Collections.Generic;
using WelroFen.Run;

namespace WelroFen.Game;

/// <summary>
/// Presentation memory of what the simulation reported.
///
/// Every value is derived from a <see cref="SimEvent"/>, never from the live state, because by the time the
/// view draws the tick the actor may already be gone. Flash, push-back and sparks are all read here; nothing in
/// the simulation knows they exist.
/// </summary>
public sealed class HitEffects
{
    /// <summary>
    /// Both counts are in Age calls: a flash stays readable for FlashTicks, a spark fades out over
    /// about SparkTicks.
    /// </summary>
    private const int FlashTicks = 5;
    private const int SparkTicks = 12;

    private readonly Dictionary<long, Hit> _hits = new();
    private readonly Dictionary<long, int> _blocks = new();
    private readonly List<Spark> _sparks = new();
    private readonly List<Spark> _chips = new();
    /// <summary>
    /// Scratch list reused by Age for ids to drop, so no list is allocated per tick.
    /// </summary>
    private readonly List<long> _expired = new();

    public IReadOnlyList<Spark> Sparks => _sparks;
    public IReadOnlyList<Spark> Chips => _chips;

    public void Clear()
    {
        _hits.Clear();
        _blocks.Clear();
        _sparks.Clear();
        _chips.Clear();
    }

    public void Consume(ReadOnlySpan<SimEvent> events)
    {
        foreach (var e in events)
        {
            switch (e.Kind)
            {
                case SimEventKind.Damaged:
                    // A second hit within the window restarts the flash but keeps the harder of
                    // the two, so a small follow-up cannot shrink the punch of a big one.
                    float landed = _hits.TryGetValue(e.Target, out var previous) ? MathF.Max(previous.Landed, e.Value) : e.Value;
                    _hits[e.Target] = new Hit(FlashTicks, landed);
                    break;

                case SimEventKind.Blocked:
                    // A flare and a spark, deliberately not the hit flash, so a blocked
                    // hit reads differently from a landed one.
                    _blocks[e.Target] = FlashTicks;
                    // The spark points back along the reversed event direction and starts at full
                    // strength.
                    _sparks.Add(new Spark(
                        new Godot.Vector2(e.Position.X, e.Position.Y),
                        new Godot.Vector2(-e.Direction.X, -e.Direction.Y), 1f));
                    break;

                case SimEventKind.Impact:
                    _chips.Add(new Spark(
                        new Godot.Vector2(e.Position.X, e.Position.Y),
                        new Godot.Vector2(-e.Direction.X, -e.Direction.Y), 1f));
                    break;
            }
        }
    }

    public void Age()
    {
        _expired.Clear();
        // Expired ids are gathered first and removed afterwards, because a dictionary cannot lose
        // entries while it is being enumerated.
        foreach (var (id, hit) in _hits)
        {
            // A fresh hit shows TicksLeft 5, then 4, 3, 2, 1 and is dropped on the fifth Age call,
            // so TryHit never sees zero.
            if (hit.TicksLeft <= 1) _expired.Add(id);
            else _hits[id] = hit with { TicksLeft = hit.TicksLeft - 1 };
        }
        foreach (var id in _expired) _hits.Remove(id);

        _expired.Clear();
        foreach (var (id, ticks) in _blocks)
        {
            if (ticks <= 1) _expired.Add(id);
            else _blocks[id] = ticks - 1;
        }
        foreach (var id in _expired) _blocks.Remove(id);

        Fade(_sparks);
        Fade(_chips);
    }

    private static void Fade(List<Spark> marks)
    {
        // Walks backwards so RemoveAt does not shift an unvisited element into the current slot.
        for (int i = marks.Count - 1; i >= 0; i--)
        {
            // Fade drops by 1/12 per Age call, so a spark added at 1 is gone after about twelve
            // calls.
            float fade = marks[i].Fade - 1f / SparkTicks;
            if (fade <= 0f) marks.RemoveAt(i);
            else marks[i] = marks[i] with { Fade = fade };
        }
    }

    /// <summary>Flash 0-1 and model push-back 0-1 for the actor, scaled by how hard the landing hit was.</summary>
    public bool TryHit(long id, float maxHealth, out float flash, out float punch)
    {
        if (!_hits.TryGetValue(id, out var hit))
        {
            flash = 0f;
            punch = 0f;
            return false;
        }

        // For example, 30 landed against 100 maximum gives severity 0.3. A non-positive maximum
        // gives 0 instead of dividing by zero.
        float severity = maxHealth > 0f ? Godot.Mathf.Clamp(hit.Landed / maxHealth, 0f, 1f) : 0f;
        // The envelope is 1 on the tick the hit arrives and 0.2 on its last visible tick.
        float envelope = hit.TicksLeft / (float)FlashTicks;

        // Even the lightest hit flashes at 0.55 at full envelope. Severity 0.3 gives 0.685 for the
        // flash and 0.19 for the punch.
        flash = envelope * (0.55f + 0.45f * severity);
        punch = envelope * (0.1f + 0.3f * severity);
        return true;
    }

    /// <summary>0-1 flare on the target while a hit is being soaked, for any actor.</summary>
    public float BlockFlare(long id) =>
        _blocks.TryGetValue(id, out int ticks) ? ticks / (float)FlashTicks : 0f;

    public readonly record struct Spark(Godot.Vector2 Position, Godot.Vector2 Direction, float Fade);

    private readonly record struct Hit(int TicksLeft, float Landed);
}
