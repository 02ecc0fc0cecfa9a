using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace App.Alerts
{
    /// <summary>
    /// An owner-drawn on/off switch in the theme colors. A click flips it and raises
    /// CheckedChanged; SetChecked only changes what it shows, so restoring a value from code never
    /// runs the change handler again.
    /// </summary>
    internal sealed class ToggleSwitch : Control
    {
        private bool isChecked;

        public event EventHandler CheckedChanged;

        public ToggleSwitch()
        {
            // Double-buffered user painting avoids flicker on every Invalidate. The transparency
            // style allows a transparent BackColor.
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            Size = new Size(36, 18);
            BackColor = ThemeColors.WindowBackground;
            Cursor = Cursors.Hand;
        }

        public bool GetChecked() => isChecked;

        public void SetChecked(bool value)
        {
            isChecked = value;
            Invalidate();
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // The state flips before the event, so a handler calling GetChecked already sees the
            // new value.
            SetChecked(!isChecked);
            CheckedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The one-pixel margin keeps the arcs inside the client area. The track is a pill made
            // of two half-circles of this diameter.
            int height = Height - 1;
            using (GraphicsPath track = new GraphicsPath())
            {
                track.AddArc(0, 0, height, height, 90f, 180f);
                track.AddArc(Width - 1 - height, 0, height, height, 270f, 180f);
                track.CloseFigure();
                using SolidBrush trackBrush = new SolidBrush(isChecked ? ThemeColors.AccentCyan : ThemeColors.NeutralGray);
                graphics.FillPath(trackBrush, track);
            }
            // The knob sits 2 pixels inside the track. At the default 36 by 18 the height is 17,
            // so the knob is 13 wide, at x 2 when off and x 20 when on.
            int knob = height - 4;
            int x = isChecked ? Width - 3 - knob : 2;
            using SolidBrush knobBrush = new SolidBrush(ThemeColors.DefaultText);
            graphics.FillEllipse(knobBrush, x, 2, knob, knob);
        }
    }
}
