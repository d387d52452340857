/*
 * A rule that can reset itself to its defaults; RuleEditorBase resets its rule through it.
 */
namespace Betting;

public interface IRuleDefaults
{
    void Default();
}
