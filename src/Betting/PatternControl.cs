/*
 * Edits a pattern rule as text, one "pattern-target" line per element, and keeps named copies as
 * .txt files in a Rule folder. Setting Rule fills the box, and ApplySettings parses it back,
 * highlighting the failing line. Choosing a name loads that file's raw text. Save writes the
 * validated elements, and Delete removes the file and relists the folder. File errors are
 * swallowed.
 */
using GarriTro.Config.Rule;
using System.ComponentModel;

namespace Betting;

[ToolboxItem(true)]
internal class PatternControl : RuleEditorBase<PatternRule>
{
    const string FileExtension = "txt";

    IContainer components;
    TextBox ChartInputTextBox;
    ComboBox FileComboBox;
    Button FileDeleteButton;
    Button FileSaveButton;
    Button ResetButton;

    public PatternControl()
    {
        InitializeComponent();
        ReloadFileList();
    }

    public override PatternRule? Rule
    {
        get => base.Rule;
        set
        {
            base.Rule = value;

            // Each element becomes "Pattern-Target", joined with CRLF, the same line format
            // FileSaveButton_Click writes.
            if (currentRule!.Elements is not null)
                ChartInputTextBox.Text = string.Join("\r\n", currentRule.Elements.Select(t => $"{t.Pattern}-{t.Target}").ToArray());
            else
                ChartInputTextBox.Text = string.Empty;

            // If the name matches a listed item, this can raise SelectedIndexChanged, which
            // replaces the text just built with that file's contents.
            FileComboBox.SelectedItem = currentRule!.FileName;
        }
    }

    /// <summary>
    /// SetElements reports the failing line through index. A negative index selects all text
    /// instead. With ignoreError true, a failure changes neither selection nor focus. On success
    /// the typed name becomes the rule's FileName.
    /// </summary>
    public override bool ApplySettings(bool ignoreError)
    {
        if (currentRule!.SetElements(ChartInputTextBox.Text, out int index))
        {
            currentRule.FileName = FileComboBox.Text;
            return true;
        }
        else
        {
            if (!ignoreError)
            {
                if (index >= 0)
                {
                    int start = ChartInputTextBox.GetFirstCharIndexFromLine(index);
                    int length = ChartInputTextBox.Lines[index].Length;
                    ChartInputTextBox.Select(start, length);
                }
                else
                {
                    ChartInputTextBox.SelectAll();
                }

                ChartInputTextBox.Focus();
            }

            return false;
        }
    }

    /// <summary>
    /// Resolves to "Rule" under the executable's directory, or null if that directory is unknown or
    /// the lookup throws.
    /// </summary>
    static string? RuleFolder
    {
        get
        {
            try
            {
                string? folder = Path.GetDirectoryName(Environment.ProcessPath);
                if (folder is null)
                    return null;

                return Path.Combine(folder, "Rule");
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// Save needs a non-empty name and valid input.
    /// </summary>
    private async void FileSaveButton_Click(object sender, EventArgs e)
    {
        if (FileComboBox.Text == string.Empty)
        {
            FileComboBox.Focus();
            return;
        }

        if (ApplySettings(false))
        {
            if (currentRule!.Elements is null)
                return;

            string? path = GetFilePath(FileComboBox.Text);
            if (path is null)
                return;

            try
            {
                // The name is listed only when its file is new, so overwriting adds no duplicate.
                // It is added before writing, so it stays listed even if the write fails.
                if (!File.Exists(path))
                    FileComboBox.Items.Add(FileComboBox.Text);

                using StreamWriter writer = new(path);

                foreach (PatternElement element in currentRule.Elements)
                {
                    await writer.WriteLineAsync($"{element.Pattern}-{element.Target}");
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Never returns null. With no RuleFolder, the name "abc" gives the relative path "abc.txt".
    /// </summary>
    private static string? GetFilePath(string filename)
    {
        return Path.Combine(RuleFolder ?? string.Empty, filename + $".{FileExtension}");
    }

    /// <summary>
    /// Creates the Rule folder if missing so RuleFileNames can list it. Failures are ignored.
    /// </summary>
    static void EnsureRuleFolder()
    {
        try
        {
            string? folder = RuleFolder;
            if (folder != null)
                Directory.CreateDirectory(folder);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Rebuilds the list from disk inside BeginUpdate/EndUpdate. A null name list leaves it empty.
    /// </summary>
    void ReloadFileList()
    {
        EnsureRuleFolder();

        FileComboBox.BeginUpdate();

        FileComboBox.Items.Clear();
        var itemList = RuleFileNames;

        if (itemList is not null)
        {
            foreach (string item in itemList)
                FileComboBox.Items.Add(item);
        }

        FileComboBox.EndUpdate();
    }

    /// <summary>
    /// Loads the file text unvalidated. A missing or unreadable file clears the box.
    /// </summary>
    private async void FileComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (FileComboBox.Text == string.Empty)
            return;

        string? path = GetFilePath(FileComboBox.Text);

        if (path is not null && File.Exists(path))
        {
            try
            {
                ChartInputTextBox.Text = await File.ReadAllTextAsync(path);
            }
            catch
            {
                ChartInputTextBox.Text = "";
            }
        }
        else
        {
            ChartInputTextBox.Text = "";
        }
    }

    /// <summary>
    /// Clears the box and the name after relisting, even if nothing was deleted.
    /// </summary>
    private void FileDeleteButton_Click(object sender, EventArgs e)
    {
        if (FileComboBox.Text == string.Empty)
        {
            FileComboBox.Focus();
            return;
        }

        string? path = GetFilePath(FileComboBox.Text);

        if (path is not null && File.Exists(path))
        {
            try
            {
                File.Delete(path);
            }
            catch { }
        }

        ReloadFileList();

        ChartInputTextBox.Text = "";
        FileComboBox.Text = "";
    }

    /// <summary>
    /// Gives base names of top-level .txt files, so "Rule/abc.txt" becomes "abc", or null if
    /// listing fails.
    /// </summary>
    public static string[]? RuleFileNames
    {
        get
        {
            try
            {
                string? folder = RuleFolder;
                if (folder is null)
                    return null;

                string[] filePaths = Directory.GetFiles(folder, $"*.{FileExtension}", SearchOption.TopDirectoryOnly);

                string[] fileNames = new string[filePaths.Length];

                for (int i = 0; i < filePaths.Length; i++)
                    fileNames[i] = Path.GetFileNameWithoutExtension(filePaths[i]);

                return fileNames;
            }
            catch
            {
                return null;
            }
        }
    }

    private void ResetButton_Click(object sender, EventArgs e)
    {
        ChartInputTextBox.Text = "";
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components is not null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        ChartInputTextBox = new TextBox();
        FileComboBox = new ComboBox();
        FileDeleteButton = new Button();
        FileSaveButton = new Button();
        ResetButton = new Button();
        SuspendLayout();
        // 
        // ChartInputTextBox
        // 
        ChartInputTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        ChartInputTextBox.BorderStyle = BorderStyle.FixedSingle;
        ChartInputTextBox.CharacterCasing = CharacterCasing.Upper;
        ChartInputTextBox.Font = new Font("Gulim", 10.2F);
        ChartInputTextBox.Location = new Point(3, 29);
        ChartInputTextBox.Margin = new Padding(2);
        ChartInputTextBox.MaxLength = 100000;
        ChartInputTextBox.Multiline = true;
        ChartInputTextBox.Name = "PatternTextBox";
        ChartInputTextBox.ScrollBars = ScrollBars.Vertical;
        ChartInputTextBox.Size = new Size(357, 101);
        ChartInputTextBox.TabIndex = 1;
        // 
        // FileComboBox
        // 
        FileComboBox.DropDownHeight = 300;
        FileComboBox.FormattingEnabled = true;
        FileComboBox.IntegralHeight = false;
        FileComboBox.Location = new Point(3, 3);
        FileComboBox.Name = "FileComboBox";
        FileComboBox.Size = new Size(163, 24);
        FileComboBox.TabIndex = 2;
        FileComboBox.SelectedIndexChanged += FileComboBox_SelectedIndexChanged;
        // 
        // FileDeleteButton
        // 
        FileDeleteButton.AutoSize = true;
        FileDeleteButton.Font = new Font("Gulim", 9F);
        FileDeleteButton.Location = new Point(221, 2);
        FileDeleteButton.Name = "FileDeleteButton";
        FileDeleteButton.Size = new Size(47, 25);
        FileDeleteButton.TabIndex = 3;
        FileDeleteButton.Text = "삭제";
        FileDeleteButton.UseVisualStyleBackColor = true;
        FileDeleteButton.Click += FileDeleteButton_Click;
        // 
        // FileSaveButton
        // 
        FileSaveButton.AutoSize = true;
        FileSaveButton.Font = new Font("Gulim", 9F);
        FileSaveButton.Location = new Point(172, 2);
        FileSaveButton.Name = "FileSaveButton";
        FileSaveButton.Size = new Size(47, 25);
        FileSaveButton.TabIndex = 3;
        FileSaveButton.Text = "저장";
        FileSaveButton.UseVisualStyleBackColor = true;
        FileSaveButton.Click += FileSaveButton_Click;
        // 
        // ResetButton
        // 
        ResetButton.AutoSize = true;
        ResetButton.Font = new Font("Gulim", 9F);
        ResetButton.Location = new Point(291, 2);
        ResetButton.Name = "ResetButton";
        ResetButton.Size = new Size(47, 25);
        ResetButton.TabIndex = 3;
        ResetButton.Text = "리셋";
        ResetButton.UseVisualStyleBackColor = true;
        ResetButton.Click += ResetButton_Click;
        // 
        // PatternControl
        // 
        AutoScaleDimensions = new SizeF(9F, 16F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(FileSaveButton);
        Controls.Add(ResetButton);
        Controls.Add(FileDeleteButton);
        Controls.Add(FileComboBox);
        Controls.Add(ChartInputTextBox);
        Font = new Font("Gulim", 9.75F);
        Name = "PatternControl";
        Size = new Size(362, 132);
        ResumeLayout(false);
        PerformLayout();
    }
}
