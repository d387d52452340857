/*
 * The rule types that ConstantCommon lists and MainConfig stores; None (0) is the unselected
 * value, which RuleEvaluator.CreateFor also uses for a null rule.
 */
namespace GarriTro;

public enum RuleType
{
    None = 0,
    Pattern,
    Impulse,
    VerticalSheet,
    StepPattern,
    TiePairCombination,
    PatternProbability,
    DoublePatternProbability,
    SheetProbability
}
