/*
 * Pattern rule settings: a list of pattern elements parsed from text by SetElements, and a file
 * name attribute. The constructor calls Default, which replaces the list with an empty one.
 */
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("PatternRule")]
[XmlInclude(typeof(PatternRule))]
public class PatternRule : BaseRule
{
    public List<PatternElement> Elements;
    private string fileName = "";

    [XmlAttribute("file")]
    public string FileName
    {
        get { return this.fileName; }
        set { this.fileName = value; }
    }

    [XmlIgnore]
    public override RuleType Type => RuleType.Pattern;

    public PatternRule()
    {
        Default();
    }

    public override void Default()
    {
        Elements = new List<PatternElement>();
    }

    /// <summary>
    /// Parses one element per line in the form PATTERN - TARGET. The pattern is one or more P or B
    /// letters, the target is one P or B, and spaces are allowed around the dash. Blank lines are
    /// skipped but still counted, so "PB-P\n\nPX-B" fails with errorLineIndex 2.
    /// </summary>
    public bool SetElements(string patternStr, out int errorLineIndex)
    {
        errorLineIndex = -1;
        // The list is cleared first, so a failed call leaves only the elements from the lines
        // before the bad one.
        Elements?.Clear();
        var lines = patternStr.Split("\n");
        if (lines == null)
            return false;
            
        for (var i = 0; i < lines.Length; ++i)
        {
            var line = lines[i].Trim();
            if (line == string.Empty || line == "\r") continue;

            // Matching is case-sensitive, so "pb-p" fails.
            var match = Regex.Match(line, @"^\s*([PB]+)\s*-\s*([PB])\s*$");
            if (match.Success)
            {
                Elements?.Add(new PatternElement
                {
                    Pattern = match.Groups[1].Captures[0].Value.ToUpper(),
                    Target = match.Groups[2].Captures[0].Value.ToUpper()[0]
                });
            }
            else
            {
                errorLineIndex = i;
                return false;
            }
        }

        return true;
    }
}
