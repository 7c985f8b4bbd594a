// Stand-in for the Godot 4.4 engine's canvas nodes and values, written from what WelroFenGame/src calls:
// properties keep what is set; nothing draws or lays out.
using System;

namespace Godot;

public class CanvasLayer : Node
{
    public int Layer { get; set; } = 1;
    public bool Visible { get; set; } = true;
}

public class CanvasItem : Node
{
    public Color Modulate { get; set; } = new(1f, 1f, 1f);
}

public class Control : CanvasItem
{
    public enum LayoutPreset { FullRect }
    public enum MouseFilterEnum { Stop, Pass }
    public enum SizeFlags { Fill, ExpandFill }

    public MouseFilterEnum MouseFilter { get; set; }
    public SizeFlags SizeFlagsHorizontal { get; set; }
    public Vector2 CustomMinimumSize { get; set; }
    public string TooltipText { get; set; } = "";

    public void SetAnchorsPreset(LayoutPreset preset) { }

    /// <summary>
    /// This stub stores nothing. Godot keeps the constant as an override in the control's theme
    /// lookups.
    /// </summary>
    public void AddThemeConstantOverride(string name, int constant) { }
}

public class ColorRect : Control
{
    public Color Color { get; set; } = new(1f, 1f, 1f);
}

public class Label : Control
{
    public string Text { get; set; } = "";
    public HorizontalAlignment HorizontalAlignment { get; set; }
}

public class Button : Control
{
    public string Text { get; set; } = "";

    public event Action Pressed;

    /// <summary>The player's click, which the engine would read from the mouse.</summary>
    public void Click() => Pressed?.Invoke();
}

public class Container : Control { }

public class BoxContainer : Container
{
    public enum AlignmentMode { Begin, Center }

    public AlignmentMode Alignment { get; set; }
}

public class HBoxContainer : BoxContainer { }

public class VBoxContainer : BoxContainer { }

public class CenterContainer : Container { }

public class MarginContainer : Container { }

public class GridContainer : Container
{
    public int Columns { get; set; } = 1;
}

public class ScrollContainer : Container
{
    public enum ScrollMode { Disabled, Auto }

    public ScrollMode HorizontalScrollMode { get; set; } = ScrollMode.Auto;
}

/// <summary>
/// Godot's HorizontalAlignment also has Center and Fill, and there Right is 2, not 1.
/// </summary>
public enum HorizontalAlignment { Left, Right }

public record struct Vector2(float X, float Y);

public record struct Color(float R, float G, float B, float A = 1f);

public static class Mathf
{
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
}
