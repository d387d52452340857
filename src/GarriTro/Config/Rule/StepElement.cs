/*
 * One step of a step pattern rule: the pattern elements watched at one progression level, written
 * as Element children of a Step node.
 */
using System.Xml.Serialization;

namespace GarriTro.Config.Rule;

[Serializable]
[XmlType("Step")]
public class StepElement
{
    public List<PatternElement> Elements = new List<PatternElement>();
}
