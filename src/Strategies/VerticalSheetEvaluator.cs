/*
 * Splits the shoe into sheets of rule.Sheet rounds and, at each position, bets the result found at
 * the same position Interval sheets earlier. Round count and history include ties when the rule
 * needs them and leave them out otherwise. Stop conditions come from the last recorded result
 * through ShoeEvaluator.
 */
using Betting;
using Rounds;
using GarriTro.Config.Rule;

namespace Strategies
{
    internal class VerticalSheetEvaluator : ShoeEvaluator
    {
        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            if (GetRule() == null)
                return 0;
            if (tableInfo == null)
                return 0;
            int count = GetRule().IsTieNeeded() ? tableInfo.StartOffset : tableInfo.EndOffset;
            if (count <= 0)
                return 0;
            VerticalSheetRule rule = GetRule() as VerticalSheetRule;
            if (rule == null)
                return 0;
            if (rule.Sheet <= 0)
                return 0;
            if (rule.Interval <= 0)
                return 0;
            // OneWinShoeStop ends betting after any win until the last result is cleared.
            if (rule.OneWinShoeStop && LastResultCode == 87)
                return 0;
            // With Sheet 6 and count 9: cycle 1 and position 2; with Interval 1 the base index is
            // 2, the third entry of the history.
            int cycle = (count - 1) / rule.Sheet;
            if (cycle < rule.Interval)
                return 0;
            // Without KeepBetting, a sheet that has already won is not bet again.
            if (!rule.KeepBetting && IsCycleHit(cycle, rule.Sheet))
                return 0;

            int position = (count - 1) % rule.Sheet;
            if (!IsReadyToBet(position))
                return 0;

            int baseIndex = (cycle - rule.Interval) * rule.Sheet + position;
            string history = rule.IsTieNeeded() ? tableInfo.Content : tableInfo.DisplayText;
            if (baseIndex < 0 || baseIndex >= history.Length)
                return 0;
            int target = history[baseIndex];
            // A tie at the base position gives no bet.
            if (target == 84)
            {
                target = 0;
            }
            else
            {
                message = $"기준:{baseIndex + 1}회차";
            }

            return target;
        }
    }
}
