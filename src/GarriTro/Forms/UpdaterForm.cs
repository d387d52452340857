/*
 * Brings the installed files in line with the server's published set and restarts the program.
 * CheckUpdate asks the server for a version and a map of relative paths to MD5 hashes. It keeps
 * the paths inside the working directory whose local hash differs, and opens this form only when
 * some remain. Loading the form downloads each listed file, moving any existing copy aside as
 * .bak. A failure restores those copies and cancels, while success relaunches the executable and
 * ends the process.
 */
using F4U.Common;
using LuckyAuth;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace GarriTro.Forms
{
    public partial class UpdaterForm : MaterialSkin.Controls.MaterialForm
    {
        private Dictionary<string, string> _files;

        public UpdaterForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true when nothing is applied here: a failed or empty server reply, a newer local
        /// version, or no differing files. Otherwise the dialog decides, and it returns only on
        /// failure because success exits the process.
        /// </summary>
        public static async Task<bool> CheckUpdate()
        {
            // Leftover backups are removed first so the later move to a .bak name does not meet an
            // existing file.
            ClearBackupFiles();

            var (code, version, files) = await AppClient.Instance.GetVerionAsync();

            if (code != AppErrorCode.Success || string.IsNullOrEmpty(version))
                return true;

            if (version == null || files == null || files.Count <= 0)
                return true;

            var currentVersion = AssemblyInfoEx.GetCurrentAssemblyFileVersion(Assembly.GetExecutingAssembly());
            // Only a local version that orders after the server's skips the check; an equal
            // version still goes on to compare hashes.
            if (currentVersion != null && currentVersion.CompareTo(version) > 0)
                return true;

            // Each key is appended to this base, so version 1.2 and key data/a.dll give
            // .../garritro/1.2/data/a.dll.
            var storageUrl = $"{Betting.Program.GetDownloadUrl()}/garritro/{version}/";
            var files_diff = new Dictionary<string, string>();
            foreach (var kv in files)
            {
                if (!IsInsideBaseDirectory(kv.Key))
                    continue;

                var hash = GeneralHash.GetFileMd5(kv.Key);
                if (hash != kv.Value) // check difference
                {
                    files_diff.Add(kv.Key, $"{storageUrl}{kv.Key}");
                }
            }

            if (files_diff.Count <= 0)
                return true;

            var form = new UpdaterForm()
            {
                _files = files_diff
            };

            return form.ShowDialog() == DialogResult.OK;
        }

        private async Task UpdateFile()
        {
            if (_files == null)
                return;

            int cnt = 0;
            foreach (var kv in _files)
            {
                var dirPath = Path.GetDirectoryName(kv.Key);
                if (!string.IsNullOrEmpty(dirPath))
                    Directory.CreateDirectory(dirPath);

                this.TotalInfoLabel.Text = $"{cnt} / {_files.Count} files downloaded";

                if (File.Exists(kv.Key))
                    File.Move(kv.Key, kv.Key + ".bak");

                using (var downloader = new HttpFileDownloader(kv.Value, kv.Key))
                {
                    // The handler checks InvokeRequired and marshals onto the UI thread before
                    // touching controls.
                    downloader.ProgressChanged += (totalBytes, currentBytes, prog) =>
                    {
                        if (this.InvokeRequired)
                        {
                            this.Invoke(new Action(() => OnProgressChanged(kv.Key, totalBytes, currentBytes, prog)));
                            return;
                        }

                        OnProgressChanged(kv.Key, totalBytes, currentBytes, prog);
                    };
                    await downloader.Start();

                    // Multiplying before dividing keeps integer precision: with three files and a
                    // maximum of 100, the bar reads 33, 66, then 100.
                    int value = ((++cnt) * TotalProgressBar.Maximum / _files.Count);
                    this.TotalProgressBar.Value = value;
                }
            }
        }

        private int OnProgressChanged(string fileName, long? total, long current, double? progress)
        {
            // A missing total is shown as 1 and a missing progress as 0, truncated to int for the
            // bar.
            this.CurrentInfoLabel.Text = $"{fileName} - {current:n0} / {(total.HasValue ? total.Value : 1):n0} bytes";
            this.CurrentProgressBar.Value = (int)(progress.HasValue ? progress.Value : 0);
            return 0;
        }

        /// <summary>
        /// The trailing separator keeps a sibling such as C:\app2 from matching base C:\app. With
        /// base C:\app\, the key ..\x.dll resolves to C:\x.dll and is rejected; case is ignored.
        /// </summary>
        private static bool IsInsideBaseDirectory(string relativePath)
        {
            var baseDir = Path.GetFullPath(Environment.CurrentDirectory);
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar))
                baseDir += Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(baseDir, relativePath));
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }

        private static void ClearBackupFiles()
        {
            Array.ForEach(Directory.GetFiles(Environment.CurrentDirectory, "*.bak", SearchOption.AllDirectories), File.Delete);
        }

        private async void UpdaterForm_Load(object sender, EventArgs e)
        {
            try
            {
                await UpdateFile();
            }
            catch (Exception)
            {
                // A failed download puts back each file moved aside, and the update is not applied.
                foreach (var kv in _files)
                {
                    // The new or partial file is deleted first because File.Move fails when the
                    // destination exists.
                    if (File.Exists(kv.Key + ".bak"))
                    {
                        File.Delete(kv.Key);
                        File.Move(kv.Key + ".bak", kv.Key);
                    }
                }
                // Setting DialogResult closes the modal form, which raises FormClosing and its
                // prompt.
                DialogResult = DialogResult.Cancel;
                return;
            }
            UpdateApp();
        }

        private static void UpdateApp()
        {
            var psi = new ProcessStartInfo()
            {
                Arguments = $"/C ping 127.0.0.1 -n 2 && \"{Application.ExecutablePath}\"",
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                FileName = "cmd.exe"
            };
            Process.Start(psi);
            AppClient.Instance?.Logout();
            Environment.Exit(0);
        }

        private void UpdaterForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            var prompt_result = MessageBox.Show(this, "업데이트를 그만두시겠습니까?", "알림", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
            // The form stays open unless the user confirms with OK.
            e.Cancel = (prompt_result != DialogResult.OK);
        }
    }
}
