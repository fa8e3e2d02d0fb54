// Stand-in for the DevExpress WinForms controls the forms use (not served by any registry): a
// progress bar and the appearance, look-and-feel and bar-controller settings the designer code sets.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public class AppearanceObject
    {
        public Font Font { get; set; }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
    }

    public class LookAndFeelSettings
    {
        public string SkinName { get; set; }
        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}

namespace DevExpress.XtraEditors
{
    using DevExpress.Utils;

    public class BarController : Component, ISupportInitialize
    {
        public BarAppearances AppearancesBar { get; } = new BarAppearances();
        public LookAndFeelSettings LookAndFeel { get; } = new LookAndFeelSettings();
        public BarProperties PropertiesBar { get; } = new BarProperties();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class BarAppearances
    {
        public Font ItemsFont { get; set; }
    }

    public class BarProperties
    {
        public bool AllowLinkLighting { get; set; }
        public bool ScaleIcons { get; set; }
    }

    public class ProgressBarProperties : ISupportInitialize
    {
        public bool ShowTitle { get; set; }
        /// <summary>
        /// This stub only stores Step and has no PerformStep, unlike DevExpress, where PerformStep
        /// advances Position by Step.
        /// </summary>
        public int Step { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Progress bar of 0..100: the filled share and, with ShowTitle, the percent.</summary>
    public class ProgressBarControl : Control
    {
        private int position;

        public ProgressBarControl() { DoubleBuffered = true; }

        public ProgressBarProperties Properties { get; } = new ProgressBarProperties();

        public int Position
        {
            get { return position; }
            // This stub always clamps Position to a fixed 0..100; DevExpress clamps it to
            // Properties.Minimum..Maximum, which default to 0 and 100.
            set { position = Math.Max(0, Math.Min(100, value)); Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
            e.Graphics.FillRectangle(SystemBrushes.Highlight, 0, 0, Width * position / 100, Height);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
            if (Properties.ShowTitle)
                TextRenderer.DrawText(e.Graphics, position + "%", Font, ClientRectangle, ForeColor,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }
    }
}
