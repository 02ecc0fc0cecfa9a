using System.Drawing;
using System.Windows.Forms;
using App.Text;

namespace App.Alerts
{
    /// <summary>
    /// Measuring and painting of the tooltip. In alert mode the first line is the header, the
    /// other lines are the body, and a footer row holds the copy-all and jump actions; the hash
    /// line gets an open and a copy action. File-path mode paints the lines only.
    /// </summary>
    public partial class TooltipForm
    {
        private int LineHeight(Font font) => (int)Math.Ceiling(font.Height * (1f + SpacingRatio));

        private Font FontOf(int index) => !isFilePath && index == 0 ? headerFont : bodyFont;

        /// <summary>The size that fits every line, the hash actions and the footer, inside the padding.</summary>
        private Size B()
        {
            int width = MinContentWidth;
            int height = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                Font font = FontOf(i);
                int lineWidth = TextRenderer.MeasureText(lines[i], font).Width;
                if (!isFilePath && IsHashLine(lines[i]))
                {
                    lineWidth += IconSpacing + IconSize;
                }
                width = Math.Max(width, lineWidth);
                height += LineHeight(font);
            }
            if (!isFilePath)
            {
                height += IconSpacing + IconSize;
            }
            layoutHeight = height;
            return new Size(width + contentPadding.Horizontal, height + contentPadding.Vertical);
        }

        private bool IsHashLine(string line) => sha256Hash != null && line.Trim().StartsWith(StringDecoder.Gu(), StringComparison.OrdinalIgnoreCase);

        /// <summary>File-path mode: every line in the body font.</summary>
        private void a(Graphics graphics)
        {
            int y = contentPadding.Top;
            foreach (string line in lines)
            {
                TextRenderer.DrawText(graphics, line, bodyFont, new Point(contentPadding.Left, y), ForeColor, TextFormatFlags.NoPrefix);
                y += LineHeight(bodyFont);
            }
        }

        /// <summary>The header line, in the accent color.</summary>
        private void B(Graphics graphics)
        {
            if (lines.Length == 0)
            {
                return;
            }
            TextRenderer.DrawText(graphics, lines[0], headerFont, new Point(contentPadding.Left, contentPadding.Top), ThemeColors.AccentCyan, TextFormatFlags.NoPrefix);
        }

        /// <summary>The body lines; the hash line is drawn as a link with a copy icon after it.</summary>
        private void b(Graphics graphics)
        {
            int y = contentPadding.Top + (lines.Length > 0 ? LineHeight(headerFont) : 0);
            for (int i = 1; i < lines.Length; i++)
            {
                Point at = new Point(contentPadding.Left, y);
                if (IsHashLine(lines[i]))
                {
                    Size size = TextRenderer.MeasureText(lines[i], bodyFont);
                    openHashRect = new Rectangle(at, size);
                    copyHashRect = new Rectangle(at.X + size.Width + IconSpacing, y, IconSize, IconSize);
                    hoveredLineIndex = openHashHovered ? i : hoveredLineIndex;
                    TextRenderer.DrawText(graphics, lines[i], bodyFont, at, openHashHovered ? ThemeColors.AccentCyan : ThemeColors.AccentBlue, TextFormatFlags.NoPrefix);
                    graphics.DrawImage(copyHashHovered ? copyIconHover : copyIcon, copyHashRect);
                }
                else
                {
                    TextRenderer.DrawText(graphics, lines[i], bodyFont, at, ForeColor, TextFormatFlags.NoPrefix);
                }
                y += LineHeight(bodyFont);
            }
        }

        /// <summary>The footer: copy everything, and jump to the log row the details came from when there is one.</summary>
        private void C(Graphics graphics)
        {
            int y = contentPadding.Top + layoutHeight - IconSize;
            copyAllRect = new Rectangle(contentPadding.Left, y, IconSize, IconSize);
            graphics.DrawImage(copyIcon, copyAllRect);
            jumpRect = Rectangle.Empty;
            if (logRowIndex >= 0)
            {
                jumpRect = new Rectangle(copyAllRect.Right + IconSpacing, y, IconSize, IconSize);
                graphics.DrawImage(checkIcon, jumpRect);
                if (jumpHovered)
                {
                    DrawCircle(graphics, Rectangle.Inflate(jumpRect, 2, 2), Color.Transparent, ThemeColors.AccentCyan);
                }
            }
        }
    }
}
