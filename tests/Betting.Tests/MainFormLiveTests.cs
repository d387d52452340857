/*
 * The main window behind the login on the CasinoSite stand-in: given the site
 * address it opens the browser, picks up the popup's reader, lists its tables, enters one, bets
 * there for real and follows the round; a side bet's profit moves as the page's balance does, and
 * back in the lobby the list follows its tables again.
 */
using System.Reflection;
using GarriTro;
using GarriTro.Forms;
using Microsoft.Playwright;

namespace Betting.Tests;

[Collection("Program state")]
public class MainFormLiveTests : IClassFixture<CasinoSiteFixture>
{
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
    readonly CasinoSiteFixture site;

    public MainFormLiveTests(CasinoSiteFixture site) => this.site = site;

    static T Field<T>(object owner, string name) => (T)typeof(MainForm).GetField(name, Private)!.GetValue(owner);

    static void Click(MainForm form, string handler) => typeof(MainForm).GetMethod(handler, Private)!.Invoke(form, new object?[] { form, EventArgs.Empty });

    /// <summary>
    /// Opens the site in the window, clicks the provider's link and waits for its two tables to be
    /// listed with their history, then runs body with the window, the popup and the list's rows.
    /// </summary>
    void Live(string link, string[] titles, Func<MainForm, IPage, Func<ListViewItem[]>, Task> body)
    {
        UiThread.Run(async () =>
        {
            var form = new MainForm();
            try
            {
                // Handles as when shown: reader events come through BeginInvoke, the list keeps a selection.
                _ = form.Handle;
                _ = Field<ListView>(form, "TableListView").Handle;
                Field<ComboBox>(form, "SiteComboBox").Text = site.Url;
                Click(form, "OpenButton_Click");
                Func<IPage?> sitePage = () => Field<IBrowser?>(form, "browser")?.Contexts.FirstOrDefault()?.Pages.FirstOrDefault();
                Assert.True(await UiThread.Until(() => sitePage()?.Url == site.Url, TimeSpan.FromSeconds(45)), "site page opened");
                await sitePage()!.ClickAsync(link);
                Assert.True(await UiThread.Until(() => Field<BetModes?>(form, "reader") != null, Wait), "reader picked");

                var list = Field<ListView>(form, "TableListView");
                Func<ListViewItem[]> items = () => list.Items.Cast<ListViewItem>().ToArray();
                Assert.True(await UiThread.Until(() => items().Length == 2 && items().All(i => i.SubItems[1].Text != ""), Wait), "tables listed");
                Assert.Equal(titles, items().Select(i => i.Text));
                await body(form, Field<IPage>(form, "page"), items);
            }
            finally
            {
                var browser = Field<IBrowser?>(form, "browser");
                if (browser != null)
                    await browser.CloseAsync();
                Field<IPlaywright?>(form, "playwright")?.Dispose();
                form.Dispose();
            }
        }, TimeSpan.FromSeconds(150));
    }

    static async Task Enter(MainForm form, Func<ListViewItem[]> items, string table)
    {
        items().Single(i => ((TimedRecord)i.Tag).Key == table).Selected = true;
        Click(form, "TableListView_DoubleClick");
        Assert.True(await UiThread.Until(() => Field<Session>(form, "session").TableId == table, Wait), "table entered");
    }

    [Fact]
    public void OpensTheSiteListsThePopupsTablesEntersOneAndBetsThere()
    {
        var config = MainFormTests.LoadSettings();
        config.RuleType = RuleType.Pattern;
        config.PatternRule.SetElements("B-P\nP-P", out _); // always Player
        config.MoneyType = MoneyType.Martine;
        config.IsReal = true;
        MainFormTests.Money(config, 7000); // two chips: 5000 and 2000

        Live("#evolution", new[] { "스피드 바카라 A", "스피드 바카라 B" }, async (form, popup, items) =>
        {
            Click(form, "LobbyButton_Click");
            await popup.FrameLocator("iframe").Locator("#tiles").WaitForAsync(new() { Timeout = 10_000 });
            await Enter(form, items, "SpeedBacc0000002");

            form.StartButton_Click(form, EventArgs.Empty);
            var bets = Field<BetSession>(form, "betSession");
            Assert.True(await UiThread.Until(() => bets.Payout.State == BetState.Value3 && bets.Payout.Stake == 7000, Wait), "bet accepted at the stake");
            Assert.Equal(80, bets.Payout.Target);
            Assert.True(await UiThread.Until(() => bets.TotalRounds == 1, Wait), "round settled");
            Assert.Contains(Field<long>(form, "profit"), new[] { 7000L, 0L, -7000L });
        });
    }

    [Fact]
    public void ASideBetOnThreeSpotsMovesProfitAsTheBalanceAndTheListFollowsAfterTheLobby()
    {
        var config = MainFormTests.LoadSettings();
        config.RuleType = RuleType.TiePairCombination;
        config.TiePairRule.TieEnable = config.TiePairRule.PlayerPairEnable = config.TiePairRule.BankerPairEnable = true;
        config.MoneyType = MoneyType.Martine;
        config.IsReal = true;
        MainFormTests.Money(config, 1000);

        Live("#pragmatic", new[] { "스피드 바카라 1", "스피드 바카라 2" }, async (form, popup, items) =>
        {
            await Enter(form, items, "sb1001");
            // Started as betting opens, so all three spots go in before it closes.
            var session = Field<Session>(form, "session");
            Assert.True(await UiThread.Until(() => session.phase != RoundState.Value5, Wait), "betting closed");
            Assert.True(await UiThread.Until(() => Field<ulong>(form, "balance") > 0 && session.phase == RoundState.Value5, Wait), "balance and betting open");
            ulong before = Field<ulong>(form, "balance");
            form.StartButton_Click(form, EventArgs.Empty);
            var bets = Field<BetSession>(form, "betSession");
            Assert.True(await UiThread.Until(() => bets.TotalRounds == 1, Wait), "round settled");
            form.StopButton_Click(form, EventArgs.Empty);
            Assert.Equal((1000ul, 3000ul), (bets.Payout.Stake, bets.Payout.GetAmountAtRisk()));
            long profit = Field<long>(form, "profit");
            Assert.True(await UiThread.Until(() => (long)Field<ulong>(form, "balance") - (long)before == profit, Wait), $"balance moved by the profit {profit}");

            // Two more rounds at the table, then back in the lobby the table's row has them at once.
            int seen = session.Content.Length;
            Assert.True(await UiThread.Until(() => session.Content.Length >= seen + 2, Wait), "two more rounds");
            seen = session.Content.Length;
            Click(form, "LobbyButton_Click");
            Func<string> row = () => items().SingleOrDefault(i => ((TimedRecord)i.Tag).Key == "sb1001")?.SubItems[1].Text ?? "";
            Assert.True(await UiThread.Until(() => row().Length >= seen, TimeSpan.FromSeconds(6)), $"row {row()} against {session.Content}");
            Assert.Equal(2, items().Length);
        });
    }
}
