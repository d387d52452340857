/*
 * The main window. On Load it runs the update check and then the login dialog, and closes unless
 * both pass; only then does it start the notice window.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace GarriTro.Forms;

public class MainForm : MaterialSkin.Controls.MaterialForm
{
    private IContainer? components;

    public MainForm()
    {
        InitializeComponent();
        MaterialSkin.MaterialSkinManager.Instance.AddFormToManage(this);
    }

    private async void MainForm_Load(object? sender, EventArgs e)
    {
        if (!await UpdaterForm.CheckUpdate())
        {
            Close();
            return;
        }

        using (var login = new LoginForm())
        {
            if (login.ShowDialog(this) != DialogResult.OK)
            {
                Close();
                return;
            }
        }

        MessageForm.Instance.Initialize();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        SuspendLayout();
        //
        // MainForm
        //
        AutoScaleDimensions = new SizeF(8F, 20F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(1000, 700);
        Name = "MainForm";
        StartPosition = FormStartPosition.CenterScreen;
        Text = "GarriTro";
        Load += MainForm_Load;
        ResumeLayout(false);
    }
}
