/*
 * Builds the pattern counts behind ComputeRates: for every one to six results of the tie-free
 * history, how often P and B came next. LoadPatternCounts counts a whole note, RecordOutcome adds
 * each later result, and AddOutcome is the single counting step both use.
 */
using System.Collections.Generic;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal partial class PatternProbabilityEvaluator
    {
        /// <summary>
        /// Counts the tie-free note result by result, each against the results before it, and keeps
        /// it as lastNote. "PPB" counts "P" as [1, 1] and "PP" as [0, 1].
        /// </summary>
        private void LoadPatternCounts(string note)
        {
            lock (syncLock)
            {
                patternCounts.Clear();
                lastNote = note.Replace("T", "");
                for (int index = 0; index < lastNote.Length; index++)
                    AddOutcome(lastNote.Substring(0, index), lastNote[index], patternCounts);
            }
        }

        /// <summary>
        /// Only 80 (P) and 66 (B) are counted; ties (84) and 0 leave the counts and lastNote as
        /// they are.
        /// </summary>
        private void RecordOutcome(int outcome)
        {
            if (outcome != 80 && outcome != 66)
                return;
            lock (syncLock)
            {
                AddOutcome(lastNote, (char)outcome, patternCounts);
                lastNote += (char)outcome;
            }
        }

        /// <summary>
        /// Adds one result after history to the counts of history's last 1 to MaxPatternLength
        /// results: index 0 for P, index 1 for B. An empty history counts nothing.
        /// </summary>
        protected static void AddOutcome(string history, char result, Dictionary<string, int[]> counts)
        {
            int side = result == 'P' ? 0 : 1;
            for (int length = 1; length <= System.Math.Min(PatternProbabilityRule.MaxPatternLength, history.Length); length++)
            {
                string suffix = history.Substring(history.Length - length, length);
                if (!counts.TryGetValue(suffix, out var hits))
                {
                    hits = new int[2];
                    counts[suffix] = hits;
                }

                hits[side]++;
            }
        }
    }
}
