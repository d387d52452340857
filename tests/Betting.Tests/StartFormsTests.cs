/*
 * Start-up forms: the update check and login against the refusing stand-in server, and the
 * fireworks and notice windows opening with the images and page copied beside the program.
 */
using System.Drawing;
using System.Reflection;
using System.Text.Json;
using GarriTro.Forms;
using Microsoft.Web.WebView2.WinForms;

namespace Betting.Tests;

[Collection("Program state")]
public class StartFormsTests
{
    static readonly TimeSpan Limit = TimeSpan.FromSeconds(20);
    const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

    [Fact]
    public async Task UpdateCheckPassesOnTheRefusingServerAndClearsBackups()
    {
        string old = Environment.CurrentDirectory, folder = Path.GetTempPath() + Path.GetRandomFileName();
        string backup = Path.Combine(Directory.CreateDirectory(Path.Combine(folder, "sub")).FullName, "a.bak");
        File.WriteAllText(backup, "");
        try
        {
            Environment.CurrentDirectory = folder;
            Assert.True(await UpdaterForm.CheckUpdate());
            Assert.False(File.Exists(backup));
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
        var (result, messages, idFocused) = (DialogResult.None, new List<string>(), false);
        UiThread.Run(() =>
        {
            using var login = new LoginForm();
            // Mono's MessageBox is a form, with its text in msgbox_text.
            using var closer = new System.Windows.Forms.Timer { Interval = 50, Enabled = true };
            closer.Tick += (s, e) =>
            {
                foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    messages.Add((string)box.GetType().GetField("msgbox_text", Private)!.GetValue(box));
                    box.Close();
                }
            };
            Control button = login.Controls["LoginButton"], idBox = login.Controls["IdTextBox"];
            idBox.Text = id;
            login.Controls["PasswordTextBox"].Text = password;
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
            fire.Start(null!, 2);
            Assert.True(fire.Visible);
            Assert.True(await UiThread.Until(() => !fire.Visible && !bursts.Enabled, Limit));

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
            notice.Initialize();
            Assert.True(await UiThread.Until(() => web.Source != null, Limit));
            Assert.EndsWith(Path.Combine("Res", "message.html"), web.Source!.LocalPath);
            Assert.Contains("id=\"container\"", File.ReadAllText(web.Source.LocalPath));

            const string html = "<b title=\"a\">x\n</b>", target = "document.body.querySelector(\"#container\").innerHTML=";
            await notice.ShowMessage(html, null);
            Assert.True(notice.Visible);
            string script = web.ExecutedScripts.Last();
            Assert.StartsWith(target, script);
            Assert.Equal(html, JsonSerializer.Deserialize<string>(script.Substring(target.Length)));
            notice.Close();
        }, Limit);
    }
}
