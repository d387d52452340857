/*
 * Alert options kept as attributes of the Other element.
 */
using System.Xml.Serialization;

namespace GarriTro.Config;

[XmlType("Other")]
public class OtherSet
{
    [XmlAttribute("earn_fire")]
    public bool EarnFirecrackEnable { get; set; }
    
    [XmlAttribute("fire_earn_money")]
    public ulong FireEarnMoney { get; set; }

    [XmlAttribute("earn_stop_music")]
    public bool EarnStopMusicEnable { get; set; }

    [XmlAttribute("step_alarm_enable")]
    public bool StepAlarmEnable { get; set; }

    [XmlAttribute("alarm_step")]
    public int AlarmStep { get; set; }

    /// <summary>
    /// AlarmStep has no initializer, so a new OtherSet holds 0 until this method sets it to 5. The
    /// other values are reset to off or 0.
    /// </summary>
    public void Default()
    {
        EarnFirecrackEnable = false;
        FireEarnMoney = 0;
        EarnStopMusicEnable = false;
        StepAlarmEnable = false;
        AlarmStep = 5;
    }
}
