/*
 * Serves as the shared base for the rule editors: it holds the edited rule and gives default hooks
 * for round events, enabling and applying.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Betting
{
    /// <summary>
    /// The base of the rule editor panels.
    /// </summary>
    [
        ToolboxItem(false),
        TypeDescriptionProvider(typeof(ControlTypeDescriptionProvider))
    ]
    abstract class RuleEditorBase<T> : UserControl where T : IRuleDefaults, new()
    {
        [Browsable(false)]
        public virtual T Rule
        {
            get { return currentRule; }
            set
            {
                // A null value resets the existing rule to its defaults instead of replacing it,
                // so currentRule is never null.
                if (value == null)
                    this.currentRule.Default();
                else
                    this.currentRule = value;
            }
        }

        public virtual void HandleRoundEvent(RuleEvaluator evaluator, RoundStage stage, params object[] args) { }

        public virtual void SetEnabled(bool enabled = true) { this.Enabled = enabled; }

        public abstract bool ApplySettings(bool ignoreError);

        /// <summary>
        /// The new() constraint allows this field to start with a fresh rule before any Rule
        /// assignment.
        /// </summary>
        protected T currentRule = new T();
    }
}
