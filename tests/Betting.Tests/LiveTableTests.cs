/*
 * Reading and betting on each provider's live page, in headless Chromium against the
 * CasinoSite stand-in: the popup opened from the site page gets its reader the way MainForm picks
 * it; its tables reach the RecordTable, two dealt rounds reach the Session with result and history,
 * and a stake laid with PlaceStakeAsync while betting is open is accepted and taken off the balance.
 */
using Microsoft.Playwright;

namespace Betting.Tests;

public class LiveTableTests : IClassFixture<CasinoSiteFixture>
{
    readonly CasinoSiteFixture site;

    public LiveTableTests(CasinoSiteFixture site) => this.site = site;

    // On the thread pool: the waits keep their time while xunit's workers are held by blocking tests.
    [Fact]
    public Task EvolutionPopupIsReadAndTakesAStake() => Task.Run(() =>
        PlayAsync("#evolution", enter: false, "SpeedBacc0000001",
            ("SpeedBacc0000001", "스피드 바카라 A"), ("SpeedBacc0000002", "스피드 바카라 B")));

    [Fact]
    public Task PragmaticPopupIsReadAndTakesAStake() => Task.Run(() =>
        PlayAsync("#pragmatic", enter: true, "sb1001",
            ("sb1001", "스피드 바카라 1"), ("sb1002", "스피드 바카라 2")));

    // Layouts the site does not serve: the second provider's title only inside the frame, and the
    // first provider's game as the top page, where its locators are built on the page itself.
    [Fact]
    public Task OtherLayoutsAreToldAndTheirTablesClicked() => Task.Run(async () =>
    {
        using var playwright = await Playwright.CreateAsync();
        await using var browser = await playwright.Chromium.LaunchAsync(new() { Channel = "chrome", Headless = true });
        var page = await browser.NewPageAsync();
        await page.SetContentAsync("""<title>카지노</title><iframe srcdoc="<title>Pragmatic Play | Lobby</title>"></iframe>""");
        Assert.Equal(SiteType.Value2, await BaccaratScraper.DetectLayoutAsync(page));

        await page.GotoAsync(site.Url + "evo/game?table=SpeedBacc0000001");
        var reader = new TableScraper();
        Assert.True(reader.AttachPage(page, SiteType.Value1));
        Assert.True(await reader.OpenBaccaratAsync(page), "OpenBaccaratAsync");
        await page.Locator("#tiles > div").First.WaitForAsync();
        Assert.True(await reader.ClickTableAsync(page, "SpeedBacc0000002", "", GameType.Value1), "ClickTableAsync");
        await Assertions.Expect(page.Locator("#table")).ToHaveTextAsync("SpeedBacc0000002");
    });

    async Task PlayAsync(string link, bool enter, string table, params (string Id, string Title)[] listed)
    {
        const ulong stake = 7000; // two chip kinds, one clicked twice on the second provider
        using var playwright = await Playwright.CreateAsync();
        await using var browser = await playwright.Chromium.LaunchAsync(new() { Channel = "chrome", Headless = true });
        var page = await browser.NewPageAsync();
        await page.GotoAsync(site.Url);
        var popup = await page.RunAndWaitForPopupAsync(() => page.ClickAsync(link));
        var (reader, session, tables) = await Live.AttachAsync(popup);

        var gate = new object();
        var balances = new List<ulong>();
        var rounds = new List<(string Content, int Result, RoundState Phase, bool Cards)>();
        var open = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        var accepted = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
        reader.Subscribe((object s, ulong amount) => { lock (gate) balances.Add(amount); });
        // A betting window seen from its start (the table seen closed first), so the stake goes in before it shuts.
        bool closed = false;
        reader.Subscribe((object s, string t, RoundState state, string gameId, string gameNo, uint time) =>
        {
            if (t == table && state != RoundState.Value5)
                closed = true;
            else if (t == table && closed)
                open.TrySetResult(true);
        });
        reader.Subscribe((object s, string t, string gameId, uint error, ulong[] bets, ulong total) =>
        {
            if (error == 0 && total == stake && bets[0] == stake) // all on Player
                accepted.TrySetResult(true);
        });
        // Runs after the Session's own handler for the same history event.
        reader.Subscribe((object s, string t, string history) =>
        {
            lock (gate)
                rounds.Add((session.Content, session.Outcome, session.phase, session.Grid[0, 0] != 0 && session.Grid[1, 0] != 0));
        });

        // As MainForm.AttachPageAsync: the page loaded before its kind was told, so it loads again.
        await popup.ReloadAsync();
        // The first provider's lobby sends the histories before the statuses.
        await Live.Until(() => listed.All(x => tables.records.TryGetValue(x.Id, out var r) && r.History != "" && r.Status != TableStatus.Value0),
            20, "tables with history and status");
        foreach (var (id, title) in listed)
        {
            Assert.Equal(title, tables.records[id].Title);
            Assert.Matches("^[PBT]+$", tables.records[id].History);
            Assert.Equal(TableStatus.Value1, tables.records[id].Status);
        }

        if (enter)
            Assert.True(await reader.ClickTableAsync(popup, table, listed[0].Title, GameType.Value1), "ClickTableAsync");
        (closed, open) = (false, new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously));
        await Live.Within(open.Task, 20, "betting open at " + table);
        ulong before;
        int seen;
        lock (gate)
        {
            Assert.True(balances.Count > 0, "a balance before the bet");
            before = balances.Last();
            seen = rounds.Count;
        }
        Assert.True(await reader.PlaceStakeAsync(popup, 80, stake), "PlaceStakeAsync");
        await Live.Within(accepted.Task, 10, "accepted Player bet of the stake");
        await Live.Until(() => { lock (gate) return balances.Contains(before - stake); }, 10, "balance less the stake");

        Func<List<(string Content, int Result, RoundState Phase, bool Cards)>> results = () =>
        {
            lock (gate)
                return rounds.Skip(seen).Where(r => r.Phase == RoundState.Value11).ToList();
        };
        await Live.Until(() => results().Count >= 2, 30, "two round results");
        var (first, second) = (results()[0], results()[1]);
        Assert.Equal(table, session.TableId);
        Assert.Equal(first.Content.Length + 1, second.Content.Length);
        foreach (var round in new[] { first, second })
        {
            Assert.True(round.Cards, "the round's cards are in the Session");
            Assert.Equal((char)round.Result, round.Content.Last());
        }
    }
}
