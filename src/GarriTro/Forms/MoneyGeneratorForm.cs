/*
 * Builds an escalating table of stake amounts from five combo boxes and hands it to whoever
 * subscribed to MoneyGenerated. InitializeItems fills each box with preset choices and defaults.
 * On click, GenerateButton_Click reads each box in a fixed order. At the first field that cannot
 * be read, it puts focus back on that box and stops. Once all five fields are read, it multiplies
 * each amount by the rate and rounds it to the unit.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Globalization;
using Betting;

namespace GarriTro.Forms
{
	public partial class MoneyGeneratorForm : Form
	{
		public MoneyGeneratorForm()
			: base()
		{
			InitializeComponent();

			// ItemList Initialization
			InitializeItems();
		}

		/// <summary>
		/// Receives the sender, the zero-based slot index and the finished table, whose length
		/// equals the step count.
		/// </summary>
		public event Action<object, int, ulong[]>? MoneyGenerated;

		void InitializeItems()
		{
			// Money Index
			MoneyIndexComboBox.BeginUpdate();
			{
				for (int i = 0; i < Ledger.DefaultCapacity; i++)
				{
					MoneyIndexComboBox.Items.Add($"{i + 1}차금액");
				}
				MoneyIndexComboBox.SelectedIndex = 0;
			}
			MoneyIndexComboBox.EndUpdate();

			// StartMoney
			ulong[] startMoneyArray = new ulong[] { 1_000UL, 2_000UL, 5_000UL, 10_000UL, 20_000UL, 50_000UL, 100_000UL, };
			StartMoneyComboBox.BeginUpdate();
			{
				for (int i = 0; i < startMoneyArray.Length; i++)
				{
					StartMoneyComboBox.Items.Add($"{startMoneyArray[i]:n0}");
				}
				StartMoneyComboBox.SelectedIndex = 0;
			}
			StartMoneyComboBox.EndUpdate();

			// Money Rate
			MoneyRateComboBox.BeginUpdate();
			{
				for (int i = 0; i < 6; i++)
				{
					// Offers rates from 2.0 to 2.5 in steps of 0.1.
					MoneyRateComboBox.Items.Add($"{2.0 + 0.1 * i}");
				}
				MoneyRateComboBox.SelectedIndex = 0;
			}
			MoneyRateComboBox.EndUpdate();

			// Max Step
			MaxStepComboBox.BeginUpdate();
			{
				for (int i = 0; i < Ledger.DefaultLimit; i++)
				{
					MaxStepComboBox.Items.Add($"{i + 1}단계");
				}
				MaxStepComboBox.SelectedIndex = 9;
			}
			MaxStepComboBox.EndUpdate();

			// Money Unit
			MoneyUnitComboBox.BeginUpdate();
			{
				// Offers units 1, 10, 100, 1,000 and 10,000, with 1,000 preselected.
				ulong unit = 1;
				for (int i = 0; i < 5; i++)
				{
					MoneyUnitComboBox.Items.Add($"{unit:n0}");
					unit *= 10;
				}
				MoneyUnitComboBox.SelectedIndex = 3;
			}
			MoneyUnitComboBox.EndUpdate();
		}

		private void GenerateButton_Click(object sender, EventArgs e)
		{
			// With no subscriber there is nobody to receive the table, so nothing is read or
			// computed.
			if (MoneyGenerated is null)
				return;

			// Puts the user back on a bad field, either with its text selected for retyping or
			// with its list opened when it is empty.
			var selectComboBox = new Action<ComboBox>(c =>
			{
				if (c.Text != string.Empty)
					c.Select(0, c.Text.Length);
				else
					c.DroppedDown = true;

				c.Focus();
			});

			// Index
			int index = -1;
			if (MoneyIndexComboBox.SelectedIndex >= 0)
			{
				index = MoneyIndexComboBox.SelectedIndex;
			}
			else if (MoneyIndexComboBox.Text != string.Empty)
			{
				// Typed text is read by its leading digits and capped at 3, however long. For
				// example, "2차" gives index 1, and "0" gives -1, which is rejected.
				var match = Regex.Match(MoneyIndexComboBox.Text, @"^\s*(\d+)\s*");
				if (match.Success)
				{
					index = (int.TryParse(match.Groups[1].Value, out var typed) ? Math.Min(Ledger.DefaultCapacity, typed) : Ledger.DefaultCapacity) - 1;
				}
			}
			if (index < 0)
			{
				selectComboBox(MoneyIndexComboBox);
				return;
			}

			// StartMoney
			ulong startMoney = ulong.MaxValue;
			if (StartMoneyComboBox.Text != string.Empty)
			{
				var match = Regex.Match(StartMoneyComboBox.Text, @"^\s*([\d,]+)\s*");
				if (match.Success && !ulong.TryParse(match.Groups[1].Value, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out startMoney))
					startMoney = ulong.MaxValue;
			}
			if (startMoney == ulong.MaxValue)
			{
				selectComboBox(StartMoneyComboBox);
				return;
			}

			// Money Rate
			double moneyRate = -1;
			if (MoneyRateComboBox.Text != string.Empty)
			{
				if (!double.TryParse(MoneyRateComboBox.Text, out moneyRate))
					moneyRate = -1;
			}
			if (moneyRate < 0)
			{
				selectComboBox(MoneyRateComboBox);
				return;
			}

			// Max Step
			int maxStep = -1;
			if (MaxStepComboBox.SelectedIndex >= 0)
			{
				maxStep = MaxStepComboBox.SelectedIndex + 1;
			}
			else if (MaxStepComboBox.Text != string.Empty)
			{
				// Typed text is read by its leading digits and capped at 50 steps, however long.
				var match = Regex.Match(MaxStepComboBox.Text, @"^\s*(\d+)\s*");
				if (match.Success)
				{
					maxStep = int.TryParse(match.Groups[1].Value, out var typed) ? Math.Min(Ledger.DefaultLimit, typed) : Ledger.DefaultLimit;
				}
			}
			if (maxStep < 1)
			{
				selectComboBox(MaxStepComboBox);
				return;
			}


			ulong moneyUnit = ulong.MaxValue;
			if (MoneyUnitComboBox.Text != string.Empty)
			{
				// This box is a DropDownList, so its text is always one of the listed units.
				ulong.TryParse(MoneyUnitComboBox.Text, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out moneyUnit);
			}
			if (moneyUnit == ulong.MaxValue)
			{
				selectComboBox(MoneyUnitComboBox);
				return;
			}

			// The first entry is the start amount, unrounded.
			var moneyList = new ulong[maxStep];
			moneyList[0] = startMoney;
			ulong stepMoney = startMoney;
			for (int i = 0; i < maxStep - 1; i++)
			{
				// Each step multiplies and drops the fraction, then rounds half up to the unit.
				// With 1,000, rate 2.1 and unit 1,000, this gives 2,100 + 500 = 2,600, which
				// becomes 2,000. A step past the largest amount refuses the step count.
				if (stepMoney * moneyRate + moneyUnit >= ulong.MaxValue)
				{
					selectComboBox(MaxStepComboBox);
					return;
				}
				stepMoney = (ulong)(stepMoney * moneyRate);
				stepMoney += moneyUnit / 2;
				stepMoney -= stepMoney % moneyUnit;
				moneyList[i + 1] = stepMoney;
			}

			MoneyGenerated?.Invoke(this, index, moneyList);
		}
	}
}
