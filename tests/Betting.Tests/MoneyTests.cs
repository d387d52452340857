/*
 * Money files: a ledger created, filled, saved, listed and loaded from a Money folder, generated
 * amounts filling their column in the money window beside a longer column, and the
 * generator's table for its default choices and its refusal of a rate it cannot read and of steps
 * past the largest amount.
 */
using System.Reflection;
using GarriTro.Forms;

namespace Betting.Tests;

[Collection("Program state")]
public class MoneyTests
{
    // Runs body with the ledgers scanned from a new Money folder, then puts the shared folder and names back.
    static void InNewMoneyFolder(Action<string> body)
    {
        var names = Ledger.Names.ToList();
        string oldFolder = Ledger.FolderPath;
        string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Money");
        try
        {
            Ledger.ScanFolder(folder);
            body(folder);
        }
        finally
        {
            Ledger.FolderPath = oldFolder;
            Ledger.Names.Clear();
            Ledger.Names.AddRange(names);
            Directory.Delete(Path.GetDirectoryName(folder)!, true);
        }
    }

    [Fact]
    public void LedgerIsCreatedFilledSavedListedAndLoaded() => InNewMoneyFolder(folder =>
    {
        Assert.True(Directory.Exists(folder));
        Assert.Empty(Ledger.Names);

        var ledger = Ledger.Create("x")!;
        Assert.True(File.Exists(Path.Combine(folder, "x.mny")));
        ledger.SetCell(0, 0, 1000);
        ledger.SetCell(2, 1, 5000);
        Assert.Equal(3, ledger.RowCount);
        ledger.SetCell(2, 1, 0);
        Assert.Equal(2, ledger.RowCount);
        Ledger.Save(ledger);

        Ledger.ScanFolder(folder);
        Assert.Equal(new[] { "x" }, Ledger.Names);
        var loaded = Ledger.Load("x")!;
        Assert.Equal("x", loaded.Name);
        Assert.Equal(new[] { new ulong[] { 1000 }, new ulong[0] }, loaded.Cells!.Select(r => r.ToArray()));
    });

    [Fact]
    public void GeneratedAmountsFillTheirColumnBesideALongerOne() => InNewMoneyFolder(_ =>
    {
        Ledger.Create("x");
        UiThread.Run(async () =>
        {
            using var form = new MoneyForm();
            form.Show();
            ((ListView)form.Controls["FileListView"]).Items[0].Selected = true;
            var generated = typeof(MoneyForm).GetMethod("MoneyGeneratorForm_MoneyGenerated", BindingFlags.Instance | BindingFlags.NonPublic)!;
            generated.Invoke(form, new object[] { form, 0, new ulong[] { 1_000, 2_000, 4_000 } });
            generated.Invoke(form, new object[] { form, 1, new ulong[] { 5_000 } });
            var rows = ((ListView)form.Controls["MoneyListView"]).Items.Cast<ListViewItem>().Take(3);
            Assert.Equal(new[] { "5,000", "", "" }, rows.Select(r => r.SubItems[2].Text));
            await Task.CompletedTask;
        }, TimeSpan.FromSeconds(20));
    });

    [Fact]
    public void GeneratorGivesTheDefaultTableAndRefusesAnUnreadableFieldOrTooManySteps()
    {
        var tables = new List<(int Column, ulong[] Values)>();
        UiThread.Run(async () =>
        {
            using var form = new MoneyGeneratorForm();
            form.MoneyGenerated += (sender, column, values) => tables.Add((column, values));
            var click = typeof(MoneyGeneratorForm).GetMethod("GenerateButton_Click", BindingFlags.Instance | BindingFlags.NonPublic)!;
            var args = new object[] { form, EventArgs.Empty };
            click.Invoke(form, args);
            form.Controls.Find("MoneyRateComboBox", true).Single().Text = "abc";
            click.Invoke(form, args);
            // 100,000 doubled over 50 steps passes the largest amount a step can hold.
            form.Controls.Find("MoneyRateComboBox", true).Single().Text = "2";
            form.Controls.Find("StartMoneyComboBox", true).Single().Text = "100,000";
            ((ComboBox)form.Controls.Find("MaxStepComboBox", true).Single()).SelectedIndex = 49;
            click.Invoke(form, args);
            await Task.CompletedTask;
        }, TimeSpan.FromSeconds(20));

        var table = Assert.Single(tables);
        Assert.Equal(0, table.Column);
        Assert.Equal(new ulong[] { 1_000, 2_000, 4_000, 8_000, 16_000, 32_000, 64_000, 128_000, 256_000, 512_000 }, table.Values);
    }
}
