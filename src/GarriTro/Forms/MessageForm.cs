/*
 * Keeps one hidden, always-on-top notice window whose embedded WebView2 shows a local page and
 * receives HTML fragments. Initialize must be called once before notices can appear: it starts the
 * browser core, a successful start loads the page, and only the loaded page sets the ready flag.
 * ShowMessage centres the window on an optional parent, writes the HTML into the page's container
 * element and then shows the window. A user's close only hides it, so the single instance stays
 * reusable.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;

namespace GarriTro.Forms;

public class MessageForm : Form
{
    private static readonly MessageForm _instance = new();
    public static MessageForm Instance => _instance;

    /// <summary>
    /// Set only after the page has loaded; until then ShowMessage still moves the window but drops
    /// the message without showing it.
    /// </summary>
    private bool _initialized;
    private IContainer? components;
    private WebView2 WebviewControl = null!;

    private MessageForm()
    {
        Visible = false;
        InitializeComponent();
    }

    public void Initialize()
    {
        WebviewControl.EnsureCoreWebView2Async(null, null);
        WebviewControl.CoreWebView2InitializationCompleted += WebviewControl_CoreWebView2InitializationCompleted;
        WebviewControl.NavigationCompleted += (sender, e) => { _initialized = e.IsSuccess; };
    }

    public async Task ShowMessage(string html, Form? parent)
    {
        if (parent != null)
            Location = new Point(parent.Location.X + parent.Width / 2 - Width / 2, parent.Location.Y + parent.Height / 2 - Height / 2);

        if (!_initialized || WebviewControl.CoreWebView2 == null) return;

        // Serializing the HTML as JSON turns it into a quoted, escaped JavaScript string literal,
        // so quotes or line breaks in the markup don't end the script early.
        var script = "document.body.querySelector(\"#container\").innerHTML=" + JsonSerializer.Serialize(html);
        await WebviewControl.ExecuteScriptAsync(script);

        if (!Visible) Show();
    }

    private void WebviewControl_CoreWebView2InitializationCompleted(object? sender, CoreWebView2InitializationCompletedEventArgs e)
    {
        if (e.IsSuccess)
        {
            WebviewControl.Source = new Uri(Path.GetFullPath("Res/message.html"));
        }
    }

    /// <summary>
    /// Cancelling a user's close keeps the singleton form alive for later ShowMessage calls; an
    /// application exit or a system shutdown closes it.
    /// </summary>
    private void MessageForm_FormClosing(object? sender, FormClosingEventArgs e)
    {
        if (e.CloseReason != CloseReason.UserClosing) return;
        Visible = false;
        e.Cancel = true;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(MessageForm));
        WebviewControl = new WebView2();
        ((ISupportInitialize)WebviewControl).BeginInit();
        SuspendLayout();
        //
        // WebviewControl
        //
        WebviewControl.AllowExternalDrop = true;
        WebviewControl.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        WebviewControl.CreationProperties = null;
        WebviewControl.DefaultBackgroundColor = Color.White;
        WebviewControl.Location = new Point(10, 9);
        WebviewControl.Margin = new Padding(3, 2, 3, 2);
        WebviewControl.Name = "WebviewControl";
        WebviewControl.Size = new Size(549, 494);
        WebviewControl.TabIndex = 1;
        WebviewControl.ZoomFactor = 1d;
        //
        // MessageForm
        //
        AutoScaleDimensions = new SizeF(8f, 15f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(571, 512);
        Controls.Add(WebviewControl);
        Font = new Font("Gulim", 9f, FontStyle.Regular, GraphicsUnit.Point);
        FormBorderStyle = FormBorderStyle.FixedDialog;
        Icon = (Icon)resources.GetObject("$this.Icon");
        Margin = new Padding(3, 2, 3, 2);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "MessageForm";
        ShowInTaskbar = false;
        StartPosition = FormStartPosition.Manual;
        Text = "실시간 공지";
        TopMost = true;
        FormClosing += MessageForm_FormClosing;
        ((ISupportInitialize)WebviewControl).EndInit();
        ResumeLayout(false);
    }
}
