/*
 * Predicts 80 or 66 from how each side fared after the last one to six results of the tie-free
 * note history, using pattern counts loaded once per reset; each recorded outcome is also passed
 * to RecordOutcome. OnNoteChanged loads the counts on first use and recomputes the rates on every
 * note. Evaluate then checks MinPercent and bets the side with the higher rate, or draws one at
 * random weighted by the first rate. syncLock guards the counts and rates during clearing and is
 * shared with derived classes.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Betting;
using GarriTro;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal partial class PatternProbabilityEvaluator : RuleEvaluator
    {
        /// <summary>
        /// Two hit counts per result sequence: index 0 feeds the first rate (shown as P), index 1
        /// the second (shown as B).
        /// </summary>
        protected Dictionary<string, int[]> patternCounts = new Dictionary<string, int[]>();
        protected object syncLock = new object();
        protected string lastNote = "";
        /// <summary>
        /// Both are 0 until a note arrives, and equal rates mean no bet.
        /// </summary>
        private double[] rates = new double[2];
        /// <summary>
        /// True once LoadPatternCounts has run since the last reset; every reset path clears it.
        /// </summary>
        private bool countsLoaded;

        public override double GetFirstRate()
        {
            return rates[0];
        }

        public override double GetSecondRate()
        {
            return rates[1];
        }

        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            PatternProbabilityRule rule = GetRule() as PatternProbabilityRule;
            if (rule == null)
                return 0;
            if (tableInfo == null || tableInfo.Content.Length < 1)
                return 0;
            if (rates[0] == rates[1])
                return 0;
            // MinPercent applies to the stronger side only; with rates 0.55 and 0.45, a MinPercent
            // of 60 stops the bet.
            if (rule.MinPercent > System.Math.Max(rates[0] * 100, rates[1] * 100))
                return 0;
            message = $"P: {rates[0] * 100:0.##}%, B: {rates[1] * 100:0.##}%";
            if (rule.RandomTarget)
            {
                // The roll lands at or below rates[0] with about that probability, giving 80;
                // above it gives 66.
                if (RandomNumberGenerator.GetInt32(100000) / 100000d > rates[0])
                    return 66;
                return 80;
            }

            // Deterministic choice: 66 when the second rate is higher, otherwise 80.
            if (rates[0] < rates[1])
                return 66;
            return 80;
        }

        /// <summary>
        /// Unlike the base class, this also throws away the counts and rates, so the next note
        /// reloads them.
        /// </summary>
        public override void ClearLastResult()
        {
            base.ClearLastResult();
            lock (syncLock)
            {
                patternCounts.Clear();
                countsLoaded = false;
                lastNote = "";
                for (int index = 0; index < 2; index++)
                    rates[index] = 0;
            }
        }

        public override void RecordResult(int level, int patternStep, string betLabel, uint result, int outcome)
        {
            base.RecordResult(level, patternStep, betLabel, result, outcome);
            RecordOutcome(Session.GetLowWord(result));
        }

        public override void Reset()
        {
            base.Reset();
            if ((GetRule() as PatternProbabilityRule) == null)
                return;

            lock (syncLock)
            {
                lastNote = "";
                for (int index = 0; index < 2; index++)
                    rates[index] = 0;
                patternCounts.Clear();
                countsLoaded = false;
            }
        }

        public override void OnNoteChanged(string note)
        {
            base.OnNoteChanged(note);
            if (!countsLoaded)
            {
                LoadPatternCounts(note);
                countsLoaded = true;
            }

            UpdateRates(note);
        }

        /// <summary>
        /// Keeps the current rates but drops the counts, so the next note reloads them before
        /// recomputing.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            if ((GetRule() as PatternProbabilityRule) == null)
                return;

            lock (syncLock)
            {
                lastNote = "";
                patternCounts.Clear();
                countsLoaded = false;
            }
        }

        private void UpdateRates(string note)
        {
            // Ties are stripped from the note before its tail is matched.
            ComputeRates(note.Replace("T", ""), patternCounts, out var computed);
            for (int index = 0; index < 2; index++)
                rates[index] = computed[index];
        }

        /// <summary>
        /// Weighted average over the history's tail: each suffix of length 1 to 6 found in counts
        /// adds its hit share times its length. With "PBB", where "B" is counted [3, 1] and "BB"
        /// [1, 3], rates[0] = (1 x 0.75 + 2 x 0.25) / 3, about 0.417, and rates[1] is about 0.583.
        /// </summary>
        public static void ComputeRates(string history, Dictionary<string, int[]> counts, out double[] rates)
        {
            int[] weights = new int[2];
            rates = new double[2];
            for (int length = 1; length <= System.Math.Min(PatternProbabilityRule.MaxPatternLength, history.Length); length++)
            {
                string suffix = history.Substring(history.Length - length, length);
                if (counts.TryGetValue(suffix, out var hits))
                {
                    // A suffix with no hits would divide by zero and is skipped, as are suffixes
                    // not in counts.
                    if (hits[0] == 0 && hits[1] == 0)
                        continue;
                    for (int side = 0; side < 2; side++)
                    {
                        weights[side] += suffix.Length;
                        rates[side] += (suffix.Length * hits[side]) / (double)(hits[0] + hits[1]);
                    }
                }
            }

            // An empty history or no matching suffix leaves both rates at 0.
            for (int side = 0; side < 2; side++)
                rates[side] = weights[side] == 0 ? 0 : rates[side] / weights[side];
        }
    }
}
