/*
 * Common base of the rule settings. Each rule reports its RuleType, resets itself through Default,
 * and tells whether it needs tie results.
 */
using System.Xml.Serialization;
using Betting;

namespace GarriTro.Config.Rule;


public abstract class BaseRule : IRuleDefaults
{
    /// <summary>
    /// Each subclass supplies this value, and it is kept out of the XML.
    /// </summary>
    [XmlIgnore]
    public abstract RuleType Type { get; }

    public abstract void Default(); // 초기화

    public virtual bool IsTieNeeded() => false; // 타이 매치 필요해?
}
