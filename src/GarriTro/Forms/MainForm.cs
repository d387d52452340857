/*
 * The main window. On Load it runs the update check and then the login dialog, and closes unless
 * both pass; only then does it start the notice window. Behind that gate it holds the settings
 * (rule type with its editor, money type and file, real or virtual bets, site address), opens the
 * site in Chromium through Playwright and attaches the reader that recognises each page the browser
 * opens, lists the reader's tables, and bets: when betting opens on the current table the rule's
 * evaluator picks a target, the ledger gives the stake, and the result moves the progression.
 * Reader events come on Playwright's threads and are handled on the UI thread.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Betting;
using GarriTro.Config;
using Microsoft.Playwright;

namespace GarriTro.Forms;

/// <summary>
/// The reader feeds session and tables directly through their own Bind calls, while this window's
/// handlers are queued onto the UI thread. Those handlers test the sender against reader, because
/// subscriptions to a replaced reader are never removed and it can still raise events.
/// </summary>
public class MainForm : MaterialSkin.Controls.MaterialForm
{
    private IContainer? components;
    private ComboBox RuleTypeComboBox = null!;
    private ComboBox MoneyTypeComboBox = null!;
    private Label MoneyFileLabel = null!;
    private Button MoneyFileButton = null!;
    private CheckBox RealCheckBox = null!;
    private Panel EditorPanel = null!;
    private ComboBox SiteComboBox = null!;
    private Button OpenButton = null!;
    private Button LobbyButton = null!;
    private ListView TableListView = null!;
    private Label TableLabel = null!;
    private Label HistoryLabel = null!;
    private Label BalanceLabel = null!;
    private Label BetLabel = null!;
    private Label MessageLabel = null!;
    private Label TotalsLabel = null!;
    private Label StatusLabel = null!;
    private Button StartButton = null!;
    private Button StopButton = null!;
    private Button LevelDownButton = null!;
    private Button LevelUpButton = null!;
    private Button StepDownButton = null!;
    private Button StepUpButton = null!;
    private Timer StatusTimer = null!;

    /// <summary>
    /// Read when the form is built, so AppConfig.Instance must already be set; a null instance
    /// throws on the MainConfig access.
    /// </summary>
    private readonly MainConfig config = AppConfig.Instance!.MainConfig;
    /// <summary>
    /// Attach replaces session and tables but not this object, so the progression, the open bet and
    /// the win, loss and draw counts carry over when a new page is attached.
    /// </summary>
    private readonly BetSession betSession = new();
    private BetModes? reader;
    private IPage? page;
    /// <summary>
    /// These first empty instances let UpdateStatus and RefreshTables run before any page is
    /// attached; Attach replaces both with a pair bound to the new reader.
    /// </summary>
    private Session session = new();
    private RecordTable tables = new();
    private Ledger? ledger;
    /// <summary>
    /// Created on the first Open click and reused; each later Open only adds a new browser context
    /// to the same browser.
    /// </summary>
    private IPlaywright? playwright;
    private IBrowser? browser;

    /// <summary>
    /// The shown editor's calls; null for the rule types that have no editor.
    /// </summary>
    private Func<bool, bool>? applyEditor;
    private Action<bool>? enableEditor;
    /// <summary>
    /// Called with the evaluator, a stage and that stage's arguments; Finished passes the outcome
    /// and the amount won.
    /// </summary>
    private Action<RuleEvaluator, RoundStage, object[]>? roundEvent;

    /// <summary>
    /// The game the open bet was placed on, and the round's position in the shoe when it was placed
    /// (Session.StartOffset and EndOffset), which the evaluator keeps with the result.
    /// </summary>
    private string betGameId = "";
    private int betStartOffset;
    private int betEndOffset;
    /// <summary>
    /// A signed running sum of payout minus amount at risk for each settled round. Neither Start
    /// nor Stop resets it, so the stop limits compare against everything won or lost since the
    /// window opened.
    /// </summary>
    private long profit;
    /// <summary>
    /// The last balance the attached reader reported; it is only displayed.
    /// </summary>
    private ulong balance;

    /// <summary>
    /// InitializeComponent runs first, so the combo boxes already carry their handlers when the
    /// saved selections are applied below.
    /// </summary>
    public MainForm()
    {
        InitializeComponent();
        MaterialSkin.MaterialSkinManager.Instance.AddFormToManage(this);

        foreach (var entry in ConstantCommon.RuleTypeList.OrderBy(entry => entry.Value.ListOrder))
            RuleTypeComboBox.Items.Add(new ComboItem<RuleType>(entry.Value.Text, entry.Key));
        foreach (var entry in ConstantCommon.MoneyTypeList.OrderBy(entry => entry.Value.ListOrder))
            MoneyTypeComboBox.Items.Add(new ComboItem<MoneyType>(entry.Value.Text, entry.Key));
        ComboItem<RuleType>.SelectItem(RuleTypeComboBox, config.RuleType);
        ComboItem<MoneyType>.SelectItem(MoneyTypeComboBox, config.MoneyType);
        MoneyFileLabel.Text = config.MoneyFile;
        RealCheckBox.Checked = config.IsReal;

        var site = AppConfig.Instance.GameSite;
        // A missing recent list gives no entries rather than failing.
        foreach (string url in site.RecentUrls ?? new())
            SiteComboBox.Items.Add(url);
        SiteComboBox.Text = site.Url ?? "";
        UpdateStatus();
    }

    /// <summary>
    /// The update check comes first; either a failed check or a login dialog closed without OK
    /// closes the window, and the message window is started only once both have passed.
    /// </summary>
    private async void MainForm_Load(object? sender, EventArgs e)
    {
        if (!await UpdaterForm.CheckUpdate())
        {
            Close();
            return;
        }

        using (var login = new LoginForm())
        {
            if (login.ShowDialog(this) != DialogResult.OK)
            {
                Close();
                return;
            }
        }

        MessageForm.Instance.Initialize();
    }

    /// <summary>
    /// The old editor and its three calls are cleared before the switch, so a rule type with no
    /// case here leaves them null and Start skips the editor check. The two probability types share
    /// one editor class but bind it to different rule objects.
    /// </summary>
    private void RuleTypeComboBox_SelectedIndexChanged(object? sender, EventArgs e)
    {
        EditorPanel.Controls.Clear();
        applyEditor = null;
        enableEditor = null;
        roundEvent = null;
        switch (ComboItem<RuleType>.GetSelectedTag(RuleTypeComboBox))
        {
            case RuleType.Pattern:
                ShowEditor(new PatternControl { Rule = config.PatternRule });
                break;
            case RuleType.Impulse:
                ShowEditor(new ImpulseControl { Rule = config.ImpulseRule });
                break;
            case RuleType.PatternProbability:
                ShowEditor(new PatternProbabilityEditor { Rule = config.PatternProbabilityRule });
                break;
            case RuleType.DoublePatternProbability:
                ShowEditor(new PatternProbabilityEditor { Rule = config.DoublePatternProbabilityRule });
                break;
            case RuleType.SheetProbability:
                ShowEditor(new SheetProbabilityEditor { Rule = config.SheetProbabilityRule });
                break;
        }
    }

    /// <summary>
    /// The three delegates capture this editor instance, so they act on it until the next rule type
    /// change replaces them.
    /// </summary>
    private void ShowEditor<T>(RuleEditorBase<T> editor) where T : IRuleDefaults, new()
    {
        applyEditor = editor.ApplySettings;
        enableEditor = enabled => editor.SetEnabled(enabled);
        roundEvent = editor.HandleRoundEvent;
        editor.Dock = DockStyle.Fill;
        EditorPanel.Controls.Add(editor);
    }

    private void MoneyFileButton_Click(object? sender, EventArgs e)
    {
        string name = config.MoneyFile;
        if (MoneyForm.EditMoneyFile(this, ref name) == DialogResult.OK)
        {
            config.MoneyFile = name;
            MoneyFileLabel.Text = name;
        }
    }

    /// <summary>
    /// The button stays disabled across the awaits so a second click cannot launch Playwright
    /// twice. The Page handler is added before NewPageAsync, so the first page and every page the
    /// site opens later in this context go through AttachPageAsync. The address is saved and added
    /// to the front of the recent list only after GotoAsync returns; a PlaywrightException shows
    /// its message and saves nothing.
    /// </summary>
    private async void OpenButton_Click(object? sender, EventArgs e)
    {
        string url = SiteComboBox.Text.Trim();
        if (url == string.Empty)
            return;
        OpenButton.Enabled = false;
        try
        {
            if (browser == null)
            {
                playwright = await Playwright.CreateAsync();
                browser = await playwright.Chromium.LaunchAsync(new BrowserTypeLaunchOptions { Channel = "chrome", Headless = false });
            }
            var context = await browser.NewContextAsync();
            context.Page += (_, opened) => _ = AttachPageAsync(opened);
            var site = await context.NewPageAsync();
            await site.GotoAsync(url);

            var gameSite = AppConfig.Instance!.GameSite;
            gameSite.Url = url;
            gameSite.RecentUrls ??= new();
            if (!gameSite.RecentUrls.Contains(url))
            {
                gameSite.RecentUrls.Insert(0, url);
                SiteComboBox.Items.Insert(0, url);
            }
        }
        catch (PlaywrightException exception)
        {
            StatusLabel.Text = exception.Message;
        }
        finally
        {
            OpenButton.Enabled = true;
        }
    }

    /// <summary>
    /// Tries the first provider's detection, then the second's; the first kind other than Value0
    /// picks the reader for this page.
    /// </summary>
    internal async Task<bool> AttachPageAsync(IPage opened)
    {
        // TableScraper is the default candidate, but it is only kept when its own detection gives
        // a kind other than Value0.
        BetModes candidate = new TableScraper();
        SiteType kind = SiteType.Value0;
        if (await TableScraper.WaitForTableFrame(opened))
            kind = await TableScraper.DetectProviderAsync(opened);
        if (kind == SiteType.Value0 && await BaccaratScraper.IsLobbyOpenAsync(opened))
        {
            candidate = new BaccaratScraper();
            kind = await BaccaratScraper.DetectLayoutAsync(opened);
        }
        if (kind == SiteType.Value0)
            return false;
        // Attach runs before AttachPage, so the new Session and table list are bound before the
        // page's sockets are routed to the reader.
        Attach(candidate, opened);
        if (!candidate.AttachPage(opened, kind))
            return false;
        // The page had loaded before its kind could be told, so it loads again for the reader to
        // see its requests and sockets from the start.
        await opened.ReloadAsync();
        return true;
    }

    /// <summary>
    /// Gives the reader a fresh Session and table list, bound before any frame can arrive, and
    /// subscribes this window's handlers.
    /// </summary>
    internal void Attach(BetModes modes, IPage? opened)
    {
        // The subscriptions below pick their Subscribe overload by the lambda's explicit parameter
        // types; the (object, string, string) form is the bead plate event, which OnHistory
        // handles.
        reader = modes;
        page = opened;
        session = new Session();
        tables = new RecordTable();
        session.Bind(modes);
        tables.Bind(modes);
        // Table registration, history and table status events all rebuild the whole list.
        modes.Subscribe((object sender, string table, string title, string name, GameType kind, uint min, uint max, bool first, bool open, int position) => OnUiThread(() => ForReader(sender, RefreshTables)));
        modes.Subscribe((object sender, string table, string history, bool append) => OnUiThread(() => ForReader(sender, RefreshTables)));
        modes.Subscribe((object sender, string table, TableStatus status, string dealer) => OnUiThread(() => ForReader(sender, RefreshTables)));
        modes.Subscribe((object sender, string table, RoundState state, string gameId, string gameNo, uint time) => OnUiThread(() => OnRoundStatus(sender, table, state, gameId)));
        modes.Subscribe((object sender, string table, string history) => OnUiThread(() => OnHistory(sender, history)));
        modes.Subscribe((object sender, string table, string gameId, string gameNo, uint result) => OnUiThread(() => OnRoundResult(sender, gameId, result)));
        modes.Subscribe((object sender, string table, string gameId, uint error, ulong[] bets, ulong total) => OnUiThread(() => OnBets(sender, gameId, error, total)));
        // The balance is stored only when the sender is the current reader, then the labels
        // refresh through ForReader.
        modes.Subscribe((object sender, ulong amount) => OnUiThread(() => ForReader(sender, () => balance = amount)));
        OnUiThread(() =>
        {
            StatusLabel.Text = modes.ProviderName;
            RefreshTables();
        });
    }

    /// <summary>
    /// BeginInvoke queues the action and returns, so Playwright's thread does not wait for the UI
    /// thread.
    /// </summary>
    private void OnUiThread(Action action)
    {
        if (InvokeRequired)
            BeginInvoke(action);
        else
            action();
    }

    /// <summary>
    /// Runs the action for the attached reader only, then refreshes the labels.
    /// </summary>
    private void ForReader(object sender, Action action)
    {
        // A reference comparison with the current reader; events from any earlier reader stop
        // here.
        if (sender != reader)
            return;
        action();
        UpdateStatus();
    }

    /// <summary>
    /// The loop walks an array copied from the dictionary's values, so it never iterates the live
    /// dictionary. Status Value1 shows as open and every other status as closed.
    /// </summary>
    private void RefreshTables()
    {
        TableListView.BeginUpdate();
        TableListView.Items.Clear();
        foreach (TimedRecord record in tables.records.Values.ToArray())
        {
            var item = new ListViewItem(record.Title) { Tag = record };
            item.SubItems.Add(record.History);
            item.SubItems.Add(record.Status == TableStatus.Value1 ? "열림" : "닫힘");
            item.SubItems.Add(record.Dealer);
            TableListView.Items.Add(item);
        }
        TableListView.EndUpdate();
    }

    /// <summary>
    /// session.TableId is still the table before the switch, so a successful click on a different
    /// table closes the round of the open bet in betSession.
    /// </summary>
    private async void TableListView_DoubleClick(object? sender, EventArgs e)
    {
        if (reader == null || TableListView.SelectedItems.Count <= 0)
            return;
        var record = (TimedRecord)TableListView.SelectedItems[0].Tag;
        if (await reader.ClickTableAsync(page, record.Key, record.Title, record.Kind) && record.Key != session.TableId)
            betSession.OnRoundClosed(betGameId);
    }

    /// <summary>
    /// A lobby that loads anew sends every table's snapshot again, so when the way back loads a
    /// document the table list starts over.
    /// </summary>
    private async void LobbyButton_Click(object? sender, EventArgs e)
    {
        // The request handler is removed after both clicks, whether or not they succeed; when the
        // nav icon click fails, the baccarat lobby is not opened.
        if (reader == null || page == null)
            return;
        EventHandler<IRequest> startOver = (_, request) =>
        {
            if (request.IsNavigationRequest)
                tables.ClearRecords();
        };
        page.Request += startOver;
        if (await reader.ClickNavIconAsync(page))
            await reader.OpenBaccaratAsync(page);
        page.Request -= startOver;
    }

    /// <summary>
    /// A rejected editor check returns before any setting changes. RuleType is stored before
    /// CurrentRule is read, and a missing money file or rule leaves betting off.
    /// </summary>
    internal void StartButton_Click(object? sender, EventArgs e)
    {
        if (applyEditor != null && !applyEditor(false))
            return;
        config.RuleType = ComboItem<RuleType>.GetSelectedTag(RuleTypeComboBox);
        config.MoneyType = ComboItem<MoneyType>.GetSelectedTag(MoneyTypeComboBox);
        config.IsReal = RealCheckBox.Checked;
        ledger = Ledger.Load(config.MoneyFile);
        if (ledger == null)
        {
            StatusLabel.Text = "머니 파일을 선택하세요.";
            return;
        }
        if (config.CurrentRule == null)
        {
            StatusLabel.Text = "배팅 규칙을 선택하세요.";
            return;
        }
        betSession.SetRule(config.CurrentRule, true);
        config.BettingEnable = true;
        enableEditor?.Invoke(false);
        SetBettingControls();
        StatusLabel.Text = "배팅 중";
    }

    /// <summary>
    /// Also called when a profit or loss limit is reached. The ledger and the progression stay as
    /// they are, and the editor gets Reset only when an evaluator exists.
    /// </summary>
    internal void StopButton_Click(object? sender, EventArgs e)
    {
        config.BettingEnable = false;
        enableEditor?.Invoke(true);
        betSession.ClearRunCounters();
        if (betSession.Evaluator != null)
            roundEvent?.Invoke(betSession.Evaluator, RoundStage.Reset, Array.Empty<object>());
        SetBettingControls();
        StatusLabel.Text = "정지";
    }

    /// <summary>
    /// Every setting control is the opposite of the Stop button, so the rule, money type, file and
    /// real flag cannot change while betting runs.
    /// </summary>
    private void SetBettingControls()
    {
        StartButton.Enabled = !config.BettingEnable;
        StopButton.Enabled = config.BettingEnable;
        RuleTypeComboBox.Enabled = !config.BettingEnable;
        MoneyTypeComboBox.Enabled = !config.BettingEnable;
        MoneyFileButton.Enabled = !config.BettingEnable;
        RealCheckBox.Enabled = !config.BettingEnable;
        UpdateStatus();
    }

    /// <summary>
    /// An empty bead plate is taken as a new shoe and passes the NewShoeResetStep setting; any
    /// other text goes on as a note. Both use the game of the open bet.
    /// </summary>
    private void OnHistory(object sender, string history)
    {
        ForReader(sender, () =>
        {
            if (history == string.Empty)
                betSession.OnResultSet(betGameId, AppSetting.Instance.BettingSet.NewShoeResetStep);
            else
                betSession.OnNoteAdded(betGameId, history);
        });
    }

    /// <summary>
    /// Betting open on the current table, with no bet yet for that game, asks the evaluator.
    /// </summary>
    private async void OnRoundStatus(object sender, string table, RoundState state, string gameId)
    {
        // The sender check comes before UpdateStatus, so only the attached reader's rounds refresh
        // the labels here.
        if (sender != reader)
            return;
        UpdateStatus();
        if (state != RoundState.Value5 || !config.BettingEnable || table != session.TableId)
            return;
        // Some readers send no game id with the status; the session's current game is used
        // instead.
        if (gameId == string.Empty)
            gameId = session.GameId;
        // Repeated betting-open statuses for one game stop here, so each game is asked at most
        // once.
        if (gameId == betGameId || betSession.Evaluator == null || ledger == null)
            return;
        // Set before Evaluate, so a game that gets no target, or a zero or unreadable stake, is
        // still marked handled and is not asked again.
        betGameId = gameId;
        roundEvent?.Invoke(betSession.Evaluator, RoundStage.Predicting, Array.Empty<object>());

        string message = "";
        int target = betSession.Evaluator.Evaluate(session, betSession, ref message);
        roundEvent?.Invoke(betSession.Evaluator, RoundStage.ShowProbabilities, Array.Empty<object>());
        if (target == 0)
            return;
        int betLevel = betSession.GetCurrentLevel();
        // At a level where IsReversedByNR holds, player and banker swap: a target of 80 becomes 66
        // and 66 becomes 80. Side-bet targets are never reversed.
        if ((target == 80 || target == 66) && AppSetting.Instance.BettingSet.IsReversedByNR(betLevel))
            target = target == 80 ? 66 : 80;
        // Only Cruze and MultiMartine use the pattern step as the ledger column; every other money
        // type reads column 0.
        int betStep = config.MoneyType is MoneyType.Cruze or MoneyType.MultiMartine ? betSession.GetPatternStep() : 0;
        ulong stake = ledger.GetCell(betLevel, betStep);
        if (stake == ulong.MaxValue || stake == 0)
            return;
        (betStartOffset, betEndOffset) = (session.StartOffset, session.EndOffset);

        // The offsets are taken before the bet is recorded, so the result is later filed against
        // the shoe position the bet was made at.
        betSession.OnBetPlaced(gameId, target, stake, false, message);
        MessageLabel.Text = message;
        UpdateStatus();
        // A virtual bet goes straight to Value3. A real bet becomes Value6 if any chip click
        // fails, and otherwise waits for OnBets to price it.
        if (!config.IsReal)
            betSession.OnBetStateChanged(gameId, BetState.Value3);
        else if (!await reader.PlaceStakeAsync(page, target, stake))
            betSession.OnBetStateChanged(gameId, BetState.Value6);
    }

    /// <summary>
    /// The provider's answer to a real bet, sent again after each chip: accepted prices it at the
    /// accepted total so far. A side bet's total covers all its flagged spots, and the tracker keeps
    /// the amount on one spot.
    /// </summary>
    private void OnBets(object sender, string gameId, uint error, ulong total)
    {
        // Only real bets in state Value1 or Value3 are priced; an empty game id is taken as
        // belonging to the open bet.
        if (sender != reader || !config.IsReal || betSession.Payout.State is not (BetState.Value1 or BetState.Value3))
            return;
        if (gameId != string.Empty && gameId != betGameId)
            return;
        int target = betSession.Payout.Target;
        // For example, a target with the tie and player pair flags is 67 plus 3 shifted left by 8,
        // which is 835; a reported total of 2000 over its two spots records 1000. Max keeps the
        // divisor at least 1 when no flag is set.
        if (BetModes.IsSideBet(target))
            total /= (ulong)Math.Max(1, (BetModes.IsTie(target) ? 1 : 0) + (BetModes.IsPlayerPair(target) ? 1 : 0) + (BetModes.IsBankerPair(target) ? 1 : 0));
        betSession.OnBetStateChanged(betGameId, error == 0 ? BetState.Value3 : BetState.Value6, total);
        UpdateStatus();
    }

    private void OnRoundResult(object sender, string gameId, uint result)
    {
        if (sender != reader || gameId != betGameId || betSession.Evaluator == null)
            return;
        // Taken before ApplyResult settles the bet, so it is the amount that stood on this round.
        ulong atRisk = betSession.Payout.GetAmountAtRisk();
        int outcome = betSession.ApplyResult(betStartOffset, betEndOffset, betGameId, result, config.MoneyType, ledger!);
        if (outcome == 0)
            return;
        // For example, 1000 at risk paid out 1950 gives 950; a loss that pays nothing gives minus
        // 1000.
        long won = (long)betSession.Payout.Payout - (long)atRisk;
        profit += won;
        betSession.TotalRounds++;
        // Outcome 84 counts as a draw, and 87 can start the firecracker once total profit reaches
        // the configured amount.
        if (outcome == 84)
            betSession.TotalDraws++;
        roundEvent?.Invoke(betSession.Evaluator, RoundStage.Finished, new object[] { outcome, won });
        UpdateStatus();

        var other = AppSetting.Instance.OtherSet;
        if (outcome == 87 && other.EarnFirecrackEnable && profit >= (long)other.FireEarnMoney)
            FireCrackForm.Instance.Start(this);
        // A limit of zero is off. With a stop-loss of 5000, a profit of minus 5200 gives 5200,
        // which reaches the limit and stops betting.
        if ((config.StopEarnMoney > 0 && profit >= (long)config.StopEarnMoney) || (config.StopLossMoney > 0 && -profit >= (long)config.StopLossMoney))
        {
            StopButton_Click(this, EventArgs.Empty);
            DelayedMessage.ShowDelayed(this, 3, profit >= 0 ? "목표 수익에 도달하여 배팅을 정지합니다." : "손실 한도에 도달하여 배팅을 정지합니다.", "알림");
        }
    }

    /// <summary>
    /// The manual moves; each refuses at its end and the labels show where the progression is.
    /// </summary>
    private void LevelDownButton_Click(object? sender, EventArgs e)
    {
        betSession.StepDownLevel();
        UpdateStatus();
    }

    private void LevelUpButton_Click(object? sender, EventArgs e)
    {
        // The ledger is still null before the first Start and is passed as it stands.
        betSession.TryAdvanceLevel(ledger);
        UpdateStatus();
    }

    private void StepDownButton_Click(object? sender, EventArgs e)
    {
        betSession.TryRetreatPattern();
        UpdateStatus();
    }

    private void StepUpButton_Click(object? sender, EventArgs e)
    {
        betSession.TryAdvancePattern(config.MoneyType, ledger);
        UpdateStatus();
    }

    /// <summary>
    /// Also runs every 500 ms from StatusTimer. A table not yet in the list falls back to the
    /// session's own id and dealer. The remaining time is in milliseconds and divides down to whole
    /// seconds, so 7800 shows as 7. Level and step show 1-based, and any target other than 80, 66
    /// or 0 is shown as a side bet.
    /// </summary>
    private void UpdateStatus()
    {
        tables.records.TryGetValue(session.TableId, out TimedRecord? record);
        TableLabel.Text = $"테이블: {record?.Title ?? session.TableId}  딜러: {record?.Dealer ?? session.Dealer}  회차: {session.GameNo}  상태: {(session.phase == RoundState.Value5 ? "배팅중" : "마감")}  남은시간: {session.RemainingTime / 1000}초";
        HistoryLabel.Text = $"기록: {session.Content}";
        BalanceLabel.Text = $"잔액: {balance:n0}";
        var bet = betSession.Payout;
        string target = bet.Target switch { 80 => "P", 66 => "B", 0 => "-", _ => "T/페어" };
        BetLabel.Text = $"단계: {betSession.GetCurrentLevel() + 1}  스텝: {betSession.GetPatternStep() + 1}  타겟: {target}  금액: {bet.Stake:n0}";
        TotalsLabel.Text = $"승: {betSession.TotalWins}  패: {betSession.TotalLosses}  무: {betSession.TotalDraws}  수익: {profit:n0}";
    }

    /// <summary>
    /// The selected rule and money types are saved even if Start was never pressed; disposing
    /// Playwright ends its connection.
    /// </summary>
    private void MainForm_FormClosed(object? sender, FormClosedEventArgs e)
    {
        config.RuleType = ComboItem<RuleType>.GetSelectedTag(RuleTypeComboBox);
        config.MoneyType = ComboItem<MoneyType>.GetSelectedTag(MoneyTypeComboBox);
        playwright?.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
        // components holds StatusTimer, so disposing it stops the timer.
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    /// <summary>
    /// The seven status labels stack 28 pixels apart from y 380, so the last starts at 548 and ends
    /// at 572, inside the 590 high client area.
    /// </summary>
    private void InitializeComponent()
    {
        components = new Container();
        RuleTypeComboBox = new ComboBox();
        MoneyTypeComboBox = new ComboBox();
        MoneyFileLabel = new Label();
        MoneyFileButton = new Button();
        RealCheckBox = new CheckBox();
        EditorPanel = new Panel();
        SiteComboBox = new ComboBox();
        OpenButton = new Button();
        LobbyButton = new Button();
        TableListView = new ListView();
        TableLabel = new Label();
        HistoryLabel = new Label();
        BalanceLabel = new Label();
        BetLabel = new Label();
        MessageLabel = new Label();
        TotalsLabel = new Label();
        StatusLabel = new Label();
        StartButton = new Button();
        StopButton = new Button();
        LevelDownButton = new Button();
        LevelUpButton = new Button();
        StepDownButton = new Button();
        StepUpButton = new Button();
        StatusTimer = new Timer(components);
        SuspendLayout();
        //
        // settings side
        //
        RuleTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        RuleTypeComboBox.Location = new Point(15, 80);
        RuleTypeComboBox.Name = "RuleTypeComboBox";
        RuleTypeComboBox.Size = new Size(170, 24);
        RuleTypeComboBox.SelectedIndexChanged += RuleTypeComboBox_SelectedIndexChanged;
        MoneyTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
        MoneyTypeComboBox.Location = new Point(195, 80);
        MoneyTypeComboBox.Name = "MoneyTypeComboBox";
        MoneyTypeComboBox.Size = new Size(170, 24);
        MoneyFileButton.Location = new Point(15, 112);
        MoneyFileButton.Name = "MoneyFileButton";
        MoneyFileButton.Size = new Size(90, 28);
        MoneyFileButton.Text = "머니 파일";
        MoneyFileButton.Click += MoneyFileButton_Click;
        MoneyFileLabel.Location = new Point(110, 117);
        MoneyFileLabel.Name = "MoneyFileLabel";
        MoneyFileLabel.Size = new Size(150, 20);
        RealCheckBox.Location = new Point(270, 114);
        RealCheckBox.Name = "RealCheckBox";
        RealCheckBox.Size = new Size(100, 24);
        RealCheckBox.Text = "실전 배팅";
        EditorPanel.Location = new Point(15, 148);
        EditorPanel.Name = "EditorPanel";
        EditorPanel.Size = new Size(362, 132);
        StartButton.Location = new Point(15, 290);
        StartButton.Name = "StartButton";
        StartButton.Size = new Size(175, 36);
        StartButton.Text = "배팅 시작";
        StartButton.Click += StartButton_Click;
        StopButton.Enabled = false;
        StopButton.Location = new Point(200, 290);
        StopButton.Name = "StopButton";
        StopButton.Size = new Size(175, 36);
        StopButton.Text = "배팅 정지";
        StopButton.Click += StopButton_Click;
        LevelDownButton.Location = new Point(15, 334);
        LevelDownButton.Name = "LevelDownButton";
        LevelDownButton.Size = new Size(85, 34);
        LevelDownButton.Text = "단계 -";
        LevelDownButton.Click += LevelDownButton_Click;
        LevelUpButton.Location = new Point(105, 334);
        LevelUpButton.Name = "LevelUpButton";
        LevelUpButton.Size = new Size(85, 34);
        LevelUpButton.Text = "단계 +";
        LevelUpButton.Click += LevelUpButton_Click;
        StepDownButton.Location = new Point(200, 334);
        StepDownButton.Name = "StepDownButton";
        StepDownButton.Size = new Size(85, 34);
        StepDownButton.Text = "스텝 -";
        StepDownButton.Click += StepDownButton_Click;
        StepUpButton.Location = new Point(290, 334);
        StepUpButton.Name = "StepUpButton";
        StepUpButton.Size = new Size(85, 34);
        StepUpButton.Text = "스텝 +";
        StepUpButton.Click += StepUpButton_Click;
        //
        // table side
        //
        SiteComboBox.Location = new Point(395, 80);
        SiteComboBox.Name = "SiteComboBox";
        SiteComboBox.Size = new Size(390, 24);
        OpenButton.Location = new Point(795, 78);
        OpenButton.Name = "OpenButton";
        OpenButton.Size = new Size(90, 28);
        OpenButton.Text = "사이트 열기";
        OpenButton.Click += OpenButton_Click;
        LobbyButton.Location = new Point(890, 78);
        LobbyButton.Name = "LobbyButton";
        LobbyButton.Size = new Size(90, 28);
        LobbyButton.Text = "로비";
        LobbyButton.Click += LobbyButton_Click;
        TableListView.Columns.Add("테이블", 160);
        TableListView.Columns.Add("기록", 250);
        TableListView.Columns.Add("상태", 60);
        TableListView.Columns.Add("딜러", 110);
        TableListView.FullRowSelect = true;
        TableListView.MultiSelect = false;
        TableListView.Location = new Point(395, 112);
        TableListView.Name = "TableListView";
        TableListView.Size = new Size(585, 250);
        TableListView.View = View.Details;
        TableListView.DoubleClick += TableListView_DoubleClick;
        //
        // status labels
        //
        Label[] labels = { TableLabel, HistoryLabel, BalanceLabel, BetLabel, MessageLabel, TotalsLabel, StatusLabel };
        for (int i = 0; i < labels.Length; i++)
        {
            labels[i].Location = new Point(15, 380 + i * 28);
            labels[i].Size = new Size(965, 24);
            labels[i].AutoEllipsis = true;
        }
        TableLabel.Name = "TableLabel";
        HistoryLabel.Name = "HistoryLabel";
        BalanceLabel.Name = "BalanceLabel";
        BetLabel.Name = "BetLabel";
        MessageLabel.Name = "MessageLabel";
        TotalsLabel.Name = "TotalsLabel";
        StatusLabel.Name = "StatusLabel";
        StatusTimer.Enabled = true;
        StatusTimer.Interval = 500;
        StatusTimer.Tick += (sender, e) => UpdateStatus();
        //
        // MainForm
        //
        AutoScaleDimensions = new SizeF(8F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1000, 590);
        Controls.AddRange(new Control[] { RuleTypeComboBox, MoneyTypeComboBox, MoneyFileButton, MoneyFileLabel, RealCheckBox, EditorPanel, StartButton, StopButton,
            LevelDownButton, LevelUpButton, StepDownButton, StepUpButton, SiteComboBox, OpenButton, LobbyButton, TableListView });
        Controls.AddRange(labels);
        Font = new Font("Gulim", 9.75F);
        MaximizeBox = false;
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "GarriTro";
        FormClosed += MainForm_FormClosed;
        Load += MainForm_Load;
        ResumeLayout(false);
    }
}
