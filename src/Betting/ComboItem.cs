/*
 * Pairs a display label with a comparable tag so that a combo box shows the label through
 * ToString, while callers select and read entries by tag. Both static helpers cast items directly,
 * so every entry must be a ComboItem<T>.
 */
using System;
using System.Windows.Forms;

namespace Betting;

internal class ComboItem<T> where T : IComparable
{
    private string _label = "";
    private T? _tag;

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string label)
    {
        _label = label;
    }

    public T? Tag
    {
        get => _tag;
        set => _tag = value;
    }

    public ComboItem(string label, T? tag)
    {
        SetLabel(label);
        Tag = tag;
    }

    public override string ToString()
    {
        return GetLabel();
    }

    /// <summary>
    /// Scans the items in order and selects the first one whose tag compares equal to value. Items
    /// with a null tag never match. If nothing matches, the first entry is selected.
    /// </summary>
    public static void SelectItem(ComboBox comboBox, T value)
    {
        for (var i = 0; i < comboBox.Items.Count; i++)
        {
            var item = (ComboItem<T>)comboBox.Items[i];
            if (item.Tag != null && item.Tag.CompareTo(value) == 0)
            {
                comboBox.SelectedIndex = i;
                return;
            }
        }

        comboBox.SelectedIndex = 0;
    }

    /// <summary>
    /// Returns default for T when nothing is selected (index -1) or when the selected slot holds
    /// null.
    /// </summary>
    public static T? GetSelectedTag(ComboBox comboBox)
    {
        var index = comboBox.SelectedIndex;
        if (index >= 0)
        {
            var item = (ComboItem<T>?)comboBox.Items[index];
            if (item == null) return default;
            return item.Tag;
        }

        return default;
    }
}
