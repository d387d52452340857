/*
 * Bets on the run structure of the history. SplitGroups gives the groups, the last being the run
 * in progress, and one character of the rule's Pattern says what to do with it; that character is
 * chosen by group number in step mode and by the current level otherwise. A digit caps the run
 * length and bets on the run continuing until it reaches that length, then against it. Letters act
 * only on a fresh run of length 1 and pick at random, by the spread of earlier run lengths, or a
 * fixed side. Each counted group is bet on until it brings a win.
 */
using System;
using System.Collections.Generic;
using Betting;
using GarriTro;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal class ImpulseEvaluator : RuleEvaluator
    {
        /// <summary>
        /// Index of the group last bet on; together with LastResultCode it stops further bets in a
        /// group that has already won.
        /// </summary>
        private int lastBaseIndex = -1;

        public override void ClearLastResult()
        {
            base.ClearLastResult();
            lastBaseIndex = -1;
        }

        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            ImpulseRule rule = GetRule() as ImpulseRule;
            if (rule == null || rule.Pattern == null)
                return 0;
            List<string> groups = tableInfo?.SplitGroups;
            if (groups == null)
                return 0;
            if (rule.Pattern.Length <= 0 || rule.BaseIndex >= groups.Count)
                return 0;
            // BaseIndex counts back from the newest group, so with 5 groups and BaseIndex 0 the
            // base is group 4 (shown as 5).
            int baseIndex = groups.Count - 1 - rule.BaseIndex;
            if (baseIndex == lastBaseIndex && LastResultCode == 87)
                return 0;
            int position = 0;
            // Step mode ties the pattern character to the group number; otherwise each progression
            // level reads its own character, wrapping around the pattern.
            if (rule.IsStepMode)
                position = baseIndex % rule.Pattern.Length;
            else
                position = session.GetCurrentLevel() % rule.Pattern.Length;
            int runLength = 1;
            if (char.IsDigit(rule.Pattern[position]))
            {
                // '0' means no fixed cap: with more than one group it takes the current run
                // length, which turns the bet at once.
                runLength = rule.Pattern[position] - '0';
                if (runLength == 0 && groups.Count > 1)
                    runLength = groups[groups.Count - 1].Length;
            }

            // A run already longer than the cap gets no bet; for letters the cap is 1, so they act
            // only when the last group holds a single result.
            if (runLength < groups[groups.Count - 1].Length)
                return 0;
            int target = 0;
            if (char.IsDigit(rule.Pattern[position]))
            {
                // With pattern "3", a last group "BB" (length 2) bets on its own side again, "BBB"
                // reaches the cap and bets the other side, and "BBBB" gets no bet.
                target = groups[groups.Count - 1][0];
                if (runLength == groups[groups.Count - 1].Length)
                    target = target == 66 ? 80 : 66;
            }
            else
            {
                Random random = new Random();
                switch (rule.Pattern[position])
                {
                    case 'R':
                        target = random.Next(100) >= 50 ? 66 : 80;
                        break;
                    case 'X':
                    case 'Z':
                        // X compares earlier groups of length 1 with the longer ones. Z uses the
                        // current run length as the threshold, counting earlier runs that ended at
                        // exactly that length against those that went on.
                        int longerCount = 0;
                        int equalCount = 0;
                        int minLength = 1;
                        if (rule.Pattern[position] == 'Z')
                            minLength = groups[groups.Count - 1].Length;
                        for (int index = 0; index < groups.Count - 1; index++)
                        {
                            if (groups[index].Length >= minLength)
                            {
                                if (groups[index].Length == minLength)
                                    equalCount++;
                                else
                                    longerCount++;
                            }
                        }

                        // Equal counts, including none at all, give no bet. Otherwise the run's
                        // side is kept with probability longerCount over the total, so 3 longer
                        // and 1 equal keep it three times in four.
                        if (longerCount != equalCount)
                        {
                            target = groups[groups.Count - 1][0];
                            if (random.Next(longerCount + equalCount) >= longerCount)
                                target = target == 66 ? 80 : 66;
                        }

                        break;
                    case 'P':
                    case 'B':
                        // P and B return their own character codes, 80 and 66.
                        target = rule.Pattern[position];
                        break;
                }
            }

            // Recorded even when the character matched no case and target stays 0.
            lastBaseIndex = baseIndex;
            // Shows the group number, the pattern position (both 1-based), the current run length
            // and the target as a character.
            message = $"{baseIndex + 1}/{position + 1}/{groups[groups.Count - 1].Length}=>{(char)target}";
            return target;
        }
    }
}
