/*
 * These tests open PauseMenu on a sim and read back its stats grid, its list of taken cards, and
 * its choices. They walk the node tree the menu builds. Keys are pushed through the stub viewport,
 * and buttons are clicked directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using WelroFen.Content;
using WelroFen.Game;
using WelroFen.Run;
using WelroFen.Stats;
using WelroFen.Upgrades;
using Xunit;

namespace WelroFen.Tests;

public class PauseMenuTests
{
    /// <summary>
    /// Spread is π/18 radians, which the menu shows as 10°.
    /// </summary>
    private static readonly ContentPack Content = new(
        new[]
        {
            new UpgradeDef("Plating", "Fewer hits land.", Rarity.Rare, Stat.Armour, 1f),
            new UpgradeDef("Quick Hands", "Fire faster.", Rarity.Uncommon, Stat.FireRate, 0.5f),
            new UpgradeDef("Vigour", "More health.", Rarity.Common, Stat.MaximumHealth, 20f),
        },
        new Dictionary<Stat, float>
        {
            [Stat.Damage] = 10f,
            [Stat.FireRate] = 2f,
            [Stat.MaximumHealth] = 100f,
            [Stat.Spread] = MathF.PI / 18f,
        });

    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets its own tree, menu and fired
    /// list, and QuitRequested cannot carry over.
    /// </summary>
    private readonly SceneTree _tree = new();
    private readonly PauseMenu _menu = new();
    private readonly List<string> _fired = new();

    public PauseMenuTests()
    {
        // The root is in the tree, so the menu runs its _Ready here.
        _tree.Root.AddChild(_menu);
        _menu.Resumed += () => _fired.Add("Resumed");
        _menu.Restarted += () => _fired.Add("Restarted");
    }

    private static Sim SimTaking(params int[] upgrades)
    {
        var sim = new Sim(Content);
        foreach (int index in upgrades) sim.TakeUpgrade(index);
        return sim;
    }

    /// <summary>
    /// The walk is depth first, and each child comes before its own descendants.
    /// </summary>
    private static IEnumerable<Node> Descendants(Node node) =>
        node.GetChildren().SelectMany(child => Descendants(child).Prepend(child));

    private static IEnumerable<T> All<T>(Node node) => Descendants(node).OfType<T>();

    /// <summary>
    /// These are the labels under the one node of type T in the menu. Single throws if the menu
    /// holds none or several.
    /// </summary>
    private List<Label> Panel<T>() where T : Node => All<Label>(All<T>(_menu).Single()).ToList();

    [Fact]
    public void StatsPanelShowsHealthAndEveryStatInPlayBrightWhereTheCardsMovedIt()
    {
        // Taking 0, 0, 1 and 2 gives Armour 0 + 1 × 2 = 2 and Fire rate 2 + 0.5 = 2.5. Maximum
        // health becomes 100 + 20 = 120, while PlayerHealth stays at the 100 read when the sim was
        // built.
        _menu.Open(SimTaking(0, 0, 1, 2), Content);

        // Each row is a label's text and whether it is fully opaque. Damage and Spread, which no
        // card moved, are dimmed.
        var rows = Panel<GridContainer>().Select(label => (label.Text, label.Modulate.A == 1f)).ToArray();
        Assert.Equal(new[]
        {
            ("Health", true), ("100 / 120", true),
            ("Damage", false), ("10", false),
            ("Fire rate", true), ("2.5/s", true),
            ("Armour", true), ("2  (hits land at 33%)", true),
            ("Spread", false), ("10°", false),
        }, rows);
    }

    [Fact]
    public void BuildPanelGroupsRepeatsInTheOrderFirstTaken()
    {
        // Card 1 is taken first and twice, so it comes first with ×2, even though Plating has the
        // lower index.
        _menu.Open(SimTaking(1, 0, 1), Content);

        var cards = Panel<ScrollContainer>();
        Assert.Equal(new[] { "Quick Hands  ×2", "Plating" }, cards.Select(label => label.Text));
        Assert.Equal(new[] { "Fire faster.", "Fewer hits land." }, cards.Select(label => label.TooltipText));
        // Each label is tinted by its card's rarity, used as an index into RarityColours.
        Assert.Equal(
            new[] { UpgradePanel.RarityColours[(int)Rarity.Uncommon], UpgradePanel.RarityColours[(int)Rarity.Rare] },
            cards.Select(label => label.Modulate));
    }

    [Fact]
    public void ReopeningReplacesTheRowsAndNoSimLeavesBothPanelsEmpty()
    {
        _menu.Open(SimTaking(0), Content);
        _menu.Open(SimTaking(), Content);
        Assert.Equal("No upgrades yet", Assert.Single(Panel<ScrollContainer>()).Text);
        // Eight labels make four rows. The Armour row from the first open is gone, so the rows
        // were replaced, not added to.
        Assert.Equal(8, Panel<GridContainer>().Count);

        _menu.Open(null, Content);
        Assert.Empty(Panel<ScrollContainer>());
        Assert.Empty(Panel<GridContainer>());
        Assert.True(_menu.Visible);
    }

    /// <summary>
    /// Each key is paired with the button at the same choice. Buttons are counted in tree order.
    /// </summary>
    [Theory]
    [InlineData(Key.Escape, 0, "Resumed")]
    [InlineData(Key.R, 1, "Restarted")]
    [InlineData(Key.Q, 2, "quit")]
    public void KeyAndButtonFireTheirChoice(Key key, int button, string choice)
    {
        foreach (bool byKey in new[] { true, false })
        {
            _fired.Clear();
            // The menu is reopened each pass, because the last pass may have hidden it.
            _menu.Open(SimTaking(), Content);
            if (byKey) _tree.Root.PushInput(new InputEventKey { Pressed = true, Keycode = key });
            else All<Button>(_menu).ElementAt(button).Click();
            if (_tree.QuitRequested) _fired.Add("quit");

            Assert.Equal(new[] { choice }, _fired);
            // Quitting ends the application, so only Resume and Restart hide the menu.
            Assert.Equal(choice == "quit", _menu.Visible);
        }
    }

    [Fact]
    public void EveryKeyIsSwallowedWhileOpenAndNoneWhileClosed()
    {
        // A key with no binding, a release and an echo are each marked handled while the menu is
        // open, and none of them fires a choice.
        _menu.Open(SimTaking(), Content);
        foreach (var key in new[]
        {
            new InputEventKey { Pressed = true, Keycode = Key.None },
            new InputEventKey { Pressed = false, Keycode = Key.Escape },
            new InputEventKey { Pressed = true, Echo = true, Keycode = Key.Escape },
        })
        {
            _tree.Root.PushInput(key);
            Assert.True(_tree.Root.IsInputHandled());
        }
        Assert.Empty(_fired);
        Assert.True(_menu.Visible);

        // Once hidden, the menu lets Escape pass unhandled and fires nothing.
        _menu.Visible = false;
        _tree.Root.PushInput(new InputEventKey { Pressed = true, Keycode = Key.Escape });
        Assert.False(_tree.Root.IsInputHandled());
        Assert.Empty(_fired);
    }
}
