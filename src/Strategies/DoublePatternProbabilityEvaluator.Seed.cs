/*
 * Seeds the win rate from the first note: the tie-free note is replayed with the counts built so
 * far, and each result is scored against the side the rates favoured before it.
 */
using System.Collections.Generic;

namespace Strategies
{
    internal partial class DoublePatternProbabilityEvaluator
    {
        /// <summary>
        /// Before each result the base side is P when the first rate is not lower, otherwise B; a
        /// result with both rates 0 (no matching suffix yet) is no sample. Returns hits / samples,
        /// the number of samples and the counts of the whole note, or (1, 1, counts) with no
        /// sample. "PPPB" gives (0.5, 2): P after "PP" is a hit, B after "PPP" a miss.
        /// </summary>
        public static (double winRate, double sampleCount, Dictionary<string, int[]> counts) ComputeInitialRates(string note)
        {
            Dictionary<string, int[]> counts = new Dictionary<string, int[]>();
            string history = note.Replace("T", "");
            int hits = 0;
            int samples = 0;
            for (int index = 0; index < history.Length; index++)
            {
                string before = history.Substring(0, index);
                ComputeRates(before, counts, out var rates);
                if (rates[0] != 0 || rates[1] != 0)
                {
                    char predicted = rates[0] < rates[1] ? 'B' : 'P';
                    samples++;
                    if (history[index] == predicted)
                        hits++;
                }

                AddOutcome(before, history[index], counts);
            }

            if (samples == 0)
                return (1d, 1d, counts);
            return (hits / (double)samples, samples, counts);
        }
    }
}
