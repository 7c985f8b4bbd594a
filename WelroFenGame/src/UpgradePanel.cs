using Godot;

namespace WelroFen.Game;

public static class UpgradePanel
{
    /// <summary>One colour per Rarity, in its order: grey, blue, gold.</summary>
    public static readonly Color[] RarityColours =
    {
        new(0.8f, 0.8f, 0.8f),
        new(0.4f, 0.7f, 1f),
        new(1f, 0.8f, 0.3f),
    };
}
