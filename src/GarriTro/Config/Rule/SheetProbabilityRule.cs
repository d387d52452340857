/*
 * Sheet probability settings: a sheet number, with MaxSheet 9 as its upper constant, and a minimum
 * percentage. The field initializers match Default (Sheet 1, MinPercent 50), so new instances
 * start reset. Without an XmlType attribute, the element is named after the class.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

public class SheetProbabilityRule : BaseRule
{
    [XmlIgnore]
    public const int MaxSheet = 9;
    
    private int sheet = 1;

    [XmlAttribute("sheet")]
    public int Sheet
    {
        get => sheet;
        set => sheet = value;
    }

    private int minPercent = 50;

    [XmlAttribute("minPercent")]
    public int MinPercent
    {
        get => minPercent;
        set => minPercent = value;
    }

    public override RuleType Type => RuleType.SheetProbability;
    public override void Default()
    {
        Sheet = 1;
        MinPercent = 50;
    }
}
