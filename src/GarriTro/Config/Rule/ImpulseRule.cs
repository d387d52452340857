/*
 * Impulse rule settings: a pattern string, a base index and a step-mode flag, all XML attributes.
 * The constructor calls Default, and SetPattern checks the text before storing it.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("ImpulseRule")]
public class ImpulseRule : BaseRule
{
    private string pattern;
    [XmlAttribute("pattern")]
    public string Pattern
    {
        get => pattern;
        set => pattern = value;
    }

    private int baseIndex;
    [XmlAttribute("base")]
    public int BaseIndex
    {
        get => baseIndex;
        set => baseIndex = value;
    }

    private bool isStepMode;
    [XmlAttribute("stepMode")]
    public bool IsStepMode
    {
        get => isStepMode;
        set => isStepMode = value;
    }

    [XmlIgnore]
    public override RuleType Type { get => RuleType.Impulse; }
    
    public ImpulseRule()
    {
        Default();
    }

    public override void Default()
    {
        Pattern = "";
        BaseIndex = 0;
        IsStepMode = false;
    }

    /// <summary>
    /// Accepts only digits and the uppercase letters P, R, B, X and Z. It stops at the first other
    /// character and reports its zero-based index, so "P3Q" fails with errorIndex 2. On any failure
    /// Pattern keeps its old value.
    /// </summary>
    public bool SetPattern(string patternStr, out int errorIndex)
    {
        errorIndex = -1;
        for (var i = 0; i < patternStr.Length; ++i)
        {
            // char.IsDigit also accepts non-ASCII decimal digits.
            if (char.IsDigit(patternStr[i]))
                continue;
            if (patternStr[i] is 'P' or 'R' or 'B' or 'X' or 'Z')
                continue;

            errorIndex = i;
            return false;
        }
        // The empty check comes after the loop, so an empty string fails with errorIndex still -1.
        // That lets callers tell an empty string from a bad character.
        if (patternStr == string.Empty)
            return false;
        Pattern = patternStr;
        return true;
    }
}
