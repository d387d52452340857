/*
 * Edits a sheet probability rule and shows live rates for it. The Rule setter maps the rule's
 * one-based sheet number to a combo box index and copies its minimum percentage into a spin box,
 * and ApplySettings maps both back. HandleRoundEvent switches the panel labels for each round
 * stage. The ShowProbabilities and Finished stages start a 500 ms timer, whose tick handler shares
 * a counter, a side flag and a mode flag with them to blink the higher rate or flash the win text.
 * Reset stops it all.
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
    /// Sheet Probability Control
    /// </summary>
    [ToolboxItem(true)]
    class SheetProbabilityEditor : RuleEditorBase<SheetProbabilityRule>
    {
        System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// Counts ticks since the current animation began; during the rate blink, odd counts show
        /// the label and even counts hide it.
        /// </summary>
        private int tickCount;
        /// <summary>
        /// Set when the banker rate exceeds the player rate, so the banker label blinks; equal
        /// rates blink the player label.
        /// </summary>
        private bool blinkBanker;
        /// <summary>
        /// Switches timer_Tick from the rate blink to the win flash.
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
        private System.Windows.Forms.ComboBox SheetComboBox;
        private System.Windows.Forms.Label label3;

        public override SheetProbabilityRule Rule
        {
            get { return base.Rule; }
            set
            {
                base.Rule = value;

                // Sheet is one-based: Sheet 1 selects index 0, the first item, and Sheet 9 selects
                // the last; Sheet 0 gives -1 and clears the selection, and values above 9 or below
                // 0 throw.
                SheetComboBox.SelectedIndex = currentRule.Sheet - 1;
                // MinPercent must be within 50..100, the spin box range, or setting Value throws.
                MinPercentSpin.Value = currentRule.MinPercent;
            }
        }

        #region Constructor

        public SheetProbabilityEditor()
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
            // Inverse of the setter: index 3 stores Sheet 4, and with nothing selected, index -1
            // stores 0.
            currentRule.Sheet = SheetComboBox.SelectedIndex + 1;
            // Clamps to 50..100: 120 gives Math.Min(100, 120) = 100, and 30 gives Math.Max(50, 30)
            // = 50.
            currentRule.MinPercent = (int) Math.Min(100, Math.Max(50, MinPercentSpin.Value));
            return true;
        }

        public override void HandleRoundEvent(RuleEvaluator evaluator, RoundStage stage, params object[] args)
        {
            // Any other evaluator type is ignored.
            SheetProbabilityEvaluator probability = evaluator as SheetProbabilityEvaluator;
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

                    // A rate of 0.4586 prints "P: 45.86%"; the format shows at most six decimals
                    // and drops trailing zeros.
                    PlayerPercentLabel.Text = $"P: {probability.GetFirstRate() * 100d:0.######}%";
                    BankerPercentLabel.Text = $"B: {probability.GetSecondRate() * 100d:0.######}%";
                    PlayerPercentLabel.Visible = true;
                    BankerPercentLabel.Visible = true;
                    StatusLabel.Visible = false;

                    // Each ShowProbabilities restarts the blink from zero and picks the side
                    // again, which also cuts short a win flash.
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

                    // args[0] must be a boxed int for the cast; when it equals 87, args[1] must
                    // exist too.
                    if ((int) args[0] == 87)
                    {
                        StatusLabel.Text = $"이기셨습니다!!!\r\n\\{args[1]}";
                        StatusLabel.Visible = true;
                        // The flash counts on from the current tickCount, which is 0 after a
                        // completed ten-tick blink.
                        showingWin = true;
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
        /// Only the sheet and percentage inputs are toggled, so the rate display keeps updating
        /// while settings are locked.
        /// </summary>
        public override void SetEnabled(bool enabled = true)
        {
            SheetComboBox.Enabled = enabled;
            MinPercentSpin.Enabled = enabled;
        }

        [Description("Background color of probability pannel")]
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

                // After ten ticks, about 5 s, the blink ends; tick 10 has just hidden the label,
                // so both labels are set visible before the timer stops.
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
                // Once the count reaches 16, each tick only clears and shows the status label,
                // until Reset disables the timer.
                if (tickCount >= 16)
                {
                    StatusLabel.Text = "";
                    StatusLabel.Visible = true;
                    return;
                }

                // Alternates blue on even counts and orange on odd counts.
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
        /// The combo box gets nine items in a fixed list, so valid Sheet values run from 1 to 9,
        /// and the spin box keeps a 50 minimum with the default maximum of 100.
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
            this.SheetComboBox = new System.Windows.Forms.ComboBox();
            this.label3 = new System.Windows.Forms.Label();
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

            this.SheetComboBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.SheetComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.SheetComboBox.FormattingEnabled = true;
            this.SheetComboBox.Items.AddRange(new object[] { "자동", "2매", "3매", "4매", "5매", "6매", "7매", "8매", "9매" });
            this.SheetComboBox.Location = new Point(264, 39);
            this.SheetComboBox.Name = "SheetComboBox";
            this.SheetComboBox.Size = new Size(63, 24);
            this.SheetComboBox.TabIndex = 10;

            this.label3.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(264, 12);
            this.label3.Name = "label3";
            this.label3.Size = new Size(42, 17);
            this.label3.TabIndex = 9;
            this.label3.Text = "매수";

            this.AutoScaleDimensions = new SizeF(9F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.SheetComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.MinPercentSpin);
            this.Controls.Add(this.panel1);
            this.Font = new Font("Gulim", 9.75F, FontStyle.Regular, GraphicsUnit.Point);
            this.Name = "SheetProbabilityControl";
            this.Size = new Size(362, 132);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.MinPercentSpin)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
