/*
 * The rules: each rule type's evaluator, made by BetSession.SetRule through
 * RuleEvaluator.CreateFor, picking the bet a history calls for, with notes handed on as
 * BetSession.OnNoteAdded does; then the branches that decide a bet: longest pattern, impulse cap
 * and won group, a tie at the vertical-sheet base, the minimum percentage, the sheet win rate and
 * a new shoe's reset.
 */
using GarriTro.Config.Rule;
using Rounds;

namespace Betting.Tests;

public class RuleTests
{
    static BetSession Use(BaseRule rule)
    {
        var bets = new BetSession();
        bets.SetRule(rule);
        return bets;
    }

    static int Pick(BetSession bets, Session table)
    {
        string message = "";
        return bets.Evaluator.Evaluate(table, bets, ref message);
    }

    static int Pick(BetSession bets, string history) => Pick(bets, new Session { Content = history });

    static int PickWithNote(BaseRule rule, string history)
    {
        BetSession bets = Use(rule);
        bets.OnNoteAdded("t1", history);
        return Pick(bets, history);
    }

    /// <summary>A table whose round has started after the given history, as StartRound leaves it.</summary>
    static Session NewRound(string history)
    {
        var table = new Session { Content = history };
        table.StartRound(table, "t1", "g1", "1");
        return table;
    }

    [Fact]
    public void PatternBetsTheTargetOfTheLongestMatchingPattern()
    {
        var rule = new PatternRule();
        Assert.True(rule.SetElements("PB-B\nBBPB-P\nB-P", out _));
        BetSession bets = Use(rule);

        // Ties are left out of the history, so "BBTPB" ends in "BBPB".
        Assert.Equal('P', Pick(bets, "BBTPB"));
        Assert.Equal('B', Pick(bets, "PPB"));
        Assert.Equal(0, Pick(bets, "BP"));
    }

    [Fact]
    public void ImpulseBetsTheRunOnBelowItsCap()
    {
        BetSession bets = Use(new ImpulseRule { Pattern = "3" });

        Assert.Equal('B', Pick(bets, "PBB"));
    }

    [Fact]
    public void ImpulseCapTurnsTheSideAndAWonRunIsNotBetAgain()
    {
        BetSession bets = Use(new ImpulseRule { Pattern = "3" });

        Assert.Equal('P', Pick(bets, "PBBB"));
        Assert.Equal(0, Pick(bets, "PBBBB"));
        bets.Evaluator.RecordResult(0, 0, "t1", 'P', 87);
        Assert.Equal(0, Pick(bets, "PBBB"));
    }

    [Fact]
    public void VerticalSheetBetsTheResultOneSheetBack()
    {
        BetSession bets = Use(new VerticalSheetRule { Sheet = 3, Interval = 1 });

        // Round 4 opens the second sheet of three; the first round of the first sheet was P.
        Assert.Equal('P', Pick(bets, NewRound("PTBB")));
    }

    [Fact]
    public void VerticalSheetDoesNotBetOnATieAtTheBase()
    {
        BetSession bets = Use(new VerticalSheetRule { Sheet = 3, Interval = 1, UseTie = true });

        Assert.Equal(0, Pick(bets, NewRound("TBB")));
    }

    [Fact]
    public void StepPatternWatchesThePatternsOfTheCurrentLevel()
    {
        var rule = new StepPatternRule();
        rule.Elements.Add(new StepElement { Elements = { new PatternElement { Pattern = "P", Target = 'B' } } });
        rule.Elements.Add(new StepElement { Elements = { new PatternElement { Pattern = "P", Target = 'P' } } });
        BetSession bets = Use(rule);

        Assert.Equal('B', Pick(bets, "BP"));
        Assert.True(bets.TryAdvanceLevel(new Ledger { Cells = new() { new() { 1000 }, new() { 2000 } } }));
        Assert.Equal('P', Pick(bets, "BP"));
    }

    [Fact]
    public void TiePairEncodesTheEnabledSideBets()
    {
        Assert.Equal((5 << 8) + 67, Pick(Use(new TiePairRule { TieEnable = true, BankerPairEnable = true }), "PB"));
        Assert.Equal(0, Pick(Use(new TiePairRule()), "PB"));
    }

    [Fact]
    public void PatternProbabilityBetsTheSideThatFollowedTheTailMoreOften()
    {
        // The one P before the last was followed by P.
        Assert.Equal('P', PickWithNote(new PatternProbabilityRule(), "BBBPP"));
    }

    [Fact]
    public void DoublePatternProbabilityTurnsTheBetWhenItsOwnPicksMissed()
    {
        // The counts say B follows B, but the one pick the counts made in this shoe (P after "PP")
        // was wrong, so the bet is turned.
        Assert.Equal('B', PickWithNote(new PatternProbabilityRule(), "PPBB"));
        Assert.Equal('P', PickWithNote(new DoublePatternProbabilityRule(), "PPBB"));
    }

    [Fact]
    public void SheetProbabilityBetsTheResultAtTheStrongestLookBack()
    {
        // Sheet 1 picks the look-back itself: the shoe repeats every 3 results, so 3 back is P.
        Assert.Equal('P', PickWithNote(new SheetProbabilityRule { Sheet = 1 }, "PBBPBBPBB"));
    }

    [Fact]
    public void SheetProbabilityTurnsTheBetOnALowWinRate()
    {
        // 3 back is P; "different" leads 60 to 40, which turns it to B, but none of the 4 replayed
        // picks was right, which turns it back.
        Assert.Equal((0d, 4, 3), SheetProbabilityEvaluator.ComputeSheetRates("PPBBPPBB", 3, out double[] rates));
        Assert.Equal(new[] { 0.4, 0.6 }, rates);
        Assert.Equal('P', PickWithNote(new SheetProbabilityRule { Sheet = 3 }, "PPBBPPBB"));
    }

    [Fact]
    public void MinimumPercentStopsABetBelowIt()
    {
        // The stronger sides are 66.67% and 60%.
        Assert.Equal(0, PickWithNote(new PatternProbabilityRule { MinPercent = 67 }, "PPPBP"));
        Assert.Equal(0, PickWithNote(new SheetProbabilityRule { Sheet = 3, MinPercent = 61 }, "PPBBPPBB"));
    }

    [Fact]
    public void ANewShoeDropsThePatternCounts()
    {
        BetSession bets = Use(new PatternProbabilityRule());
        bets.OnNoteAdded("t1", "PBPB");
        Assert.Equal('P', Pick(bets, "PBPB"));

        bets.OnResultSet("t1", false);
        Assert.Equal(0, Pick(bets, "PBPB"));
        // Counted afresh from "BBBB", B follows B; the old counts would have said P follows B.
        bets.OnNoteAdded("t1", "BBBB");
        Assert.Equal('B', Pick(bets, "BBBB"));
    }
}
