/*
 * Holds the table-move flags, the win and loss counts and the round window, all written as
 * attributes of the Move element.
 */
using System.Xml.Serialization;

namespace GarriTro.Config;

[Serializable]
[XmlType("Move")]
public class MoveSet
{
    [XmlAttribute("winloss_move")]
    public bool WinLossMove { get; set; }
    
    [XmlAttribute("cont_win_move")]
    public bool ContWinMove { get; set; }

    [XmlAttribute("loss_win_move")]
    public bool ContLossMove { get; set; }

    [XmlAttribute("move_win")]
    public int MoveWins { get; set; }
    
    [XmlAttribute("move_loss")]
    public int MoveLosses { get; set; }

    /// <summary>
    /// These three are public fields rather than properties, and XmlSerializer still writes them as
    /// attributes.
    /// </summary>
    [XmlAttribute("round_limit")] 
    public bool RoundLimit;
    
    [XmlAttribute("start_round")]
    public int StartRound;
    
    [XmlAttribute("end_round")]
    public int EndRound;

    /// <summary>
    /// ContWinMove and ContLossMove are not reset here and keep their current values.
    /// </summary>
    public void Default()
    {
        WinLossMove = false;
        MoveWins = 0;
        MoveLosses = 0;
        RoundLimit = false;
        StartRound = 0;
        EndRound = 0;
    }
}
