/*
 * Abstract base for sheet-based rules, holding a sheet count, a tie flag and a keep-betting flag
 * as XML attributes. Its IsTieNeeded returns UseTie, so turning UseTie on is what makes these
 * rules ask for tie results.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("SheetRule")]
public abstract class SheetRule : BaseRule
{
    /// <summary>
    /// Fixed at 6 and not part of the XML.
    /// </summary>
    [XmlIgnore]
    public readonly int SheetCount = 6;

    /// <summary>
    /// MinSheet and MaxSheet give the range 3 to 9, but the Sheet setter stores any value as given.
    /// </summary>
    [XmlIgnore]
    public const int MinSheet = 3;

    [XmlIgnore]
    public const int MaxSheet = 9;

    private int sheet = 3;

    [XmlAttribute("sheet")]
    public int Sheet
    {
        get { return this.sheet; }
        set { this.sheet = value; }
    }

    private bool useTie = false;

    [XmlAttribute("use_tie")]
    public bool UseTie
    {
        get { return this.useTie; }
        set { this.useTie = value; }
    }

    private bool keepBetting = false;

    [XmlAttribute("keep_bet")]
    public bool KeepBetting
    {
        get { return this.keepBetting; }
        set { this.keepBetting = value; }
    }

    /// <summary>
    /// No constructor calls this method. The field initializers give the same values, so a new
    /// instance starts reset.
    /// </summary>
    public override void Default()
    {
         Sheet = 3;
         UseTie = false;
         KeepBetting = false;
    }

    public override bool IsTieNeeded()
    {
        return UseTie;
    }
}
