/*
 * Step pattern rule settings: one StepElement per progression level, each with its own pattern
 * elements. The constructor calls Default, which replaces the list with an empty one.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("StepPatternRule")]
public class StepPatternRule : BaseRule
{
    public List<StepElement> Elements;

    [XmlIgnore]
    public override RuleType Type => RuleType.StepPattern;

    public StepPatternRule()
    {
        Default();
    }

    public override void Default()
    {
        Elements = new List<StepElement>();
    }

    /// <summary>
    /// Levels count from 0, so level 0 gives the first step. A level outside the list, or no list
    /// at all, gives null.
    /// </summary>
    public StepElement GetStepElement(int level)
    {
        if (Elements == null || level < 0 || level >= Elements.Count)
            return null;
        return Elements[level];
    }
}
