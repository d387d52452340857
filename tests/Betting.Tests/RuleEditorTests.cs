/*
 * Rule editors: PatternControl and ImpulseControl taking good input and refusing bad, a
 * probability panel's win flash ending with the panel, and a pattern file saved into the Rule
 * folder beside the program, listed and loaded back.
 */
using GarriTro.Config.Rule;
using Rounds;

namespace Betting.Tests;

/// <summary>
/// xUnit makes a new instance for each test and calls Dispose after it, so the folder check runs
/// around every test.
/// </summary>
public class RuleEditorTests : IDisposable
{
    static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);

    // Beside the program, as Environment.ProcessPath gives it.
    static readonly string RuleFolder = Path.Combine(Path.GetDirectoryName(Environment.ProcessPath)!, "Rule");

    // Every PatternControl creates the folder; it is removed again if these tests made it.
    readonly bool existed = Directory.Exists(RuleFolder);

    public void Dispose()
    {
        // The folder is deleted only if it did not exist before and is empty again. A folder that
        // was already there, or that still holds files, is left in place.
        if (!existed && Directory.Exists(RuleFolder) && !Directory.EnumerateFileSystemEntries(RuleFolder).Any())
            Directory.Delete(RuleFolder);
    }

    [Fact]
    public void EditorsApplyGoodInputAndRefuseBadInput()
    {
        UiThread.Run(async () =>
        {
            using var pattern = new PatternControl();
            pattern.Rule = new PatternRule { Elements = { new PatternElement { Pattern = "PB", Target = 'P' } } };
            var chart = (TextBox)pattern.Controls["PatternTextBox"];
            Assert.Equal("PB-P", chart.Text);
            // The blank line is skipped and the spaces around the dash are dropped, which gives
            // two elements.
            chart.Text = "PB-P\r\n\r\nBBB - B";
            Assert.True(pattern.ApplySettings(true));
            Assert.Equal(new[] { "PB-P", "BBB-B" }, pattern.Rule!.Elements.Select(e => $"{e.Pattern}-{e.Target}"));
            chart.Text = "PB-P\r\nPX-B";
            // The line with X is refused, so nothing is applied and the failing line is selected
            // in the box.
            Assert.False(pattern.ApplySettings(false));
            Assert.Equal("PX-B", chart.SelectedText);

            using var impulse = new ImpulseControl();
            impulse.Rule = new ImpulseRule { Pattern = "P3B", BaseIndex = 1, IsStepMode = true };
            Control text = impulse.Controls["PatternTextBox"], baseText = impulse.Controls["BaseTextBox"];
            // A BaseIndex of 1 is shown as 2.
            Assert.Equal("2", baseText.Text);
            bool Apply(string pattern, string baseIndex)
            {
                (text.Text, baseText.Text) = (pattern, baseIndex);
                return impulse.ApplySettings(true);
            }
            Assert.True(Apply("PP2B", "0"));
            Assert.Equal(("PP2B", 0, true), (impulse.Rule!.Pattern, impulse.Rule.BaseIndex, impulse.Rule.IsStepMode));
            // Neither refused input changes the rule, so BaseIndex keeps the 0 from the last good
            // apply.
            Assert.False(Apply("P3Q", "4"));
            Assert.False(Apply("B", "x"));
            Assert.Equal(0, impulse.Rule.BaseIndex);
            await Task.CompletedTask;
        }, Limit);
    }

    [Fact]
    public void AProbabilityPanelsWinFlashEndsWithThePanel()
    {
        UiThread.Run(async () =>
        {
            // The editor has no using of its own; disposing the host disposes it as a child
            // control.
            var editor = new SheetProbabilityEditor();
            var host = new Form { Controls = { editor } };
            host.Show();
            var status = editor.Controls["panel1"].Controls["StatusLabel"];
            // A finished round with 87 and 5000 starts the flash, and the status label turns
            // orange.
            editor.HandleRoundEvent(new SheetProbabilityEvaluator(), RoundStage.Finished, 87, 5000L);
            Assert.True(await UiThread.Until(() => status.ForeColor == Color.Orange, Limit));
            host.Dispose();
            // If the flash kept running after the panel was gone, the colour would switch back
            // within 1.5 seconds. A false from Until shows that it stayed orange.
            Assert.False(await UiThread.Until(() => status.ForeColor != Color.Orange, TimeSpan.FromSeconds(1.5)));
        }, Limit);
    }

    [Fact]
    public void PatternFileIsSavedBesideTheProgramListedAndLoaded()
    {
        string name = "test-" + Guid.NewGuid().ToString("N");
        string path = Path.Combine(RuleFolder, name + ".txt");
        try
        {
            UiThread.Run(async () =>
            {
                var editor = new PatternControl();
                using var host = new Form { Controls = { editor } };
                host.Show();
                editor.Controls["FileComboBox"].Text = name;
                editor.Controls["PatternTextBox"].Text = "PB-P\r\nBB-B";
                ((Button)editor.Controls["FileSaveButton"]).PerformClick();
                // The save is polled until the file exists with exactly the two lines, each
                // without blank lines or extra spaces.
                Assert.True(await UiThread.Until(() => File.Exists(path) && File.ReadAllLines(path).SequenceEqual(new[] { "PB-P", "BB-B" }), Limit));
                // After the save, the shared list of rule file names includes the new name.
                Assert.Contains(name, PatternControl.RuleFileNames!);

                // A control given only a FileName fills its text box from that file, which is also
                // polled.
                using var reader = new PatternControl { Rule = new PatternRule { FileName = name } };
                Assert.True(await UiThread.Until(() => reader.Controls["PatternTextBox"].Text == File.ReadAllText(path), Limit));
            }, Limit + Limit);
        }
        finally
        {
            // Removing the file leaves the folder empty, so Dispose can delete it if these tests
            // created it.
            File.Delete(path);
        }
    }
}
