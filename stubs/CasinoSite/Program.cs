/*
 * CasinoSite: a stand-in for the two live-dealer baccarat sites (a game's server), which can't be
 * had here. It listens on 127.0.0.1 only and serves just what the two table readers look for: an
 * Evolution-style table page with its lobby and game sockets (TableScraper) and a Pragmatic-style
 * lobby and game page with their sockets (BaccaratScraper). Each table deals real baccarat from a
 * seeded shoe, so the same command line gives the same rounds.
 *
 *   dotnet run --project stubs/CasinoSite -- --urls http://127.0.0.1:PORT [--seed N] [--bet-seconds S] [--pause-ms MS]
 */
using System.Globalization;
using System.Net.WebSockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Xml.Linq;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

// Loopback only: default to 127.0.0.1 and refuse any other host.
var urls = builder.Configuration["urls"];
if (string.IsNullOrWhiteSpace(urls))
    builder.WebHost.UseUrls(urls = "http://127.0.0.1:5080");
foreach (var u in urls.Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries))
{
    if (!Uri.TryCreate(u, UriKind.Absolute, out var uri) || uri.Host != "127.0.0.1")
    {
        Console.Error.WriteLine($"Only http://127.0.0.1:PORT addresses are allowed, not '{u}'.");
        return 1;
    }
}

Casino.Seed = builder.Configuration.GetValue("seed", 1);
Casino.BetSeconds = Math.Max(1, builder.Configuration.GetValue("bet-seconds", 5));
Casino.PauseMs = Math.Max(0, builder.Configuration.GetValue("pause-ms", 500));
Casino.Setup();

var app = builder.Build();
app.UseWebSockets();

app.MapGet("/", () => Casino.Html(Pages.Site));

// Provider 1 (Evolution-style): top page with one iframe, the game inside it, two sockets.
app.MapGet("/evo/", () => Casino.Html(Pages.EvoTop.Replace("%TABLE%", Casino.P1[0].Id)));
app.MapGet("/evo/game", () => Casino.Html(Pages.EvoGame));
app.Map("/public/lobby/socket/v2/{sid}", (HttpContext c) =>
    Casino.Serve(c, Casino.P1Lobby, Casino.P1LobbyHello, null, null));
app.Map("/public/baccarat/player/game/{tableId}/socket", async (HttpContext c, string tableId) =>
{
    var t = Casino.P1.FirstOrDefault(x => x.Id == tableId);
    if (t == null) { c.Response.StatusCode = 404; return; }
    await Casino.Serve(c, t.Clients, t.Hello, t.OnText, t.Start);
});

// Provider 2 (Pragmatic-style): lobby page, its three fetches and /ws socket, game page and socket.
app.MapGet("/pp/lobby", () => Casino.Html(Pages.PpLobby));
app.MapGet("/pp/api/lobby/tables", () => Casino.Text(Casino.Json(new
{
    tables = Casino.P2.Select(t => new { game = "baccarat", operatorGameId = t.OpId, id = t.Id, title = new { key = t.Key } }),
}), "application/json"));
app.MapGet("/pp/ko/table_name.json", () => Casino.Text(Casino.Json(new
{
    game = Casino.P2.ToDictionary(t => t.Key, t => t.Name),
}), "application/json"));
app.MapGet("/pp/cgibin/balance.jsp", () => Casino.Text(
    new XElement("response", new XElement("balance", Casino.BalanceText())).ToString(SaveOptions.DisableFormatting), "text/xml"));
app.Map("/pp/lobby/ws", (HttpContext c) => Casino.Serve(c, Casino.P2Lobby, Casino.P2LobbyHello, null, null));
app.MapGet("/pp/{id}/baccaratgame/", (string id) =>
    Casino.P2.Any(t => t.Id == id) ? Casino.Html(Pages.PpGame) : Results.NotFound());
app.Map("/pp/game", async (HttpContext c) =>
{
    // The JSESSIONID query value is never read, so the game socket opens for any session or none,
    // where a real game server ties the socket to a logged-in session. Only tableId, matched
    // against a provider 2 lobby id, picks the table; a missing or unknown id gives 404.
    var t = Casino.P2.FirstOrDefault(x => x.Id == c.Request.Query["tableId"]);
    if (t == null) { c.Response.StatusCode = 404; return; }
    await Casino.Serve(c, t.Clients, t.Hello, t.OnText, t.Start);
});

app.Run();
return 0;

/// <summary>One card: rank 1 (ace) to 13 (king), suit 0..3 for S, H, C, D.</summary>
readonly record struct Card(int Rank, int Suit)
{
    public int Points => Rank >= 10 ? 0 : Rank;
    public string Evo => "A23456789TJQK"[Rank - 1] + "SHCD"[Suit].ToString();
    public string Pp => "1234567890JQK"[Rank - 1] + "SHCD"[Suit].ToString();
    public int Code => Suit * 13 + Rank;
}

/// <summary>One round at one table; Phase is BetsOpen, Dealing or Finished.</summary>
sealed class Round
{
    public int No;
    public string GameId = "";
    public string Phase = "BetsOpen";
    public DateTime BetsEnd;
    public readonly List<(Card C, bool Banker)> Dealt = new();
    public readonly long[] Bets = new long[5]; // Player, Banker, Tie, PlayerPair, BankerPair
    public char Winner; // 'P', 'B' or 'T' once resolved
    public bool PlayerPair, BankerPair;
    public List<Card> Hand(bool banker) => Dealt.Where(d => d.Banker == banker).Select(d => d.C).ToList();
    public int Score(bool banker) => Hand(banker).Sum(c => c.Points) % 10;
}

/// <summary>A connected socket; Lock keeps sends one at a time.</summary>
sealed class Client(WebSocket ws)
{
    public readonly SemaphoreSlim Lock = new(1, 1);

    public async Task SendLocked(string text)
    {
        if (ws.State != WebSocketState.Open)
            return;
        using var cts = new CancellationTokenSource(5000);
        await ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, cts.Token);
    }

    public async Task Send(IEnumerable<string> texts)
    {
        await Lock.WaitAsync();
        try { foreach (var t in texts) await SendLocked(t); }
        catch (Exception) { }
        finally { Lock.Release(); }
    }
}

static class Casino
{
    public static int Seed, BetSeconds, PauseMs;
    public static readonly object Gate = new(); // guards every table, round, list and the balance
    /// <summary>
    /// One in-memory balance, reset to 1,000,000 at every start, serves every table of both
    /// providers and every page. No request carries an account or is checked against one, whereas
    /// on a real site the balance belongs to a logged-in player.
    /// </summary>
    public static decimal Balance = 1_000_000m;
    public static readonly List<Table> P1 = new(), P2 = new();
    public static readonly List<Client> P1Lobby = new(), P2Lobby = new();
    public static readonly string[] SpotNames = { "Player", "Banker", "Tie", "PlayerPair", "BankerPair" };

    static readonly JsonSerializerOptions JsonOptions = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static void Setup()
    {
        P1.Add(new Table(1, 0, "SpeedBacc0000001", "", "", "스피드 바카라 A", "", "Mina", 12));
        P1.Add(new Table(1, 1, "SpeedBacc0000002", "", "", "스피드 바카라 B", "", "Sora", 24));
        P2.Add(new Table(2, 2, "sb1001", "spdbac0000001", "speed_baccarat_1", "스피드 바카라 1", "Speed Baccarat 1", "Jisu", 12));
        P2.Add(new Table(2, 3, "sb1002", "spdbac0000002", "speed_baccarat_2", "스피드 바카라 2", "Speed Baccarat 2", "Hana", 24));
    }

    public static string Json(object o) => JsonSerializer.Serialize(o, JsonOptions);
    public static IResult Html(string page) => Results.Content(page, "text/html; charset=utf-8");
    public static IResult Text(string body, string type) => Results.Content(body, type + "; charset=utf-8");
    public static string BalanceText() { lock (Gate) return Balance.ToString("0.##", CultureInfo.InvariantCulture); }
    public static double BalanceNumber() { lock (Gate) return (double)Balance; }

    public static List<string> P1LobbyHello()
    {
        var configs = P1.ToDictionary(t => t.Id, t => (object)new
        {
            gp = "evolution", gv = "live", gt = "baccarat", title = t.Name, descrKey = "speed",
            bl = new { min = 1000, max = 5_000_000 }, published = true,
        });
        var histories = P1.ToDictionary(t => t.Id, t => (object)new { results = t.EvoResults() });
        var infos = P1.ToDictionary(t => t.Id, t => (object)new { dealer = new { name = t.Dealer }, tableStatus = "Opened" });
        return new()
        {
            Json(new { type = "lobby.configs", args = new { configs } }),
            Json(new { type = "lobby.histories", args = new { histories } }),
            Json(new { type = "lobby.infos", args = new { infos } }),
        };
    }

    public static List<string> P2LobbyHello() => P2.Select(t => t.PpSnapshot()).ToList();

    /// <summary>Sends each text to every client of the list, one client after another.</summary>
    public static async Task Broadcast(List<Client> list, List<string> texts)
    {
        Client[] targets;
        lock (Gate) targets = list.ToArray();
        foreach (var c in targets)
            await c.Send(texts);
    }

    /// <summary>
    /// Accepts a socket, sends the hello built together with joining the list (so no broadcast can
    /// come first), then hands each received text message to onText until the socket closes.
    /// </summary>
    public static async Task Serve(HttpContext ctx, List<Client> list, Func<List<string>> hello,
        Func<string, Task>? onText, Action? onJoin)
    {
        if (!ctx.WebSockets.IsWebSocketRequest) { ctx.Response.StatusCode = 400; return; }
        using var ws = await ctx.WebSockets.AcceptWebSocketAsync();
        var client = new Client(ws);
        List<string> first;
        lock (Gate)
        {
            client.Lock.Wait();
            first = hello();
            list.Add(client);
        }
        try
        {
            try { foreach (var m in first) await client.SendLocked(m); }
            finally { client.Lock.Release(); }
            onJoin?.Invoke();

            var buffer = new byte[4096];
            var message = new MemoryStream();
            while (ws.State == WebSocketState.Open)
            {
                var r = await ws.ReceiveAsync(buffer, ctx.RequestAborted);
                if (r.MessageType == WebSocketMessageType.Close)
                {
                    await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                    break;
                }
                message.Write(buffer, 0, r.Count);
                if (!r.EndOfMessage)
                    continue;
                var text = Encoding.UTF8.GetString(message.ToArray());
                message.SetLength(0);
                try { if (onText != null) await onText(text); }
                catch (Exception) { } // a malformed message from the page is ignored
            }
        }
        catch (Exception) { } // the page went away
        finally
        {
            lock (Gate) list.Remove(client);
        }
    }
}

/// <summary>
/// One baccarat table of either provider. Id is the key the reader uses for it (provider 1 table
/// id, provider 2 lobby id); OpId is provider 2's operatorGameId. The table starts dealing when its
/// first game socket connects and then keeps dealing.
/// </summary>
sealed class Table
{
    public readonly int Provider;
    public readonly string Id, OpId, Key, Name, EnName, Dealer;
    public readonly List<Client> Clients = new();
    readonly Random shoeRandom, crowdRandom;
    readonly List<Card> shoe = new();
    int position, roundNo, messageNo, started;
    readonly List<Round> history = new(); // rounds of the current shoe
    Round current = new() { Phase = "Finished" };

    public Table(int provider, int index, string id, string opId, string key, string name, string enName, string dealer, int pastRounds)
    {
        (Provider, Id, OpId, Key, Name, EnName, Dealer) = (provider, id, opId, key, name, enName, dealer);
        shoeRandom = new Random(unchecked(Casino.Seed * 7919 + index));
        // The crowd generator is seeded too, so even the other players' bet figures repeat for a
        // given --seed, where real betting stats come from real players.
        crowdRandom = new Random(unchecked(Casino.Seed * 7919 + index + 1000));
        NewShoe();
        for (int i = 0; i < pastRounds; i++)
        {
            var r = NewRound();
            r.Dealt.AddRange(DealCards());
            Resolve(r);
        }
    }

    /// <summary>
    /// A real live table deals whether or not anyone watches. Here a table stays on its pre-dealt
    /// rounds (12 or 24) until the first game socket for it calls Start, so lobby readers see no
    /// new rounds before then. Interlocked.Exchange makes every later connection start nothing
    /// more.
    /// </summary>
    public void Start()
    {
        if (Interlocked.Exchange(ref started, 1) == 0)
            _ = Task.Run(Run);
    }

    // ---- dealing ----

    void NewShoe()
    {
        shoe.Clear();
        for (int deck = 0; deck < 8; deck++)
            for (int suit = 0; suit < 4; suit++)
                for (int rank = 1; rank <= 13; rank++)
                    shoe.Add(new Card(rank, suit));
        for (int i = shoe.Count - 1; i > 0; i--)
        {
            int j = shoeRandom.Next(i + 1);
            (shoe[i], shoe[j]) = (shoe[j], shoe[i]);
        }
        position = 0;
        history.Clear();
    }

    Round NewRound()
    {
        if (position > shoe.Count - 60) // cut card
            NewShoe();
        current = new Round { No = ++roundNo };
        current.GameId = $"{Id}-{current.No}";
        return current;
    }

    /// <summary>The round's cards in deal order, following the third-card rules.</summary>
    List<(Card, bool)> DealCards()
    {
        Card Draw() => shoe[position++];
        var p = new List<Card> { Draw() };
        var b = new List<Card> { Draw() };
        p.Add(Draw());
        b.Add(Draw());
        var order = new List<(Card, bool)> { (p[0], false), (b[0], true), (p[1], false), (b[1], true) };
        int pt = (p[0].Points + p[1].Points) % 10, bt = (b[0].Points + b[1].Points) % 10;
        if (pt >= 8 || bt >= 8)
            return order; // natural
        bool bankerDraws = bt <= 5;
        if (pt <= 5)
        {
            var third = Draw();
            order.Add((third, false));
            int t = third.Points;
            bankerDraws = bt <= 2 || (bt == 3 && t != 8) || (bt == 4 && t is >= 2 and <= 7)
                || (bt == 5 && t is >= 4 and <= 7) || (bt == 6 && t is 6 or 7);
        }
        if (bankerDraws)
            order.Add((Draw(), true));
        return order;
    }

    void Resolve(Round r)
    {
        int ps = r.Score(false), bs = r.Score(true);
        r.Winner = ps > bs ? 'P' : bs > ps ? 'B' : 'T';
        var ph = r.Hand(false);
        var bh = r.Hand(true);
        r.PlayerPair = ph[0].Rank == ph[1].Rank;
        r.BankerPair = bh[0].Rank == bh[1].Rank;
        r.Phase = "Finished";
        history.Add(r);
    }

    /// <summary>Pays the round's stakes back into the balance: 2x, 1.95x, tie 9x (main bets push), pairs 12x.</summary>
    static void Settle(Round r)
    {
        var s = r.Bets;
        decimal pay = r.Winner switch
        {
            'P' => 2 * s[0],
            'B' => 1.95m * s[1],
            _ => s[0] + s[1] + 9 * s[2],
        };
        if (r.PlayerPair) pay += 12 * s[3];
        if (r.BankerPair) pay += 12 * s[4];
        Casino.Balance += pay;
    }

    async Task Run()
    {
        try
        {
            while (true)
            {
                Round r;
                List<(Card, bool)> cards;
                lock (Casino.Gate)
                {
                    r = NewRound();
                    r.BetsEnd = DateTime.UtcNow.AddSeconds(Casino.BetSeconds);
                    cards = DealCards();
                }
                await Send(Provider == 1
                    ? new() { Evo("baccarat.newGame", new { tableId = Id, gameId = r.GameId, gameNumber = r.No.ToString() }),
                              EvoGameState(r, "BetsOpen", "Idle", Casino.BetSeconds * 1000) }
                    : new() { Pp("game", r.No.ToString(), ("id", r.GameId)), Pp("betsopen", null) });
                for (int s = Casino.BetSeconds; s > 0; s--)
                {
                    if (Provider == 2)
                        await Send(new() { Pp("timer", s.ToString(), ("id", r.GameId)) });
                    await Task.Delay(1000);
                }
                List<string> closed;
                lock (Casino.Gate)
                {
                    r.Phase = "Dealing";
                    closed = Provider == 1
                        ? new() { EvoGameState(r, "BetsClosed", "Dealing", 0), EvoStats(r) }
                        : new() { Pp("timer", "0", ("id", r.GameId)), Pp("betsclosed", null), PpStats(r) };
                }
                await Send(closed);
                foreach (var (card, banker) in cards)
                {
                    // Cards follow at the fixed PauseMs spacing, 500 ms by default, where a human
                    // dealer's pace varies from card to card.
                    await Task.Delay(Casino.PauseMs);
                    lock (Casino.Gate) r.Dealt.Add((card, banker));
                    await Send(new()
                    {
                        Provider == 1
                            ? Evo("baccarat.cardDealt", new { tableId = Id, gameId = r.GameId, card = card.Evo, spot = banker ? "Banker" : "Player" })
                            : Pp("card", null, ("place", banker ? "banker" : "player"), ("sc", card.Pp)),
                    });
                }
                await Task.Delay(Casino.PauseMs);
                List<string> result;
                List<string> lobby;
                lock (Casino.Gate)
                {
                    Resolve(r);
                    Settle(r);
                    result = Provider == 1
                        ? new()
                        {
                            Evo("baccarat.resolved", new { tableId = Id, gameId = r.GameId, gameNumber = r.No.ToString(), result = EvoResult(r) }),
                            EvoShoe(), EvoBalance(),
                        }
                        : new()
                        {
                            Pp("gameresult", null, ("id", r.GameId), ("time", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString()),
                                ("result", r.Winner switch { 'P' => "player", 'B' => "banker", _ => "tie" }),
                                ("player_pair", r.PlayerPair ? "true" : "false"), ("banker_pair", r.BankerPair ? "true" : "false")),
                            PpStatistic(),
                        };
                    lobby = Provider == 1
                        ? new() { Casino.Json(new { type = "lobby.historyUpdated", args = new Dictionary<string, object> { [Id] = new { results = EvoResults() } } }) }
                        : PpUpdate(r);
                }
                await Send(result);
                await Casino.Broadcast(Provider == 1 ? Casino.P1Lobby : Casino.P2Lobby, lobby);
                await Task.Delay(Casino.PauseMs);
            }
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"Table {Id} stopped: {e}");
        }
    }

    Task Send(List<string> texts) => Casino.Broadcast(Clients, texts);

    // ---- bets from the page ----

    public async Task OnText(string text)
    {
        int spot;
        long amount;
        if (Provider == 1)
        {
            // {"type":"bet","spot":"Player","amount":1000}
            using var d = JsonDocument.Parse(text);
            spot = Array.IndexOf(Casino.SpotNames, d.RootElement.GetProperty("spot").GetString());
            amount = d.RootElement.GetProperty("amount").GetInt64();
        }
        else
        {
            // <bet betcode="0" amount="1000"/>
            var e = XElement.Parse(text);
            spot = (int)e.Attribute("betcode")!;
            amount = (long)e.Attribute("amount")!;
        }
        string reply;
        lock (Casino.Gate)
        {
            var r = current;
            // Only the spot, a positive amount, the open phase and the balance are checked. The
            // 1000 to 5,000,000 limits that both lobbies advertise are not applied, though a real
            // table enforces its posted limits. A refused bet gets no reply at all.
            if (spot < 0 || spot > 4 || amount <= 0 || r.Phase != "BetsOpen" || Casino.Balance < amount)
                return; // not accepted: no answer
            Casino.Balance -= amount;
            r.Bets[spot] += amount;
            reply = Provider == 1 ? EvoBettingState(r) : PpBets(r);
        }
        await Send(new() { reply });
    }

    // ---- what a game socket gets on connect ----

    public List<string> Hello()
    {
        var r = current;
        if (Provider == 1)
        {
            var betting = r.Phase == "BetsOpen" ? "BetsOpen" : "BetsClosed";
            var dealing = r.Phase switch { "BetsOpen" => "Idle", "Dealing" => "Dealing", _ => "Finished" };
            var left = r.Phase == "BetsOpen" ? (uint)Math.Max(0, (r.BetsEnd - DateTime.UtcNow).TotalMilliseconds) : 0u;
            var gameData = new Dictionary<string, object>
            {
                ["playerHand"] = new { cards = r.Hand(false).Select(c => c.Code), score = r.Score(false) },
                ["bankerHand"] = new { cards = r.Hand(true).Select(c => c.Code), score = r.Score(true) },
            };
            if (r.Phase == "Finished")
                gameData["result"] = EvoResult(r);
            return new()
            {
                Evo("baccarat.tableState", new
                {
                    tableId = Id, active = true, dealer = new { screenName = Dealer },
                    currentGame = new { betting, dealing, gameId = r.GameId, gameNumber = r.No.ToString(), timeRemaining = left, gameData },
                }),
                EvoShoe(), EvoBalance(),
            };
        }
        var hello = new List<string> { PpStatistic() };
        if (r.Phase != "Finished")
            hello.Add(Pp("game", r.No.ToString(), ("id", r.GameId)));
        return hello;
    }

    // ---- provider 1 (JSON) messages ----

    string Evo(string type, object args) => Casino.Json(new { id = $"{Id}-{Interlocked.Increment(ref messageNo)}", type, args });

    string EvoGameState(Round r, string betting, string dealing, int timeRemaining) =>
        Evo("baccarat.gameState", new { tableId = Id, gameId = r.GameId, gameNumber = r.No.ToString(), betting, dealing, timeRemaining });

    static object EvoResult(Round r) => new
    {
        winner = r.Winner switch { 'P' => "Player", 'B' => "Banker", _ => "Tie" },
        playerPair = r.PlayerPair,
        bankerPair = r.BankerPair,
    };

    string EvoBalance() => Evo("balanceUpdated", new { balance = Casino.BalanceNumber() });

    /// <summary>Two characters per round, base 92 from '"', for the code 6*playerScore + 60*bankerScore.</summary>
    string EvoShoe()
    {
        var sb = new StringBuilder();
        foreach (var r in history)
        {
            int code = 6 * r.Score(false) + 60 * r.Score(true);
            sb.Append((char)('"' + code / 92)).Append((char)('"' + code % 92));
        }
        return Evo("baccarat.encodedShoeState", new { tableId = Id, history = sb.ToString() });
    }

    /// <summary>Road for the lobby: R for banker, B for player, ties counted on the cell before (leading ties are dropped).</summary>
    public List<Dictionary<string, object>> EvoResults()
    {
        var list = new List<Dictionary<string, object>>();
        foreach (var r in history)
        {
            if (r.Winner == 'T')
            {
                if (list.Count > 0)
                    list[^1]["ties"] = (int)list[^1]["ties"] + 1;
            }
            else
                list.Add(new() { ["color"] = r.Winner == 'B' ? "R" : "B", ["ties"] = 0 });
        }
        return list;
    }

    string EvoBettingState(Round r)
    {
        var accepted = new Dictionary<string, object>();
        for (int i = 0; i < 5; i++)
            if (r.Bets[i] > 0)
                accepted[Casino.SpotNames[i]] = new { amount = r.Bets[i] };
        return Evo("baccarat.playerBettingState", new
        {
            tableId = Id, gameId = r.GameId,
            state = new { status = "Accepted", acceptedBets = accepted, totalAmount = r.Bets.Sum(), balance = (double)Casino.Balance },
        });
    }

    /// <summary>Other players' bets, made up from the crowd generator, plus this player's own.</summary>
    (long Amount, int Players, int Percentage)[] Crowd(Round r)
    {
        var rows = new (long Amount, int Players, int Percentage)[3];
        for (int i = 0; i < 3; i++)
        {
            int players = crowdRandom.Next(i == 2 ? 2 : 10, i == 2 ? 15 : 80);
            rows[i] = (players * 1000L * crowdRandom.Next(1, 40) + r.Bets[i], players + (r.Bets[i] > 0 ? 1 : 0), 0);
        }
        long total = rows.Sum(x => x.Amount);
        for (int i = 0; i < 3; i++)
            rows[i].Percentage = (int)(rows[i].Amount * 100 / total);
        return rows;
    }

    string EvoStats(Round r)
    {
        var rows = Crowd(r);
        int bettors = rows.Sum(x => x.Players);
        return Evo("baccarat.bettingStats", new
        {
            tableId = Id, gameId = r.GameId, bettors, watchers = bettors * 3,
            stats = new Dictionary<string, object>
            {
                ["Player"] = new { amount = rows[0].Amount, players = rows[0].Players, percentage = rows[0].Percentage },
                ["Banker"] = new { amount = rows[1].Amount, players = rows[1].Players, percentage = rows[1].Percentage },
                ["Tie"] = new { amount = rows[2].Amount, players = rows[2].Players, percentage = rows[2].Percentage },
            },
        });
    }

    // ---- provider 2 (XML game socket, JSON lobby socket) messages ----

    string Pp(string name, string? text, params (string Name, string Value)[] attributes)
    {
        var e = new XElement(name, new XAttribute("table", Id));
        foreach (var (n, v) in attributes)
            e.Add(new XAttribute(n, v));
        if (text != null)
            e.Add(text);
        return e.ToString(SaveOptions.DisableFormatting);
    }

    string PpStats(Round r)
    {
        var rows = Crowd(r);
        var e = new XElement("betstats", new XAttribute("table", Id));
        string[] names = { "player", "banker", "tie" };
        for (int i = 0; i < 3; i++)
            e.Add(new XElement(names[i], new XAttribute("total", rows[i].Amount), new XAttribute("count", rows[i].Players),
                new XAttribute("percentage", rows[i].Percentage)));
        e.Add(new XElement("totalBets", new XAttribute("count", rows.Sum(x => x.Players))));
        return e.ToString(SaveOptions.DisableFormatting);
    }

    string PpBets(Round r)
    {
        var e = new XElement("bets", new XAttribute("table", Id));
        for (int i = 0; i < 5; i++)
            if (r.Bets[i] > 0)
                e.Add(new XElement("bet", new XAttribute("betcode", i), new XAttribute("amount", r.Bets[i])));
        return e.ToString(SaveOptions.DisableFormatting);
    }

    /// <summary>Bead plate: columns of six cells, R banker, B player, G tie, '-' for an empty cell.</summary>
    string PpStatistic()
    {
        var cells = history.Select(r => r.Winner switch { 'P' => "B", 'B' => "R", _ => "G" }).ToList();
        while (cells.Count % 6 != 0)
            cells.Add("-");
        var columns = cells.Chunk(6).ToList();
        return Pp("statistic", Casino.Json(new { beadPlate = columns }));
    }

    /// <summary>
    /// The table's lobby entry. gameResult lists every round of the shoe (the reader uses it below
    /// 20 rounds); statistics holds the road as columns of one streak each, six cells of "P0n"/"B0n"
    /// (n counts the ties after that cell) then "" up to six, as the reader reads every column.
    /// </summary>
    public string PpSnapshot()
    {
        var columns = new List<List<(char W, int Ties)>>();
        foreach (var r in history)
        {
            if (r.Winner == 'T')
            {
                if (columns.Count > 0)
                    columns[^1][^1] = (columns[^1][^1].W, columns[^1][^1].Ties + 1);
                continue;
            }
            if (columns.Count == 0 || columns[^1][0].W != r.Winner || columns[^1].Count == 6)
                columns.Add(new());
            columns[^1].Add((r.Winner, 0));
        }
        var road = columns.Select(c => c.Select(x => $"{x.W}0{Math.Min(x.Ties, 9)}").Concat(Enumerable.Repeat("", 6 - c.Count)));
        return Casino.Json(new
        {
            tableId = OpId, tableName = EnName, tableType = "BACCARAT", tableSubtype = "speedbaccarat", tableOpen = true,
            tableLimits = new { minBet = 1000, maxBet = 5_000_000 },
            gameResult = history.Select(PpResult),
            statistics = Casino.Json(road),
        });
    }

    /// <summary>
    /// The lobby update after a round: its result, appended by the reader; the first round of a
    /// shoe is preceded by an empty road, which clears the table's history.
    /// </summary>
    List<string> PpUpdate(Round r)
    {
        var update = new List<string>();
        if (history.Count == 1)
            update.Add(Casino.Json(new { tableId = OpId, statistics = "[]" }));
        update.Add(Casino.Json(new { tableId = OpId, gameResult = new[] { PpResult(r) } }));
        return update;
    }

    static object PpResult(Round r) => new { winner = r.Winner switch { 'P' => "PLAYER_WIN", 'B' => "BANKER_WIN", _ => "TIE" } };
}
