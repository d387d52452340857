/*
 * Wraps the pattern-probability prediction with a running hit rate. winRate is the share of
 * non-tie results where the direction picked by the 0.5 rule was right, over sampleCount samples
 * seeded from the first note after a reset. When that rate is under 0.5, the base prediction is
 * turned to the other side; with RandomTarget, it is turned whenever a random roll exceeds the
 * rate. The rate getters are swapped the same way, so callers see the rates of the side actually
 * favoured.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using Betting;
using GarriTro;
using GarriTro.Config.Rule;
using Rounds;

namespace Strategies
{
    internal partial class DoublePatternProbabilityEvaluator : PatternProbabilityEvaluator
    {
        /// <summary>
        /// Both start at 1, so the first prediction keeps the base side until real samples arrive.
        /// </summary>
        private double sampleCount = 1d;
        private double winRate = 1d;
        private bool ratesInitialized;

        public override double GetFirstRate()
        {
            return winRate < 0.5 ? base.GetSecondRate() : base.GetFirstRate();
        }

        public override double GetSecondRate()
        {
            return winRate >= 0.5 ? base.GetSecondRate() : base.GetFirstRate();
        }

        public override bool IsApplicable(TimedRecord record)
        {
            return true;
        }

        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            int target = base.Evaluate(tableInfo, session, ref message);
            if (target != 0)
            {
                message += $" 승률: {winRate * 100:0.##}%";
                if ((GetRule() as DoublePatternProbabilityRule)?.RandomTarget ?? false)
                {
                    // The roll is a multiple of 1/range. With sampleCount 4 the range is 5, so the
                    // roll is one of 0, 0.2, 0.4, 0.6 or 0.8, and against a winRate of 0.6 only
                    // 0.8 turns the bet.
                    int range = (int)sampleCount + 1;
                    double roll = 0;
                    // One draw is made per level counted from 0, each overwriting roll, so only
                    // the last draw is compared.
                    int draws = System.Math.Max(1, session.GetCurrentLevel() + 1);
                    for (int index = 0; index < draws; index++)
                        roll = RandomNumberGenerator.GetInt32(range) / (double)range;
                    message += $" 랜덤: {roll * 100:0.##}%";
                    if (roll > winRate)
                    {
                        target = target == 66 ? 80 : 66;
                        message += " 랜덤역";
                    }
                }
                else if (winRate < 0.5)
                {
                    // Without RandomTarget the bet is turned whenever fewer than half of the
                    // samples were hits.
                    target = target == 66 ? 80 : 66;
                }
            }

            return target;
        }

        public override void ClearLastResult()
        {
            base.ClearLastResult();
            winRate = 1;
            sampleCount = 1;
        }

        /// <summary>
        /// The rate is updated before the base class records the result, while the base rates still
        /// hold the values the prediction was made with.
        /// </summary>
        public override void RecordResult(int level, int patternStep, string betLabel, uint result, int outcome)
        {
            UpdateWinRate(Session.GetLowWord(result));
            base.RecordResult(level, patternStep, betLabel, result, outcome);
        }

        /// <summary>
        /// Setting ratesInitialized back to false makes the next note seed winRate and sampleCount
        /// again.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            if ((GetRule() as DoublePatternProbabilityRule) == null)
                return;

            lock (syncLock)
            {
                winRate = 1;
                sampleCount = 1;
                ratesInitialized = false;
            }
        }

        public override void OnNoteChanged(string note)
        {
            base.OnNoteChanged(note);
            if (!ratesInitialized)
            {
                InitializeRates(note);
                ratesInitialized = true;
            }
        }

        public override void Clear()
        {
            base.Clear();
            if ((GetRule() as PatternProbabilityRule) == null)
                return;

            lock (syncLock)
            {
                winRate = 1;
                sampleCount = 1;
                ratesInitialized = false;
            }
        }

        /// <summary>
        /// Only the first two items of ComputeInitialRates are used: the seed rate and its sample
        /// count.
        /// </summary>
        private void InitializeRates(string note)
        {
            var rates = ComputeInitialRates(note);
            winRate = rates.winRate;
            sampleCount = rates.sampleCount;
        }

        /// <summary>
        /// Ties are not counted. The rate is a running mean: with winRate 0.5 over 4 samples (2
        /// hits), a hit gives 3 / 5 = 0.6 and a miss gives 2 / 5 = 0.4.
        /// </summary>
        private void UpdateWinRate(int outcome)
        {
            if (outcome == 84)
                return;
            lock (syncLock)
            {
                double previous = winRate;
                winRate *= sampleCount;
                sampleCount++;
                // The == chain is evaluated left to right. With previous at or above 0.5, a hit is
                // outcome 80 when the base side is 80 (first rate not lower) and any other outcome
                // when the base side is 66; below 0.5 the test is inverted.
                if (previous < 0.5 == base.GetFirstRate() < base.GetSecondRate() == (outcome == 80))
                    winRate++;
                winRate /= sampleCount;
            }
        }
    }
}
