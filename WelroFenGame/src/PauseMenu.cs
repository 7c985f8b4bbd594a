using WelroFen.Content;
using WelroFen.Run;
using WelroFen.Stats;
using WelroFen.Upgrades;
using Godot;

namespace WelroFen.Game;

/// <summary>
/// Options and build dialog shown while the run is paused: resume, restart or quit, next to the current stats
/// and the upgrades taken so far.
/// </summary>
public partial class PauseMenu : CanvasLayer
{
    // Full white for a stat the cards moved, dimmed for one still at its base value.
    private static readonly Color Unchanged = new(1f, 1f, 1f, 0.6f);
    private static readonly Color Changed = new(1f, 1f, 1f, 1f);

    private GridContainer _stats;
    private VBoxContainer _cards;

    public event System.Action Resumed;
    public event System.Action Restarted;

    public override void _Ready()
    {
        // Higher layers draw over lower ones, so the menu sits above the game's default layer.
        Layer = 10;
        Visible = false;

        // Stop keeps mouse clicks from reaching controls under the dimmed backdrop.
        var dim = new ColorRect { Color = new Color(0, 0, 0, 0.6f), MouseFilter = Control.MouseFilterEnum.Stop };
        dim.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        AddChild(dim);

        var margin = new MarginContainer();
        margin.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        foreach (var side in new[] { "left", "top", "right", "bottom" })
            margin.AddThemeConstantOverride("margin_" + side, 48);
        AddChild(margin);

        var row = new HBoxContainer();
        row.AddThemeConstantOverride("separation", 40);
        margin.AddChild(row);

        var options = new VBoxContainer { Alignment = BoxContainer.AlignmentMode.Center };
        options.AddThemeConstantOverride("separation", 10);
        row.AddChild(options);
        options.AddChild(new Label { Text = "Paused" });
        AddEntry(options, "Resume", "esc", Resume);
        AddEntry(options, "Restart", "r", Restart);
        AddEntry(options, "Quit", "q", Quit);

        var build = new CenterContainer { SizeFlagsHorizontal = Control.SizeFlags.ExpandFill };
        row.AddChild(build);

        // The current value of every stat, bright where the cards moved it away from its base.
        _stats = new GridContainer { Columns = 2 };
        _stats.AddThemeConstantOverride("h_separation", 24);
        build.AddChild(_stats);

        // The cards taken, grouped rather than listed: taking the same thing four times should read as one
        // thing worth four, which is the whole point of having more than one stack.
        var cards = new ScrollContainer { CustomMinimumSize = new Vector2(260, 0), HorizontalScrollMode = ScrollContainer.ScrollMode.Disabled };
        row.AddChild(cards);
        _cards = new VBoxContainer { SizeFlagsHorizontal = Control.SizeFlags.ExpandFill };
        cards.AddChild(_cards);
    }

    public void Open(Sim sim, ContentPack content)
    {
        Clear(_stats);
        Clear(_cards);
        // With no sim both panels stay empty, and even the "No upgrades yet" line is skipped.
        if (sim is not null)
        {
            ShowStats(sim);
            ShowCards(sim, content);
        }
        Visible = true;
    }

    public override void _Input(InputEvent @event)
    {
        // Swallow every key while open, so none reaches the sim.
        if (!Visible || @event is not InputEventKey key) return;

        // Marked handled before the pressed check, so releases and repeats are swallowed too, not
        // just the keys acted on.
        GetViewport().SetInputAsHandled();
        if (!key.Pressed || key.Echo) return;

        switch (key.Keycode)
        {
            case Key.Escape: Resume(); break;
            case Key.R: Restart(); break;
            case Key.Q: Quit(); break;
        }
    }

    private void ShowStats(Sim sim)
    {
        // Health first, because it is the number the player watches; the rest in stat order.
        AddStat("Health", $"{System.MathF.Ceiling(sim.PlayerHealth):0} / {sim.StatValue(Stat.MaximumHealth):0}", sim.StatValue(Stat.MaximumHealth) != sim.BaseStatValue(Stat.MaximumHealth));

        // Walks Stat values 0 to 16 by number. A stat added beyond that never gets a row, and one
        // without a name falls back to its enum name.
        for (int s = 0; s < 17; s++)
        {
            var stat = (Stat)s;
            float value = sim.StatValue(stat);
            float baseline = sim.BaseStatValue(stat);
            // Zero everywhere it cannot matter, rather than a table full of 0.0: whoever reads this wants to
            // know what they have, and a row for something they never see is noise that buries that.
            if (stat == Stat.MaximumHealth) continue;
            // A row appears if either the current or the base value is non-zero, so a stat a card
            // raised from zero still shows.
            if (value == 0f && baseline == 0f) continue;
            AddStat(StatName(stat), Format(stat, value), value != baseline);
        }
    }

    // A stat still at its base value reads dimmed.
    private void AddStat(string name, string value, bool changed)
    {
        var colour = changed ? Changed : Unchanged;
        _stats.AddChild(new Label { Text = name, Modulate = colour });
        _stats.AddChild(new Label { Text = value, Modulate = colour, HorizontalAlignment = HorizontalAlignment.Right });
    }

    private void ShowCards(Sim sim, ContentPack content)
    {
        // Indexed by UpgradeIndex, so every taken index must be below the content pack's upgrade
        // count.
        var seen = new bool[content.Upgrades.Count];
        var stacks = sim.UpgradeStacks;

        // The order taken, but each card once with how many it was taken: picking up the same upgrade four
        // times should read as one build worth four, not four identical cards.
        foreach (var taken in sim.UpgradesTaken)
        {
            if (seen[taken.UpgradeIndex]) continue;
            seen[taken.UpgradeIndex] = true;

            var def = content.Upgrades[taken.UpgradeIndex];
            // The shown count comes from the sim's stack table, not from how often the card
            // appears in the taken list.
            int count = stacks[taken.UpgradeIndex];
            _cards.AddChild(new Label
            {
                Text = count > 1 ? $"{def.Name}  ×{count}" : def.Name,
                TooltipText = def.Description,
                MouseFilter = Control.MouseFilterEnum.Pass,
                Modulate = UpgradePanel.RarityColours[(int)def.Rarity],
            });
        }

        // Checks the taken list, not the rows added, since one label stands for every repeat of a
        // card.
        if (sim.UpgradesTaken.Count == 0)
            _cards.AddChild(new Label { Text = "No upgrades yet", Modulate = Unchanged });
    }

    // Naming switches on the identity the sim knows, never a string coming back in.
    private static string StatName(Stat stat) => stat switch
    {
        Stat.Damage => "Damage",
        Stat.FireRate => "Fire rate",
        Stat.ShotSpeed => "Shot speed",
        Stat.Projectiles => "Projectiles",
        Stat.ShotLifetime => "Shot lifetime",
        Stat.MoveSpeed => "Move speed",
        Stat.MaximumHealth => "Maximum health",
        Stat.DodgeCooldown => "Dodge cooldown",
        Stat.PickupRadius => "Pickup radius",
        Stat.ExperienceMultiplier => "Experience",
        Stat.Armour => "Armour",
        Stat.DodgeDistance => "Dodge distance",
        Stat.DodgeInvulnerability => "Dodge invulnerability",
        Stat.HitInvulnerability => "Hit invulnerability",
        Stat.Pierce => "Pierce",
        Stat.Spread => "Spread",
        Stat.BlastRadius => "Blast radius",
        _ => stat.ToString(),
    };

    // How much of a chance a hit still lands, which is what armour is actually telling the player: 3 armour is
    // not three health, it is hits connecting a quarter of the time.
    private static string Format(Stat stat, float value) => stat switch
    {
        Stat.Projectiles => $"{System.Math.Max(1, (int)System.MathF.Round(value))}",
        Stat.Pierce => $"{System.Math.Max(0, (int)System.MathF.Round(value))}",
        Stat.FireRate => $"{value:0.##}/s",
        Stat.ShotLifetime or Stat.DodgeCooldown or Stat.DodgeInvulnerability or Stat.HitInvulnerability => $"{value:0.##} s",
        Stat.ExperienceMultiplier => $"×{value:0.##}",
        Stat.Armour => $"{value:0.##}  (hits land at {100f / (1f + value):0}%)",
        Stat.Spread => $"{value * 180f / System.MathF.PI:0.#}°",
        Stat.Damage => $"{value:0.#}",
        _ => $"{value:0}",
    };

    private static void Clear(Node parent)
    {
        // Detach at once, so a rebuilt panel does not flash the old rows for a frame.
        foreach (Node child in parent.GetChildren(false))
        {
            // Removed from the tree now; QueueFree only deletes at the end of the frame.
            parent.RemoveChild(child);
            child.QueueFree();
        }
    }

    private void AddEntry(Node column, string label, string key, System.Action chosen)
    {
        var button = new Button { CustomMinimumSize = new Vector2(220, 40), Text = label + "  ·  " + key };
        button.Pressed += chosen;
        column.AddChild(button);
    }

    private void Resume()
    {
        // Hidden before the event fires, so a handler that reopens the menu is not undone
        // afterwards.
        Visible = false;
        Resumed?.Invoke();
    }

    private void Restart()
    {
        Visible = false;
        Restarted?.Invoke();
    }

    /// <summary>
    /// Ends the whole application straight away and fires neither Resumed nor Restarted.
    /// </summary>
    private void Quit() => GetTree().Quit();
}
