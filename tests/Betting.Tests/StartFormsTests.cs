/*
 * Start-up forms: the update check and login against the refusing stand-in server, a failed update
 * download putting the files back, and the fireworks and notice windows opening with the images
 * and page copied beside the program.
 */
using System.Drawing;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using GarriTro.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace Betting.Tests;

/// <summary>
/// Shares the collection with SettingsTests, so changing Environment.CurrentDirectory here cannot
/// disturb a parallel test.
/// </summary>
[Collection("Program state")]
public class StartFormsTests
{
    static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);
    /// <summary>
    /// Flags for reading private members through reflection, such as _files, frames, burstTimer and
    /// msgbox_text.
    /// </summary>
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    [Fact]
    public async Task UpdateCheckPassesOnTheRefusingServerAndClearsBackups()
    {
        // The old directory is kept so the finally block can restore it; the .bak file sits in a
        // subfolder to show that the cleanup looks below the top folder.
        string old = Environment.CurrentDirectory, folder = Path.GetTempPath() + Path.GetRandomFileName();
        string backup = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName, "a.bak");
        File.WriteAllText(backup, "");
        // Binding to port 0 takes a free loopback port, and stopping the listener at once leaves
        // nothing on it, so a download from that port fails quickly.
        var closed = new TcpListener(IPAddress.Loopback, 0);
        closed.Start();
        int port = ((IPEndPoint)closed.LocalEndpoint).Port;
        closed.Stop();
        try
        {
            // CheckUpdate works in the current directory, so the temp folder must be current
            // before it runs.
            Environment.CurrentDirectory = folder;
            Assert.True(await UpdaterForm.CheckUpdate());
            Assert.False(File.Exists(backup));

            // A download that fails leaves the update undone with the file as it was.
            File.WriteAllText("a.txt", "old");
            var result = DialogResult.None;
            UiThread.Run(() =>
            {
                using var form = new UpdaterForm();
                // Its closing prompt, whether to stop the update, is answered OK.
                using var answer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
                // Every 50 ms, any open message box gets OK, which answers the prompt that appears
                // when the failed update closes.
                answer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                        box.DialogResult = DialogResult.OK;
                };
                // Replaces the private download list with one file whose URL points at the closed
                // port, so the update must fail.
                typeof(UpdaterForm).GetField("_files", Private)!.SetValue(form, new Dictionary<string, string> { ["a.txt"] = $"http://127.0.0.1:{port}/a.txt" });
                result = form.ShowDialog();
                return Task.CompletedTask;
            }, Limit);
            // Cancel, the old text and no leftover a.txt.bak together show that the backup was put
            // back and then removed.
            Assert.Equal(DialogResult.Cancel, result);
            Assert.Equal("old", File.ReadAllText("a.txt"));
            Assert.False(File.Exists("a.txt.bak"));
        }
        finally
        {
            Environment.CurrentDirectory = old;
            Directory.Delete(folder, true);
        }
    }

    // Submits the login dialog: its result, its message boxes' texts, whether the id box has focus.
    static (DialogResult, List<string>, bool) Login(string id, string password)
    {
        // These locals are captured by the UI lambdas and read only after UiThread.Run returns.
        var (result, messages, idFocused) = (DialogResult.None, new List<string>(), false);
        UiThread.Run(() =>
        {
            using var login = new LoginForm();
            // Mono's MessageBox is a form, with its text in msgbox_text.
            using var closer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
            closer.Tick += (s, e) =>
            {
                // Each message box's text is recorded before it is closed, so the caller can
                // compare the exact messages.
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", Private)!.GetValue(box));
                    box.Close();
                }
            };
            // The controls are looked up by name among the form's direct children.
            Control button = login.Controls["LoginButton"], idBox = login.Controls["IdTextBox"];
            idBox.Text = id;
            login.Controls["PasswordTextBox"].Text = password;
            // The click waits for Shown so that the dialog's loop is running; the button being
            // enabled again marks the attempt as over, and a form still without a result is closed
            // so ShowDialog returns.
            login.Shown += async (s, e) =>
            {
                ((Button)button).PerformClick();
                await UiThread.Until(() => button.Enabled, Limit);
                idFocused = idBox.Focused;
                if (login.DialogResult == DialogResult.None) login.Close();
            };
            result = login.ShowDialog();
            return Task.CompletedTask;
        }, Limit);
        return (result, messages, idFocused);
    }

    [Fact]
    public void LoginIsRefusedByTheStandInAndAnEmptyIdSendsNothing()
    {
        var (result, messages, _) = Login("user", "secret");
        Assert.NotEqual(DialogResult.OK, result);
        Assert.Equal(new[] { "서버에 접속할수 없습니다." }, messages);

        (result, messages, bool idFocused) = Login("", "secret");
        Assert.NotEqual(DialogResult.OK, result);
        Assert.Empty(messages);
        Assert.True(idFocused);
    }

    [Fact]
    public void FireworksShowTheirFramesAndHideAfterTheBursts()
    {
        UiThread.Run(async () =>
        {
            var fire = FireCrackForm.Instance;
            object Field(string name) => typeof(FireCrackForm).GetField(name, Private)!.GetValue(fire);
            Assert.NotEmpty((List<Image>)Field("frames"));
            var bursts = (System.Windows.Forms.Timer)Field("burstTimer");
            // Two bursts are asked for; the form must show at once, then hide itself and stop its
            // burst timer within the doubled limit.
            fire.Start(null!, 2);
            Assert.True(fire.Visible);
            Assert.True(await UiThread.Until(() => !fire.Visible && !bursts.Enabled, Limit));

            // Stop ends a run at once, leaving the form hidden and the timer off.
            fire.Start(null!);
            fire.Stop();
            Assert.False(fire.Visible || bursts.Enabled);
        }, Limit + Limit);
    }

    [Fact]
    public void NoticeWindowLoadsItsPageAndWritesTheHtmlIntoIt()
    {
        UiThread.Run(async () =>
        {
            var notice = MessageForm.Instance;
            var web = notice.Controls.OfType<WebView2>().Single();
            bool loaded = false;
            web.NavigationCompleted += (s, e) => loaded = e.IsSuccess;
            // Initialize navigates the view to Res/message.html; loaded turns true only on a
            // successful navigation.
            notice.Initialize();
            Assert.True(await UiThread.Until(() => loaded, Limit));
            Assert.EndsWith(Path.Combine("Res", "message.html"), web.Source!.LocalPath);
            Assert.Contains("id=\"container\"", File.ReadAllText(web.Source.LocalPath));

            // The quotes and newline force escaping; deserializing the script's argument as JSON
            // must give back the exact HTML.
            const string html = "<b title=\"a\">x\n</b>", target = "document.body.querySelector(\"#container\").innerHTML=";
            await notice.ShowMessage(html, null);
            Assert.True(notice.Visible);
            string script = web.ExecutedScripts.Last();
            Assert.StartsWith(target, script);
            Assert.Equal(html, JsonSerializer.Deserialize<string>(script.Substring(target.Length)));
            // Closing hides the window without disposing it, so the single Instance can be shown
            // again.
            notice.Close();
            Assert.False(notice.Visible || notice.IsDisposed);
            // An application exit is let through.
            var exit = new FormClosingEventArgs(CloseReason.ApplicationExitCall, false);
            // The private closing handler is called directly with an application-exit reason,
            // which must leave Cancel false.
            typeof(MessageForm).GetMethod("MessageForm_FormClosing", Private)!.Invoke(notice, new object[] { notice, exit });
            Assert.False(exit.Cancel);
        }, Limit);
    }
}
