/*
 * Stand-in for the MaterialSkin UI library, which NuGet does not serve: a skin manager holding a
 * theme and a colour scheme, and plain WinForms controls carrying the properties the designer code
 * sets. A managed form takes the theme's colours; a MaterialForm paints a title strip in the
 * scheme's primary colour. Nothing here draws Material-style widgets.
 */
using System.Drawing;
using System.Windows.Forms;
using MaterialSkin.Controls;

namespace MaterialSkin
{
    /// <summary>Material palette colours; each value is the colour's RGB as an int.</summary>
    public enum Primary
    {
        Cyan500 = 0x00BCD4,
        Cyan800 = 0x00838F,
        Cyan900 = 0x006064,
    }

    public enum Accent
    {
        Pink200 = 0xFF4081,
    }

    public enum TextShade
    {
        WHITE = 0xFFFFFF,
    }

    public enum MouseState
    {
        HOVER,
        OUT,
    }

    public class ColorScheme
    {
        public ColorScheme(Primary primary, Primary darkPrimary, Primary lightPrimary, Accent accent, TextShade textShade)
        {
            PrimaryColor = ToColor((int)primary);
            AccentColor = ToColor((int)accent);
            TextColor = ToColor((int)textShade);
        }

        public Color PrimaryColor { get; }
        public Color AccentColor { get; }
        /// <summary>Text colour on primary- or accent-coloured surfaces.</summary>
        public Color TextColor { get; }

        static Color ToColor(int rgb) => Color.FromArgb(255, Color.FromArgb(rgb));
    }

    public class MaterialSkinManager
    {
        public enum Themes
        {
            LIGHT,
        }

        public static MaterialSkinManager Instance { get; } = new();

        MaterialSkinManager() { }

        public Themes Theme { get; set; } = Themes.LIGHT;

        public ColorScheme ColorScheme { get; set; } =
            new(Primary.Cyan800, Primary.Cyan900, Primary.Cyan500, Accent.Pink200, TextShade.WHITE);

        // Colours of the LIGHT theme (the only one): a near-white surface with near-black text.
        static readonly Color LightBackColor = Color.FromArgb(0xFA, 0xFA, 0xFA);
        static readonly Color LightTextColor = Color.FromArgb(0x21, 0x21, 0x21);

        /// <summary>Gives the form and the controls it holds now the theme's and scheme's colours.</summary>
        public void AddFormToManage(MaterialForm form)
        {
            form.BackColor = LightBackColor;
            form.ForeColor = LightTextColor;
            ApplyToChildren(form);
            form.Invalidate();
        }

        void ApplyToChildren(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                switch (control)
                {
                    case MaterialButton button when button.HighEmphasis && button.Type == MaterialButton.MaterialButtonType.Contained:
                        button.FlatStyle = FlatStyle.Flat;
                        button.FlatAppearance.BorderSize = 0;
                        button.BackColor = button.UseAccentColor ? ColorScheme.AccentColor : ColorScheme.PrimaryColor;
                        button.ForeColor = ColorScheme.TextColor;
                        break;
                    case MaterialProgressBar bar:
                        bar.ForeColor = ColorScheme.PrimaryColor;
                        break;
                    default:
                        control.ForeColor = LightTextColor;
                        break;
                }
                ApplyToChildren(control);
            }
        }
    }
}

namespace MaterialSkin.Controls
{
    public class MaterialForm : Form
    {
        /// <summary>Height of the painted title strip at the top of the client area.</summary>
        const int TitleHeight = 64;

        bool _sizable = true;

        public MaterialForm()
        {
            ResizeRedraw = true;
        }

        /// <summary>Whether the user can resize the window by its border.</summary>
        public bool Sizable
        {
            get => _sizable;
            set
            {
                _sizable = value;
                FormBorderStyle = value ? FormBorderStyle.Sizable : FormBorderStyle.FixedSingle;
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            ColorScheme scheme = MaterialSkinManager.Instance.ColorScheme;
            var strip = new Rectangle(0, 0, ClientSize.Width, TitleHeight);
            using (var back = new SolidBrush(scheme.PrimaryColor))
                e.Graphics.FillRectangle(back, strip);
            var textArea = new Rectangle(16, 0, Math.Max(0, ClientSize.Width - 32), TitleHeight);
            TextRenderer.DrawText(e.Graphics, Text, Font, textArea, scheme.TextColor,
                TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }
    }

    public class MaterialButton : Button
    {
        public enum MaterialButtonDensity
        {
            Default,
        }

        public enum MaterialButtonType
        {
            Contained,
        }

        public MaterialButtonDensity Density { get; set; }
        public int Depth { get; set; }
        public bool HighEmphasis { get; set; }
        public Image? Icon { get; set; }
        public MouseState MouseState { get; set; }
        public Color NoAccentTextColor { get; set; }
        public MaterialButtonType Type { get; set; }
        public bool UseAccentColor { get; set; }
    }

    public class MaterialSwitch : CheckBox
    {
        public int Depth { get; set; }
        public Point MouseLocation { get; set; }
        public MouseState MouseState { get; set; }
        public bool Ripple { get; set; }
    }

    public class MaterialTextBox2 : TextBox
    {
        public bool AnimateReadOnly { get; set; }
        public int Depth { get; set; }
        public Image? LeadingIcon { get; set; }
        public MouseState MouseState { get; set; }
        public string? PrefixSuffixText { get; set; }
        public Image? TrailingIcon { get; set; }
        public bool UseTallSize { get; set; }
    }

    public class MaterialLabel : Label
    {
        public int Depth { get; set; }
        public MouseState MouseState { get; set; }
    }

    public class MaterialProgressBar : ProgressBar
    {
        public int Depth { get; set; }
        public MouseState MouseState { get; set; }
    }
}
