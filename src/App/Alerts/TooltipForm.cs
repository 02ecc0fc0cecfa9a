/*
 * Shows a borderless, topmost tooltip window in one of two modes: file-path text, or alert text
 * from which a 64-character hash may be pulled. ShowTooltip splits the text into lines, re-parsing
 * alert text only when it differs from the last parse. It then sizes the window, clips it to a
 * rounded region and places it beside the given screen point inside that screen's working area.
 * OnPaint clears the hash hit rectangles and redraws the border and the content for the current
 * mode. OnMouseMove and OnMouseClick test the pointer against those rectangles to update hover
 * state and to run copy, open-hash and jump-to-row actions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using App.Text;

namespace App.Alerts
{
    public partial class TooltipForm : Form
    {
        /// <summary>
        /// Holds the first token after the hash prefix only when it is exactly 64 characters;
        /// otherwise null, and the open and copy hash clicks do nothing.
        /// </summary>
        private string sha256Hash;

        /// <summary>
        /// The alert text that lines and sha256Hash were last built from; ShowTooltip skips
        /// re-parsing when the new text matches it.
        /// </summary>
        private string parsedText;

        private bool isFilePath;

        /// <summary>
        /// Added to the vertical offset in alert mode only; file-path mode ignores it.
        /// </summary>
        private int anchorOffset;

        private int layoutHeight;

        private const float SpacingRatio = 0.25f;

        private const int IconSize = 16;

        private const int MinContentWidth = 125;

        private const int IconSpacing = 12;

        private readonly Padding contentPadding = new Padding(15, 14, 15, 15);

        private readonly Font bodyFont = new Font(StringDecoder.fl(), 11f);

        private readonly Font headerFont = new Font(StringDecoder.MK(), 12.5f);

        private string text = string.Empty;

        /// <summary>
        /// Reset to -1 on every paint.
        /// </summary>
        private int hoveredLineIndex = -1;

        private Rectangle openHashRect = Rectangle.Empty;

        private Rectangle copyHashRect = Rectangle.Empty;

        private Rectangle copyAllRect = Rectangle.Empty;

        private Rectangle jumpRect = Rectangle.Empty;

        private bool jumpHovered;

        private bool openHashHovered;

        private bool copyHashHovered;

        /// <summary>
        /// A value of -1 means no log row, so the jump click is ignored.
        /// </summary>
        private int logRowIndex = -1;

        private string[] lines = Array.Empty<string>();

        private Bitmap checkIcon;

        private Bitmap copyIcon;

        private Bitmap copyIconHover;

        private Screen cachedScreen;

        /// <summary>
        /// The point cachedScreen was looked up for; a different point forces a fresh
        /// Screen.FromPoint lookup.
        /// </summary>
        private Point cachedScreenPoint;

        private IContainer components;

        /// <summary>
        /// Manual start position is needed so the Location set by PositionAt is honoured, and
        /// double buffering keeps the repeated Invalidate repaints from flickering.
        /// </summary>
        public TooltipForm()
        {
            InitializeComponent();
            DoubleBuffered = true;
            base.FormBorderStyle = FormBorderStyle.None;
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.Manual;
            BackColor = Color.FromArgb(32, 32, 36);
            ForeColor = Color.Gainsboro;
            base.TopMost = true;
            checkIcon = CreateCheckIcon();
            copyIcon = CreateCopyIcon(-1);
            copyIconHover = CreateCopyIcon(-1);
        }

        /// <summary>
        /// Trailing whitespace is trimmed and null text becomes empty. A rowIndex of -1 disables
        /// the jump action.
        /// </summary>
        public void ShowTooltip(string tooltipText, Point location, RansomGuard.TooltipKind kind, int rowIndex = -1)
        {
            isFilePath = kind == RansomGuard.TooltipKind.FilePath;
            logRowIndex = rowIndex;
            text = tooltipText?.TrimEnd() ?? string.Empty;
            // File-path text is always re-split and never carries a hash, so the hash actions stay
            // inactive in this mode. It replaces the parsed lines, so the next alert text is
            // parsed again even when it is the same as before.
            if (isFilePath)
            {
                // The text goes through a replacement before it is split on '\n', so each element
                // of lines holds one displayed line.
                lines = text.Replace(StringDecoder.GetString8(), StringDecoder.Hd()).Split('\n');
                sha256Hash = null;
                parsedText = null;
            }
            else if (text != parsedText)
            {
                lines = text.Replace(StringDecoder.GetString8(), StringDecoder.Hd()).Split('\n');
                ExtractHash();
                parsedText = text;
            }
            // The size is set first because the clip region and PositionAt both read Width and
            // Height.
            base.Size = B();
            // The region clips the window to the rounded outline, with the same radius of 10 that
            // DrawBorder strokes.
            // The path and the replaced region are released, so repeated calls hold no GDI handles.
            Region oldRegion = base.Region;
            using (GraphicsPath outline = CreateRoundedPath(new Rectangle(0, 0, base.Width - 1, base.Height - 1), 10))
            {
                base.Region = new Region(outline);
            }
            oldRegion?.Dispose();
            PositionAt(location);
            if (!base.Visible)
            {
                Show();
            }
            BringToFront();
            Invalidate();
        }

        public void HideTooltip()
        {
            Hide();
        }

        public bool ContainsPoint(Point screenPoint)
        {
            // A point up to 6 pixels outside the client area still counts. For example, with a 300
            // by 100 client area, client point (-5, 50) lies inside the inflated rectangle running
            // from -6 to 306.
            Point point = PointToClient(screenPoint);
            if (base.ClientRectangle.Contains(point))
            {
                return true;
            }
            return Rectangle.Inflate(base.ClientRectangle, 6, 6).Contains(point);
        }

        private void ExtractHash()
        {
            // The hash is cleared first, so text with no valid hash leaves it null.
            sha256Hash = null;
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }
            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                // The prefix is matched case-insensitively against each trimmed line.
                if (trimmed.StartsWith(StringDecoder.Gu(), StringComparison.OrdinalIgnoreCase))
                {
                    // Only the first space-separated token after the prefix is taken. For the line
                    // "<prefix> <64 chars> extra", the token is the 64-character run and "extra"
                    // is ignored.
                    string hash = trimmed.Substring(StringDecoder.Gu().Length).Trim().Split(new char[1] { ' ' }, StringSplitOptions.RemoveEmptyEntries)
                        .FirstOrDefault();
                    if (hash != null && hash.Length == 64)
                    {
                        sha256Hash = hash;
                    }
                    // The search stops at the first line that has the prefix, even when its token
                    // is rejected, so later lines are never checked.
                    break;
                }
            }
        }

        private void PositionAt(Point location)
        {
            if (cachedScreen == null || cachedScreenPoint != location)
            {
                cachedScreen = Screen.FromPoint(location);
                cachedScreenPoint = location;
            }
            Rectangle workingArea = cachedScreen.WorkingArea;
            int x = location.X;
            int y = location.Y;
            // In alert mode the window hangs left of the anchor. With location (1000, 500) and
            // width 300, x becomes 730 and y becomes 514 plus anchorOffset. File-path mode keeps y
            // and moves x 2 pixels to the right.
            if (!isFilePath)
            {
                x = location.X - base.Width + 30;
                y = location.Y + anchorOffset + 14;
            }
            else
            {
                x = location.X + 2;
            }
            // A margin of 8 pixels is kept from the right and bottom edges of the working area.
            // With Right 1920 and width 300, any x above 1612 is pulled back to 1612.
            if (x + base.Width + 8 > workingArea.Right)
            {
                x = workingArea.Right - base.Width - 8;
            }
            if (y + base.Height + 8 > workingArea.Bottom)
            {
                y = workingArea.Bottom - base.Height - 8;
            }
            // The top check comes after the bottom one, so a window taller than the working area
            // ends up pinned 8 pixels below the top.
            if (y < workingArea.Top + 8)
            {
                y = workingArea.Top + 8;
            }
            base.Location = new Point(x, y);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // The hash rectangles are emptied before drawing, so a rectangle from an earlier
            // layout can't catch clicks unless drawing sets it again.
            hoveredLineIndex = -1;
            openHashRect = Rectangle.Empty;
            copyHashRect = Rectangle.Empty;
            DrawBorder(graphics);
            // File-path mode draws only its own content and skips the three alert drawing steps.
            if (isFilePath)
            {
                a(graphics);
                return;
            }
            B(graphics);
            b(graphics);
            C(graphics);
        }

        private void DrawBorder(Graphics graphics)
        {
            using Pen pen = new Pen(Color.FromArgb(60, 60, 65));
            using GraphicsPath path = CreateRoundedPath(new Rectangle(0, 0, base.Width - 1, base.Height - 1), 10);
            graphics.DrawPath(pen, path);
        }

        private static void DrawCircle(Graphics graphics, Rectangle bounds, Color fillColor, Color strokeColor)
        {
            using SolidBrush solidBrush = new SolidBrush(fillColor);
            using Pen pen = new Pen(strokeColor, 1.5f);
            // The rectangle is shrunk by one pixel so the right and bottom of the outline fall
            // inside bounds.
            Rectangle rectangle = new Rectangle(bounds.X, bounds.Y, bounds.Width - 1, bounds.Height - 1);
            graphics.FillEllipse(solidBrush, rectangle);
            graphics.DrawEllipse(pen, rectangle);
        }

        private static Bitmap CreateCopyIcon(int offset = 0)
        {
            Bitmap bitmap = new Bitmap(IconSize, IconSize);
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.Transparent);
            using Pen pen = new Pen(Color.White, 1f);
            using SolidBrush brush = new SolidBrush(Color.FromArgb(40, Color.White));
            // The offset moves the whole glyph vertically. With -1, the front square starts at y
            // 3, and the back outline sits 2 pixels right and down at (6, 5).
            int top = 4 + offset;
            graphics.FillRectangle(brush, 4, top, 8, 9);
            graphics.DrawRectangle(pen, 4, top, 8, 9);
            graphics.DrawRectangle(pen, 6, top + 2, 8, 9);
            return bitmap;
        }

        /// <summary>
        /// Draws a filled, outlined circle on a 16 by 16 transparent bitmap, then a 2-pixel line
        /// from its lower-right edge toward the bitmap corner at (14, 14).
        /// </summary>
        private static Bitmap CreateCheckIcon()
        {
            Bitmap bitmap = new Bitmap(IconSize, IconSize);
            using Graphics graphics = Graphics.FromImage(bitmap);
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            graphics.Clear(Color.Transparent);
            int size = 11;
            Rectangle rect = new Rectangle(2, 2, size - 2, size - 2);
            Color stroke = Color.FromArgb(90, 200, 255);
            Color fillColor = Color.FromArgb(40, 160, 255);
            Color check = Color.FromArgb(220, 230, 255);
            using (SolidBrush fill = new SolidBrush(fillColor))
            using (Pen pen = new Pen(stroke, 1.6f))
            {
                graphics.FillEllipse(fill, rect);
                graphics.DrawEllipse(pen, rect);
            }
            using Pen checkPen = new Pen(check, 2f);
            graphics.DrawLine(checkPen, rect.Right - 1, rect.Bottom - 1, 14, 14);
            return bitmap;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            bool overOpenHash = openHashRect.Contains(e.Location);
            bool overCopyHash = copyHashRect.Contains(e.Location);
            bool overJump = jumpRect.Contains(e.Location);
            // Hover flags are updated and the form repainted only when one of them changes, so
            // ordinary pointer movement causes no repaint.
            if (overOpenHash != openHashHovered || overCopyHash != copyHashHovered || overJump != jumpHovered)
            {
                openHashHovered = overOpenHash;
                copyHashHovered = overCopyHash;
                jumpHovered = overJump;
                // The hand cursor appears only over the jump area; the hash areas keep the default
                // cursor.
                Cursor = ((!overJump) ? Cursors.Default : Cursors.Hand);
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // The state is reset only when something was hovered, which avoids a repaint on every
            // leave.
            if (openHashHovered || copyHashHovered || jumpHovered)
            {
                openHashHovered = false;
                copyHashHovered = false;
                jumpHovered = false;
                Cursor = Cursors.Default;
                Invalidate();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            // Only left clicks act. The checks run in order: copy all, jump, open hash, copy hash.
            // The first rectangle that contains the point wins, and each branch returns.
            if (e.Button != System.Windows.Forms.MouseButtons.Left)
            {
                return;
            }
            if (copyAllRect.Contains(e.Location))
            {
                try
                {
                    // Clipboard errors are ignored, so a click never throws.
                    Clipboard.SetText(text);
                }
                catch
                {
                }
                return;
            }
            if (jumpRect.Contains(e.Location) && logRowIndex >= 0)
            {
                try
                {
                    // The jump works only when the owner is a MainForm; any other owner makes the
                    // click do nothing.
                    if (base.Owner is MainForm mainForm)
                    {
                        mainForm.FocusLogRow(logRowIndex);
                    }
                }
                catch
                {
                }
                return;
            }
            if (openHashRect.Contains(e.Location) && sha256Hash != null)
            {
                try
                {
                    if (base.Owner is MainForm ownerForm)
                    {
                        ownerForm.RefreshTitleBarFrame();
                    }
                    // The shell opens the combined prefix and hash with its default handler. Any
                    // failure is ignored.
                    Process.Start(new ProcessStartInfo
                    {
                        FileName = StringDecoder.MQ() + sha256Hash,
                        UseShellExecute = true
                    });
                }
                catch
                {
                }
                // TopMost is dropped so a window opened by the shell can come to the front. A
                // one-shot 500 ms timer restores it only if the tooltip is still visible.
                base.TopMost = false;
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer
                {
                    Interval = 500
                };
                timer.Tick += delegate
                {
                    // Stopped and released on the first tick so it fires once.
                    timer.Stop();
                    timer.Dispose();
                    if (base.Visible)
                    {
                        base.TopMost = true;
                    }
                };
                timer.Start();
                return;
            }
            if (copyHashRect.Contains(e.Location) && sha256Hash != null)
            {
                try
                {
                    Clipboard.SetText(sha256Hash);
                }
                catch
                {
                }
            }
        }

        private static GraphicsPath CreateRoundedPath(Rectangle bounds, int radius)
        {
            GraphicsPath graphicsPath = new GraphicsPath();
            // The corners are added clockwise from top-left, each a 90-degree arc. With radius 10
            // and bounds 0,0,299,99, the top-right arc's square starts at x 279. If the bounds are
            // smaller than the diameter, the arcs overlap.
            int diameter = radius * 2;
            graphicsPath.AddArc(bounds.X, bounds.Y, diameter, diameter, 180f, 90f);
            graphicsPath.AddArc(bounds.Right - diameter, bounds.Y, diameter, diameter, 270f, 90f);
            graphicsPath.AddArc(bounds.Right - diameter, bounds.Bottom - diameter, diameter, diameter, 0f, 90f);
            graphicsPath.AddArc(bounds.X, bounds.Bottom - diameter, diameter, diameter, 90f, 90f);
            graphicsPath.CloseFigure();
            return graphicsPath;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the fonts from the field initializers and the three bitmaps built in
                // the constructor.
                components?.Dispose();
                bodyFont?.Dispose();
                headerFont?.Dispose();
                checkIcon?.Dispose();
                copyIcon?.Dispose();
                copyIconHover?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// These are designer defaults. The constructor then overrides BackColor, and ShowTooltip
        /// replaces the 800 by 450 client size.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TooltipForm));
            SuspendLayout();
            base.AutoScaleDimensions = new System.Drawing.SizeF(7f, 15f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            BackColor = System.Drawing.Color.FromArgb(27, 28, 33);
            base.ClientSize = new System.Drawing.Size(800, 450);
            base.Icon = ((System.Drawing.Icon)(resources.GetObject(StringDecoder.gw())));
            base.Name = StringDecoder.Mq();
            ResumeLayout(false);
        }
    }
}
