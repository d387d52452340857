/*
 * Holds one betting session's progress: counters, streaks, per-level win/loss tallies, a
 * money-management position (level row and pattern step) and the rule evaluator that picks bets,
 * while a PayoutTracker holds the single open bet. A bet goes through OnBetPlaced, then
 * OnBetStateChanged, then ApplyResult. ApplyResult asks the tracker to resolve the bet, updates
 * counters, moves the level and step according to MoneyType and the Ledger rows, and finally
 * passes the result to the evaluator. Level and step live in three-slot arrays, and the getters
 * and setters touch only the slot picked by levelIndex or stepIndex. Reset and SetRule decide how
 * much of this state survives between shoes or rule changes.
 */
using System;
using System.Collections.Generic;
using GarriTro;
using GarriTro.Config.Rule;

namespace Betting
{
    internal class BetSession
    {
        public PayoutTracker Payout = new PayoutTracker();
        public int TotalRounds;
        public int TotalWins;
        public int TotalLosses;
        public int TotalDraws;
        public int WinsSinceReset;
        public int LossesSinceReset;
        /// <summary>
        /// Three progression slots; MultiMartine moves levelIndex to the next slot on each loss, so
        /// up to three level chains run side by side.
        /// </summary>
        private int[] levels = new int[3];
        /// <summary>
        /// Pattern steps use the same three-slot scheme, addressed by stepIndex, which this class
        /// only ever sets back to 0 in a full Reset.
        /// </summary>
        private int[] patternSteps = new int[3];
        /// <summary>
        /// Keyed by the level at the time a result is applied; each tuple holds (wins, losses) at
        /// that level.
        /// </summary>
        private Dictionary<int, Tuple<int, int>> outcomeCounts = new Dictionary<int, Tuple<int, int>>();
        public int WinStreak;
        public int LossStreak;
        /// <summary>
        /// Highest level ever passed to SetCurrentLevel; only a full Reset brings it back to 0.
        /// </summary>
        public int MaxLevel;
        private int levelIndex;
        private int stepIndex;

        public int GetCurrentLevel()
        {
            return levels[levelIndex];
        }

        public void SetCurrentLevel(int level)
        {
            if (MaxLevel < level)
                MaxLevel = level;
            levels[levelIndex] = level;
        }

        public int GetPatternStep()
        {
            return patternSteps[stepIndex];
        }

        public void SetPatternStep(int step)
        {
            patternSteps[stepIndex] = step;
        }

        /// <summary>
        /// Returns null for a level that has never had a win or loss recorded.
        /// </summary>
        public Tuple<int, int> GetOutcomeCounts(int level)
        {
            Tuple<int, int> counts;
            if (outcomeCounts.TryGetValue(level, out counts))
                return counts;
            return null;
        }

        /// <summary>
        /// Builds a fresh tuple each time because Tuple is immutable; a missing entry counts as (0,
        /// 0), so a first loss at level 2 stores (0, 1).
        /// </summary>
        private void RecordOutcome(int level, bool won)
        {
            Tuple<int, int> counts;
            outcomeCounts.TryGetValue(level, out counts);
            counts = new Tuple<int, int>((counts == null ? 0 : counts.Item1) + (won ? 1 : 0), (counts == null ? 0 : counts.Item2) + (!won ? 1 : 0));
            outcomeCounts[level] = counts;
        }

        /// <summary>
        /// Null when no rule is set or when CreateFor has no evaluator for the rule's type, which
        /// is why every call on it uses ?. here.
        /// </summary>
        public RuleEvaluator Evaluator { get; private set; }

        /// <summary>
        /// With keepTotals false everything goes back to zero, including the open bet, every
        /// progression slot, the per-level tallies and the evaluator's last result. With true, only
        /// run counters and streaks are cleared, as when a round closes.
        /// </summary>
        public void Reset(bool keepTotals = false)
        {
            if (!keepTotals)
            {
                Payout.Reset();
                levelIndex = 0;
                stepIndex = 0;
                for (int index = 0; index < 3; index++)
                {
                    levels[index] = 0;
                    patternSteps[index] = 0;
                }
                outcomeCounts.Clear();
                TotalRounds = 0;
                TotalWins = 0;
                TotalLosses = 0;
                TotalDraws = 0;
                MaxLevel = 0;
                Evaluator?.ClearLastResult();
            }
            WinsSinceReset = 0;
            LossesSinceReset = 0;
            WinStreak = 0;
            LossStreak = 0;
        }

        /// <summary>
        /// A different rule instance, compared by reference, always gets a new evaluator, so no
        /// state from the old rule carries over. Passing the same instance keeps the evaluator and
        /// what it has learned, clearing only its last result when asked.
        /// </summary>
        public void SetRule(BaseRule rule, bool clearResult = false)
        {
            if (Evaluator == null || Evaluator.GetRule() == null || !ReferenceEquals(Evaluator.GetRule(), rule))
            {
                Evaluator = RuleEvaluator.CreateFor(rule);
                return;
            }

            if (clearResult)
                Evaluator.ClearLastResult();
        }

        /// <summary>
        /// level and patternStep are what the caller bet with and are forwarded untouched to the
        /// evaluator, while the progression is moved on the session's own active slot. Returns the
        /// tracker's code: 76 loss, 87 win, 84 when the payout equals the amount at risk, 0 when no
        /// matching bet was waiting; only 76 and 87 change counters or the progression.
        /// </summary>
        public int ApplyResult(int level, int patternStep, string betLabel, uint result, MoneyType moneyType, Ledger ledger)
        {
            // Resolve clears the tracker and yields 0 if the label or state does not match, so a
            // stray result leaves the progression as it was.
            int outcome = Payout.Resolve(betLabel, result);

            switch (outcome)
            {
                case 76:

                    TotalLosses++;
                    LossesSinceReset++;
                    LossStreak++;
                    WinStreak = 0;
                    // Tallied under the level before it moves, so the tally shows which level the
                    // loss happened at.
                    RecordOutcome(GetCurrentLevel(), false);

                    switch (moneyType)
                    {
                        // Martine and Cruze climb one row per loss and wrap to row 0 after the
                        // last row; with 4 rows, a loss at level 3 goes back to 0.
                        case MoneyType.Martine:
                        case MoneyType.Cruze:
                            if (ledger != null && ledger.RowCount > 0)
                                SetCurrentLevel((GetCurrentLevel() + 1) % ledger.RowCount);
                            SetPatternStep(0);
                            break;

                        case MoneyType.Custom:
                            if (ledger != null)
                            {
                                // Column 2 of the current row holds the 1-based row to go to after
                                // a loss. An empty cell (ulong.MaxValue) or a value outside
                                // 1..RowCount falls back to row 0; a cell of 3 gives level 2.
                                ulong next = ledger.GetCell(GetCurrentLevel(), 2);
                                if (next == ulong.MaxValue || (int)next <= 0 || (int)next > ledger.RowCount)
                                    SetCurrentLevel(0);
                                else
                                    SetCurrentLevel((int)next - 1);
                                SetPatternStep(0);
                            }

                            break;

                        case MoneyType.MultiMartine:
                            if (ledger != null && ledger.RowCount > 0)
                                SetCurrentLevel((GetCurrentLevel() + 1) % ledger.RowCount);
                            // After raising the level in the current slot, the session moves to
                            // the next of the three slots, so the next bet uses that slot's own
                            // level, and the step counter cycles 0, 1, 2.
                            levelIndex = (levelIndex + 1) % 3;
                            SetPatternStep((GetPatternStep() + 1) % 3);
                            break;

                        // Reverse progression: a loss drops straight back to row 0.
                        case MoneyType.RevMartine:
                            SetCurrentLevel(0);
                            SetPatternStep(0);
                            break;
                    }

                    break;

                case 87:
                    TotalWins++;
                    WinsSinceReset++;
                    WinStreak++;
                    LossStreak = 0;
                    RecordOutcome(GetCurrentLevel(), true);
                    switch (moneyType)
                    {
                        case MoneyType.Martine:
                            SetCurrentLevel(0);
                            SetPatternStep(0);
                            break;
                        // Cruze moves along the columns of the current row on each win; when the
                        // next column is empty the sequence is complete, and both level and step
                        // restart at 0.
                        case MoneyType.Cruze:
                            if (ledger != null)
                                if (ledger.GetCell(GetCurrentLevel(), GetPatternStep() + 1) == ulong.MaxValue)
                                {
                                    SetPatternStep(0);
                                    SetCurrentLevel(0);
                                }
                                else
                                {
                                    SetPatternStep(GetPatternStep() + 1);
                                }

                            break;

                        case MoneyType.Custom:
                            if (ledger != null)
                            {
                                // Column 1 holds the 1-based row to go to after a win, with the
                                // same fallback to row 0 as the loss column.
                                var next = ledger.GetCell(GetCurrentLevel(), 1);
                                if (next == ulong.MaxValue || (int)next <= 0 || (int)next > ledger.RowCount)
                                    SetCurrentLevel(0);
                                else
                                    SetCurrentLevel((int)next - 1);
                                SetPatternStep(0);
                            }

                            break;

                        // Only the active slot drops to 0; the other two slots keep their levels.
                        case MoneyType.MultiMartine:
                            SetCurrentLevel(0);
                            break;

                        // Reverse progression climbs one row per win, wrapping to 0 after the last
                        // row.
                        case MoneyType.RevMartine:
                            if (ledger != null && ledger.RowCount > 0)
                                SetCurrentLevel((GetCurrentLevel() + 1) % ledger.RowCount);
                            SetPatternStep(0);
                            break;
                    }

                    break;
            }

            // Called for every outcome, including 0 and 84, so each evaluator decides which ones
            // it keeps.
            Evaluator?.RecordResult(level, patternStep, betLabel, result, outcome);

            return outcome;
        }

        /// <summary>
        /// Manual step down; refuses at level 0 and returns whether it moved.
        /// </summary>
        public bool StepDownLevel()
        {
            if (GetCurrentLevel() > 0)
            {
                SetCurrentLevel(GetCurrentLevel() - 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Manual step up; unlike a loss in ApplyResult it never wraps and stops at the last row
        /// (RowCount - 1).
        /// </summary>
        public bool TryAdvanceLevel(Ledger ledger)
        {
            if (ledger != null && GetCurrentLevel() + 1 < ledger.RowCount)
            {
                SetCurrentLevel(GetCurrentLevel() + 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Moves back one pattern step, never below 0.
        /// </summary>
        public bool TryRetreatPattern()
        {
            if (GetPatternStep() > 0)
            {
                SetPatternStep(GetPatternStep() - 1);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Only Cruze has pattern steps to advance, and only while the current row has a value in
        /// the next column.
        /// </summary>
        public bool TryAdvancePattern(MoneyType moneyType, Ledger ledger)
        {
            switch (moneyType)
            {
                case MoneyType.Cruze:
                    if (ledger != null && ledger.GetCell(GetCurrentLevel(), GetPatternStep() + 1) != ulong.MaxValue)
                    {
                        SetPatternStep(GetPatternStep() + 1);
                        return true;
                    }

                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Starts a new open bet on the tracker, replacing whatever bet it held.
        /// </summary>
        public void OnBetPlaced(string betLabel, int target, ulong stake, bool isAlternate, string note)
        {
            Payout.PlaceBet(betLabel, target, stake, isAlternate, note);
        }

        public void RecordRoundResult(string betLabel, uint result)
        {
            Payout.ApplyOutcome(betLabel, result);
        }

        public void OnBetStateChanged(string betLabel, BetState state, ulong stake = 0UL)
        {
            Payout.UpdateState(betLabel, state, stake);
        }

        /// <summary>
        /// Optionally puts the active level and step back to 0 before resetting the evaluator.
        /// </summary>
        public void OnResultSet(string betLabel, bool resetProgress)
        {
            if (resetProgress)
            {
                SetCurrentLevel(0);
                SetPatternStep(0);
            }

            Evaluator?.Reset();
        }

        public void OnNoteAdded(string betLabel, string note)
        {
            Evaluator?.OnNoteChanged(note);
        }

        /// <summary>
        /// Keeps lifetime totals and the progression but clears run counters and streaks, then
        /// clears the evaluator.
        /// </summary>
        public void OnRoundClosed(string betLabel)
        {
            Reset(true);
            Evaluator?.Clear();
        }

        /// <summary>
        /// Clears the same counters as Reset(true), then runs the evaluator's Finish hook.
        /// </summary>
        public void ClearRunCounters()
        {
            WinsSinceReset = 0;
            LossesSinceReset = 0;
            WinStreak = 0;
            LossStreak = 0;
            Evaluator?.Finish();
        }
    }
}
