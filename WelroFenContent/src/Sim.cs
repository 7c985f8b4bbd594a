using System.Collections.Generic;
using WelroFen.Content;
using WelroFen.Stats;
using WelroFen.Upgrades;

namespace WelroFen.Run;

/// <summary>The player's side of a run: the stats the content pack starts from, and the cards taken since.</summary>
public sealed class Sim
{
    private readonly ContentPack _content;
    private readonly int[] _stacks;
    private readonly List<TakenUpgrade> _taken = new();

    public Sim(ContentPack content)
    {
        _content = content;
        _stacks = new int[content.Upgrades.Count];
        PlayerHealth = StatValue(Stat.MaximumHealth);
    }

    public float PlayerHealth { get; }

    /// <summary>How often each upgrade index was taken.</summary>
    public IReadOnlyList<int> UpgradeStacks => _stacks;

    /// <summary>Every take, in the order taken, repeats included.</summary>
    public IReadOnlyList<TakenUpgrade> UpgradesTaken => _taken;

    public float BaseStatValue(Stat stat) => _content.PlayerStats.GetValueOrDefault(stat);

    public float StatValue(Stat stat)
    {
        float value = BaseStatValue(stat);
        for (int i = 0; i < _stacks.Length; i++)
        {
            var def = _content.Upgrades[i];
            if (def.Stat == stat) value += def.Amount * _stacks[i];
        }
        return value;
    }

    // Stacks and the taken list move together, so the menu's count and its order never disagree.
    public void TakeUpgrade(int upgradeIndex)
    {
        _stacks[upgradeIndex]++;
        _taken.Add(new TakenUpgrade(upgradeIndex));
    }
}
