using System.Drawing;
using System.Windows.Forms;

namespace App.Alerts
{
    /// <summary>
    /// The threat dialog. It shows what the report holds and closes with the choice that
    /// MainForm.ShowThreatDialog acts on: Abort ends the process tree and backs up the file, Retry
    /// ends the tree, Ignore trusts the process and Cancel lets it go.
    /// </summary>
    internal sealed class WarningForm : Form
    {
        internal WarningForm(ScanReport report)
        {
            Text = "Threat detected";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            TopMost = true;
            ShowInTaskbar = true;
            BackColor = ThemeColors.WindowBackground;
            ForeColor = ThemeColors.LightText;
            ClientSize = new Size(620, 420);

            var details = new TextBox
            {
                Multiline = true,
                ReadOnly = true,
                ScrollBars = ScrollBars.Vertical,
                BorderStyle = BorderStyle.None,
                BackColor = ThemeColors.PanelBackground,
                ForeColor = ThemeColors.MutedText,
                Dock = DockStyle.Fill,
                Text = Describe(report)
            };
            var header = new Label
            {
                Text = $"{report.ProcessName} (PID {report.GetProcessId()}) is changing files like ransomware or a wiper.",
                Dock = DockStyle.Top,
                Height = 48,
                Padding = new Padding(12, 8, 12, 0),
                ForeColor = ThemeColors.AccentRed,
                Font = new Font(Font.FontFamily, 11f, FontStyle.Bold)
            };
            // With RightToLeft the first button added sits rightmost: Allow is on the right and
            // "End and back up" on the left.
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 48, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(8) };
            buttons.Controls.Add(CreateButton("Allow", DialogResult.Cancel));
            buttons.Controls.Add(CreateButton("Trust process", DialogResult.Ignore));
            buttons.Controls.Add(CreateButton("End process", DialogResult.Retry));
            buttons.Controls.Add(CreateButton("End and back up", DialogResult.Abort));
            // Docking works back from the last control added, so the buttons and header take their
            // strips before the Fill box takes the rest.
            Controls.Add(details);
            Controls.Add(header);
            Controls.Add(buttons);
            // Controls[0] is Allow, whose result is Cancel, so Esc lets the process go.
            CancelButton = (IButtonControl)buttons.Controls[0];
        }

        private Button CreateButton(string text, DialogResult result)
        {
            return new Button
            {
                Text = text,
                DialogResult = result,
                AutoSize = true,
                FlatStyle = FlatStyle.Flat,
                BackColor = ThemeColors.PanelBackground,
                ForeColor = ThemeColors.LightText
            };
        }

        /// <summary>
        /// The report as plain text: summary fields, an optional reason, then the errors, then the
        /// touched files under their own heading.
        /// </summary>
        private static string Describe(ScanReport report)
        {
            var lines = new List<string>
            {
                $"Process: {report.ProcessName}",
                $"Path: {report.ProcessPath}",
                $"Score: {report.GetScore()}  Files: {report.FileCount}  High-entropy writes: {report.HighEntropyWriteCount}  Events: {report.EventCount}",
                $"Signer: {report.GetSignerStatus()} {report.GetPublisher()}",
                $"SHA-256: {report.GetHashValue()}"
            };
            if (!string.IsNullOrWhiteSpace(report.GetReason())) lines.Add(report.GetReason());
            lines.Add(string.Empty);
            // A null Errors or Warnings list is treated as empty.
            lines.AddRange(report.Errors ?? new List<string>());
            lines.Add(string.Empty);
            lines.Add("Files touched:");
            lines.AddRange(report.Warnings ?? new List<string>());
            return string.Join(Environment.NewLine, lines);
        }
    }
}
