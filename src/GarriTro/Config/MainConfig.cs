/*
 * Holds one betting profile: runtime-only switches marked XmlIgnore, flags and file settings saved
 * as XML attributes, the stop limits, and one parameter object for each rule kind. The constructor
 * builds every rule object, so each kind keeps its own settings, and RuleType picks the active
 * one. CurrentRule maps the RuleType value to that object. Default resets only the rule and money
 * selection, the money file and the stop limits. The rule objects, PDCBetting, AutoTableChange and
 * Percent keep their values.
 */
using System.Xml.Serialization;
using GarriTro.Config.Rule;

namespace GarriTro.Config;

[Serializable]
[XmlType("Main")]
public class MainConfig
{
    //===================================
    // Property (setting)
    //===================================
    private bool bettingEnable = false;

    /// <summary>
    /// These are not serialized, so every new instance starts from the field initializers. The same
    /// holds for IsReal, ReverseBetting and Percent, which start as true, false and 100.
    /// </summary>
    [XmlIgnore]
    public bool BettingEnable
    {
        get { return this.bettingEnable; }
        set { this.bettingEnable = value; }
    }

    //===================================
    // Property (setting)
    //===================================
    private bool isReal = true;

    /// <summary>
    /// Starts as true from its initializer, but Default sets it to false, so a reset instance
    /// differs from a freshly built one.
    /// </summary>
    [XmlIgnore]
    public bool IsReal
    {
        get { return this.isReal; }
        set { this.isReal = value; }
    }

    private bool reverseBetting = false;

    [XmlIgnore]
    public bool ReverseBetting
    {
        get { return this.reverseBetting; }
        set { this.reverseBetting = value; }
    }

    private bool pdcBetting = false;

    /// <summary>
    /// 天地角 배팅 설정 여부
    /// </summary>
    [XmlAttribute("pdcbetting")]
    public bool PDCBetting
    {
        get { return this.pdcBetting; }
        set { this.pdcBetting = value; }
    }

    private bool autoTableChange = true;

    /// <summary>
    /// 자동 테이블 변경 여부
    /// </summary>
    [XmlAttribute("tablechange")]
    public bool AutoTableChange
    {
        get { return this.autoTableChange; }
        set { this.autoTableChange = value; }
    }
    
    private uint percent = 100;

    /// <summary>
    /// 배팅 퍼센트
    /// </summary>
    [XmlIgnore]
    public uint Percent
    {
        get { return this.percent; }
        set { this.percent = value; }
    }

    private RuleType ruleType;

    /// <summary>
    /// Set rule type
    /// </summary>
    [XmlAttribute("rule")]
    public RuleType RuleType
    {
        get { return this.ruleType; }
        set { this.ruleType = value; }
    }

    private MoneyType moneyType;

    /// <summary>
    /// Set money file type
    /// </summary>
    [XmlAttribute("money")]
    public MoneyType MoneyType
    {
        get { return this.moneyType; }
        set { this.moneyType = value; }
    }

    private string moneyFile = "";

    /// <summary>
    /// Set money file name or directory path
    /// </summary>
    [XmlAttribute("moneyfile")]
    public string MoneyFile
    {
        get { return this.moneyFile; }
        set { this.moneyFile = value; }
    }

    /// <summary>
    /// The rule objects have no attribute, so each is written as a child element. The constructor
    /// fills all eight, so a new instance has each of them ready.
    /// </summary>
    public PatternRule PatternRule { get; set; }
    public ImpulseRule ImpulseRule { get; set; }
    public VerticalSheetRule VerticalSheetRule { get; set; }
    public StepPatternRule StepPatternRule { get; set; }
    public TiePairRule TiePairRule { get; set; }
    public PatternProbabilityRule PatternProbabilityRule { get; set; }
    public DoublePatternProbabilityRule DoublePatternProbabilityRule { get; set; }
    public SheetProbabilityRule SheetProbabilityRule { get; set; }
    
    public MainConfig()
    {
        PatternRule = new();
        ImpulseRule = new();
        VerticalSheetRule = new();
        StepPatternRule = new();
        TiePairRule = new();
        PatternProbabilityRule = new();
        DoublePatternProbabilityRule = new();
        SheetProbabilityRule = new();
    }

    public void Default()
    {
        IsReal = false;
        this.RuleType = RuleType.None;
        this.MoneyType = MoneyType.None;
        MoneyFile = "";
        StopEarnMoney = 0;
        StopLossMoney = 0;
    }


    /// <summary>
    /// Both limits are unsigned, so neither can be negative. They have no XmlAttribute, so they are
    /// written as child elements. Default sets both to 0.
    /// </summary>
    private ulong stopEarnMoney = 0;

    public ulong StopEarnMoney
    {
        get { return this.stopEarnMoney; }
        set { this.stopEarnMoney = value; }
    }

    private ulong stopLossMoney = 0;
    public ulong StopLossMoney
    {
        get { return this.stopLossMoney; }
        set { this.stopLossMoney = value; }
    }

    /// <summary>
    /// Returns null for RuleType.None, which Default selects, and for any value not listed, so
    /// callers must check the result. For example, RuleType.Impulse returns the stored ImpulseRule
    /// object itself, so edits made through CurrentRule change the saved settings.
    /// </summary>
    [XmlIgnore]
    public BaseRule CurrentRule => RuleType switch
    {
        RuleType.Pattern => PatternRule,
        RuleType.Impulse => ImpulseRule,
        RuleType.VerticalSheet => VerticalSheetRule,
        RuleType.StepPattern => StepPatternRule,
        RuleType.TiePairCombination => TiePairRule,
        RuleType.PatternProbability => PatternProbabilityRule,
        RuleType.DoublePatternProbability => DoublePatternProbabilityRule,
        RuleType.SheetProbability => SheetProbabilityRule,
        _ => null
    };
}
