/*
 * Collects an ID and password and signs in through AppClient; on success it writes the entered
 * values to AppConfig and closes with DialogResult.OK. The constructor fills the fields from the
 * saved account. When the command line has -auto followed by two values, it fills them from there
 * instead and starts the login at once. A failed login shows a message box chosen by the numeric
 * error code.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using LuckyAuth;
using GarriTro.Config;
using MaterialSkin;
using MaterialSkin.Controls;
using System.Windows.Forms;
using F4U.Common;
using System.Reflection;

namespace GarriTro.Forms
{
    public class LoginForm : MaterialSkin.Controls.MaterialForm
    {
        private IContainer components;
        private MaterialButton LoginButton;
        private MaterialSwitch SaveAccountSwitch;
        private MaterialTextBox2 IdTextBox;
        private MaterialTextBox2 PasswordTextBox;
        private MaterialLabel materialLabel1;
        private MaterialLabel materialLabel2;

        public LoginForm()
        {
            InitializeComponent();
            MaterialSkin.MaterialSkinManager.Instance.AddFormToManage(this);
            SetTitle();
            // Runs after InitializeComponent so the controls exist.
            this.LoadAccount();
            if (TryGetAutoLoginArgs(out string id, out string pw))
            {
                IdTextBox.Text = id;
                PasswordTextBox.Text = pw;

                OnLoginButtonClick(this, new EventArgs());
            }
        }

        /// <summary>
        /// Replaces the designer title with the process name, " v" and the assembly file version.
        /// </summary>
        void SetTitle()
        {
            Text = Process.GetCurrentProcess().ProcessName;
            Text += " v";
            Text += AssemblyInfoEx.GetCurrentAssemblyFileVersion(typeof(LoginForm).Assembly);
        }


        /// <summary>
        /// The search starts at index 1 to skip the program path. For args {program, "-auto", "u",
        /// "p"}, the index is 1 and 1 + 2 &lt; 4, so id is "u" and password is "p". With fewer than
        /// two values after -auto, it returns false.
        /// </summary>
        static bool TryGetAutoLoginArgs(out string id, out string password)
        {
            id = password = "";

            string[] args = Environment.GetCommandLineArgs();
            int index = Array.FindIndex(args, 1, (string arg) => arg == "-auto");
            if (index < 0 || (index + 2) >= args.Length)
            {
                return false;
            }
            id = args[index + 1];
            password = args[index + 2];
            return true;
        }

        private void LoadAccount()
        {
            // Without a config or saved account, the fields stay empty and the save switch is on.
            AppAccount appAccount = AppConfig.Instance?.AppAccount;
            IdTextBox.Text = appAccount?.Id ?? "";
            PasswordTextBox.Text = appAccount?.Password ?? "";
            SaveAccountSwitch.Checked = appAccount?.InfoSave ?? true;
        }

        /// <summary>
        /// Focuses the first empty field and reports false; both fields must be non-empty.
        /// </summary>
        bool ValidateInput()
        {
            if (IdTextBox.Text == string.Empty)
            {
                IdTextBox.Focus();
                return false;
            }
            if (PasswordTextBox.Text == string.Empty)
            {
                PasswordTextBox.Focus();
                return false;
            }
            return true;
        }

        async void OnLoginButtonClick(object sender, EventArgs e)
        {
            if (!ValidateInput())
            {
                return;
            }
            // Disabled while the request is pending so a second click can't start another login;
            // it is re-enabled before the result is examined.
            LoginButton.Enabled = false;
            AppErrorCode result = await AppClient.Instance.LoginAsync(IdTextBox.Text, PasswordTextBox.Text, false);
            LoginButton.Enabled = true;
            if (result == AppErrorCode.Success)
            {
                AppAccount appAccount = AppConfig.Instance?.AppAccount;
                // ID and password are written whatever the switch shows; the switch state is
                // stored next to them as InfoSave.
                appAccount.Id = IdTextBox.Text;
                appAccount.Password = PasswordTextBox.Text;
                appAccount.InfoSave = SaveAccountSwitch.Checked;
                AppConfig.Instance?.Save();
                // Setting DialogResult closes the form when it was shown with ShowDialog.
                base.DialogResult = DialogResult.OK;
            }
            else 
            {
                string text = "";
                // Codes -1 and -2 mean the server can't be reached, 0 and 2 a wrong ID or
                // password, 3 an expired usage period, 4 a blocked account and 5 an account
                // already in use; any other code gets a generic error.
                switch ((int)result)
                {
                    case -1:
                    case -2:
                        text = "서버에 접속할수 없습니다.";
                        break;
                    case 0:
                    case 2:
                        text = "아이디 혹은 비밀번호를 확인해주세요.";
                        break;
                    case 3:
                        text = "사용기간이 만료되었습니다.";
                        break;
                    case 4:
                        text = "차단된 계정입니다.";
                        break;
                    case 5:
                        text = "이미 사용중인 계정입니다.";
                        break;
                    default:
                        text = "알수 없는 오류가 발생하였습니다.";
                        break;
                }
                MessageBox.Show(text);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter triggers LoginButton through AcceptButton; the title set here is replaced by
        /// SetTitle, which runs next in the constructor.
        /// </summary>
        void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LoginForm));
            LoginButton = new MaterialButton();
            SaveAccountSwitch = new MaterialSwitch();
            IdTextBox = new MaterialTextBox2();
            PasswordTextBox = new MaterialTextBox2();
            materialLabel1 = new MaterialLabel();
            materialLabel2 = new MaterialLabel();
            SuspendLayout();
            // 
            // LoginButton
            // 
            LoginButton.AutoSize = false;
            LoginButton.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            LoginButton.Density = MaterialButton.MaterialButtonDensity.Default;
            LoginButton.Depth = 0;
            LoginButton.HighEmphasis = true;
            LoginButton.Icon = null;
            LoginButton.Location = new Point(31, 312);
            LoginButton.Margin = new Padding(5);
            LoginButton.MouseState = MouseState.HOVER;
            LoginButton.Name = "LoginButton";
            LoginButton.NoAccentTextColor = Color.Empty;
            LoginButton.Size = new Size(283, 63);
            LoginButton.TabIndex = 3;
            LoginButton.Text = "Login";
            LoginButton.Type = MaterialButton.MaterialButtonType.Contained;
            LoginButton.UseAccentColor = true;
            LoginButton.UseVisualStyleBackColor = true;
            LoginButton.Click += OnLoginButtonClick;
            // 
            // SaveAccountSwitch
            // 
            SaveAccountSwitch.AutoSize = true;
            SaveAccountSwitch.Depth = 0;
            SaveAccountSwitch.Location = new Point(31, 245);
            SaveAccountSwitch.Margin = new Padding(0);
            SaveAccountSwitch.MouseLocation = new Point(-1, -1);
            SaveAccountSwitch.MouseState = MouseState.HOVER;
            SaveAccountSwitch.Name = "SaveAccountSwitch";
            SaveAccountSwitch.Ripple = true;
            SaveAccountSwitch.Size = new Size(110, 37);
            SaveAccountSwitch.TabIndex = 2;
            SaveAccountSwitch.Text = "계정 저장";
            SaveAccountSwitch.UseVisualStyleBackColor = true;
            // 
            // IdTextBox
            // 
            IdTextBox.AnimateReadOnly = false;
            IdTextBox.AutoCompleteMode = AutoCompleteMode.None;
            IdTextBox.AutoCompleteSource = AutoCompleteSource.None;
            IdTextBox.BackgroundImageLayout = ImageLayout.None;
            IdTextBox.CharacterCasing = CharacterCasing.Normal;
            IdTextBox.Depth = 0;
            IdTextBox.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            IdTextBox.HideSelection = true;
            IdTextBox.LeadingIcon = null;
            IdTextBox.Location = new Point(111, 101);
            IdTextBox.MaxLength = 32767;
            IdTextBox.MouseState = MouseState.OUT;
            IdTextBox.Name = "IdTextBox";
            IdTextBox.PasswordChar = '\0';
            IdTextBox.PrefixSuffixText = null;
            IdTextBox.ReadOnly = false;
            IdTextBox.RightToLeft = RightToLeft.No;
            IdTextBox.SelectedText = "";
            IdTextBox.SelectionLength = 0;
            IdTextBox.SelectionStart = 0;
            IdTextBox.ShortcutsEnabled = true;
            IdTextBox.Size = new Size(203, 36);
            IdTextBox.TabIndex = 0;
            IdTextBox.TabStop = false;
            IdTextBox.TextAlign = HorizontalAlignment.Left;
            IdTextBox.TrailingIcon = null;
            IdTextBox.UseSystemPasswordChar = false;
            IdTextBox.UseTallSize = false;
            // 
            // PasswordTextBox
            // 
            PasswordTextBox.AnimateReadOnly = false;
            PasswordTextBox.AutoCompleteMode = AutoCompleteMode.None;
            PasswordTextBox.AutoCompleteSource = AutoCompleteSource.None;
            PasswordTextBox.BackgroundImageLayout = ImageLayout.None;
            PasswordTextBox.CharacterCasing = CharacterCasing.Normal;
            PasswordTextBox.Depth = 0;
            PasswordTextBox.Font = new Font("Microsoft Sans Serif", 16F, FontStyle.Regular, GraphicsUnit.Pixel);
            PasswordTextBox.HideSelection = true;
            PasswordTextBox.LeadingIcon = null;
            PasswordTextBox.Location = new Point(111, 172);
            PasswordTextBox.MaxLength = 32767;
            PasswordTextBox.MouseState = MouseState.OUT;
            PasswordTextBox.Name = "PasswordTextBox";
            PasswordTextBox.PasswordChar = '●';
            PasswordTextBox.PrefixSuffixText = null;
            PasswordTextBox.ReadOnly = false;
            PasswordTextBox.RightToLeft = RightToLeft.No;
            PasswordTextBox.SelectedText = "";
            PasswordTextBox.SelectionLength = 0;
            PasswordTextBox.SelectionStart = 0;
            PasswordTextBox.ShortcutsEnabled = true;
            PasswordTextBox.Size = new Size(203, 36);
            PasswordTextBox.TabIndex = 1;
            PasswordTextBox.TabStop = false;
            PasswordTextBox.TextAlign = HorizontalAlignment.Left;
            PasswordTextBox.TrailingIcon = null;
            PasswordTextBox.UseSystemPasswordChar = true;
            PasswordTextBox.UseTallSize = false;
            // 
            // materialLabel1
            // 
            materialLabel1.AutoSize = true;
            materialLabel1.Depth = 0;
            materialLabel1.Font = new Font("Roboto", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            materialLabel1.Location = new Point(31, 116);
            materialLabel1.MouseState = MouseState.HOVER;
            materialLabel1.Name = "materialLabel1";
            materialLabel1.Size = new Size(37, 19);
            materialLabel1.TabIndex = 3;
            materialLabel1.Text = "아이디";
            // 
            // materialLabel2
            // 
            materialLabel2.AutoSize = true;
            materialLabel2.Depth = 0;
            materialLabel2.Font = new Font("Roboto", 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            materialLabel2.Location = new Point(31, 187);
            materialLabel2.MouseState = MouseState.HOVER;
            materialLabel2.Name = "materialLabel2";
            materialLabel2.Size = new Size(49, 19);
            materialLabel2.TabIndex = 3;
            materialLabel2.Text = "비밀번호";
            // 
            // LoginForm
            // 
            AcceptButton = LoginButton;
            AutoScaleDimensions = new SizeF(8F, 20F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(343, 407);
            Controls.Add(materialLabel2);
            Controls.Add(materialLabel1);
            Controls.Add(PasswordTextBox);
            Controls.Add(IdTextBox);
            Controls.Add(SaveAccountSwitch);
            Controls.Add(LoginButton);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "LoginForm";
            Sizable = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "GarriTro 로그인";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
