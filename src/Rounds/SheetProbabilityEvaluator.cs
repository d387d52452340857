/*
 * Bets relative to the result a number of positions back. On each note, ComputeSheetRates picks
 * sheetCount (at most 9), a win rate and two rates. Evaluate takes the result sheetCount places
 * from the end of the tie-free history and keeps or turns it by comparing the rates and the win
 * rate. The rate getters report the stronger rate for the side last bet and the weaker rate for
 * the other.
 */
using Betting;
using GarriTro;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal partial class SheetProbabilityEvaluator : RuleEvaluator
    {
        protected object syncLock = new object();
        private double[] rates = new double[2];
        /// <summary>
        /// Positions to look back; 1 until the first note, meaning the previous result.
        /// </summary>
        private int sheetCount = 1;
        /// <summary>
        /// Last target returned, 0 before any bet; GetRateFor reads it.
        /// </summary>
        private int lastTarget;
        private double winRate = 1d;

        public override double GetFirstRate()
        {
            return GetRateFor(80);
        }

        public override double GetSecondRate()
        {
            return GetRateFor(66);
        }

        /// <summary>
        /// Accepts a record only if it has a history whose sheet win rate is above 0.5.
        /// </summary>
        public override bool IsApplicable(TimedRecord record)
        {
            if (record == null || record.History == string.Empty)
                return false;
            SheetProbabilityRule rule = GetRule() as SheetProbabilityRule;
            if (rule == null)
                return false;
            return ComputeSheetRates(record.History, rule.Sheet, out _).winRate > 0.5;
        }

        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            SheetProbabilityRule rule = GetRule() as SheetProbabilityRule;
            if (rule == null)
                return 0;
            if (tableInfo == null)
                return 0;
            string history = tableInfo.Content.Replace("T", "");

            if (history.Length < sheetCount)
                return 0;

            // Equal rates, including both 0 after a clear, give no bet.
            if (rates[0] == rates[1])
                return 0;
            if (rule.MinPercent > System.Math.Max(rates[0] * 100, rates[1] * 100))
                return 0;

            // With sheetCount 3 and history "PBBPB", the base is index 2, a B.
            int target = history[history.Length - sheetCount];
            // The side is turned when exactly one of "second rate higher" and "win rate below 0.5"
            // holds; when both hold, the two turns cancel.
            if (rates[0] < rates[1] != winRate < 0.5)
                target = target == 66 ? 80 : 66;
            message =
                $"매수: {sheetCount}매, 동일: {rates[0] * 100:0.##}%, 반대: {rates[1] * 100:0.##}%, 승률: {winRate * 100:0.##}%";
            lastTarget = target;
            return target;
        }

        public override void ClearLastResult()
        {
            base.ClearLastResult();
            lock (syncLock)
            {
                // The win rate drops to 0 here rather than its initial 1 until the next note sets
                // it; sheetCount keeps its last value.
                winRate = 0;
                lastTarget = 0;
                rates[0] = rates[1] = 0;
            }
        }

        public override void OnNoteChanged(string note)
        {
            base.OnNoteChanged(note);
            if (GetRule() is SheetProbabilityRule rule)
            {
                // Caps the look-back at 9 whatever the rule's Sheet.
                UpdateRates(note, System.Math.Min(rule.Sheet, SheetProbabilityRule.MaxSheet));
            }
        }

        public override void Clear()
        {
            base.Clear();
            lock (syncLock)
            {
                winRate = 0;
                lastTarget = 0;
                rates[0] = rates[1] = 0;
            }
        }

        private void UpdateRates(string note, int sheets)
        {
            var computed = ComputeSheetRates(note.Replace("T", ""), sheets, out var sheetRates);
            winRate = computed.winRate;
            sheetCount = computed.sheetCount;
            for (int index = 0; index < 2; index++)
                rates[index] = sheetRates[index];
        }

        /// <summary>
        /// GetFirstRate asks for 80 and GetSecondRate for 66. The side equal to the last target
        /// gets the larger rate, so with rates 0.6 and 0.4 and a last target of 66, 66 reports 0.6
        /// and 80 reports 0.4.
        /// </summary>
        private double GetRateFor(int target)
        {
            if (lastTarget == 0)
                return 0;

            if (lastTarget == target)
                return System.Math.Max(rates[0], rates[1]);
            return System.Math.Min(rates[0], rates[1]);
        }
    }
}
