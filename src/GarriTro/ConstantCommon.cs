/*
 * Maps each rule type and each money (staking) type to a list-order number and a display label,
 * and looks labels up by enum value. A value with no entry yields an empty string, not an
 * exception.
 */
namespace GarriTro;

public class ConstantCommon
{
    /// <summary>
    /// ListOrder is not unique here: Pattern, VerticalSheet and StepPattern share 0 and the other
    /// rule types share 1. The enum key lets each type appear at most once.
    /// </summary>
    public static Dictionary<RuleType, (int ListOrder, string Text)> RuleTypeList = new()
    {
        {
            RuleType.Pattern,
            (0, "서식배팅")
        },

        {
            RuleType.Impulse,
            (1, "임펄스배팅")
        },

        {
            RuleType.VerticalSheet,
            (0, "매수라인")
        },

        {
            RuleType.StepPattern,
            (0, "단계서식")
        },

        {
            RuleType.TiePairCombination,
            (1, "타이페어")
        },

         {
            RuleType.PatternProbability,
            (1, "패턴확률")
        },

        {
            RuleType.DoublePatternProbability,
            (1, "패턴확률2")
        },

        {
            RuleType.SheetProbability,
            (1, "매수확률")
        }
    };

    /// <summary>
    /// Every money type has ListOrder 0.
    /// </summary>
    public static Dictionary<MoneyType, (int ListOrder, string Text)> MoneyTypeList = new()
    {
        {
            MoneyType.Martine,
            (0, "마틴배팅")
        },

        {
            MoneyType.Cruze,
            (0, "크루즈배팅")
        },

        {
            MoneyType.Custom,
            (0, "커스텀배팅")
        },

        {
            MoneyType.MultiMartine,
            (0, "3차마틴")
        },

        {
            MoneyType.RevMartine,
            (0, "역마틴")
        }
    };

    /// <summary>
    /// Returns the Text part of the entry, or string.Empty for a value with no entry, such as an
    /// integer cast to RuleType.
    /// </summary>
    public static string GetRuleTypeName(RuleType ruleType)
    {
        if (RuleTypeList.TryGetValue(ruleType, out (int ListOrder, string Text) value))
            return value.Text;

        return string.Empty;
    }

    public static string GetMoneyTypeName(MoneyType moneyType)
    {
        if (MoneyTypeList.TryGetValue(moneyType, out (int ListOrder, string Text) value))
            return value.Text;

        return string.Empty;
    }
}
