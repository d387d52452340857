/*
 * One parsed pattern line: the P/B sequence in Pattern and the single target letter in Target,
 * written as attributes of an Element node.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("Element")]
public class PatternElement
{
    private string pattern;

    [XmlAttribute("pattern")]
    public string Pattern
    {
        get { return pattern; }
        set { pattern = value; }
    }

    private char target;

    [XmlAttribute("target")]
    public char Target
    {
        get { return target; }
        set { target = value; }
    }
}
