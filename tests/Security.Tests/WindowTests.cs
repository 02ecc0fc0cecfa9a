using System.Collections.Concurrent;
using System.Drawing;
using System.Threading.Channels;
using System.Windows.Forms;
using App.Alerts;
using App.Text;
using RansomGuard;
using Xunit;

namespace Security.Tests
{
    public class WindowTests
    {
        [Fact]
        public void ClosingTheMainWindowSavesItsPlacementAndTheNextStartRestoresIt()
        {
            var bounds = new Rectangle(37, 41, 520, 380);
            // The first window writes its placement to the settings file when closed, and the
            // second window reads it back from the same file.
            using (var first = new MainForm(true))
            {
                first.Show();
                first.Bounds = bounds;
                // Close is expected only to hide the window, which is why it is still not
                // disposed.
                first.Close();
                // A user close only hides the window to the tray.
                Assert.False(first.Visible);
                Assert.False(first.IsDisposed);
            }
            using var next = new MainForm(true);
            next.Show();
            Assert.Equal(bounds, next.Bounds);
            next.Hide();
        }

        [Fact]
        public void FileEventsBecomeLogRowsWithTheirOwnColumnsAndTheSearchHidesTheOthers()
        {
            using var form = new MainForm(true);
            var monitor = Private.Get<FileActivityMonitor>(form, "monitor");
            // Events written to the inner monitor's channel reach the form's incoming queue on
            // another thread.
            var events = Private.Get<Channel<ProcessActivityEventArgs>>(Private.Get<FileActivityMonitor2>(monitor, "fileMonitor"), "_fileEvents");
            events.Writer.TryWrite(MonitorTests.FileEvent(5150, "/opt/apps\\notepad.exe", "/home/bob\\report.docx"));
            events.Writer.TryWrite(MonitorTests.FileEvent(5151, "/opt/apps\\paint.exe", "/home/bob\\cat.png"));
            var incoming = Private.Get<ConcurrentQueue<SignerEventArgs>>(form, "incomingEvents");
            Assert.True(SpinWait.SpinUntil(() => incoming.Count == 2, 5000));
            // The UI timer's tick handler is called directly, so the queued events become rows
            // without waiting for the timer.
            Private.Call(form, "OnUiPumpTick", null, EventArgs.Empty);

            var grid = Private.Get<DataGridView>(form, "logGrid");
            Assert.Equal(2, grid.Rows.Count);
            DataGridViewRow first = grid.Rows[0];
            // The file path is expected in two different columns.
            Assert.Equal("/home/bob\\report.docx", first.Cells[StringDecoder.GetString617()].Value);
            Assert.Equal("5150", first.Cells[StringDecoder.GetString621()].Value);
            Assert.EndsWith("notepad.exe", (string)first.Cells[StringDecoder.GetString627()].Value);
            Assert.Equal("/home/bob\\report.docx", first.Cells[StringDecoder.GetString628()].Value);

            // The enter handler runs first, as it would when the box gets focus.
            Private.Call(form, "OnSearchEnter", null, EventArgs.Empty);
            Private.Get<ToolStripTextBox>(form, "searchBox").Text = "cat.png";
            // The debounce tick is called directly, so the filter applies at once.
            Private.Call(form, "OnSearchDebounceTick", null, EventArgs.Empty);
            Assert.False(grid.Rows[0].Visible);
            Assert.True(grid.Rows[1].Visible);
        }

        [Fact]
        public void EndAndBackUpCopiesTheFileIntoTheBackupFolderBesideTheSettingsFile()
        {
            using var form = new MainForm(true);
            // Creating the form writes the settings file, and the backup folder sits beside it.
            Assert.True(File.Exists(Private.Get<string>(form, "ConfigPath")));
            string backupFolder = Private.Get<string>(form, "BackupFolder");
            string source = Path.GetTempFileName();
            File.WriteAllText(source, "payload");
            Assert.True(ProcessTreeTools.BackupFile(source, backupFolder));
            // A backup keeps the original file name after an underscore.
            Assert.Contains(Directory.GetFiles(backupFolder), f => f.EndsWith("_" + Path.GetFileName(source)) && File.ReadAllText(f) == "payload");
        }

        [Fact]
        public void PlacementRoundTripsThroughTheSettingsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "settings.json");
            // Non-default values are used, so the round trip shows they were really saved.
            var config = new RansomGuardConfig { MaxLogRows = 2500, ViewModeIndex = 2 };
            using (var form = new Form { StartPosition = FormStartPosition.Manual, Bounds = new Rectangle(10, 20, 300, 200) })
            {
                form.Show();
                new WindowPlacementTracker(form).Capture(config.WindowPlacement);
            }
            config.Save(path);

            RansomGuardConfig loaded = RansomGuardConfig.Load(path);
            Assert.Equal(2500, loaded.MaxLogRows);
            Assert.Equal(2, loaded.ViewModeIndex);
            Assert.True(loaded.WindowPlacement.IsSaved());
            using var restored = new Form();
            new WindowPlacementTracker(restored).Restore(loaded.WindowPlacement);
            // Restore switches to manual positioning; otherwise the start position would override
            // the saved bounds.
            Assert.Equal(FormStartPosition.Manual, restored.StartPosition);
            Assert.Equal(new Rectangle(10, 20, 300, 200), restored.Bounds);
        }

        [Fact]
        public void PlacementIsLeftAloneWhenNothingWasSavedOrNoScreenShowsIt()
        {
            using var form = new Form { StartPosition = FormStartPosition.CenterScreen, Bounds = new Rectangle(5, 5, 200, 100) };
            var tracker = new WindowPlacementTracker(form);
            // This placement is never marked as saved, so Restore leaves the form unchanged.
            tracker.Restore(new WindowPlacement { Bounds = new WindowBounds { X = 100, Y = 100, Width = 300, Height = 300 } });
            Assert.Equal(new Rectangle(5, 5, 200, 100), form.Bounds);
            var offScreen = new WindowPlacement();
            // Bounds this far out are on no screen, so even a saved placement is not applied.
            offScreen.SetBounds(new WindowBounds { X = -50000, Y = -50000, Width = 300, Height = 300 });
            offScreen.SetIsSaved(true);
            tracker.Restore(offScreen);
            Assert.Equal(new Rectangle(5, 5, 200, 100), form.Bounds);
        }

        [Fact]
        public void ACorruptSettingsFileLoadsAsDefaults()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, "{ not json");
            RansomGuardConfig config = RansomGuardConfig.Load(path);
            // A file that cannot be parsed gives the defaults, including 1000 log rows and no
            // saved placement.
            Assert.Equal(1000, config.MaxLogRows);
            Assert.False(config.WindowPlacement.IsSaved());
        }

        [Fact]
        public void TheThreatDialogClosesWithTheResultOfEachChoice()
        {
            var report = new ScanReport { ProcessName = "evil.exe", ProcessPath = "C:\\evil.exe", FileCount = 12, HighEntropyWriteCount = 7, EventCount = 300 };
            report.SetProcessId(4242);
            report.Errors.Add("File count 12");
            var results = new List<DialogResult>();
            int buttons;
            // This probe dialog only counts buttons and reads texts; each choice below needs a new
            // dialog, because clicking closes it.
            using (var probe = new WarningForm(report))
            {
                buttons = Buttons(probe).Count;
                Assert.Contains("4242", string.Join(" ", Texts(probe)));
                Assert.Contains("File count 12", string.Join(" ", Texts(probe)));
            }
            for (int i = 0; i < buttons; i++)
            {
                using var dialog = new WarningForm(report);
                Button choice = Buttons(dialog)[i];
                // The click is made once the dialog is shown, so ShowDialog returns with that
                // button's result.
                dialog.Shown += (_, _) => choice.PerformClick();
                results.Add(dialog.ShowDialog());
            }
            // The results are sorted, so the test does not depend on the order of the buttons.
            Assert.Equal(new[] { DialogResult.Cancel, DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore }, results.OrderBy(r => (int)r).ToArray());
        }

        [Fact]
        public void TheTooltipShowsItsTextAndGrowsWithIt()
        {
            using var tooltip = new TooltipForm();
            tooltip.ShowTooltip("explorer.exe\nPath", new Point(300, 200), TooltipKind.Process);
            Assert.True(tooltip.Visible);
            Size small = tooltip.Size;
            string alert = "explorer.exe\nPath\n" + new string('W', 80) + "\nSigner\nSHA-256";
            tooltip.ShowTooltip(alert, new Point(300, 200), TooltipKind.Process, 3);
            Assert.True(tooltip.Width > small.Width && tooltip.Height > small.Height);
            Size large = tooltip.Size;
            // The tooltip is painted before the hit test.
            tooltip.Refresh();
            Assert.True(tooltip.ContainsPoint(tooltip.PointToScreen(new Point(2, 2))));
            tooltip.ShowTooltip("C:\\a\\b.txt", new Point(10, 10), TooltipKind.FilePath);
            // A single-line path makes the tooltip shorter than the two-line text.
            Assert.True(tooltip.Height < small.Height);
            // The same alert text after a file path is laid out again, not left on the path's lines.
            tooltip.ShowTooltip(alert, new Point(300, 200), TooltipKind.Process, 3);
            Assert.Equal(large, tooltip.Size);
            tooltip.HideTooltip();
            Assert.False(tooltip.Visible);
        }

        /// <summary>
        /// Nested controls are included, so buttons inside panels are found too.
        /// </summary>
        private static List<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToList();

        private static List<Button> Buttons(Form form) => All(form).OfType<Button>().ToList();

        private static IEnumerable<string> Texts(Form form) => All(form).Select(c => c.Text);
    }
}
