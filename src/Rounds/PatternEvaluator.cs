/*
 * Bets the target of the longest configured pattern that matches the end of the displayed history;
 * when two of the same length match, the one listed first wins because the length test is strict.
 */
using Betting;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal class PatternEvaluator : RuleEvaluator
    {
        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            PatternRule rule = GetRule() as PatternRule;
            if (rule == null || rule.Elements == null)
                return 0;
            string history = tableInfo?.DisplayText;
            if (history == null)
                return 0;
            PatternElement best = null;
            foreach (PatternElement element in rule.Elements)
            {
                // Null entries and patterns longer than the history are skipped, so a short
                // history can only match short patterns.
                if (element == null || element.Pattern == null || element.Pattern.Length > history.Length)
                    continue;
                if (best == null || best.Pattern == null || best.Pattern.Length < element.Pattern.Length)
                    if (history.Substring(history.Length - element.Pattern.Length, element.Pattern.Length) == element.Pattern)
                        best = element;
            }

            if (best != null)
                message = $"{best.Pattern}-{best.Target}";
            // No match returns 0; with history "PBPB", patterns "B" and "PB" both match, and "PB"
            // gives the target.
            return best?.Target ?? 0;
        }
    }
}
