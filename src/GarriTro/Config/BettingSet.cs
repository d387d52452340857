/*
 * Betting options stored as attributes of the Betting element, plus IsReversedByNR, which reads
 * NRPattern one position at a time.
 */
using System.Xml.Serialization;

namespace GarriTro.Config;

[XmlType("Betting")]
public class BettingSet
{
    [XmlAttribute("wirewalk")]
    public bool WireWalkEnable { get; set; }

    [XmlAttribute("ww_count")]
    public int WireWalkCount { get; set; }

    [XmlAttribute("plopbet")]
    public bool PlopBetEnable { get; set; }

    [XmlAttribute("plop_count")]
    public int PlopCount { get; set; }

    [XmlAttribute("nr_pattern")]
    public string NRPattern = "";

    [XmlAttribute("maxstep_stop")]
    public bool MaxStepStop { get; set; }
    
    [XmlAttribute("new_shoe_reset_step")]
    public bool NewShoeResetStep { get; set; }

    public void Default()
    {
        WireWalkEnable = false;
        WireWalkCount = 0;
        PlopBetEnable = false;
        PlopCount = 0;
        NRPattern = "";
        MaxStepStop = false;
        NewShoeResetStep = false;
    }

    /// <summary>
    /// Returns true only when pos falls inside NRPattern and the character there is an uppercase
    /// 'R'. With "NRN", pos 1 gives true, pos 0 gives false, and pos 5 gives false without
    /// indexing. Only the upper bound is checked, so pos must not be negative.
    /// </summary>
    public bool IsReversedByNR(int pos)
    {
        return pos < NRPattern.Length && NRPattern[pos] == 'R';
    }
}
