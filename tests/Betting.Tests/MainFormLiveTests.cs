/*
 * The main window behind the login on the CasinoSite stand-in (issue 6): given the site address it
 * opens the browser, picks up the popup's reader, lists its tables, enters one, bets there for real
 * and follows the round.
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

    [Fact]
    public void OpensTheSiteListsThePopupsTablesEntersOneAndBetsThere()
    {
        var config = MainFormTests.LoadSettings();
        config.RuleType = RuleType.Pattern;
        config.PatternRule.SetElements("B-P\nP-P", out _); // always Player
        config.MoneyType = MoneyType.Martine;
        config.IsReal = true;
        var money = Ledger.Create("live")!;
        money.SetCell(0, 0, 7000); // two chips: 5000 and 2000
        Ledger.Save(money);
        config.MoneyFile = "live";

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
                await sitePage()!.ClickAsync("#evolution");
                Assert.True(await UiThread.Until(() => Field<BetModes?>(form, "reader") is TableScraper, Wait), "reader picked");
                var popup = Field<IPage>(form, "page");

                var list = Field<ListView>(form, "TableListView");
                Func<ListViewItem[]> items = () => list.Items.Cast<ListViewItem>().ToArray();
                Assert.True(await UiThread.Until(() => items().Length == 2 && items().All(i => i.SubItems[1].Text != ""), Wait), "tables listed");
                Assert.Equal(new[] { "스피드 바카라 A", "스피드 바카라 B" }, items().Select(i => i.Text));

                Click(form, "LobbyButton_Click");
                await popup.FrameLocator("iframe").Locator("#tiles").WaitForAsync(new() { Timeout = 10_000 });
                items().Single(i => ((TimedRecord)i.Tag).Key == "SpeedBacc0000002").Selected = true;
                Click(form, "TableListView_DoubleClick");
                Assert.True(await UiThread.Until(() => Field<Session>(form, "session").Source == "SpeedBacc0000002", Wait), "table entered");

                form.StartButton_Click(form, EventArgs.Empty);
                var bets = Field<BetSession>(form, "betSession");
                Assert.True(await UiThread.Until(() => bets.Payout.State == PayoutLevel.Value3 && bets.Payout.Stake == 7000, Wait), "bet accepted at the stake");
                Assert.Equal(80, bets.Payout.Mode);
                Assert.True(await UiThread.Until(() => bets.TotalRounds == 1, Wait), "round settled");
                Assert.Contains(Field<long>(form, "profit"), new[] { 7000L, 0L, -7000L });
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
}
