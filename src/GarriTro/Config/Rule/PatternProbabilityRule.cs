/*
 * Probability rule settings: a minimum percentage and a random-target flag, with the allowed
 * pattern length given as constants.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[XmlType("PatternProbabilityRule")]
public class PatternProbabilityRule : BaseRule
{
    [XmlIgnore]
    public const int MinPatternLength = 1;

    public const int MaxPatternLength = 6;
    
    private bool randomTarget = false;
    [XmlAttribute("random")]
    public bool RandomTarget
    {
        get { return this.randomTarget; }
        set { this.randomTarget = value; }
    }

    private int minPercent = 50;
    [XmlAttribute("minPercent")]
    public int MinPercent
    {
        get { return this.minPercent; }
        set { this.minPercent = value; }
    }

    public override RuleType Type => RuleType.PatternProbability;
    /// <summary>
    /// Only MinPercent is reset here, and RandomTarget keeps its value. A new instance also gets 50
    /// from the field initializer, since no constructor calls Default.
    /// </summary>
    public override void Default()
    {
        MinPercent = 50;
    }
}
