/*
 * Edits a pattern probability rule and shows live rates for it. The Rule setter copies the rule's
 * random-target flag and minimum percentage into a check box and a spin box, and ApplySettings
 * writes them back. HandleRoundEvent switches the panel labels for each round stage. The
 * ShowProbabilities and Finished stages start a 500 ms timer, and its tick handler shares a
 * counter, a side flag and a mode flag with those stages to blink a rate or flash the win text.
 * Reset hides everything and stops the timer.
 */
using GarriTro.Config.Rule;
using Rounds;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Betting
{
    /// <summary>
    /// Pattern Probability Control
    /// </summary>
    [ToolboxItem(true)]
    class PatternProbabilityEditor : RuleEditorBase<PatternProbabilityRule>
    {
        System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// Counts ticks since the current animation began; in the rate blink, odd counts show the
        /// blinking label and even counts hide it.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// True when the second (banker) rate is higher, so the banker label blinks; on a tie the
        /// player label blinks.
        /// </summary>
        private bool blinkBanker;
        /// <summary>
        /// Chooses the win-flash branch of timer_Tick instead of the rate blink.
        /// </summary>
        private bool showingWin;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label BankerPercentLabel;
        private System.Windows.Forms.Label PlayerPercentLabel;
        private System.Windows.Forms.Label StatusLabel;
        private System.Windows.Forms.NumericUpDown MinPercentSpin;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.CheckBox RandomCheckBox;

        public override PatternProbabilityRule Rule
        {
            get { return base.Rule; }
            set
            {
                // The base setter either stores the rule or resets the current one on null, so
                // currentRule is never null below; MinPercent must lie in the spin box range of 50
                // to 100, or setting Value throws.
                base.Rule = value;

                RandomCheckBox.Checked = currentRule.RandomTarget;
                MinPercentSpin.Value = currentRule.MinPercent;
            }
        }

        #region Constructor

        public PatternProbabilityEditor()
            : base()
        {
            timer = new System.Windows.Forms.Timer() { Interval = 500, Enabled = false };

            InitializeComponent();

            timer.Tick += timer_Tick;
        }
        #endregion

        #region Method

        public override bool ApplySettings(bool ignoreError)
        {
            currentRule.RandomTarget = RandomCheckBox.Checked;
            // Clamps to 50..100: a value of 120 gives Math.Min(100, 120) = 100, and 30 gives
            // Math.Max(50, 30) = 50.
            currentRule.MinPercent = (int) Math.Min(100, Math.Max(50, MinPercentSpin.Value));
            return true;
        }

        public override void HandleRoundEvent(RuleEvaluator evaluator, RoundStage stage, params object[] args)
        {
            // Round events from any other evaluator type leave the panel untouched.
            PatternProbabilityEvaluator probability = evaluator as PatternProbabilityEvaluator;
            if (probability == null)
                return;

            switch (stage)
            {
                case RoundStage.Predicting:

                    StatusLabel.Text = "실시간 확률 예측 중...";
                    StatusLabel.ForeColor = Color.FromArgb(192, 0, 192);
                    StatusLabel.Visible = true;
                    PlayerPercentLabel.Visible = false;
                    BankerPercentLabel.Visible = false;

                    break;

                case RoundStage.Hidden2:

                    StatusLabel.Visible = false;
                    PlayerPercentLabel.Visible = false;
                    BankerPercentLabel.Visible = false;

                    break;

                case RoundStage.ShowProbabilities:

                    // Rates are fractions, and the format keeps up to six decimals without
                    // trailing zeros, so 0.4586 prints "P: 45.86%" and 0.5 prints "P: 50%".
                    PlayerPercentLabel.Text = $"P: {probability.GetFirstRate() * 100d:0.######}%";
                    BankerPercentLabel.Text = $"B: {probability.GetSecondRate() * 100d:0.######}%";
                    PlayerPercentLabel.Visible = true;
                    BankerPercentLabel.Visible = true;
                    StatusLabel.Visible = false;

                    // Every ShowProbabilities restarts the blink from count 0 and picks the side
                    // afresh, which also ends a win flash still on the timer.
                    tickCount = 0;
                    blinkBanker = probability.GetFirstRate() < probability.GetSecondRate();
                    showingWin = false;
                    timer.Enabled = true;

                    break;

                case RoundStage.Reset:

                    PlayerPercentLabel.Visible = false;
                    BankerPercentLabel.Visible = false;
                    StatusLabel.Visible = false;
                    timer.Enabled = false;

                    break;

                case RoundStage.Finished:

                    PlayerPercentLabel.Visible = false;
                    BankerPercentLabel.Visible = false;

                    // args[0] must be a boxed int, or the unboxing cast throws; when it equals 87,
                    // args[1] must also be present.
                    if ((int) args[0] == 87)
                    {
                        // The doubled backslash puts one literal backslash before args[1] on the
                        // second line.
                        StatusLabel.Text = $"이기셨습니다!!!\r\n\\{args[1]}";
                        StatusLabel.Visible = true;
                        showingWin = true;
                        // The flash counts on from the current tickCount, which is 0 once a
                        // rate blink has run its full ten ticks.
                        timer.Enabled = true;
                    }
                    else
                    {
                        StatusLabel.Visible = false;
                        timer.Enabled = false;
                    }

                    break;
            }
        }

        /// <summary>
        /// Only the two inputs are toggled, so the rate panel keeps running while the settings are
        /// locked.
        /// </summary>
        public override void SetEnabled(bool enabled = true)
        {
            RandomCheckBox.Enabled = enabled;
            MinPercentSpin.Enabled = enabled;
        }

        [Description("Background color of probability panel")]
        [Category("Appearance")]
        public Color PanelBackColor
        {
            get { return panel1.BackColor; }
            set { panel1.BackColor = value; }
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            tickCount++;

            if (!showingWin)
            {
                if (blinkBanker)
                    BankerPercentLabel.Visible = tickCount % 2 != 0;
                else
                    PlayerPercentLabel.Visible = tickCount % 2 != 0;

                // Ten ticks, about 5 s, end the blink; count 10 is even and has just hidden the
                // label, so both labels are forced visible before the timer stops.
                if (tickCount >= 10)
                {
                    PlayerPercentLabel.Visible = true;
                    BankerPercentLabel.Visible = true;
                    tickCount = 0;
                    timer.Enabled = false;
                }
            }
            else
            {
                // From count 16 on, every tick clears and shows the status label and returns, and
                // the timer keeps ticking until Reset disables it.
                if (tickCount >= 16)
                {
                    StatusLabel.Text = "";
                    StatusLabel.Visible = true;
                    return;
                }

                // Even counts paint blue and odd counts orange, so the colour swaps every 500 ms.
                StatusLabel.ForeColor = tickCount % 2 == 0 ? Color.Blue : Color.Orange;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MinPercentSpin gets a minimum of 50 here and keeps the control's default maximum of 100,
        /// which matches the clamp in ApplySettings.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.StatusLabel = new System.Windows.Forms.Label();
            this.BankerPercentLabel = new System.Windows.Forms.Label();
            this.PlayerPercentLabel = new System.Windows.Forms.Label();
            this.MinPercentSpin = new System.Windows.Forms.NumericUpDown();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.RandomCheckBox = new System.Windows.Forms.CheckBox();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.MinPercentSpin)).BeginInit();
            this.SuspendLayout();

            this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.panel1.BackColor = Color.FromArgb(236, 251, 255);
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.StatusLabel);
            this.panel1.Controls.Add(this.BankerPercentLabel);
            this.panel1.Controls.Add(this.PlayerPercentLabel);
            this.panel1.Location = new Point(12, 12);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(246, 109);
            this.panel1.TabIndex = 6;

            this.StatusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.StatusLabel.Font = new Font("Gulim", 12F, FontStyle.Bold, GraphicsUnit.Point);
            this.StatusLabel.ForeColor = Color.FromArgb(192, 0, 192);
            this.StatusLabel.Location = new Point(8, 15);
            this.StatusLabel.Name = "StatusLabel";
            this.StatusLabel.Size = new Size(233, 76);
            this.StatusLabel.TabIndex = 5;
            this.StatusLabel.Text = "실시간 확률 예측 중...";
            this.StatusLabel.TextAlign = ContentAlignment.MiddleCenter;
            this.StatusLabel.Visible = false;

            this.BankerPercentLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.BankerPercentLabel.Font = new Font("Gulim", 13.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.BankerPercentLabel.ForeColor = Color.Red;
            this.BankerPercentLabel.Location = new Point(8, 57);
            this.BankerPercentLabel.Name = "BankerPercentLabel";
            this.BankerPercentLabel.Size = new Size(224, 31);
            this.BankerPercentLabel.TabIndex = 3;
            this.BankerPercentLabel.Text = "B: 0%";
            this.BankerPercentLabel.Visible = false;

            this.PlayerPercentLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.PlayerPercentLabel.Font = new Font("Gulim", 13.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.PlayerPercentLabel.ForeColor = Color.Blue;
            this.PlayerPercentLabel.Location = new Point(8, 26);
            this.PlayerPercentLabel.Name = "PlayerPercentLabel";
            this.PlayerPercentLabel.Size = new Size(224, 31);
            this.PlayerPercentLabel.TabIndex = 4;
            this.PlayerPercentLabel.Text = "P: 0%";
            this.PlayerPercentLabel.Visible = false;

            this.MinPercentSpin.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.MinPercentSpin.Font = new Font("Gulim", 10.8F, FontStyle.Bold, GraphicsUnit.Point);
            this.MinPercentSpin.Location = new Point(264, 93);
            this.MinPercentSpin.Minimum = new decimal(new int[] { 50, 0, 0, 0 });
            this.MinPercentSpin.Name = "MinPercentSpin";
            this.MinPercentSpin.Size = new Size(63, 28);
            this.MinPercentSpin.TabIndex = 7;
            this.MinPercentSpin.TextAlign = HorizontalAlignment.Center;
            this.MinPercentSpin.Value = new decimal(new int[] { 50, 0, 0, 0 });

            this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(328, 96);
            this.label1.Name = "label1";
            this.label1.Size = new Size(22, 17);
            this.label1.TabIndex = 8;
            this.label1.Text = "%";

            this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(264, 70);
            this.label2.Name = "label2";
            this.label2.Size = new Size(42, 17);
            this.label2.TabIndex = 9;
            this.label2.Text = "최소";

            this.RandomCheckBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.RandomCheckBox.AutoSize = true;
            this.RandomCheckBox.Location = new Point(268, 12);
            this.RandomCheckBox.Name = "RandomCheckBox";
            this.RandomCheckBox.Size = new Size(64, 21);
            this.RandomCheckBox.TabIndex = 10;
            this.RandomCheckBox.Text = "랜덤";
            this.RandomCheckBox.UseVisualStyleBackColor = true;

            this.AutoScaleDimensions = new SizeF(9F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.RandomCheckBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.MinPercentSpin);
            this.Controls.Add(this.panel1);
            this.Font = new Font("Gulim", 9.75F, FontStyle.Regular, GraphicsUnit.Point);
            this.Name = "PatternProbabilityControl";
            this.Size = new Size(362, 132);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MinPercentSpin)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
