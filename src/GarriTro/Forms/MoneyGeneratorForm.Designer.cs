namespace GarriTro.Forms
{
	partial class MoneyGeneratorForm
	{
		/// <summary> 
		/// 필수 디자이너 변수입니다.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// 사용 중인 모든 리소스를 정리합니다.
		/// </summary>
		/// <param name="disposing">관리되는 리소스를 삭제해야 하면 true이고, 그렇지 않으면 false입니다.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows 양식 디자이너에서 생성한 코드

		/// <summary>
		/// 디자이너 지원에 필요한 메서드입니다. 
		/// 이 메서드의 내용을 코드 편집기로 수정하지 마세요.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoneyGeneratorForm));
			this.MoneyIndexComboBox = new System.Windows.Forms.ComboBox();
			this.MoneyIndexLabel = new System.Windows.Forms.Label();
			this.MoneyUnitLabel = new System.Windows.Forms.Label();
			this.StartMoneyLabel = new System.Windows.Forms.Label();
			this.MoneyRateLabel = new System.Windows.Forms.Label();
			this.StartMoneyComboBox = new System.Windows.Forms.ComboBox();
			this.MoneyUnitComboBox = new System.Windows.Forms.ComboBox();
			this.MoneyRateComboBox = new System.Windows.Forms.ComboBox();
			this.GenerateButton = new System.Windows.Forms.Button();
			this.MaxStepLabel = new System.Windows.Forms.Label();
			this.MaxStepComboBox = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// MoneyIndexComboBox
			// 
			this.MoneyIndexComboBox.FormattingEnabled = true;
			this.MoneyIndexComboBox.Location = new System.Drawing.Point(137, 26);
			this.MoneyIndexComboBox.Name = "MoneyIndexComboBox";
			this.MoneyIndexComboBox.Size = new System.Drawing.Size(169, 25);
			this.MoneyIndexComboBox.TabIndex = 0;
			// 
			// MoneyIndexLabel
			// 
			this.MoneyIndexLabel.AutoSize = true;
			this.MoneyIndexLabel.Location = new System.Drawing.Point(32, 29);
			this.MoneyIndexLabel.Name = "label1";
			this.MoneyIndexLabel.Size = new System.Drawing.Size(76, 17);
			this.MoneyIndexLabel.TabIndex = 1;
			this.MoneyIndexLabel.Text = "금액차수";
			// 
			// MoneyUnitLabel
			// 
			this.MoneyUnitLabel.AutoSize = true;
			this.MoneyUnitLabel.Location = new System.Drawing.Point(32, 209);
			this.MoneyUnitLabel.Name = "label2";
			this.MoneyUnitLabel.Size = new System.Drawing.Size(76, 17);
			this.MoneyUnitLabel.TabIndex = 1;
			this.MoneyUnitLabel.Text = "금액단위";
			// 
			// StartMoneyLabel
			// 
			this.StartMoneyLabel.AutoSize = true;
			this.StartMoneyLabel.Location = new System.Drawing.Point(32, 74);
			this.StartMoneyLabel.Name = "label3";
			this.StartMoneyLabel.Size = new System.Drawing.Size(76, 17);
			this.StartMoneyLabel.TabIndex = 1;
			this.StartMoneyLabel.Text = "시작금액";
			// 
			// MoneyRateLabel
			// 
			this.MoneyRateLabel.AutoSize = true;
			this.MoneyRateLabel.Location = new System.Drawing.Point(32, 119);
			this.MoneyRateLabel.Name = "label4";
			this.MoneyRateLabel.Size = new System.Drawing.Size(76, 17);
			this.MoneyRateLabel.TabIndex = 1;
			this.MoneyRateLabel.Text = "금액비율";
			// 
			// StartMoneyComboBox
			// 
			this.StartMoneyComboBox.FormattingEnabled = true;
			this.StartMoneyComboBox.Location = new System.Drawing.Point(137, 71);
			this.StartMoneyComboBox.Name = "StartMoneyComboBox";
			this.StartMoneyComboBox.Size = new System.Drawing.Size(169, 25);
			this.StartMoneyComboBox.TabIndex = 0;
			// 
			// MoneyUnitComboBox
			// 
			this.MoneyUnitComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.MoneyUnitComboBox.FormattingEnabled = true;
			this.MoneyUnitComboBox.Location = new System.Drawing.Point(137, 206);
			this.MoneyUnitComboBox.Name = "MoneyUnitComboBox";
			this.MoneyUnitComboBox.Size = new System.Drawing.Size(169, 25);
			this.MoneyUnitComboBox.TabIndex = 0;
			// 
			// MoneyRateComboBox
			// 
			this.MoneyRateComboBox.FormattingEnabled = true;
			this.MoneyRateComboBox.Location = new System.Drawing.Point(137, 116);
			this.MoneyRateComboBox.Name = "MoneyRateComboBox";
			this.MoneyRateComboBox.Size = new System.Drawing.Size(169, 25);
			this.MoneyRateComboBox.TabIndex = 0;
			// 
			// GenerateButton
			// 
			this.GenerateButton.Location = new System.Drawing.Point(32, 247);
			this.GenerateButton.Name = "GenerateButton";
			this.GenerateButton.Size = new System.Drawing.Size(274, 45);
			this.GenerateButton.TabIndex = 2;
			this.GenerateButton.Text = "금액 생성";
			this.GenerateButton.UseVisualStyleBackColor = true;
			this.GenerateButton.Click += new System.EventHandler(this.GenerateButton_Click);
			// 
			// MaxStepLabel
			// 
			this.MaxStepLabel.AutoSize = true;
			this.MaxStepLabel.Location = new System.Drawing.Point(32, 164);
			this.MaxStepLabel.Name = "label5";
			this.MaxStepLabel.Size = new System.Drawing.Size(76, 17);
			this.MaxStepLabel.TabIndex = 1;
			this.MaxStepLabel.Text = "최고단계";
			// 
			// MaxStepComboBox
			// 
			this.MaxStepComboBox.FormattingEnabled = true;
			this.MaxStepComboBox.Location = new System.Drawing.Point(137, 161);
			this.MaxStepComboBox.Name = "MaxStepComboBox";
			this.MaxStepComboBox.Size = new System.Drawing.Size(169, 25);
			this.MaxStepComboBox.TabIndex = 0;
			// 
			// MoneyGeneratorForm
			// 
			this.AcceptButton = this.GenerateButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 17F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(343, 309);
            this.Controls.Add(this.GenerateButton);
			this.Controls.Add(this.MaxStepLabel);
			this.Controls.Add(this.MoneyRateLabel);
			this.Controls.Add(this.StartMoneyLabel);
			this.Controls.Add(this.MoneyUnitLabel);
			this.Controls.Add(this.MoneyIndexLabel);
			this.Controls.Add(this.MaxStepComboBox);
			this.Controls.Add(this.MoneyRateComboBox);
			this.Controls.Add(this.MoneyUnitComboBox);
			this.Controls.Add(this.StartMoneyComboBox);
			this.Controls.Add(this.MoneyIndexComboBox);
			this.Font = new System.Drawing.Font("Gulim", 10.2F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "MoneyGeneratorForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "금액 자동생성";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.ComboBox MoneyIndexComboBox;
		private System.Windows.Forms.Label MoneyIndexLabel;
		private System.Windows.Forms.Label MoneyUnitLabel;
		private System.Windows.Forms.Label StartMoneyLabel;
		private System.Windows.Forms.Label MoneyRateLabel;
		private System.Windows.Forms.ComboBox StartMoneyComboBox;
		private System.Windows.Forms.ComboBox MoneyUnitComboBox;
		private System.Windows.Forms.ComboBox MoneyRateComboBox;
		private System.Windows.Forms.Button GenerateButton;
		private System.Windows.Forms.Label MaxStepLabel;
		private System.Windows.Forms.ComboBox MaxStepComboBox;
	}
}
