/*
 * The main window behind the login (issue 5), made without its Load: the rule type shows its
 * editor, Start needs a money file, and a round fed through a reader's frames is bet on the
 * ledger's stake, settled into the progression and stopped by the loss limit.
 */
using System.Reflection;
using GarriTro;
using GarriTro.Config;
using GarriTro.Config.Rule;
using GarriTro.Forms;

namespace Betting.Tests;

[Collection("Program state")]
public class MainFormTests
{
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);

    static T Field<T>(object owner, string name) =>
        (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(owner);

    /// <summary>
    /// Fresh settings in a temporary folder, with the money folder there too.
    /// </summary>
    internal static MainConfig LoadSettings()
    {
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        Directory.CreateDirectory(folder);
        AppConfig.Load(Path.Combine(folder, "config.xml"));
        AppSetting.Load(Path.Combine(folder, "setting.xml"));
        Ledger.ScanFolder(Path.Combine(folder, "Money"));
        return AppConfig.Instance!.MainConfig;
    }

    [Fact]
    public void RuleTypeShowsTheEditorHoldingThatRule()
    {
        MainConfig config = LoadSettings();
        config.RuleType = RuleType.Pattern;
        UiThread.Run(() =>
        {
            using var form = new MainForm();
            var panel = Field<Panel>(form, "EditorPanel");
            var combo = Field<ComboBox>(form, "RuleTypeComboBox");
            Assert.Same(config.PatternRule, Assert.IsType<PatternControl>(Assert.Single(panel.Controls.Cast<Control>())).Rule);

            ComboItem<RuleType>.SelectItem(combo, RuleType.DoublePatternProbability);
            Assert.Same(config.DoublePatternProbabilityRule, Assert.IsType<PatternProbabilityEditor>(Assert.Single(panel.Controls.Cast<Control>())).Rule);

            ComboItem<RuleType>.SelectItem(combo, RuleType.VerticalSheet);
            Assert.Empty(panel.Controls);
            return Task.CompletedTask;
        }, Timeout);
    }

    [Fact]
    public void StartNeedsAMoneyFile()
    {
        MainConfig config = LoadSettings();
        config.RuleType = RuleType.Impulse;
        config.ImpulseRule.Pattern = "3";
        UiThread.Run(() =>
        {
            using var form = new MainForm();
            form.StartButton_Click(form, EventArgs.Empty);
            Assert.False(config.BettingEnable);

            Ledger.Create("base")!.SetCell(0, 0, 1000);
            config.MoneyFile = "base";
            form.StartButton_Click(form, EventArgs.Empty);
            Assert.True(config.BettingEnable);
            Assert.False(Field<Panel>(form, "EditorPanel").Controls[0].Enabled);

            form.StopButton_Click(form, EventArgs.Empty);
            Assert.False(config.BettingEnable);
            return Task.CompletedTask;
        }, Timeout);
    }

    [Fact]
    public void RoundIsBetOnTheLedgersStakeAndTheLossLimitStopsBetting()
    {
        MainConfig config = LoadSettings();
        config.RuleType = RuleType.Pattern;
        config.PatternRule.SetElements("B-P", out _);
        config.MoneyType = MoneyType.Martine;
        config.IsReal = false;
        config.StopLossMoney = 1000;
        Ledger ledger = Ledger.Create("martine")!;
        ledger.SetCell(0, 0, 1000);
        ledger.SetCell(1, 0, 2000);
        Ledger.Save(ledger);
        config.MoneyFile = "martine";
        UiThread.Run(() =>
        {
            using var form = new MainForm();
            var reader = new Evolution();
            form.Attach(reader, null);
            form.StartButton_Click(form, EventArgs.Empty);
            var bets = Field<BetSession>(form, "betSession");
            void Round(string type, string more = "") =>
                reader.Game(type, """{"tableId":"t1","gameId":"g1","gameNumber":"7" """ + more + "}");

            reader.Game("baccarat.encodedShoeState", """{"tableId":"t1","history":"#$#>#J#>"}""");
            Round("baccarat.newGame");
            Round("baccarat.gameState", ""","betting":"BetsOpen","dealing":"Idle","timeRemaining":15000""");

            // History PBTB ends in B, so "B-P" bets P with row 0's stake, kept by the program.
            Assert.Equal(("g1", 80, 1000ul, PayoutLevel.Value3), (bets.Payout.BetLabel, bets.Payout.Mode, bets.Payout.Stake, bets.Payout.State));

            Round("baccarat.resolved", ""","result":{"winner":"Banker","playerPair":false,"bankerPair":false}""");
            Assert.Equal((1, 1), (bets.TotalLosses, bets.GetCurrentLevel()));
            Assert.Equal(-1000L, Field<long>(form, "profit"));
            Assert.False(config.BettingEnable);
            return Task.CompletedTask;
        }, Timeout);
    }
}
