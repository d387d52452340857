/*
 * Uses the same settings and Default as PatternProbabilityRule. Only the reported Type and the XML
 * type name differ.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[XmlType("DoublePatternProbabilityRule")]
public class DoublePatternProbabilityRule : PatternProbabilityRule
{
    public override RuleType Type => RuleType.DoublePatternProbability;
}
