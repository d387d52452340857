/*
 * The two table readers: socket frames handed to each reader's lobby and game handlers,
 * as AttachPage would hand them on, reaching a RecordTable and a Session bound to the reader and
 * handlers subscribed with Subscribe; malformed frames dropped; stakes split into chips;
 * PayoutTracker pricing main, tie and side bets.
 */
using System.Text;
using Microsoft.Playwright;

namespace Betting.Tests;

/// <summary>
/// A socket frame that holds only text, so each reader's handler gets the same JSON or XML it would
/// get from a page's socket. Binary re-encodes the text as UTF-8 on every read.
/// </summary>
sealed class TextFrame : IWebSocketFrame
{
    public TextFrame(string text) => Text = text;
    public byte[] Binary => Encoding.UTF8.GetBytes(Text);
    public string Text { get; }
}

/// <summary>Provider 1's reader with its socket handlers open to tests; bets are recorded, not clicked.</summary>
sealed class Evolution : TableScraper
{
    /// <summary>
    /// Each stake this reader lays is appended here as a chip value and a click count, in the order
    /// the chips are laid, instead of being clicked on a page.
    /// </summary>
    public List<(uint chip, int count)> Clicks = new();
    public void Lobby(string json) => OnLobbySocketFrame(this, new TextFrame(json));
    public void Game(string json) => OnBaccaratSocketFrame(this, new TextFrame(json));
    /// <summary>
    /// Wraps args, inserted as raw JSON without escaping, in the frame envelope with the type and
    /// an id of "1". Frames built this way carry the id field that a hand-written envelope may
    /// leave out.
    /// </summary>
    public void Game(string type, string args) => Game($$"""{"id":"1","type":"{{type}}","args":{{args}}}""");
    /// <summary>
    /// Reports success for every chip and ignores the popup, so a stake can be laid with a null
    /// page and the whole split still shows in Clicks.
    /// </summary>
    public override Task<bool> PlaceBetAsync(IPage? popup, int outcome, uint chipValue, int clickCount = 1)
    {
        Clicks.Add((chipValue, clickCount));
        return Task.FromResult(true);
    }
}

/// <summary>Provider 2's reader with its socket and response handlers open to tests.</summary>
sealed class Pragmatic : BaccaratScraper
{
    /// <summary>
    /// Unlike Evolution, this reader gets its tables from the loaded table list and name lookup.
    /// Tables and Names therefore run before the lobby frames, and a frame for a table missing from
    /// the list registers nothing.
    /// </summary>
    public void Lobby(string json) => OnLobbySocketFrame(this, new TextFrame(json));
    public void Game(string xml) => OnBaccaratSocketFrame(this, new TextFrame(xml));
    public void Tables(string json) => LoadTables(json);
    public void Names(string json) => LoadGameNames(json);
    public void WalletBalance(string json) => ReportBalance(json, true);
}

public class ReaderTests
{
    [Fact]
    public void EvolutionLobbyRegistersSpeedTablesWithHistoryAndStatus()
    {
        var reader = new Evolution();
        var tables = new RecordTable();
        // Bind ties the record table to this reader's lobby events, and the lobby frames below
        // reach tables only through it.
        tables.Bind(reader);

        // The config key "t1:7" splits into the table key t1 and the seats 7. The maximum bet is
        // read whether it comes as a number or as a string.
        reader.Lobby("""
            {"type":"lobby.configs","args":{"configs":{
            "t1:7":{"gp":"evolution","gv":"live","gt":"baccarat","title":"스피드 바카라 A","descrKey":"speed","bl":{"min":1000,"max":"5000000"},"published":true},
            "t2":{"gp":"evolution","gv":"live","gt":"baccarat","title":"바카라 B","descrKey":"speed","bl":{"min":1000,"max":5000000},"published":true}}}}
            """);
        // The history is built in result order. Colour R with no ties gives B, and the result
        // keyed c with B gives P. Its two ties then add TT, which makes BPTT.
        reader.Lobby("""{"type":"lobby.histories","args":{"histories":{"t1":{"results":[{"color":"R","ties":0},{"c":"B","ties":2}]}}}}""");
        // The closed status and the dealer's name are stored on the record already registered for
        // t1.
        reader.Lobby("""{"type":"lobby.infos","args":{"infos":{"t1":{"dealer":{"name":"Mina"},"tableStatus":"Closed"}}}}""");

        // t2's title is not a speed table's, so only t1 is registered.
        TimedRecord t1 = Assert.Single(tables.records).Value;
        Assert.Equal(("t1", "7", "스피드 바카라 A", GameType.Value1, 1000u, 5000000u), (t1.Key, t1.Seats, t1.Title, t1.Kind, t1.MinBet, t1.MaxBet));
        Assert.Equal("BPTT", t1.History);
        Assert.Equal((TableStatus.Value2, "Mina"), (t1.Status, t1.Dealer));
    }

    [Fact]
    public void PragmaticLobbyRegistersLoadedTablesWithHistoryAndStatus()
    {
        var reader = new Pragmatic();
        var tables = new RecordTable();
        tables.Bind(reader);
        // A fresh id on each run keeps this test's table keys apart from any made by earlier runs.
        string id = Guid.NewGuid().ToString("N");
        // The list maps the operator game id to a lobby id and a title key, and Names then gives
        // that key its shown name.
        reader.Tables("""{"tables":[{"game":"baccarat","operatorGameId":"opID","id":"lobbyID","title":{"key":"kID"}}]}""".Replace("ID", id));
        reader.Names("""{"game":{"kID":"스피드 바카라"}}""".Replace("ID", id));
        // A later load, as on the way back to the lobby, lists the known table again beside a new one.
        reader.Tables("""{"tables":[{"game":"baccarat","operatorGameId":"opID","id":"lobbyID","title":{"key":"kID"}},{"game":"baccarat","operatorGameId":"newID","id":"roadID","title":{"key":"k2ID"}}]}""".Replace("ID", id));
        reader.Names("""{"game":{"kID":"스피드 바카라","k2ID":"스피드 바카라 2"}}""".Replace("ID", id));
        // The placeholders are replaced for each frame. A maxBet given as text with a fraction is
        // read as 5000000.
        string info = """{"tableType":"BACCARAT","tableSubtype":"speedbaccarat","tableName":"Speed Baccarat","tableId":"TABLE","tableOpen":true,"tableLimits":{"minBet":1000,"maxBet":"5000000.5"},"gameResult":RESULTS,"statistics":"ROAD"}""";
        string results = """[{"winner":"BANKER_WIN"},{"winner":"TIE"},{"winner":"PLAYER_WIN"}]""";

        // This table is registered because its operator id is in the loaded list.
        reader.Lobby(info.Replace("TABLE", "op" + id).Replace("RESULTS", results).Replace("ROAD", "[]"));
        // This table is dropped: its operator id is not in the list.
        reader.Lobby(info.Replace("TABLE", "unknown" + id).Replace("RESULTS", results).Replace("ROAD", "[]"));
        // A later frame with only results adds one more Player win, so B, T, P and then P read as
        // BTPP.
        reader.Lobby("""{"tableId":"opID","gameResult":[{"winner":"PLAYER_WIN"}]}""".Replace("ID", id));
        // No results, so the history comes from the road, whose rows hold fewer than six cells.
        reader.Lobby(info.Replace("TABLE", "new" + id).Replace("RESULTS", "[]").Replace("ROAD", """[[\"B00\",\"B01\",\"P00\"],[\"P00\"]]"""));

        // Registered under the lobby id with the localized name; the table the lookup lacks is dropped.
        Assert.Equal(2, tables.records.Count);
        // Records are keyed by the lobby id, not by the operator id that the frames carry.
        TimedRecord table = tables.records["lobby" + id];
        Assert.Equal(("lobby" + id, "스피드 바카라", GameType.Value1, 1000u, 5000000u), (table.Key, table.Title, table.Kind, table.MinBet, table.MaxBet));
        Assert.Equal("BTPP", table.History);
        // An open table maps to Value1, whereas the other reader's "Closed" mapped to Value2.
        Assert.Equal(TableStatus.Value1, table.Status);
        TimedRecord road = tables.records["road" + id];
        Assert.Equal(("스피드 바카라 2", "BBTP", TableStatus.Value1), (road.Title, road.History, road.Status));
    }

    [Fact]
    public void EvolutionRoundReachesTheSessionAndTheSubscribedHandlers()
    {
        var reader = new Evolution();
        var session = new Session();
        session.Bind(reader);
        ulong balance = 0, total = 0;
        ulong[] bets = null;
        uint result = 0;
        // The Subscribe overloads are told apart by their delegate signatures: a balance, bet
        // amounts with their total, and a round's result code.
        reader.Subscribe((object _, ulong amount) => balance = amount);
        reader.Subscribe((object _, string _, string _, uint _, ulong[] amounts, ulong sum) => (bets, total) = (amounts, sum));
        reader.Subscribe((object _, string _, string _, string _, uint code) => result = code);
        void Round(string type, string more = "") =>
            reader.Game(type, """{"tableId":"t1","gameId":"g1","gameNumber":"21:04:05" """ + more + "}");

        // A table state with a finished game fills the table id, dealer, phase, outcome and card
        // grid before any round frame arrives. Each hand takes one row, padded with zeros to three
        // columns: the player in row 0 and the banker in row 1.
        reader.Game("baccarat.tableState", """
            {"tableId":"t1","active":true,"dealer":{"screenName":"Mina"},"currentGame":{"betting":"BetsClosed","dealing":"Finished","gameId":"g0","gameNumber":"6",
            "timeRemaining":0,"gameData":{"playerHand":{"cards":[25,3]},"bankerHand":{"cards":[40]},"result":{"winner":"Player","playerPair":false,"bankerPair":false}}}}
            """);
        // 80 here and 66 later are the outcomes for a Player win and a Banker win, the character
        // codes of P and B.
        Assert.Equal(("t1", "Mina", RoundState.Value10, 80), (session.TableId, session.Dealer, session.phase, session.Outcome));
        Assert.Equal(new uint[,] { { 25, 3, 0 }, { 40, 0, 0 } }, session.Grid);
        // The encoded shoe sets Content, which still reads PBTB after the round below resolves.
        reader.Game("baccarat.encodedShoeState", """{"tableId":"t1","history":"#$#>#J#>"}""");
        // The new game moves the phase on and stores the game id and the game number exactly as
        // given.
        Round("baccarat.newGame");
        Assert.Equal((RoundState.Value4, "g1", "21:04:05"), (session.phase, session.GameId, session.GameNo));
        // Open betting with time left moves to the betting phase, with a countdown above zero.
        Round("baccarat.gameState", ""","betting":"BetsOpen","dealing":"Idle","timeRemaining":15000""");
        Assert.Equal(RoundState.Value5, session.phase);
        Assert.True(session.RemainingTime > 0);
        // Bettors and watchers go to Low and High. The Player entry's amount, players and
        // percentage go to the first reading's Value, Lower and Upper.
        Round("baccarat.bettingStats", ""","bettors":12,"watchers":340,"stats":{"Player":{"amount":1500.5,"players":5,"percentage":40}}""");
        // The accepted Banker amount, sent as a string, lands in slot 1 of the six-slot array.
        // That array goes to the bet subscriber with the total.
        Round("baccarat.playerBettingState", ""","state":{"status":"Accepted","acceptedBets":{"Banker":{"amount":"5000"}},"totalAmount":5000}""");
        // The new round's cards replace the grid in deal order for each hand: QH and then 5D fill
        // row 0, and AS fills row 1.
        Round("baccarat.cardDealt", ""","card":"QH","spot":"Player" """);
        Round("baccarat.cardDealt", ""","card":"AS","spot":"Banker" """);
        Round("baccarat.cardDealt", ""","card":"5D","spot":"Player" """);
        // Subscribers get the outcome 66 with both pair bits set, while the session's Outcome
        // stays 66 without them.
        Round("baccarat.resolved", ""","result":{"winner":"Banker","playerPair":true,"bankerPair":true}""");
        // A fractional balance sent as text reaches the balance subscriber cut down to 99000.
        reader.Game("balanceUpdated", """{"balance":"99000.5"}""");

        Assert.Equal("PBTB", session.Content);
        Assert.Equal(new uint[,] { { 25, 44, 0 }, { 1, 0, 0 } }, session.Grid);
        Assert.Equal((RoundState.Value11, 66), (session.phase, session.Outcome));
        Assert.Equal(66u | Session.PlayerPairBit | Session.BankerPairBit, result);
        Assert.Equal((12u, 340u), (session.Snapshot.Low, session.Snapshot.High));
        Assert.Equal((1500.5, 5u, 40u), (session.Snapshot.Readings[0].Value, session.Snapshot.Readings[0].Lower, session.Snapshot.Readings[0].Upper));
        Assert.Equal(new ulong[] { 0, 5000, 0, 0, 0, 0 }, bets);
        Assert.Equal(5000ul, total);
        Assert.Equal(99000ul, balance);
    }

    [Fact]
    public void PragmaticRoundReachesTheSessionAndTheSubscribedHandlers()
    {
        var reader = new Pragmatic();
        var session = new Session();
        session.Bind(reader);
        ulong balance = 0, total = 0;
        ulong[] bets = null;
        uint result = 0;
        reader.Subscribe((object _, ulong amount) => balance = amount);
        reader.Subscribe((object _, string _, string _, uint _, ulong[] amounts, ulong sum) => (bets, total) = (amounts, sum));
        reader.Subscribe((object _, string _, string _, string _, uint code) => result = code);

        reader.Game("""<statistic table="T2">{"beadPlate":[["B","R","-"],["G","R"]]}</statistic>""");
        // The game id and table come from attributes, and the game number from the element's text.
        reader.Game("""<game id="g2" table="T2">77</game>""");
        Assert.Equal((RoundState.Value4, "g2", "77"), (session.phase, session.GameId, session.GameNo));
        // The timer opens betting here, as the open-betting state does for the other reader.
        reader.Game("""<timer id="g2" table="T2">15</timer>""");
        Assert.Equal(RoundState.Value5, session.phase);
        Assert.True(session.RemainingTime > 0);
        // The percentage 40.7 is truncated to 40. totalBets fills Low, and this frame carries no
        // watcher count.
        reader.Game("""<betstats table="T2"><player total="1500.5" count="5" percentage="40.7"/><totalBets count="12"/></betstats>""");
        // Bet code 1 fills slot 1, the same slot the other reader uses for a Banker bet.
        reader.Game("""<bets table="T2"><bet betcode="1" amount="5000"/></bets>""");
        reader.Game("""<card table="T2" place="player" sc="QH"/>""");
        reader.Game("""<card table="T2" place="banker" sc="0S"/>""");
        reader.Game("""<card table="T2" place="player" sc="5D"/>""");
        // A player result with player_pair true gives outcome 80 and sets only the player pair bit
        // in the result code.
        reader.Game("""<gameresult table="T2" id="g2" time="t" result="player" player_pair="true"/>""");
        // Here the balance comes from a wallet response, not a socket frame, and it is truncated
        // in the same way.
        reader.WalletBalance("""{"balance":"99000.5"}""");

        Assert.Equal("PBTB", session.Content);
        // Row 0 holds the player's cards and row 1 the banker's, as for the other reader.
        Assert.Equal(new uint[,] { { 25, 44, 0 }, { 10, 0, 0 } }, session.Grid);
        Assert.Equal((RoundState.Value11, 80), (session.phase, session.Outcome));
        Assert.Equal(80u | Session.PlayerPairBit, result);
        Assert.Equal(12u, session.Snapshot.Low);
        Assert.Equal((1500.5, 5u, 40u), (session.Snapshot.Readings[0].Value, session.Snapshot.Readings[0].Lower, session.Snapshot.Readings[0].Upper));
        Assert.Equal(new ulong[] { 0, 5000, 0, 0, 0, 0 }, bets);
        Assert.Equal(5000ul, total);
        Assert.Equal(99000ul, balance);
    }

    [Fact]
    public void MalformedFramesAreDroppedAndLaterFramesStillWork()
    {
        var evolution = new Evolution();
        var pragmatic = new Pragmatic();
        // One session is bound to both readers. Each bad frame below has to be dropped without
        // throwing, or the test ends at it.
        var session = new Session();
        session.Bind(evolution);
        session.Bind(pragmatic);
        var tables = new RecordTable();
        tables.Bind(evolution);
        ulong[] bets = null;
        pragmatic.Subscribe((object _, string _, string _, uint _, ulong[] amounts, ulong _) => bets = amounts);

        evolution.Lobby("not json");
        // A config with none of the title, type or limit fields registers no table.
        evolution.Lobby("""{"type":"lobby.configs","args":{"configs":{"t1":{"gp":"evolution"}}}}""");
        // This envelope has no id field. The session ignores it, yet the same new game sent later
        // through the two-argument Game, which adds an id, is accepted.
        evolution.Game("""{"type":"baccarat.newGame","args":{"tableId":"t1","gameId":"g1","gameNumber":"1"}}""");
        // A resolved frame without a result changes nothing, so the phase, game id and outcome
        // stay at their starting values.
        evolution.Game("baccarat.resolved", """{"tableId":"t1","gameId":"g1"}""");
        // An unclosed game tag is not read.
        pragmatic.Game("<game id=\"g2\" table=\"T2\">");
        pragmatic.Lobby("{");
        // One unreadable amount drops the whole bets frame. Even the valid Banker amount never
        // reaches the subscriber, so bets stays null.
        pragmatic.Game("""<bets table="T2"><bet betcode="1" amount="5000"/><bet betcode="2" amount="x"/></bets>""");

        Assert.Empty(tables.records);
        Assert.Equal((RoundState.Value0, "", 0), (session.phase, session.GameId, session.Outcome));
        Assert.Null(bets);

        // Well-formed frames still work after the dropped ones.
        evolution.Game("baccarat.newGame", """{"tableId":"t1","gameId":"g1","gameNumber":"1"}""");
        Assert.Equal("g1", session.GameId);
        pragmatic.Game("""<bets table="T2"><bet betcode="1" amount="5000"/></bets>""");
        Assert.Equal(5000ul, bets[1]);
    }

    [Fact]
    public async Task StakeIsLaidOutOfTheLargestChipsFirst()
    {
        var reader = new Evolution();

        // 62500 splits into 50000, then 10000, then 2000, with 500 left over. The call returns
        // true because every chip reports success.
        Assert.True(await reader.PlaceStakeAsync(null, 66, 62500));

        // 25000 x 2, 5000 x 2, 2000 x 1; the 500 below the smallest chip is not bet.
        Assert.Equal(new[] { (25000u, 2), (5000u, 2), (2000u, 1) }, reader.Clicks);
    }

    /// <summary>
    /// Places a 100 stake on target for key t1, confirms it with Value3, and resolves it against
    /// result. It returns the code that Resolve gives and the tracker's payout.
    /// </summary>
    static (int code, ulong payout) Price(int target, uint result)
    {
        var tracker = new PayoutTracker();
        tracker.PlaceBet("t1", target, 100, false, "");
        tracker.UpdateState("t1", BetState.Value3);
        return (tracker.Resolve("t1", result), tracker.Payout);
    }

    [Fact]
    public void PayoutTrackerPricesMainBetsAndTiePushes()
    {
        // A Banker bet on a Banker win returns 195 for 100. A Player bet loses to a Banker result
        // even when the player pair bit is set. A Player bet on a tie (84) gets back its 100
        // stake, and the code is 84.
        Assert.Equal((87, 195ul), Price(66, 66));
        Assert.Equal((76, 0ul), Price(80, 66 | Session.PlayerPairBit));
        Assert.Equal((84, 100ul), Price(80, 84));
    }

    [Fact]
    public void PayoutTrackerPricesSideBetsByTheirFlags()
    {
        // Tie and banker pair, as TiePairEvaluator builds them: 200 at risk on a stake of 100.
        int target = (5 << 8) + 67;

        // Each winning spot gives back its stake with the odds: 9 times on a tie, 12 on a pair.
        Assert.Equal((87, 900ul), Price(target, 84));
        Assert.Equal((87, 1200ul), Price(target, 66 | Session.BankerPairBit));
        // A Player win with only the player pair bit matches neither spot, so nothing is paid.
        Assert.Equal((76, 0ul), Price(target, 80 | Session.PlayerPairBit));
    }

    [Fact]
    public void PayoutTrackerClearsABetThatWasNotConfirmed()
    {
        var tracker = new PayoutTracker();
        tracker.PlaceBet("t1", 66, 100, false, "");

        // With no UpdateState to Value3, Resolve returns 0 and resets the state to Value0 with
        // nothing at risk.
        Assert.Equal(0, tracker.Resolve("t1", 66));
        Assert.Equal((BetState.Value0, 0ul), (tracker.State, tracker.GetAmountAtRisk()));
    }
}
