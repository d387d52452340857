/*
 * Base for the rule-specific bet pickers. CreateFor maps a rule's Type to the matching subclass
 * and binds the rule. BetSession calls Evaluate to get a target and RecordResult after each
 * settled bet, while the Reset, Clear and ClearLastResult hooks let subclasses drop learned state
 * at different points. Evaluate returns 0 for no bet, otherwise a target code with display text in
 * message.
 */
using GarriTro;
using GarriTro.Config.Rule;
using Rounds;
using Strategies;

namespace Betting
{
    internal class RuleEvaluator
    {
        private BaseRule rule;
        /// <summary>
        /// Level, pattern step and outcome code of the last resolved bet; ShoeEvaluator and the
        /// impulse rule read them to decide whether to bet again.
        /// </summary>
        public int LastLevel;
        public int LastPatternStep;
        public int LastResultCode;
        /// <summary>
        /// Defaults of 1 for rules without their own rates; the probability evaluators override the
        /// getters.
        /// </summary>
        private double firstRate = 1d;
        private double secondRate = 1d;

        public static RuleEvaluator CreateFor(BaseRule rule)
        {
            RuleEvaluator evaluator = null;
            // A null rule is treated as type value 0; any type without a case leaves evaluator
            // null, and BetSession then runs with no evaluator.
            switch (rule?.Type ?? RuleType.None)
            {
                case RuleType.Impulse:
                    evaluator = new ImpulseEvaluator();
                    break;
                case RuleType.Pattern:
                    evaluator = new PatternEvaluator();
                    break;
                case RuleType.VerticalSheet:
                    evaluator = new VerticalSheetEvaluator();
                    break;
                case RuleType.StepPattern:
                    evaluator = new StepPatternEvaluator();
                    break;
                case RuleType.TiePairCombination:
                    evaluator = new TiePairEvaluator();
                    break;
                case RuleType.PatternProbability:
                    evaluator = new PatternProbabilityEvaluator();
                    break;
                case RuleType.DoublePatternProbability:
                    evaluator = new DoublePatternProbabilityEvaluator();
                    break;
                case RuleType.SheetProbability:
                    evaluator = new SheetProbabilityEvaluator();
                    break;
            }

            if (evaluator != null)
                evaluator.AssignRule(rule);
            return evaluator;
        }

        public BaseRule GetRule()
        {
            return rule;
        }

        private void AssignRule(BaseRule value)
        {
            rule = value;
        }

        public virtual double GetFirstRate()
        {
            return firstRate;
        }

        public virtual void SetFirstRate(double value)
        {
            firstRate = value;
        }

        public virtual double GetSecondRate()
        {
            return secondRate;
        }

        public virtual void SetSecondRate(double value)
        {
            secondRate = value;
        }

        public virtual void ClearLastResult()
        {
            LastLevel = 0;
            LastPatternStep = 0;
            LastResultCode = 0;
        }

        /// <summary>
        /// The base accepts any record; SheetProbabilityEvaluator narrows this.
        /// </summary>
        public virtual bool IsApplicable(TimedRecord record)
        {
            return true;
        }

        public virtual int Evaluate(Session tableInfo, BetSession session, ref string message)
        {
            message = "";
            return 0;
        }

        /// <summary>
        /// Outcome 0 means no bet was resolved, so the previous values are kept.
        /// </summary>
        public virtual void RecordResult(int level, int patternStep, string betLabel, uint result, int outcome)
        {
            if (outcome != 0)
            {
                LastLevel = level;
                LastPatternStep = patternStep;
                LastResultCode = outcome;
            }
        }

        /// <summary>
        /// The base Reset and Clear clear the same fields; subclasses differ in what else each one
        /// drops.
        /// </summary>
        public virtual void Reset()
        {
            LastLevel = 0;
            LastPatternStep = 0;
            LastResultCode = 0;
        }

        public virtual void OnNoteChanged(string note)
        {
        }

        public virtual void Clear()
        {
            LastLevel = 0;
            LastPatternStep = 0;
            LastResultCode = 0;
        }

        /// <summary>
        /// Empty hook run by BetSession.ClearRunCounters.
        /// </summary>
        public virtual void Finish()
        {
        }
    }
}
