/*
 * Base of the two table readers. AttachPage hands every WebSocket the provider's page opens to the
 * reader's lobby or game socket handler, and the protected raisers turn what the readers parse into
 * events, which Session, RecordTable and the main window subscribe to through Subscribe and
 * SubscribeSecondaryText. The static helpers read side-bet targets and JSON amounts for the readers
 * and PayoutTracker. Events come on Playwright's threads.
 */
using System.Globalization;
using System.Text.Json;
using Microsoft.Playwright;

namespace Betting;

internal abstract class BetModes
{
    private SiteType site = SiteType.Value0;

    public abstract string ProviderName { get; }

    /// <summary>
    /// The provider's chip denominations.
    /// </summary>
    protected abstract List<uint> GetChipValues { get; }

    /// <summary>
    /// The kind of page AttachPage was given.
    /// </summary>
    public SiteType SiteKind() => site;

    public abstract Task<bool> PlaceBetAsync(IPage? popup, int outcome, uint chipValue, int clickCount = 1);
    public abstract Task<bool> OpenBaccaratAsync(IPage? popup);
    public abstract Task<bool> ClickNavIconAsync(IPage? popup);
    public abstract Task<bool> ClickTableAsync(IPage? popup, string tableId, string name, GameType tableType);
    protected abstract bool TryParseLobbySocketId(string url, out string id);
    protected abstract bool TryParseBaccaratSocketId(string url, out string id);
    protected abstract void OnLobbySocketFrame(object? sender, IWebSocketFrame frame);
    protected abstract void OnBaccaratSocketFrame(object? sender, IWebSocketFrame frame);

    /// <summary>
    /// Refuses a null or closed page and Value0. Each socket the page opens later is routed by its
    /// URL: the lobby socket to OnLobbySocketFrame, the table's game socket to
    /// OnBaccaratSocketFrame.
    /// </summary>
    public virtual bool AttachPage(IPage popup, SiteType site)
    {
        if (popup == null || popup.IsClosed || site == SiteType.Value0)
            return false;
        this.site = site;
        popup.WebSocket += (sender, socket) =>
        {
            if (TryParseLobbySocketId(socket.Url, out _))
                socket.FrameReceived += OnLobbySocketFrame;
            else if (TryParseBaccaratSocketId(socket.Url, out _))
                socket.FrameReceived += OnBaccaratSocketFrame;
        };
        return true;
    }

    /// <summary>
    /// Lays the stake out of the provider's chips, largest first, clicking each chip once with its
    /// count; true when every click went through. A remainder below the smallest chip is not bet.
    /// </summary>
    public async Task<bool> PlaceStakeAsync(IPage? popup, int target, ulong stake)
    {
        bool placed = true;
        foreach (uint chip in GetChipValues.OrderByDescending(value => value))
        {
            int count = (int)(stake / chip);
            if (count <= 0)
                continue;
            stake -= (ulong)count * chip;
            placed = await PlaceBetAsync(popup, target, chip, count) && placed;
        }
        return placed;
    }

    /// <summary>
    /// A side-bet target has 67 in its low byte and the tie (1), player pair (2) and banker pair
    /// (4) flags from bit 8 up, as TiePairEvaluator builds it.
    /// </summary>
    public static bool IsSideBet(int target) => (target & 0xFF) == 67;
    public static bool IsTie(int target) => ((target >> 8) & 1) != 0;
    public static bool IsPlayerPair(int target) => ((target >> 8) & 2) != 0;
    public static bool IsBankerPair(int target) => ((target >> 8) & 4) != 0;

    /// <summary>
    /// An amount sent either as a JSON number or as a numeric string.
    /// </summary>
    public static double ReadNumber(JsonElement value) =>
        value.ValueKind == JsonValueKind.String ? double.Parse(value.GetString(), CultureInfo.InvariantCulture) : value.GetDouble();

    event Action<object, ulong>? BalanceUpdated;
    event Action<object, string, string, string, GameType, uint, uint, bool, bool, int>? TableRegistered;
    event Action<object, string, string, bool>? HistorySet;
    event Action<object, string, TableStatus, string>? TableStatusUpdated;
    event Action<object, string, bool, string, RoundState, string, string, List<uint>[], uint, uint>? TableStateSet;
    event Action<object, string, string, string>? RoundStarted;
    event Action<object, string, RoundState, string, string, uint>? RoundStatusUpdated;
    event Action<object, string, string>? BeadPlateUpdated;
    event Action<object, string, string, bool, uint>? CardAdded;
    event Action<object, string, string, string, uint>? RoundResultSet;
    event Action<object, string, string, uint, ulong[], ulong>? BetsUpdated;
    event Action<object, string, string, Snapshot>? BetStatsUpdated;
    event Action<object, string, string>? SecondaryTextSet;

    /// <summary>
    /// Each overload subscribes the handler to the event whose arguments it takes.
    /// </summary>
    public void Subscribe(Action<object, ulong> handler) => BalanceUpdated += handler;
    public void Subscribe(Action<object, string, string, string, GameType, uint, uint, bool, bool, int> handler) => TableRegistered += handler;
    public void Subscribe(Action<object, string, string, bool> handler) => HistorySet += handler;
    public void Subscribe(Action<object, string, TableStatus, string> handler) => TableStatusUpdated += handler;
    public void Subscribe(Action<object, string, bool, string, RoundState, string, string, List<uint>[], uint, uint> handler) => TableStateSet += handler;
    public void Subscribe(Action<object, string, string, string> handler) => RoundStarted += handler;
    public void Subscribe(Action<object, string, RoundState, string, string, uint> handler) => RoundStatusUpdated += handler;
    public void Subscribe(Action<object, string, string> handler) => BeadPlateUpdated += handler;
    public void Subscribe(Action<object, string, string, bool, uint> handler) => CardAdded += handler;
    public void Subscribe(Action<object, string, string, string, uint> handler) => RoundResultSet += handler;
    public void Subscribe(Action<object, string, string, uint, ulong[], ulong> handler) => BetsUpdated += handler;
    public void Subscribe(Action<object, string, string, Snapshot> handler) => BetStatsUpdated += handler;

    /// <summary>
    /// The second (table, text) event, which takes the same arguments as the bead plate.
    /// </summary>
    public void SubscribeSecondaryText(Action<object, string, string> handler) => SecondaryTextSet += handler;

    protected void UpdateBalance(ulong balance) => BalanceUpdated?.Invoke(this, balance);
    protected void RegisterTable(string tableId, string seats, string title, GameType type, uint min, uint max, bool first, bool open, int position) =>
        TableRegistered?.Invoke(this, tableId, seats, title, type, min, max, first, open, position);
    protected void SetHistory(string tableId, string history, bool append) => HistorySet?.Invoke(this, tableId, history, append);
    protected void UpdateTableStatus(string tableId, TableStatus status, string dealer) => TableStatusUpdated?.Invoke(this, tableId, status, dealer);
    protected void SetTableState(string tableId, bool active, string dealer, RoundState state, string gameId, string gameNo, List<uint>[] cards, uint result, uint remainingTime) =>
        TableStateSet?.Invoke(this, tableId, active, dealer, state, gameId, gameNo, cards, result, remainingTime);
    protected void StartRound(string tableId, string gameId, string gameNo) => RoundStarted?.Invoke(this, tableId, gameId, gameNo);
    protected void UpdateRoundStatus(string tableId, RoundState state, string gameId, string gameNo, uint remainingTime) =>
        RoundStatusUpdated?.Invoke(this, tableId, state, gameId, gameNo, remainingTime);
    protected void UpdateBeadPlate(string tableId, string history) => BeadPlateUpdated?.Invoke(this, tableId, history);
    protected void AddCard(string tableId, string gameId, bool isBanker, uint card) => CardAdded?.Invoke(this, tableId, gameId, isBanker, card);
    protected void SetRoundResult(string tableId, string gameId, string gameNo, uint result) => RoundResultSet?.Invoke(this, tableId, gameId, gameNo, result);
    protected void UpdateBets(string tableId, string gameId, uint error, ulong[] bets, ulong total) => BetsUpdated?.Invoke(this, tableId, gameId, error, bets, total);
    protected void UpdateBetStats(string tableId, string gameId, Snapshot stats) => BetStatsUpdated?.Invoke(this, tableId, gameId, stats);
}
