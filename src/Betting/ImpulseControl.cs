/*
 * Edits an impulse rule made of a pattern string, a base index and a step-mode flag. The base is
 * shown one-based while the rule stores it zero-based. ApplySettings writes the base and flag back
 * only after the pattern and base both parse.
 */
using GarriTro.Config.Rule;
using System.ComponentModel;

namespace Betting;

[ToolboxItem(true)]
internal class ImpulseControl : RuleEditorBase<ImpulseRule>
{
    IContainer components;
    CheckBox StepModeCheckBox;
    Label label2;
    Label label1;
    TextBox BaseTextBox;
    TextBox PatternTextBox;

    public ImpulseControl()
    {
        InitializeComponent();
    }

    public override ImpulseRule? Rule
    {
        get => base.Rule;
        set
        {
            base.Rule = value;

            PatternTextBox.Text = currentRule!.Pattern ?? "";
            // A stored BaseIndex of 0 shows as "1".
            BaseTextBox.Text = (currentRule.BaseIndex + 1).ToString();
            StepModeCheckBox.Checked = currentRule.IsStepMode;
        }
    }

    public override bool ApplySettings(bool ignoreError)
    {
        if (!currentRule!.SetPattern(PatternTextBox.Text, out int errorpos))
        {
            if (!ignoreError)
            {
                // errorpos is a character position, so only that one character is highlighted.
                if (errorpos >= 0)
                {
                    PatternTextBox.Select(errorpos, 1);
                }
                else
                {
                    PatternTextBox.Select(0, -1);
                }

                PatternTextBox.Focus();
            }

            return false;
        }

        if (!int.TryParse(BaseTextBox.Text, out int baseIndex))
        {
            // With ignoreError true, a bad base fails silently without moving focus.
            if (!ignoreError)
            {
                BaseTextBox.SelectAll();
                BaseTextBox.Focus();
            }

            return false;
        }

        // Values below 1 clamp to 1, so "0" or "-5" store BaseIndex 0 and "3" stores 2.
        currentRule.BaseIndex = Math.Max(1, baseIndex) - 1;
        currentRule.IsStepMode = StepModeCheckBox.Checked;

        return true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        StepModeCheckBox = new CheckBox();
        label2 = new Label();
        label1 = new Label();
        BaseTextBox = new TextBox();
        PatternTextBox = new TextBox();
        SuspendLayout();
        // 
        // StepModeCheckBox
        // 
        StepModeCheckBox.AutoSize = true;
        StepModeCheckBox.Font = new Font("Gulim", 9.75F);
        StepModeCheckBox.Location = new Point(23, 99);
        StepModeCheckBox.Margin = new Padding(2, 3, 2, 3);
        StepModeCheckBox.Name = "StepModeCheckBox";
        StepModeCheckBox.Size = new Size(103, 21);
        StepModeCheckBox.TabIndex = 7;
        StepModeCheckBox.Text = "단계 모드";
        StepModeCheckBox.UseVisualStyleBackColor = true;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Font = new Font("Gulim", 9.75F);
        label2.Location = new Point(23, 60);
        label2.Margin = new Padding(2, 0, 2, 0);
        label2.Name = "label2";
        label2.Size = new Size(59, 17);
        label2.TabIndex = 5;
        label2.Text = "베이스";
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Font = new Font("Gulim", 9.75F);
        label1.Location = new Point(23, 23);
        label1.Margin = new Padding(2, 0, 2, 0);
        label1.Name = "label1";
        label1.Size = new Size(59, 17);
        label1.TabIndex = 6;
        label1.Text = "임펄스";
        // 
        // BaseTextBox
        // 
        BaseTextBox.Location = new Point(96, 56);
        BaseTextBox.Margin = new Padding(2, 3, 2, 3);
        BaseTextBox.Name = "BaseTextBox";
        BaseTextBox.Size = new Size(96, 27);
        BaseTextBox.TabIndex = 3;
        BaseTextBox.TextAlign = HorizontalAlignment.Center;
        // 
        // PatternTextBox
        // 
        PatternTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
        PatternTextBox.CharacterCasing = CharacterCasing.Upper;
        PatternTextBox.Location = new Point(96, 19);
        PatternTextBox.Margin = new Padding(2, 3, 2, 3);
        PatternTextBox.Name = "PatternTextBox";
        PatternTextBox.Size = new Size(239, 27);
        PatternTextBox.TabIndex = 4;
        PatternTextBox.TextAlign = HorizontalAlignment.Center;
        // 
        // ImpulseControl
        // 
        AutoScaleDimensions = new SizeF(9F, 17F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(StepModeCheckBox);
        Controls.Add(label2);
        Controls.Add(label1);
        Controls.Add(BaseTextBox);
        Controls.Add(PatternTextBox);
        Font = new Font("Gulim", 10.2F);
        Name = "ImpulseControl";
        Size = new Size(362, 132);
        ResumeLayout(false);
        PerformLayout();
    }
}
