/*
 * Dialog for choosing and editing stake files: the left list holds ledger names, and the right
 * grid always has 50 step rows with three amount columns. Selecting a name loads that ledger into
 * the grid. Clicking an amount cell lays a text box over it, and Enter or leaving the box writes
 * the parsed value to both the ledger and the cell. Save writes the current ledger, and the
 * auto-fill dialog can overwrite one whole column. EditMoneyFile shows the dialog modally and, on
 * OK, returns the chosen name through its ref parameter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Betting;

namespace GarriTro.Forms;

public class MoneyForm : Form
{
    /// <summary>
    /// Ledger shown in the grid; null when nothing is selected, which blocks cell editing and
    /// auto-fill.
    /// </summary>
    private Ledger? _ledger;
    /// <summary>
    /// Row and zero-based amount column of the cell being edited. They are set when the overlay
    /// opens and read by CommitEdit. The amount column is one less than the subitem index, because
    /// subitem 0 holds the step number.
    /// </summary>
    private int _editRow;
    private int _editColumn;
    private string _fileName = "";

    private IContainer? components;
    private ListView FileListView = null!;
    private ListView MoneyListView = null!;
    private Button FileAddButton = null!;
    private TextBox FileNameTextBox = null!;
    private Button FileDeleteButton = null!;
    private Button SaveButton = null!;
    private Button ApplyButton = null!;
    private ColumnHeader FileColumnHeader = null!;
    private ColumnHeader StepColumnHeader = null!;
    private ColumnHeader FirstAmountColumnHeader = null!;
    private ColumnHeader SecondAmountColumnHeader = null!;
    private TextBox MoneyTextBox = null!;
    private ColumnHeader ThirdAmountColumnHeader = null!;
    private Button MoneyGeneraterButton = null!;

    /// <summary>
    /// The passed name is only used to preselect an entry; it is replaced only when the dialog
    /// closes with OK through Apply or a double-click.
    /// </summary>
    public static DialogResult EditMoneyFile(IWin32Window parent, ref string fileName)
    {
        using var form = new MoneyForm();
        form._fileName = fileName;
        var result = form.ShowDialog(parent);
        if (result == DialogResult.OK) fileName = form._fileName;
        return result;
    }

    public MoneyForm()
    {
        InitializeComponent();
        LoadFileList();
    }

    private void LoadFileList()
    {
        foreach (var name in Ledger.Names)
        {
            var item = FileListView.Items.Add(name);
            if (_fileName != string.Empty && name == _fileName) item.Selected = true;
        }

        // Fixed 50 rows numbered 1 to 50, each with three empty amount subitems; LoadLedger and
        // RefreshColumn only rewrite text and never add rows.
        for (var i = 0; i < Ledger.DefaultLimit; i++)
        {
            var row = new ListViewItem {Text = $"{i + 1}"};
            for (var k = 0; k < Ledger.DefaultCapacity; k++) row.SubItems.Add("");
            MoneyListView.Items.Add(row);
        }

        // Attaching a 1-by-25 image list makes the rows 25 pixels tall; no image is ever added.
        var imageList = new ImageList();
        imageList.ImageSize = new Size(1, 25);
        MoneyListView.SmallImageList = imageList;
    }

    private void LoadLedger(string fileName = "")
    {
        // Every amount cell is blanked first, so an empty name or a ledger that fails to load
        // leaves a clear grid.
        for (var i = 0; i < MoneyListView.Items.Count; i++)
        {
            var row = MoneyListView.Items[i];
            for (var k = 1; k < row.SubItems.Count; k++) row.SubItems[k].Text = "";
        }

        if (fileName == string.Empty) return;

        _ledger = Ledger.Load(fileName);
        if (_ledger == null) return;

        // Rows past 50 are not shown. Both ulong.MaxValue and 0 display as blank; other values get
        // group separators, e.g. 15000 shows as 15,000 where the comma is the separator.
        for (var i = 0; i < _ledger.RowCount; i++)
        {
            if (i >= Ledger.DefaultLimit) break;

            for (var k = 0; k < Ledger.DefaultCapacity; k++)
            {
                var value = _ledger.GetCell(i, k);
                var subItem = MoneyListView.Items[i].SubItems[k + 1];
                subItem.Text = value == ulong.MaxValue || value == 0ul ? "" : $"{value:n0}";
            }
        }
    }

    /// <summary>
    /// The column is a zero-based amount column. Rows beyond the ledger's row count, or that end
    /// before the column, are blanked, and here a zero shows as 0 rather than blank.
    /// </summary>
    private void RefreshColumn(int column)
    {
        var rows = _ledger?.CellsReadOnly;
        if (rows == null) return;
        if (column < 0 || column >= MoneyListView.Columns.Count) return;

        for (var i = 0; i < MoneyListView.Items.Count; i++)
        {
            var row = MoneyListView.Items[i];
            row.SubItems[1 + column].Text = i < rows.Count && column < rows[i].Count ? $"{rows[i][column]:n0}" : "";
        }
    }

    /// <summary>
    /// In a single-select list, a change of selection also raises this with nothing selected, so
    /// the grid is cleared before the new name loads.
    /// </summary>
    private void FileListView_SelectedIndexChanged(object? sender, EventArgs e)
    {
        if (FileListView.SelectedItems.Count > 0)
        {
            LoadLedger(FileListView.SelectedItems[0].Text);
            return;
        }

        _ledger = null;
        LoadLedger("");
    }

    private void FileAddButton_Click(object? sender, EventArgs e)
    {
        // Empty names are ignored; a created ledger is added to the list and selected, which loads
        // it into the grid.
        if (FileNameTextBox.Text == string.Empty) return;

        _ledger = Ledger.Create(FileNameTextBox.Text);
        if (_ledger != null) FileListView.Items.Add(_ledger.Name).Selected = true;
    }

    private void FileDeleteButton_Click(object? sender, EventArgs e)
    {
        if (_ledger?.Name != null) Ledger.Delete(_ledger.Name);
        _ledger = null;
        if (FileListView.SelectedIndices.Count > 0) FileListView.Items.RemoveAt(FileListView.SelectedIndices[0]);
    }

    private void SaveButton_Click(object? sender, EventArgs e)
    {
        if (_ledger != null) Ledger.Save(_ledger, "");
    }

    /// <summary>
    /// Text that fails to parse, including an empty box, becomes 0 and shows as a blank cell.
    /// AllowThousands accepts the current culture's group separators, so "1,500" parses as 1500;
    /// signs and decimals are rejected.
    /// </summary>
    private void CommitEdit()
    {
        var value = 0ul;
        if (ulong.TryParse(MoneyTextBox.Text, NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out var parsed)) value = parsed;

        _ledger?.SetCell(_editRow, _editColumn, value);
        MoneyListView.Items[_editRow].SubItems[_editColumn + 1].Text = value != 0ul ? $"{value:n0}" : "";
        MoneyTextBox.Visible = false;
    }

    private void MoneyTextBox_Leave(object? sender, EventArgs e)
    {
        CommitEdit();
    }

    private void MoneyListView_MouseClick(object? sender, MouseEventArgs e)
    {
        // The editor opens only when a ledger is loaded and a row is selected; clicks on the step
        // column or outside any subitem are ignored.
        if (_ledger == null || MoneyListView.SelectedItems.Count <= 0) return;

        var point = MoneyListView.PointToClient(MousePosition);
        var hit = MoneyListView.HitTest(point.X, point.Y);
        var column = hit?.Item?.SubItems.IndexOf(hit.SubItem) ?? 0;
        if (column <= 0) return;

        var subItem = MoneyListView.SelectedItems[0].SubItems[column];
        // Bounds go from list view coordinates to screen coordinates and then to form coordinates,
        // because the text box is a child of the form, not of the list view.
        var bounds = MoneyListView.RectangleToScreen(subItem.Bounds);
        bounds = RectangleToClient(bounds);

        MoneyTextBox.Location = new Point {X = bounds.X, Y = bounds.Y};
        MoneyTextBox.Size = new Size {Width = bounds.Width, Height = bounds.Height};
        MoneyTextBox.Visible = true;
        MoneyTextBox.Text = subItem.Text;
        MoneyTextBox.Select(0, subItem.Text.Length);
        MoneyTextBox.Focus();

        _editRow = MoneyListView.SelectedIndices[0];
        _editColumn = column - 1;
    }

    private void MoneyTextBox_KeyDown(object? sender, KeyEventArgs e)
    {
        if (e.KeyCode == Keys.Enter)
        {
            CommitEdit();
            return;
        }

        // Enter commits through CommitEdit, while Escape puts the cell's text back before hiding
        // the overlay, whose Leave then commits the unchanged value.
        if (e.KeyCode == Keys.Escape)
        {
            MoneyTextBox.Text = MoneyListView.Items[_editRow].SubItems[_editColumn + 1].Text;
            MoneyTextBox.Visible = false;
        }
    }

    private void MoneyForm_Load(object? sender, EventArgs e)
    {
        // FindItemWithText matches names that start with the text, so the first such name is
        // selected, which loads its ledger.
        var item = FileListView.FindItemWithText(_fileName);
        if (item != null) item.Selected = true;
    }

    private void ApplyButton_Click(object? sender, EventArgs e)
    {
        if (FileListView.SelectedItems.Count > 0)
        {
            _fileName = FileListView.SelectedItems[0].Text;
            // Setting DialogResult closes the modal dialog; without a selected name nothing
            // happens.
            DialogResult = DialogResult.OK;
        }
    }

    private void FileListView_DoubleClick(object? sender, EventArgs e)
    {
        if (FileListView.SelectedItems.Count > 0)
        {
            _fileName = FileListView.SelectedItems[0].Text;
            DialogResult = DialogResult.OK;
        }
    }

    private void MoneyGeneraterButton_Click(object? sender, EventArgs e)
    {
        // Auto-fill needs a loaded ledger; generated values arrive through the event while the
        // child dialog is open.
        if (_ledger == null) return;

        using var form = new MoneyGeneratorForm();
        form.MoneyGenerated += MoneyGeneratorForm_MoneyGenerated;
        form.ShowDialog(this);
    }

    private void MoneyGeneratorForm_MoneyGenerated(object sender, int column, ulong[] values)
    {
        // values[i] goes to row i of the chosen column, starting at row 0; the grid column is then
        // redrawn from the ledger.
        for (var i = 0; i < values.Length; i++) _ledger!.SetCell(i, column, values[i]);
        RefreshColumn(column);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null) components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(MoneyForm));
        FileListView = new ListView();
        FileColumnHeader = new ColumnHeader();
        MoneyListView = new ListView();
        StepColumnHeader = new ColumnHeader();
        FirstAmountColumnHeader = new ColumnHeader();
        SecondAmountColumnHeader = new ColumnHeader();
        ThirdAmountColumnHeader = new ColumnHeader();
        FileAddButton = new Button();
        FileNameTextBox = new TextBox();
        FileDeleteButton = new Button();
        SaveButton = new Button();
        ApplyButton = new Button();
        MoneyTextBox = new TextBox();
        MoneyGeneraterButton = new Button();
        SuspendLayout();
        //
        // FileListView
        //
        FileListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
        FileListView.Columns.AddRange(new[] {FileColumnHeader});
        FileListView.FullRowSelect = true;
        FileListView.Location = new Point(14, 10);
        FileListView.Margin = new Padding(3, 2, 3, 2);
        FileListView.MultiSelect = false;
        FileListView.Name = "FileListView";
        FileListView.Size = new Size(224, 355);
        FileListView.TabIndex = 0;
        FileListView.UseCompatibleStateImageBehavior = false;
        FileListView.View = View.Details;
        FileListView.SelectedIndexChanged += FileListView_SelectedIndexChanged;
        FileListView.DoubleClick += FileListView_DoubleClick;
        //
        // FileColumnHeader
        //
        FileColumnHeader.Text = "금액파일";
        FileColumnHeader.Width = 170;
        //
        // MoneyListView
        //
        MoneyListView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        MoneyListView.Columns.AddRange(new[] {StepColumnHeader, FirstAmountColumnHeader, SecondAmountColumnHeader, ThirdAmountColumnHeader});
        MoneyListView.FullRowSelect = true;
        MoneyListView.GridLines = true;
        MoneyListView.Location = new Point(245, 10);
        MoneyListView.Margin = new Padding(3, 2, 3, 2);
        MoneyListView.MultiSelect = false;
        MoneyListView.Name = "MoneyListView";
        MoneyListView.Size = new Size(520, 388);
        MoneyListView.TabIndex = 0;
        MoneyListView.UseCompatibleStateImageBehavior = false;
        MoneyListView.View = View.Details;
        MoneyListView.MouseClick += MoneyListView_MouseClick;
        //
        // StepColumnHeader
        //
        StepColumnHeader.Text = "단계";
        StepColumnHeader.Width = 50;
        //
        // FirstAmountColumnHeader
        //
        FirstAmountColumnHeader.Text = "1차금액";
        FirstAmountColumnHeader.TextAlign = HorizontalAlignment.Center;
        FirstAmountColumnHeader.Width = 120;
        //
        // SecondAmountColumnHeader
        //
        SecondAmountColumnHeader.Text = "2차금액";
        SecondAmountColumnHeader.TextAlign = HorizontalAlignment.Center;
        SecondAmountColumnHeader.Width = 120;
        //
        // ThirdAmountColumnHeader
        //
        ThirdAmountColumnHeader.Text = "3차금액";
        ThirdAmountColumnHeader.TextAlign = HorizontalAlignment.Center;
        ThirdAmountColumnHeader.Width = 120;
        //
        // FileAddButton
        //
        FileAddButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        FileAddButton.Location = new Point(14, 404);
        FileAddButton.Margin = new Padding(3, 2, 3, 2);
        FileAddButton.Name = "FileAddButton";
        FileAddButton.Size = new Size(107, 25);
        FileAddButton.TabIndex = 1;
        FileAddButton.Text = "추 가";
        FileAddButton.UseVisualStyleBackColor = true;
        FileAddButton.Click += FileAddButton_Click;
        //
        // FileNameTextBox
        //
        FileNameTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        FileNameTextBox.Location = new Point(15, 371);
        FileNameTextBox.Margin = new Padding(3, 2, 3, 2);
        FileNameTextBox.Name = "FileNameTextBox";
        FileNameTextBox.Size = new Size(223, 27);
        FileNameTextBox.TabIndex = 2;
        //
        // FileDeleteButton
        //
        FileDeleteButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        FileDeleteButton.Location = new Point(131, 404);
        FileDeleteButton.Margin = new Padding(3, 2, 3, 2);
        FileDeleteButton.Name = "FileDeleteButton";
        FileDeleteButton.Size = new Size(107, 25);
        FileDeleteButton.TabIndex = 1;
        FileDeleteButton.Text = "삭 제";
        FileDeleteButton.UseVisualStyleBackColor = true;
        FileDeleteButton.Click += FileDeleteButton_Click;
        //
        // SaveButton
        //
        SaveButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        SaveButton.Location = new Point(543, 404);
        SaveButton.Margin = new Padding(3, 2, 3, 2);
        SaveButton.Name = "SaveButton";
        SaveButton.Size = new Size(107, 25);
        SaveButton.TabIndex = 1;
        SaveButton.Text = "저 장";
        SaveButton.UseVisualStyleBackColor = true;
        SaveButton.Click += SaveButton_Click;
        //
        // ApplyButton
        //
        ApplyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        ApplyButton.Location = new Point(658, 404);
        ApplyButton.Margin = new Padding(3, 2, 3, 2);
        ApplyButton.Name = "ApplyButton";
        ApplyButton.Size = new Size(107, 25);
        ApplyButton.TabIndex = 1;
        ApplyButton.Text = "확 인";
        ApplyButton.UseVisualStyleBackColor = true;
        ApplyButton.Click += ApplyButton_Click;
        //
        // MoneyTextBox
        //
        MoneyTextBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
        MoneyTextBox.Location = new Point(404, 402);
        MoneyTextBox.Margin = new Padding(3, 2, 3, 2);
        MoneyTextBox.Name = "MoneyTextBox";
        MoneyTextBox.Size = new Size(133, 27);
        MoneyTextBox.TabIndex = 2;
        MoneyTextBox.TextAlign = HorizontalAlignment.Center;
        MoneyTextBox.Visible = false;
        MoneyTextBox.KeyDown += MoneyTextBox_KeyDown;
        MoneyTextBox.Leave += MoneyTextBox_Leave;
        //
        // MoneyGeneraterButton
        //
        MoneyGeneraterButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
        MoneyGeneraterButton.Location = new Point(245, 404);
        MoneyGeneraterButton.Margin = new Padding(3, 2, 3, 2);
        MoneyGeneraterButton.Name = "MoneyGeneraterButton";
        MoneyGeneraterButton.Size = new Size(153, 25);
        MoneyGeneraterButton.TabIndex = 1;
        MoneyGeneraterButton.Text = "금액 자동생성";
        MoneyGeneraterButton.UseVisualStyleBackColor = true;
        MoneyGeneraterButton.Click += MoneyGeneraterButton_Click;
        //
        // MoneyForm
        //
        AutoScaleDimensions = new SizeF(9f, 17f);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(779, 438);
        Controls.Add(MoneyTextBox);
        Controls.Add(FileNameTextBox);
        Controls.Add(FileDeleteButton);
        Controls.Add(ApplyButton);
        Controls.Add(MoneyGeneraterButton);
        Controls.Add(SaveButton);
        Controls.Add(FileAddButton);
        Controls.Add(MoneyListView);
        Controls.Add(FileListView);
        Font = new Font("Gulim", 10.2f, FontStyle.Regular, GraphicsUnit.Point);
        Icon = (Icon)resources.GetObject("$this.Icon");
        Margin = new Padding(3, 2, 3, 2);
        Name = "MoneyForm";
        StartPosition = FormStartPosition.CenterParent;
        Text = "금액파일 편집";
        Load += MoneyForm_Load;
        ResumeLayout(false);
        PerformLayout();
    }
}
