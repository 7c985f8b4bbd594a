// The start: the pause menu and the hit effects on the Godot stand-in in stubs/Godot. It does the engine's
// part (the scene tree, key presses, ticks) and the run's (a sim that takes the upgrade indices given as
// arguments, and the sim events), no more.
using System;
using System.Collections.Generic;
using System.Linq;
using Godot;
using WelroFen.Content;
using WelroFen.Game;
using WelroFen.Run;
using WelroFen.Stats;
using WelroFen.Upgrades;

// The run's content: three cards and the base stats. Stats missing from the dictionary read as 0,
// since Sim.BaseStatValue uses GetValueOrDefault.
var content = new ContentPack(
    new[]
    {
        new UpgradeDef("Whetstone", "Shots hit 2 harder.", Rarity.Common, Stat.Damage, 2f),
        new UpgradeDef("Quick Hands", "Half a shot more a second.", Rarity.Uncommon, Stat.FireRate, 0.5f),
        new UpgradeDef("Plating", "One more armour: fewer hits land.", Rarity.Rare, Stat.Armour, 1f),
    },
    new Dictionary<Stat, float>
    {
        [Stat.Damage] = 10f,
        [Stat.FireRate] = 2f,
        [Stat.ShotSpeed] = 600f,
        [Stat.Projectiles] = 1f,
        [Stat.MoveSpeed] = 220f,
        [Stat.MaximumHealth] = 100f,
        [Stat.Spread] = 0.1f,
    });
var sim = new Sim(content);
// Each argument is one take of a card by index, repeats allowed. With "0 0", Damage reads 10 + 2 ×
// 2 = 14. int.Parse throws on anything that is not a number, and an index outside 0 to 2 throws
// from Sim's stacks array.
foreach (var index in args) sim.TakeUpgrade(int.Parse(index));

var tree = new SceneTree();
var menu = new PauseMenu();
// The root is already in the tree, so adding the menu runs its _Ready at once, children first.
tree.Root.AddChild(menu);
menu.Resumed += () => Console.WriteLine("  fired: Resumed");
menu.Restarted += () => Console.WriteLine("  fired: Restarted");
menu.Open(sim, content);
Console.WriteLine("Pause menu:");
PrintScreen(menu);

// The menu is reopened before each key because the Escape and R choices hide it.
foreach (var key in new[] { Key.Escape, Key.R, Key.Q })
{
    menu.Open(sim, content);
    Console.WriteLine($"Key {key}:");
    tree.Root.PushInput(new InputEventKey { Pressed = true, Keycode = key });
    // QuitRequested stays true once set, so Q is placed last.
    if (tree.QuitRequested) Console.WriteLine("  fired: the quit");
    Console.WriteLine($"  menu {(menu.Visible ? "open" : "hidden")}");
}

var effects = new HitEffects();
effects.Consume(new[]
{
    new SimEvent(SimEventKind.Damaged, 1, 30f, default, default),
    new SimEvent(SimEventKind.Blocked, 2, 0f, new(5f, 5f), new(0.6f, 0.8f)),
    new SimEvent(SimEventKind.Impact, 3, 0f, new(8f, 2f), new(0.6f, -0.8f)),
});
Console.WriteLine("Hit effects, actor 1 hit for 30 of 100, actor 2 blocking, an impact:");
// This loop runs until the sparks and the chips have both faded. The flash and the flare can end
// sooner.
for (int tick = 0; effects.Sparks.Count + effects.Chips.Count > 0; tick++)
{
    // Only the out values are printed. The returned bool is ignored.
    effects.TryHit(1, 100f, out float flash, out float punch);
    Console.WriteLine($"  tick {tick}: flash {flash:0.###}  punch {punch:0.###}  flare {effects.BlockFlare(2):0.##}"
        + $"  sparks {Marks(effects.Sparks)}  chips {Marks(effects.Chips)}");
    // Age runs after the print, so tick 0 shows the effects as consumed.
    effects.Age();
}
Console.WriteLine("  all faded");

static string Marks(IReadOnlyList<HitEffects.Spark> marks) =>
    string.Join(", ", marks.Select(m => $"({m.Position.X}, {m.Position.Y}) towards ({m.Direction.X}, {m.Direction.Y}) at {m.Fade:0.##}"));

static void PrintScreen(Node node)
{
    foreach (var child in node.GetChildren())
    {
        // Only labels and buttons print. Containers print nothing, but the walk still goes into
        // their children.
        string text = child switch { Label label => label.Text, Button button => button.Text, _ => null };
        if (text is not null && child is Control control)
            Console.WriteLine($"  {text}{(control.TooltipText == "" ? "" : $"  [{control.TooltipText}]")}{(control.Modulate.A < 1f ? "  (dimmed)" : "")}");
        PrintScreen(child);
    }
}
