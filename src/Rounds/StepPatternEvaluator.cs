/*
 * Uses the same longest-suffix match as the plain pattern rule, except that the pattern list comes
 * from the step chosen by the session's current level, so each progression level can watch
 * different patterns.
 */
using Betting;
using GarriTro.Config.Rule;

namespace Rounds
{
    internal class StepPatternEvaluator : RuleEvaluator
    {
        public override int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            StepPatternRule rule = GetRule() as StepPatternRule;
            if (rule == null || rule.Elements == null)
                return 0;
            string history = tableInfo?.DisplayText;
            if (history == null)
                return 0;
            // No step for the level, or a step without elements, gives no bet.
            StepElement step = rule.GetStepElement(session.GetCurrentLevel());
            if (step == null || step.Elements == null)
                return 0;

            PatternElement best = null;
            foreach (PatternElement element in step.Elements)
            {
                if (element == null || element.Pattern == null || element.Pattern.Length > history.Length)
                    continue;
                // The strict length test keeps the first of several equal-length matches.
                if (best == null || best.Pattern == null || best.Pattern.Length < element.Pattern.Length)
                    if (history.Substring(history.Length - element.Pattern.Length, element.Pattern.Length) == element.Pattern)
                        best = element;
            }

            if (best != null)
                message = $"{best.Pattern}-{best.Target}";
            return best?.Target ?? 0;
        }
    }
}
