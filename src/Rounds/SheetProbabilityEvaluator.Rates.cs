/*
 * Computes the sheet rates: for a look-back k, how often a result equalled (동일) or differed from
 * (반대) the result k places before it, and how often the side those shares favoured was right.
 * Sheet 2 to 9 fixes k; Sheet 1 (자동) picks the k from 1 to 9 with the strongest share.
 */
using GarriTro.Config.Rule;

namespace Rounds
{
    internal partial class SheetProbabilityEvaluator
    {
        /// <summary>
        /// rates[0] is the share of positions i >= k where history[i] equals history[i - k] and
        /// rates[1] the share where it differs. With sheets of 1 or less, the k from 1 to
        /// MaxSheet whose larger share is highest is used, the smallest on a tie. The win rate
        /// replays the positions: each from the second on is predicted from the positions before
        /// it (same when the same count is not lower) and scored. With no positions, rates are
        /// {0, 0}, the win rate 1 and the samples 0.
        /// </summary>
        public static (double winRate, int samples, int sheetCount) ComputeSheetRates(string history, int sheets, out double[] rates)
        {
            if (sheets > 1)
                return ComputeSheetRatesFor(history, sheets, out rates);

            var best = ComputeSheetRatesFor(history, 1, out rates);
            for (int sheet = 2; sheet <= SheetProbabilityRule.MaxSheet; sheet++)
            {
                var computed = ComputeSheetRatesFor(history, sheet, out var sheetRates);
                if (System.Math.Max(sheetRates[0], sheetRates[1]) > System.Math.Max(rates[0], rates[1]))
                {
                    best = computed;
                    rates = sheetRates;
                }
            }

            return best;
        }

        private static (double winRate, int samples, int sheetCount) ComputeSheetRatesFor(string history, int sheet, out double[] rates)
        {
            rates = new double[2];
            int same = 0;
            int different = 0;
            int hits = 0;
            int samples = 0;
            for (int index = sheet; index < history.Length; index++)
            {
                bool isSame = history[index] == history[index - sheet];
                if (same + different > 0)
                {
                    samples++;
                    if (isSame == (same >= different))
                        hits++;
                }

                if (isSame)
                    same++;
                else
                    different++;
            }

            if (same + different > 0)
            {
                rates[0] = same / (double)(same + different);
                rates[1] = different / (double)(same + different);
            }

            return (samples == 0 ? 1d : hits / (double)samples, samples, sheet);
        }
    }
}
