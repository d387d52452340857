/*
 * Drives a live baccarat table page through Playwright and turns the table's socket traffic into
 * calls on the BetModes base. Page work first finds which frame holds the game:
 * DetectProviderAsync looks for the provider's author meta tag, and GetGameFrame goes one or two
 * iframes deep depending on the mode that SiteKind() returns. Every click helper then scopes its
 * selectors to that frame. Socket frames arrive as JSON with a type and args. They are dispatched
 * by type to parsers that map strings to enum values, result codes, card numbers and history
 * strings. The parsers hand these to the BetModes raisers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Microsoft.Playwright;

namespace Betting;

/// <summary>
/// Provider-specific implementation of BetModes. The page helpers return false rather than
/// throwing, and every socket parser swallows its own exceptions, so one malformed frame only drops
/// that message.
/// </summary>
internal class TableScraper : BetModes
{
    /// <summary>
    /// Returns a fixed label, the same on every call.
    /// </summary>
    public override string ProviderName => "에볼루션";

    /// <summary>
    /// Returns true once the page's first iframe has loaded a document whose URL matches http or
    /// https, a host and a path. It returns false for a null page, a missing content frame, or any
    /// timeout or exception.
    /// </summary>
    public static async Task<bool> WaitForTableFrame(IPage? popup)
    {
        if (popup == null)
            return false;

        try
        {
            // ElementHandleAsync throws if no iframe appears within 10 seconds; the catch below
            // turns that into false.
            var frameElement = await popup.Locator("iframe").ElementHandleAsync(new LocatorElementHandleOptions() { Timeout = 10000 });

            if (frameElement != null)
            {
                var frame = await frameElement.ContentFrameAsync();
                if (frame == null)
                    return false;

                // Waiting on a URL pattern rather than a load event makes sure the frame has
                // navigated past an empty initial document before callers query inside it.
                await frame.WaitForURLAsync(new Regex("https?:\\/\\/[^\\/]+\\/.*"));
            }

            return true;
        }
        catch
        {
        }

        return false;
    }

    /// <summary>
    /// Checks the top page first and then the first iframe, so a page carrying the tag at both
    /// levels reports Value2. Value0 means the tag was found in neither place.
    /// </summary>
    public static async Task<SiteType> DetectProviderAsync(IPage popup)
    {
        var selector = "meta[name='author'][content='Evolution Gaming']";

        if (await popup.Locator(selector).CountAsync() > 0)
            return SiteType.Value2;

        if (await popup.Locator("iframe").CountAsync() > 0)
        {
            if (await popup.FrameLocator("iframe").Locator(selector).CountAsync() > 0)
                return SiteType.Value3;
        }

        return SiteType.Value0;
    }

    /// <summary>
    /// Returns null for Value0 and any mode other than Value2 or Value3. Callers treat null as "use
    /// the popup directly" or as a failure, depending on the method.
    /// </summary>
    private IFrameLocator? GetGameFrame(IPage? popup)
    {
        if (popup == null)
            return null;

        IFrameLocator? result = null;

        var mode = SiteKind();
        if (mode == SiteType.Value2 || mode == SiteType.Value3)
        {
            result = popup.FrameLocator("iframe");

            // Value3 needs a second FrameLocator hop, so the game is addressed two iframes deep.
            if (mode == SiteType.Value3)
                result = result.FrameLocator("iframe");
        }

        return result;
    }

    /// <summary>
    /// Selects the chip whose data-value equals chipValue inside the chip stack, then clicks one or
    /// more bet spots. The chip is clicked once; clickCount only repeats the bet-spot clicks. Any
    /// timeout or missing element returns false, and spots already clicked stay clicked.
    /// </summary>
    public override async Task<bool> PlaceBetAsync(IPage? popup, int outcome, uint chipValue, int clickCount = 1)
    {
        try
        {
            if (popup == null || popup.IsClosed)
                return false;

            var frame = GetGameFrame(popup);

            ILocator? locator = null;
            var stackSelector = "div[data-role=\"chip-stack\"]";
            var chipSelector = $"div[data-role=\"chip\"][data-value=\"{chipValue}\"]";

            if (SiteKind() == SiteType.Value1)
                locator = popup.Locator(stackSelector).Locator(chipSelector);
            else if (frame != null)
                locator = frame.Locator(stackSelector).Locator(chipSelector);
            else
                return false;

            if (locator == null)
                return false;

            // The count result is discarded; the click's own 2-second timeout decides success.
            await locator.CountAsync();
            await locator.ClickAsync(new LocatorClickOptions() { Delay = 50, Timeout = 2000 });
            await Task.Delay(50);

            var spots = new List<string>();

            // When BetModes.IsSideBet(outcome) holds, outcome is read as side-bet flags, and each of
            // IsTie, IsPlayerPair and IsBankerPair can add one spot, so a single call may place Tie
            // and both pairs. Otherwise it is a main bet: 66, the same code ParseResolvedResult uses
            // for Banker, picks Banker, and any other value picks Player.
            if (BetModes.IsSideBet(outcome))
            {
                if (BetModes.IsTie(outcome))
                    spots.Add("Tie");
                if (BetModes.IsPlayerPair(outcome))
                    spots.Add("PlayerPair");
                if (BetModes.IsBankerPair(outcome))
                    spots.Add("BankerPair");
            }
            else
            {
                spots.Add((outcome == 66) ? "Banker" : "Player");
            }

            foreach (var spot in spots)
            {
                var selector = "div[data-betspot-destination=\"" + spot + "\"]";

                // In Value1 mode GetGameFrame returns null, so bet spots are looked up on the
                // popup itself, just as the chip was.
                if (frame == null)
                    locator = popup.Locator(selector);
                else
                    locator = frame.Locator(selector);

                await locator.CountAsync();
                await locator.ClickAsync(new LocatorClickOptions() { Delay = 100, Timeout = 2000, ClickCount = clickCount });

                // The pause runs only when several spots are clicked, spacing consecutive side-bet
                // clicks.
                if (spots.Count > 1)
                    await Task.Delay(50);
            }
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Opens the games menu and selects the baccarat category. It returns false when there is no
    /// game frame outside Value1 mode, where the locators are built on the popup.
    /// </summary>
    public override async Task<bool> OpenBaccaratAsync(IPage? popup)
    {
        try
        {
            if (popup == null || popup.IsClosed)
                return false;

            var frame = GetGameFrame(popup);
            if (frame == null && SiteKind() != SiteType.Value1)
                return false;

            ILocator gamesButton;
            if (SiteKind() == SiteType.Value1)
                gamesButton = popup.Locator("button[data-role=games-button]");
            else
                gamesButton = frame.Locator("button[data-role=games-button]");

            // The games button is optional; if it is absent, the category is still looked for in
            // case the navigator is already showing.
            if (await gamesButton.CountAsync() > 0)
                await gamesButton.ClickAsync(new LocatorClickOptions() { Delay = 10, Timeout = 10000, ClickCount = 1 });

            ILocator category;
            // Either category id is accepted, and Nth(0) keeps the locator strict when both exist.
            if (SiteKind() == SiteType.Value1)
                category = popup.Locator("#category-navigator-baccarat_sicbo").Or(popup.Locator("#category-navigator-baccarat")).Nth(0);
            else
                category = frame.Locator("#category-navigator-baccarat_sicbo").Or(frame.Locator("#category-navigator-baccarat")).Nth(0);

            if (!await category.IsEnabledAsync(new LocatorIsEnabledOptions() { Timeout = 10000 }))
                return false;

            await category.ClickAsync(new LocatorClickOptions() { Delay = 10, Timeout = 10000, ClickCount = 1 });
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Closes the first close button it finds. With no game frame and a mode other than Value1
    /// there is nothing to address, and that counts as success. A button that is not enabled within
    /// 10 seconds, or a failed click, returns false.
    /// </summary>
    public override async Task<bool> ClickNavIconAsync(IPage? popup)
    {
        try
        {
            if (popup == null || popup.IsClosed)
                return false;

            var frame = GetGameFrame(popup);

            ILocator? closeButton = null;
            string selector = "button[data-role=\"close-button\"]";

            if (SiteKind() == SiteType.Value1)
                closeButton = popup.Locator(selector);
            else if (frame != null)
                closeButton = frame.Locator(selector);
            else
                return true;

            if (closeButton == null)
                return true;

            if (!await closeButton.Nth(0).IsEnabledAsync(new LocatorIsEnabledOptions() { Timeout = 10000 }))
                return false;

            await closeButton.Nth(0).ClickAsync(new LocatorClickOptions() { Delay = 10, Timeout = 1000, ClickCount = 1 });
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Clicks the first table tile whose id starts with tableId. If no tile matches, it scrolls the
    /// lobby list to load more entries before giving up.
    /// </summary>
    public override async Task<bool> ClickTableAsync(IPage? popup, string tableId, string name, GameType tableType)
    {
        try
        {
            if (popup == null || popup.IsClosed)
                return false;

            var frame = GetGameFrame(popup);
            if (frame == null && SiteKind() != SiteType.Value1)
                return false;

            ILocator locator;
            // A prefix match (^=) lets a bare table id match elements whose ids carry extra
            // suffixes.
            var selector = "div[id^='" + tableId + "']";

            if (SiteKind() == SiteType.Value1)
                locator = popup.Locator(selector);
            else
                locator = frame.Locator(selector);

            if (await locator.CountAsync() <= 0)
            {
                var scrollSelector = "div[class^='customScroll-']";
                ILocator scroll;

                if (SiteKind() == SiteType.Value1)
                    scroll = popup.Locator(scrollSelector);
                else
                    scroll = frame.Locator(scrollSelector);

                // Hovering the scroll container first makes the following mouse-wheel events land
                // on the list rather than on the page.
                await scroll.HoverAsync();

                // At most five wheel steps of 1000 pixels each, with a one-second pause after
                // each; the loop stops early as soon as the tile exists. If it never appears, the
                // enabled check below times out and the method returns false.
                for (int retry = 5; retry > 0; retry--)
                {
                    if (await locator.CountAsync() > 0)
                        break;

                    await popup.Mouse.WheelAsync(0, 1000);
                    await Task.Delay(1000);
                }
            }

            if (!await locator.IsEnabledAsync(new LocatorIsEnabledOptions() { Timeout = 5000 }))
                return false;

            await locator.ClickAsync(new LocatorClickOptions() { Delay = 10, Timeout = 1000, ClickCount = 1 });
        }
        catch (Exception)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Takes the path segment after public/lobby/socket/v2/ up to the query mark. For example,
    /// ".../public/lobby/socket/v2/abc?x=1" yields "abc". A URL without a query string does not
    /// match, and id stays empty.
    /// </summary>
    protected override bool TryParseLobbySocketId(string url, out string id)
    {
        id = "";

        var match = Regex.Match(url, @"public/lobby/socket/v2/([^\?]+)\?");

        if (match.Success)
            id = match.Groups[1].Value;

        return match.Success;
    }

    /// <summary>
    /// Takes the segment between public/baccarat/player/game/ and /socket. For example,
    /// ".../public/baccarat/player/game/T9/socket?y" yields "T9".
    /// </summary>
    protected override bool TryParseBaccaratSocketId(string url, out string tableId)
    {
        tableId = "";

        var match = Regex.Match(url, @"public/baccarat/player/game/([^\/]+)/socket");

        if (match.Success)
            tableId = match.Groups[1].Value;

        return match.Success;
    }

    /// <summary>
    /// A frame with no text is parsed as an empty string, which throws; that exception and any
    /// missing type or args key are swallowed, so such frames are ignored.
    /// </summary>
    protected override void OnLobbySocketFrame(object? sender, IWebSocketFrame webSocketFrame)
    {
        try
        {
            using var document = JsonDocument.Parse(webSocketFrame.Text ?? "");
            var root = document.RootElement;
            var type = root.GetProperty("type").GetString() ?? "";
            var args = root.GetProperty("args");

            HandleLobbyMessage(type, args);
        }
        catch (Exception) { }
    }

    /// <summary>
    /// Unrecognised types fall through silently. A GetProperty that fails inside a parser throws up
    /// to OnLobbySocketFrame, which discards the rest of that message.
    /// </summary>
    void HandleLobbyMessage(string type, JsonElement args)
    {
        switch (type)
        {
            case "lobby.configs": ParseLobbyConfigs(args); break;
            case "lobby.histories": ParseLobbyHistories(args); break;
            case "lobby.historyUpdated": ParseLobbyHistoryUpdated(args); break;
            case "lobby.infos": ParseLobbyInfos(args); break;
            case "lobby.infoUpdated": ParseLobbyInfoUpdated(args); break;
        }
    }

    /// <summary>
    /// Registers only tables that pass every filter in order: gp, gv, the gt type mapping to
    /// GameType.Value1, a title matching the prefix pattern, descrKey, and published. position
    /// counts only registered tables, so it is their order among survivors in the configs object.
    /// </summary>
    void ParseLobbyConfigs(JsonElement args)
    {
        var configs = args.GetProperty("configs");
        int position = 0;

        foreach (var prop in configs.EnumerateObject())
        {
            // Keys may be "table" or "table:extra". The part after the colon becomes seatCount,
            // and it is empty when there is no colon.
            var keyParts = prop.Name.Split(':');
            if (keyParts.Length < 1)
                continue;

            var tableId = keyParts[0];
            var seatCount = ((keyParts.Length > 1) ? keyParts[1] : "");

            var config = prop.Value;

            if (config.GetProperty("gp").GetString() != "evolution")
                continue;
            if (config.GetProperty("gv").GetString() != "live")
                continue;

            var type = ToGameType(config.GetProperty("gt").GetString() ?? "");
            if (type != GameType.Value1)
                continue;

            var name = config.GetProperty("title").GetString();
            if (name == null)
                continue;
            if (!Regex.IsMatch(name, "^스피드"))
                continue;

            if (config.GetProperty("descrKey").GetString() != "speed")
                continue;

            var limits = config.GetProperty("bl");
            // Limits pass through BetModes.ReadNumber and are then cast to uint, so fractional limits
            // are truncated.
            var min = BetModes.ReadNumber(limits.GetProperty("min"));
            var max = BetModes.ReadNumber(limits.GetProperty("max"));
            var published = config.GetProperty("published").GetBoolean();

            if (published)
                RegisterTable(tableId, seatCount, name, type, (uint)min, (uint)max, false, published, position++);
        }
    }

    /// <summary>
    /// Replaces each table's history with the full road string parsed from its results array.
    /// </summary>
    void ParseLobbyHistories(JsonElement args)
    {
        var histories = args.GetProperty("histories");

        foreach (var tableHistory in histories.EnumerateObject())
        {
            var tableId = tableHistory.Name;
            var history = ParseHistoryResults(tableHistory.Value.GetProperty("results"));

            SetHistory(tableId, history, false);
        }
    }

    /// <summary>
    /// Same shape as the histories message, but the per-table objects sit directly under args
    /// instead of under a histories key.
    /// </summary>
    void ParseLobbyHistoryUpdated(JsonElement args)
    {
        foreach (var tableHistory in args.EnumerateObject())
        {
            var tableId = tableHistory.Name;
            var history = ParseHistoryResults(tableHistory.Value.GetProperty("results"));

            SetHistory(tableId, history, false);
        }
    }

    /// <summary>
    /// Dealer and tableStatus are both optional here. A missing status becomes an empty string,
    /// which ToTableStatus treats as open.
    /// </summary>
    void ParseLobbyInfos(JsonElement args)
    {
        var infos = args.GetProperty("infos");

        foreach (var tableInfo in infos.EnumerateObject())
        {
            var tableId = tableInfo.Name;

            var dealerName = "";
            if (tableInfo.Value.TryGetProperty("dealer", out var dealer))
                dealerName = dealer.GetProperty("name").GetString();

            var state = "";
            if (tableInfo.Value.TryGetProperty("tableStatus", out var tableStatus))
                state = tableStatus.GetString();

            UpdateTableStatus(tableId, ToTableStatus(state ?? ""), dealerName ?? "");
        }
    }

    void ParseLobbyInfoUpdated(JsonElement args)
    {
        foreach (var tableInfo in args.EnumerateObject())
        {
            var tableId = tableInfo.Name;
            // Unlike the infos message, dealer is required here. If it is missing, the exception
            // aborts this update and every later table in it.
            var dealerName = tableInfo.Value.GetProperty("dealer").GetProperty("name").GetString();

            var state = "";
            if (tableInfo.Value.TryGetProperty("tableStatus", out var tableStatus))
                state = tableStatus.GetString();

            UpdateTableStatus(tableId, ToTableStatus(state ?? ""), dealerName ?? "");
        }
    }

    /// <summary>
    /// Builds a road string with one letter per element: colour "R" gives B, any other colour gives
    /// P, followed by one T per tie. For example, [{color:"R",ties:0},{c:"B",ties:2}] gives "BPTT".
    /// It stops at the first element with neither a color nor a c key, or with an empty colour, and
    /// keeps what it has built.
    /// </summary>
    static string ParseHistoryResults(JsonElement results)
    {
        string result = "";
        foreach (var element in results.EnumerateArray())
        {
            if (!element.TryGetProperty("color", out var colorProp))
            {
                if (!element.TryGetProperty("c", out colorProp))
                    break;
            }

            var color = colorProp.GetString() ?? "";
            if (color == string.Empty)
                break;

            result += ((color == "R") ? "B" : "P");

            if (element.TryGetProperty("ties", out var tiesProp))
            {
                int tiesCount = tiesProp.GetInt32();
                if (tiesCount > 0)
                    result += new string('T', tiesCount);
            }
        }

        return result;
    }

    /// <summary>
    /// Handles the per-table socket in the same way as the lobby socket. Id, type and args must all
    /// be present, or the frame is dropped.
    /// </summary>
    protected override void OnBaccaratSocketFrame(object? sender, IWebSocketFrame webSocketFrame)
    {
        try
        {
            using var document = JsonDocument.Parse(webSocketFrame.Text ?? "");
            var root = document.RootElement;
            var id = root.GetProperty("id").GetString() ?? "";
            var type = root.GetProperty("type").GetString() ?? "";
            var args = root.GetProperty("args");

            HandleBaccaratMessage(id, type, args);
        }
        catch (Exception)
        {

        }
    }

    void HandleBaccaratMessage(string id, string type, JsonElement args)
    {
        try
        {
            // prefix is the text before the first dot, for example "baccarat". The parsers that
            // receive it discard it as their _ parameter.
            string[] typeParts = type.Split('.');
            string prefix = (typeParts.Length > 0) ? typeParts[0] : "";

            switch (type)
            {
                case "balanceUpdated": ParseBalance(args); break;

                case "baccarat.tableState": ParseTableState(prefix, args); break;
                case "baccarat.encodedShoeState": ParseEncodedShoeState(prefix, args); break;
                case "baccarat.newGame": ParseNewGame(prefix, args); break;
                case "baccarat.gameState": ParseGameState(args); break;
                case "baccarat.resolved": ParseResolved(args); break;
                case "baccarat.cardDealt": ParseCardDealt(prefix, args); break;
                case "baccarat.cardsRevealed": ParseCardsRevealed(prefix, args); break;
                case "baccarat.playerBettingState": ParsePlayerBettingState(args); break;
                case "baccarat.bettingStats": ParseBettingStats(prefix, args); break;
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Reads the account balance and reports it only when it is non-negative. Here -1 means "not
    /// found", so a missing or negative value is never passed on.
    /// </summary>
    private void ParseBalance(JsonElement args)
    {
        try
        {
            var balance = -1.0;

            if (args.TryGetProperty("balance", out var balanceProp))
            {
                balance = BetModes.ReadNumber(balanceProp);
            }

            // The balances fallback is tried only when balance was absent or negative. An object
            // uses its combined field and an array uses its first element's amount; an empty array
            // leaves -1.
            if (balance < 0 && args.TryGetProperty("balances", out var balancesProp))
            {
                switch (balancesProp.ValueKind)
                {
                    case JsonValueKind.Object:
                        balance = BetModes.ReadNumber(balancesProp.GetProperty("combined"));
                        break;

                    case JsonValueKind.Array:
                        if (balancesProp.GetArrayLength() > 0)
                            balance = BetModes.ReadNumber(balancesProp[0].GetProperty("amount"));
                        break;
                }
            }

            // The cast to ulong truncates, so 1234.9 is reported as 1234.
            if (balance >= 0)
                UpdateBalance((ulong)balance);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Takes a full snapshot of the table on joining: active flag, dealer screen name, derived game
    /// state, ids, dealt cards, the result code and time remaining. Any missing required key drops
    /// the whole snapshot.
    /// </summary>
    void ParseTableState(string? _, JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var active = args.GetProperty("active").GetBoolean();

            string? dealerName = null;
            if (args.TryGetProperty("dealer", out var dealer))
                dealerName = dealer.GetProperty("screenName").GetString();

            var currentGame = args.GetProperty("currentGame");
            var state = ToGameState(currentGame.GetProperty("betting").GetString() ?? "", currentGame.GetProperty("dealing").GetString() ?? "");

            var gameId = currentGame.GetProperty("gameId").GetString();
            var gameNo = currentGame.GetProperty("gameNumber").GetString();

            // cards receives two lists, index 0 for player and 1 for banker. result is the packed
            // result code from ParseGameDataResult, or 0 on failure.
            var result = ParseGameData(currentGame, out var cards);

            var remainingTime = currentGame.GetProperty("timeRemaining").GetUInt32();

            SetTableState(tableId ?? "", active, dealerName ?? "", state, gameId ?? "", gameNo ?? "", cards, result, remainingTime);
        }
        catch (Exception)
        {

        }
    }

    void ParseNewGame(string? _, JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();
            var gameNo = args.GetProperty("gameNumber").GetString();

            StartRound(tableId ?? "", gameId ?? "", gameNo ?? "");
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Decodes the shoe history string into P, B and T letters. Exceptions here propagate to
    /// HandleBaccaratMessage's catch.
    /// </summary>
    void ParseEncodedShoeState(string? _, JsonElement args)
    {
        Func<string?, string> decodeHistory = encodedHistory =>
        {
            string text = "";

            if (encodedHistory != null)
            {
                for (int index = 0; index < encodedHistory.Length; index += 2)
                {
                    string pair = encodedHistory.Substring(index, 2);
                    // Each two-character pair is a base-92 number with digits offset from '"'. For
                    // example, "#$" gives 1*92+2 = 94. That makes playerScore 94/6%10 = 5 and
                    // bankerScore 94/60%10 = 1, so the letter is P.
                    int code = (pair[0] - '"') * 92 + (pair[1] - '"');
                    int playerScore = code / 6 % 10;
                    int bankerScore = code / 60 % 10;

                    if (playerScore == bankerScore)
                        text += "T";
                    else if (playerScore > bankerScore)
                        text += "P";
                    else
                        text += "B";
                }
            }

            return text;
        };

        var tableId = args.GetProperty("tableId").GetString();
        var history = decodeHistory(args.GetProperty("history").GetString());

        UpdateBeadPlate(tableId ?? "", history);
    }

    /// <summary>
    /// Reports a state change with time remaining. A missing timeRemaining counts as 0.
    /// </summary>
    void ParseGameState(JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var state = ToGameState(args.GetProperty("betting").GetString() ?? "", args.GetProperty("dealing").GetString() ?? "");
            var gameId = args.GetProperty("gameId").GetString();
            var gameNo = args.GetProperty("gameNumber").GetString();

            uint remainingTime = 0;
            if (args.TryGetProperty("timeRemaining", out var timeRemainingProp))
                remainingTime = timeRemainingProp.GetUInt32();

            // If betting is reported open but no time is left, the state is treated as Value6, the
            // same as closed betting with no dealing phase.
            if (state == RoundState.Value5 && remainingTime == 0)
                state = RoundState.Value6;

            UpdateRoundStatus(tableId ?? "", state, gameId ?? "", gameNo ?? "", remainingTime);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Forwards the round's packed result code from ParseResolvedResult; on a parse failure inside
    /// it, the code is 0.
    /// </summary>
    void ParseResolved(JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();
            var gameNo = args.GetProperty("gameNumber").GetString();

            var result = ParseResolvedResult(args);

            SetRoundResult(tableId ?? "", gameId ?? "", gameNo ?? "", result);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// A face-down card ("XX") or an empty name is reported as card 0 with isBanker false.
    /// Otherwise isBanker is true exactly when the spot is "Banker".
    /// </summary>
    void ParseCardDealt(string? _, JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();

            var isBanker = false;
            var cardName = args.GetProperty("card").GetString();
            uint card = 0;
            if (cardName != string.Empty && cardName != "XX")
            {
                isBanker = args.GetProperty("spot").GetString() == "Banker";
                card = ParseCard(cardName ?? "");
            }

            AddCard(tableId ?? "", gameId ?? "", isBanker, card);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Only the first entry of cards is decoded. An empty array throws and the message is dropped.
    /// </summary>
    void ParseCardsRevealed(string? _, JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();

            var cards = args.GetProperty("cards");
            var card = ParseCard(cards[0].GetString() ?? "");

            var isBanker = args.GetProperty("spot").GetString() == "Banker";

            AddCard(tableId ?? "", gameId ?? "", isBanker, card);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Reports the outcome of this player's bet submission. bets follows the order of betTypes, and
    /// bet types absent from the response stay 0. Statuses other than Accepted or Rejected report
    /// error 0 with all bets at 0.
    /// </summary>
    void ParsePlayerBettingState(JsonElement args)
    {
        try
        {
            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();

            if (args.TryGetProperty("state", out var state))
            {
                var status = state.GetProperty("status").GetString();
                var betTypes = new string[]
                {
                    "Player", "Banker", "Tie",
                    "PlayerPair", "BankerPair", "EitherPair",
                };

                uint error = 0;
                ulong[] bets = new ulong[betTypes.Length];

                if (status == "Accepted")
                {
                    if (state.TryGetProperty("acceptedBets", out var acceptedBets))
                    {
                        for (int index = 0; index < betTypes.Length; ++index)
                        {
                            if (acceptedBets.TryGetProperty(betTypes[index], out var bet))
                                bets[index] = (ulong)BetModes.ReadNumber(bet.GetProperty("amount"));
                            else
                                bets[index] = 0;
                        }
                    }
                }
                else if (status == "Rejected")
                {
                    // The error starts at 1 for a rejection. Only the first rejected bet type
                    // found is asked for its error code, because after that parse error is no
                    // longer 1 unless the code itself was 1. A code that fails uint.TryParse sets
                    // error to 0.
                    error = 1;
                    if (state.TryGetProperty("rejectedBets", out var rejectedBets))
                    {
                        for (int index = 0; index < betTypes.Length; ++index)
                        {
                            if (rejectedBets.TryGetProperty(betTypes[index], out var bet))
                            {
                                bets[index] = (ulong)BetModes.ReadNumber(bet.GetProperty("amount"));

                                if (error == 1)
                                    uint.TryParse(bet.GetProperty("error").GetString(), out error);
                            }
                            else
                                bets[index] = 0;
                        }
                    }
                }

                ulong total = 0;
                if (state.TryGetProperty("totalAmount", out var totalAmount))
                    total = (ulong)BetModes.ReadNumber(totalAmount);

                UpdateBets(tableId ?? "", gameId ?? "", error, bets, total);

                // The state object can carry a balance or balances field, so the balance is
                // refreshed from it after the bets are reported.
                ParseBalance(state);
            }
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Reports table-wide bet statistics. bettors goes to Low and watchers to High. Player, Banker
    /// and Tie fill Readings slots 0, 1 and 2 with amount, player count and percentage; a type
    /// missing from stats leaves its slot unset.
    /// </summary>
    void ParseBettingStats(string? _, JsonElement args)
    {
        try
        {
            var snapshot = new Snapshot();

            var tableId = args.GetProperty("tableId").GetString();
            var gameId = args.GetProperty("gameId").GetString();

            snapshot.Low = args.GetProperty("bettors").GetUInt32();
            snapshot.High = args.GetProperty("watchers").GetUInt32();

            if (args.TryGetProperty("stats", out var stats))
            {
                var types = new string[] { "Player", "Banker", "Tie" };

                for (int index = 0; index < types.Length; ++index)
                {
                    if (stats.TryGetProperty(types[index], out var element))
                    {
                        snapshot.Readings[index].Value = element.GetProperty("amount").GetDouble();
                        snapshot.Readings[index].Lower = element.GetProperty("players").GetUInt32();
                        snapshot.Readings[index].Upper = element.GetProperty("percentage").GetUInt32();
                    }
                }
            }

            UpdateBetStats(tableId ?? "", gameId ?? "", snapshot);
        }
        catch (Exception)
        {

        }
    }

    /// <summary>
    /// Maps betting and dealing strings to RoundState. BetsOpen gives Value5 and Cancelled gives
    /// Value7. BetsClosed gives Value6, refined by dealing to Value8 for Dealing, Value9 for
    /// Revealing or Value10 for Finished. Any other betting value gives Value3.
    /// </summary>
    RoundState ToGameState(string betting, string dealing)
    {
        RoundState result = RoundState.Value0;

        if (betting == "BetsOpen")
        {
            result = RoundState.Value5;
        }
        else
        if (betting == "BetsClosed")
        {
            result = RoundState.Value6;

            if (dealing == "Dealing")
                result = RoundState.Value8;
            else
            if (dealing == "Revealing")
                result = RoundState.Value9;
            else
            if (dealing == "Finished")
                result = RoundState.Value10;
        }
        else
        if (betting == "Cancelled")
        {
            result = RoundState.Value7;
        }
        else
        {
            result = RoundState.Value3;
        }

        return result;
    }

    /// <summary>
    /// The two out lists are allocated before the try, so callers always get two non-null lists,
    /// even when parsing fails and 0 is returned.
    /// </summary>
    uint ParseGameData(JsonElement currentGame, out List<uint>[] handCards)
    {
        uint result = 0;

        handCards = new List<uint>[2];
        for (int b = 0; b < handCards.Length; b++)
            handCards[b] = new List<uint>();

        try
        {
            var gameData = currentGame.GetProperty("gameData");
            string[] handKeys = new string[] { "playerHand", "bankerHand" };

            for (int b = 0; b < handKeys.Length; b++)
            {
                var hand = gameData.GetProperty(handKeys[b]);
                var cards = hand.GetProperty("cards");

                foreach (var card in cards.EnumerateArray())
                    handCards[b].Add(card.GetUInt32());
            }

            result = ParseGameDataResult(gameData);
        }
        catch (Exception)
        {
            return 0;
        }

        return result;
    }

    /// <summary>
    /// Returns 80, 66 or 84 for the winner, or 0 when winner is unknown. Bit 0x10000 is added for a
    /// player pair and bit 0x20000 for a banker pair, both when both are true, so Banker with a
    /// banker pair is 66 | 0x20000 = 131138.
    /// </summary>
    uint ParseGameDataResult(JsonElement gameData)
    {
        uint result = 0;

        try
        {
            var resultObj = gameData.GetProperty("result");

            var winner = resultObj.GetProperty("winner").GetString();

            switch (winner)
            {
                case "Player": result = 80; break; //P
                case "Banker": result = 66; break; //B
                case "Tie": result = 84; break; //T
            }

            if (resultObj.GetProperty("playerPair").GetBoolean())
                result |= Session.PlayerPairBit;
            if (resultObj.GetProperty("bankerPair").GetBoolean())
                result |= Session.BankerPairBit;
        }
        catch (Exception)
        {
        }

        return result;
    }

    /// <summary>
    /// Like ParseGameDataResult, except that a winner other than Banker or Player, including null,
    /// counts as 84. A missing result or pair key leaves whatever was set before the exception.
    /// </summary>
    uint ParseResolvedResult(JsonElement args)
    {
        uint result = 0;

        try
        {
            var resultObj = args.GetProperty("result");

            var winner = resultObj.GetProperty("winner").GetString();
            if (winner == "Banker")
                result = 66; //B
            else if (winner == "Player")
                result = 80; //P
            else
                result = 84; //T

            if (resultObj.GetProperty("playerPair").GetBoolean())
                result |= Session.PlayerPairBit;
            if (resultObj.GetProperty("bankerPair").GetBoolean())
                result |= Session.BankerPairBit;
        }
        catch (Exception)
        {
        }

        return result;
    }

    /// <summary>
    /// Encodes a two-character card such as "QH" as suit*13 + rank. Suits are S=0, H=1, C=2, D=3
    /// and ranks run from A=1 to K=13, so "QH" gives 1*13+12 = 25. Valid cards fall in 1 to 52
    /// ("AS" gives 1, "KD" gives 52), and anything malformed gives 0.
    /// </summary>
    uint ParseCard(string card)
    {
        if (card.Length != 2)
            return 0;

        int suit = -1;
        switch (card[1])
        {
            case 'S': suit = 0; break;
            case 'H': suit = 1; break;
            case 'C': suit = 2; break;
            case 'D': suit = 3; break;

            default: return 0;
        }

        uint rank = 0;
        if (card[0] >= '2' && card[0] <= '9')
        {
            rank = (uint)(card[0] - '0');
        }
        else
        {
            switch (card[0])
            {
                case 'A': rank = 1; break;
                case 'T': rank = 10; break;
                case 'J': rank = 11; break;
                case 'Q': rank = 12; break;
                case 'K': rank = 13; break;

                default: return 0;
            }
        }

        return (uint)(suit * 13 + rank);
    }

    /// <summary>
    /// Unknown game types map to Value0, which ParseLobbyConfigs rejects.
    /// </summary>
    static GameType ToGameType(string gameType)
    {
        switch (gameType)
        {
            case "baccarat":
                return GameType.Value1;
            case "sigbo":
                return GameType.Value2;
            case "dragontiger":
                return GameType.Value3;

            default:
                return GameType.Value0;
        }
    }

    /// <summary>
    /// An empty status and "Opened" both give Value1; any unrecognised status gives Value3.
    /// </summary>
    static TableStatus ToTableStatus(string state)
    {
        if (state == string.Empty)
            return TableStatus.Value1;

        switch (state)
        {
            case "Opened":
                return TableStatus.Value1;
            case "Closed":
                return TableStatus.Value2;

            default:
                return TableStatus.Value3;
        }
    }

    /// <summary>
    /// Chip denominations offered for this table, in ascending order. PlaceBetAsync matches them
    /// against each chip's data-value.
    /// </summary>
    readonly List<uint> chipValues = new List<uint>() {
        1000, 2000, 5000, 25000, 100000, 500000
    };

    /// <summary>
    /// Returns the field itself rather than a copy, so changes made by a caller affect every later
    /// call.
    /// </summary>
    protected override List<uint> GetChipValues => chipValues;
}
