/*
 * The main window behind the login, made without its Load: the rule type shows its
 * editor, Start needs a money file, and a round fed through a reader's frames is bet on the
 * ledger's stake, settled into the progression and stopped by the loss limit; a real side bet is
 * priced per spot; a vertical sheet follows the bet round's position; the stop message closes
 * only what opened while it was shown.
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

    /// <summary>
    /// A saved ledger with one stake a row, made the money file.
    /// </summary>
    internal static void Money(MainConfig config, params ulong[] stakes)
    {
        Ledger ledger = Ledger.Create("stakes")!;
        for (int row = 0; row < stakes.Length; row++)
            ledger.SetCell(row, 0, stakes[row]);
        Ledger.Save(ledger);
        config.MoneyFile = ledger.Name!;
    }

    /// <summary>
    /// On the UI thread: a window with a reader attached and betting started, handed to body with
    /// a feed of the reader's round frames (game, type, more arguments) and the bet session.
    /// </summary>
    static void Betting(Action<MainForm, Evolution, Action<string, string, string>, BetSession> body)
    {
        UiThread.Run(() =>
        {
            using var form = new MainForm();
            var reader = new Evolution();
            form.Attach(reader, null);
            form.StartButton_Click(form, EventArgs.Empty);
            body(form, reader, (gameId, type, more) =>
                reader.Game(type, $$"""{"tableId":"t1","gameId":"{{gameId}}","gameNumber":"7" {{more}}}"""), Field<BetSession>(form, "betSession"));
            return Task.CompletedTask;
        }, Timeout);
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

            Money(config, 1000);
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
        Money(config, 1000, 2000);
        Betting((form, reader, game, bets) =>
        {
            void Round(string type, string more = "") => game("g1", type, more);

            reader.Game("baccarat.encodedShoeState", """{"tableId":"t1","history":"#$#>#J#>"}""");
            Round("baccarat.newGame");
            Round("baccarat.gameState", ""","betting":"BetsOpen","dealing":"Idle","timeRemaining":15000""");

            // History PBTB ends in B, so "B-P" bets P with row 0's stake, kept by the program.
            Assert.Equal(("g1", 80, 1000ul, BetState.Value3), (bets.Payout.BetLabel, bets.Payout.Target, bets.Payout.Stake, bets.Payout.State));

            Round("baccarat.resolved", ""","result":{"winner":"Banker","playerPair":false,"bankerPair":false}""");
            Assert.Equal((1, 1), (bets.TotalLosses, bets.GetCurrentLevel()));
            Assert.Equal(-1000L, Field<long>(form, "profit"));
            Assert.False(config.BettingEnable);
        });
    }

    [Fact]
    public void ARealSideBetKeepsTheAmountOnOneSpotAndIsPaidWithIt()
    {
        MainConfig config = LoadSettings();
        config.RuleType = RuleType.TiePairCombination;
        config.TiePairRule.TieEnable = config.TiePairRule.BankerPairEnable = true;
        config.MoneyType = MoneyType.Martine;
        config.IsReal = true;
        Money(config, 1000);
        Betting((form, reader, game, bets) =>
        {
            void Round(string type, string more = "") => game("g1", type, more);

            Round("baccarat.newGame");
            Round("baccarat.gameState", ""","betting":"BetsOpen","dealing":"Idle","timeRemaining":15000""");
            // The provider's answer counts the stake laid on each of the two spots.
            Round("baccarat.playerBettingState", ""","state":{"status":"Accepted","acceptedBets":{"Tie":{"amount":1000},"BankerPair":{"amount":1000}},"totalAmount":2000}""");
            Assert.Equal((1000ul, 2000ul), (bets.Payout.Stake, bets.Payout.GetAmountAtRisk()));

            // A tie with a banker pair gives back 9 and 12 times the stake: 21,000 for 2,000 at risk.
            Round("baccarat.resolved", ""","result":{"winner":"Tie","playerPair":false,"bankerPair":true}""");
            Assert.Equal(19000L, Field<long>(form, "profit"));
        });
    }

    /// <summary>
    /// Feeds the shoe round by round to a vertical sheet of 3 with interval 1 on virtual bets, and
    /// gives what the window bet each round, '-' for none.
    /// </summary>
    static string SheetBets(bool useTie, string shoe)
    {
        MainConfig config = LoadSettings();
        config.RuleType = RuleType.VerticalSheet;
        config.VerticalSheetRule.UseTie = useTie;
        config.MoneyType = MoneyType.Martine;
        config.IsReal = false;
        Money(config, 1000, 2000);
        string placed = "";
        Betting((form, reader, game, bets) =>
        {
            for (int i = 0; i < shoe.Length; i++)
            {
                void Round(string type, string more = "") => game($"g{i}", type, more);
                Round("baccarat.newGame");
                Round("baccarat.gameState", ""","betting":"BetsOpen","dealing":"Idle","timeRemaining":15000""");
                placed += bets.Payout.BetLabel == $"g{i}" ? (char)bets.Payout.Target : '-';
                string winner = shoe[i] switch { 'P' => "Player", 'B' => "Banker", _ => "Tie" };
                Round("baccarat.resolved", $$$""","result":{"winner":"{{{winner}}}","playerPair":false,"bankerPair":false}""");
                // The shoe so far, each round encoded as in the other tests: P "#$", B "#>", T "#J".
                string history = string.Concat(shoe.Take(i + 1).Select(c => c == 'P' ? "#$" : c == 'B' ? "#>" : "#J"));
                reader.Game("baccarat.encodedShoeState", $$"""{"tableId":"t1","history":"{{history}}"}""");
            }
        });
        return placed;
    }

    [Fact]
    public void VerticalSheetBetsOnThroughASheetFromTheBetRoundsPosition()
    {
        // Without ties a sheet is bet on after a loss; counting ties, a sheet that has won is not
        // bet again (KeepBetting off) and a tie on a main bet leaves the sheet open.
        Assert.Equal("---PBBBPB", SheetBets(false, "PBBBPBPBP"));
        Assert.Equal("---PB-BBP", SheetBets(true, "PBTBBPPTB"));
    }

    [Fact]
    public void TheStopMessageLeavesAFormOpenedAfterItWasDismissed()
    {
        UiThread.Run(async () =>
        {
            using var owner = new Form();
            using var dismiss = new System.Windows.Forms.Timer { Interval = 200, Enabled = true };
            dismiss.Tick += (sender, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    box.Close();
            };
            DelayedMessage.ShowDelayed(owner, 1, "목표 수익에 도달하여 배팅을 정지합니다.", "알림");
            dismiss.Enabled = false;
            using var later = new Form();
            later.Show();
            await Task.Delay(1500);
            Assert.Contains(later, Application.OpenForms.Cast<Form>());
        }, Timeout);
    }
}
