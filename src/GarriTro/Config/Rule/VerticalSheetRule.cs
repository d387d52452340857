/*
 * Vertical sheet rule settings: the sheet settings of SheetRule plus how many sheets back the base
 * result is taken from and whether a single win stops the shoe, both as XML attributes.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("VerticalSheetRule")]
public class VerticalSheetRule : SheetRule
{
    private int interval = 1;

    [XmlAttribute("interval")]
    public int Interval
    {
        get { return this.interval; }
        set { this.interval = value; }
    }

    private bool oneWinShoeStop = false;

    [XmlAttribute("one_win_stop")]
    public bool OneWinShoeStop
    {
        get { return this.oneWinShoeStop; }
        set { this.oneWinShoeStop = value; }
    }

    [XmlIgnore]
    public override RuleType Type => RuleType.VerticalSheet;

    /// <summary>
    /// Like SheetRule, no constructor calls this method; the field initializers give the same
    /// values.
    /// </summary>
    public override void Default()
    {
        base.Default();
        Interval = 1;
        OneWinShoeStop = false;
    }
}
