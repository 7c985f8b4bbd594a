using System.Numerics;

namespace WelroFen.Run;

public enum SimEventKind
{
    Damaged,
    Blocked,
    Impact,
}

/// <summary>
/// Something the sim reports for the view. Target is the actor's id and Value the damage landed; the
/// vectors are System.Numerics, since the sim knows nothing of the engine.
/// </summary>
public readonly record struct SimEvent(SimEventKind Kind, long Target, float Value, Vector2 Position, Vector2 Direction);
