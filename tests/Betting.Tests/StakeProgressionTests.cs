/*
 * Stake progression: BetSession moving its level and pattern step over a run of wins and
 * losses for each money type on a small ledger, each bet going OnBetPlaced, OnBetStateChanged
 * (Value3) and ApplyResult; results that are neither win nor loss; the manual moves refusing at
 * their ends.
 */
using GarriTro;

namespace Betting.Tests;

public class StakeProgressionTests
{
    const bool Win = true, Loss = false;

    static Ledger Rows(params ulong[][] rows) => new() { Cells = rows.Select(row => row.ToList()).ToList() };

    static readonly Ledger ThreeRows = Rows(new ulong[] { 1000 }, new ulong[] { 2000 }, new ulong[] { 4000 });

    /// <summary>Bets player for each result in turn and gives the (level, step) after each.</summary>
    static (int level, int step)[] Run(BetSession bets, MoneyType type, Ledger ledger, params bool[] results) =>
        results.Select(won =>
        {
            bets.OnBetPlaced("t1", 80, 1000, false, "");
            bets.OnBetStateChanged("t1", BetState.Value3);
            Assert.Equal(won ? 87 : 76, bets.ApplyResult(bets.GetCurrentLevel(), bets.GetPatternStep(), "t1", won ? 80u : 66u, type, ledger));
            return (bets.GetCurrentLevel(), bets.GetPatternStep());
        }).ToArray();

    [Fact]
    public void MartineClimbsOnLossesWrapsAndDropsOnAWin()
    {
        var bets = new BetSession();

        Assert.Equal(new[] { (1, 0), (2, 0), (0, 0), (1, 0), (0, 0) }, Run(bets, MoneyType.Martine, ThreeRows, Loss, Loss, Loss, Loss, Win));
        Assert.Equal((1, 4, 0, 1), (bets.TotalWins, bets.TotalLosses, bets.LossStreak, bets.WinStreak));
        Assert.Equal(Tuple.Create(1, 1), bets.GetOutcomeCounts(1));
        Assert.Equal(2, bets.MaxLevel);
    }

    [Fact]
    public void CruzeWalksItsRowOnWinsAndClimbsOnALoss()
    {
        Ledger ledger = Rows(new ulong[] { 1000, 2000, 3000 }, new ulong[] { 2000, 4000 });

        Assert.Equal(new[] { (0, 1), (0, 2), (0, 0), (1, 0), (1, 1), (0, 0) },
            Run(new BetSession(), MoneyType.Cruze, ledger, Win, Win, Win, Loss, Win, Win));
    }

    [Fact]
    public void CustomGoesToTheRowsItsLedgerNames()
    {
        // Column 1: the 1-based row after a win; column 2: after a loss; 0 falls back to row 0.
        Ledger ledger = Rows(new ulong[] { 1000, 1, 2 }, new ulong[] { 2000, 1, 3 }, new ulong[] { 4000, 2, 0 });

        Assert.Equal(new[] { (1, 0), (2, 0), (1, 0), (2, 0), (0, 0) },
            Run(new BetSession(), MoneyType.Custom, ledger, Loss, Loss, Win, Loss, Loss));
    }

    [Fact]
    public void MultiMartineRunsThreeLevelChainsInTurn()
    {
        // Each loss raises the chain it was on and hands over to the next; a win drops only its own.
        Assert.Equal(new[] { (0, 1), (0, 2), (1, 0), (0, 0), (1, 1) },
            Run(new BetSession(), MoneyType.MultiMartine, ThreeRows, Loss, Loss, Loss, Win, Loss));
    }

    [Fact]
    public void RevMartineClimbsOnWinsAndDropsOnALoss()
    {
        Assert.Equal(new[] { (1, 0), (2, 0), (0, 0), (1, 0), (0, 0) },
            Run(new BetSession(), MoneyType.RevMartine, ThreeRows, Win, Win, Win, Win, Loss));
    }

    [Fact]
    public void APushOrAnUnconfirmedBetLeavesTheProgression()
    {
        var bets = new BetSession();
        Run(bets, MoneyType.Martine, ThreeRows, Loss);

        bets.OnBetPlaced("t1", 80, 1000, false, "");
        bets.OnBetStateChanged("t1", BetState.Value3);
        Assert.Equal(84, bets.ApplyResult(1, 0, "t1", 84, MoneyType.Martine, ThreeRows));
        bets.OnBetPlaced("t1", 80, 1000, false, "");
        Assert.Equal(0, bets.ApplyResult(1, 0, "t1", 66, MoneyType.Martine, ThreeRows));

        Assert.Equal((1, 0, 1), (bets.GetCurrentLevel(), bets.TotalWins, bets.TotalLosses));
    }

    [Fact]
    public void ManualMovesRefuseAtTheirEnds()
    {
        var bets = new BetSession();
        Ledger ledger = Rows(new ulong[] { 1000, 2000 }, new ulong[] { 2000 });

        Assert.False(bets.StepDownLevel());
        Assert.False(bets.TryRetreatPattern());
        Assert.False(bets.TryAdvancePattern(MoneyType.Martine, ledger));
        Assert.True(bets.TryAdvancePattern(MoneyType.Cruze, ledger));
        Assert.False(bets.TryAdvancePattern(MoneyType.Cruze, ledger));
        Assert.True(bets.TryRetreatPattern());
        Assert.True(bets.TryAdvanceLevel(ledger));
        Assert.False(bets.TryAdvanceLevel(ledger));
        Assert.True(bets.StepDownLevel());
        Assert.Equal((0, 0), (bets.GetCurrentLevel(), bets.GetPatternStep()));
    }
}
