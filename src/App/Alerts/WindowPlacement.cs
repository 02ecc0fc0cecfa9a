using System.Drawing;
using System.Windows.Forms;

namespace App.Alerts
{
    /// <summary>
    /// The main window's last bounds and state, stored in the settings file through
    /// RansomGuardJsonContext, so the properties are what the JSON holds.
    /// </summary>
    public sealed class WindowPlacement
    {
        public WindowBounds? Bounds { get; set; }

        public bool Saved { get; set; }

        public FormWindowState State { get; set; } = FormWindowState.Normal;

        public WindowBounds? GetBounds() => Bounds;

        public void SetBounds(WindowBounds? value) => Bounds = value;

        public bool IsSaved() => Saved;

        public void SetIsSaved(bool value) => Saved = value;

        public FormWindowState GetWindowState() => State;

        public void SetWindowState(FormWindowState value) => State = value;
    }

    public sealed class WindowBounds
    {
        public int X { get; set; }

        public int Y { get; set; }

        public int Width { get; set; }

        public int Height { get; set; }

        public Rectangle ToRectangle() => new Rectangle(X, Y, Width, Height);
    }

    internal static class BoundsConverter
    {
        internal static WindowBounds FromRectangle(Rectangle rectangle) =>
            new WindowBounds { X = rectangle.X, Y = rectangle.Y, Width = rectangle.Width, Height = rectangle.Height };
    }

    /// <summary>
    /// Puts a form back where its placement says and records where it is now. A maximized or
    /// minimized window is recorded by its normal bounds, so restoring it never makes the normal
    /// size the whole screen.
    /// </summary>
    internal sealed class WindowPlacementTracker
    {
        private readonly Form form;

        internal WindowPlacementTracker(Form form)
        {
            this.form = form;
        }

        /// <summary>
        /// Saved bounds that no screen shows any part of are not applied, so the window cannot come
        /// back off-screen after a monitor is removed.
        /// </summary>
        internal void Restore(WindowPlacement placement)
        {
            if (placement == null || !placement.IsSaved() || placement.GetBounds() is not { } saved)
            {
                return;
            }
            Rectangle bounds = saved.ToRectangle();
            if (bounds.Width <= 0 || bounds.Height <= 0 || !Screen.AllScreens.Any(screen => screen.WorkingArea.IntersectsWith(bounds)))
            {
                return;
            }
            form.StartPosition = FormStartPosition.Manual;
            form.Bounds = bounds;
            if (placement.GetWindowState() == FormWindowState.Maximized)
            {
                form.WindowState = FormWindowState.Maximized;
            }
        }

        internal void Capture(WindowPlacement placement)
        {
            if (placement == null)
            {
                return;
            }
            Rectangle bounds = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
            placement.SetBounds(BoundsConverter.FromRectangle(bounds));
            placement.SetIsSaved(true);
            placement.SetWindowState(form.WindowState == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal);
        }
    }
}
