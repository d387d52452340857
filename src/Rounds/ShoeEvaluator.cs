/*
 * Adds the sheet-cycle checks used by vertical-sheet rules, based on the last recorded level or
 * pattern step.
 */
using Betting;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal class ShoeEvaluator : RuleEvaluator
    {
        /// <summary>
        /// The last recorded position is LastLevel when the rule needs ties and LastPatternStep
        /// otherwise, counted from 1. With sheet 4, position 6 lies in cycle 1, and the answer is
        /// true only if that last result was a win (87).
        /// </summary>
        public virtual bool IsCycleHit(int cycle, int sheet)
        {
            if (sheet <= 0 || GetRule() == null)
                return false;
            int last = GetRule().IsTieNeeded() ? LastLevel : LastPatternStep;
            if (last <= 0)
                return false;
            return (last - 1) / sheet == cycle && LastResultCode == 87;
        }

        /// <summary>
        /// The first position of a sheet can always be bet; later positions only after a recorded
        /// pattern step above 0.
        /// </summary>
        public virtual bool IsReadyToBet(int position)
        {
            return position == 0 || LastPatternStep > 0;
        }
    }
}
