/*
 * Side bet settings: one flag each for tie, player pair and banker pair, as XML attributes. The
 * field initializers match Default (all off), so new instances start reset.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("TiePairRule")]
public class TiePairRule : BaseRule
{
    private bool tieEnable = false;

    [XmlAttribute("tie")]
    public bool TieEnable
    {
        get { return this.tieEnable; }
        set { this.tieEnable = value; }
    }

    private bool playerPairEnable = false;

    [XmlAttribute("player_pair")]
    public bool PlayerPairEnable
    {
        get { return this.playerPairEnable; }
        set { this.playerPairEnable = value; }
    }

    private bool bankerPairEnable = false;

    [XmlAttribute("banker_pair")]
    public bool BankerPairEnable
    {
        get { return this.bankerPairEnable; }
        set { this.bankerPairEnable = value; }
    }

    [XmlIgnore]
    public override RuleType Type => RuleType.TiePairCombination;

    public override void Default()
    {
        TieEnable = false;
        PlayerPairEnable = false;
        BankerPairEnable = false;
    }
}
