/*
 * Runs the main window and tray icon of a file-activity monitor. It shows file-operation events
 * from a FileActivityMonitor in a themed, filterable log grid, and fills in process path and hash
 * hints that a BackgroundLoader callback supplies. The event handlers only put data on concurrent
 * queues. A 50 ms UI timer drains those queues in batches, either into the grid or, while
 * following is paused, into a bounded pause buffer that is flushed on resume. Row menu commands
 * and the threat dialog change the shared RansomGuardConfig, save it, hand it to the monitor and
 * refilter the grid. Window placement, view mode, row limit and a scheduled startup task are kept
 * in step with that config.
 */
using App.Text;
using Microsoft.Management.Infrastructure;
using RansomGuard;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace App.Alerts {
    /// <summary>
    /// Shared state ties the handlers together. The three queues carry work from event sources to
    /// the UI pump. isPaused decides whether drained events reach the grid or wait in pausedEvents.
    /// config is replaced by a freshly loaded instance after every rule change, so code must read
    /// the field each time rather than keep its own reference.
    /// </summary>
    internal class MainForm : Form {
        // Persistent storage inside the application folder
        private static readonly string AppDataFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, StringDecoder.GetString724());
        /// <summary>
        /// Both paths sit under AppDataFolder, which the constructor creates before it loads the
        /// config. The backup folder is not created here, which is why OnOpenBackupFolderClick
        /// checks that it exists before opening it.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(AppDataFolder, StringDecoder.GetString725());
        /// <summary>
        /// Destination for ProcessTreeTools.BackupFile when the user picks the Abort outcome in the
        /// threat dialog.
        /// </summary>
        private static readonly string BackupFolder = Path.Combine(AppDataFolder, StringDecoder.GetString726());
        private readonly NotifyIcon trayIcon;
        /// <summary>
        /// A plain Queue, touched only from UI-thread code: the pump tick, FlushPausedEvents and
        /// ResetLogState. The pump caps it at max(100, maxLogRows) by dropping the oldest item when
        /// a new one arrives on a full queue.
        /// </summary>
        private readonly Queue<SignerEventArgs> pausedEvents = new();
        /// <summary>
        /// Filled by OnFileOperation on whatever thread raises the monitor event. It is drained at
        /// most 250 items per pump tick, so grid rows are only ever created on the UI thread.
        /// </summary>
        private readonly ConcurrentQueue<SignerEventArgs> incomingEvents = new();
        /// <summary>
        /// Path and hash hints from OnProcessInfoResolved, drained at most 100 per tick. Each hint
        /// is handed to ApplyProcessHints.
        /// </summary>
        private readonly ConcurrentQueue<(int pid, string path, string hash)> pendingHints = new();
        private Panel gridPanel; private DataGridView logGrid; private ContextMenuStrip rowMenu;
        private ToolStrip toolbar; private ToolStripComboBox viewModeCombo; private ToolStripComboBox rowLimitCombo;
        private ToolStripTextBox searchBox; private ToolStripButton clearSearchButton; private ToolStripButton latestButton, pauseButton, copyButton, clearButton;
        private ToggleSwitch startupToggle; private ToolStripControlHost startupToggleHost;
        private RansomGuardConfig config; private BackgroundLoader backgroundLoader; private FileActivityMonitor monitor; private WindowPlacementTracker placementTracker;
        /// <summary>
        /// Upper bounds per view mode, applied by ClampRowLimit. For example, a requested limit of
        /// 50000 becomes 15000 in UserSpace and 25000 in Recommended, and stays 50000 in Forensics.
        /// </summary>
        private const int MaxRowsUserSpace = 15000;
        private const int MaxRowsRecommended = 25000;
        private const int MaxRowsForensics = 250000;
        /// <summary>
        /// While paused, downward scrolling resumes following once the burst count reaches 9. Each
        /// step counts only if it comes within 400 ms of the previous one. Eight quick steps
        /// followed by a 500 ms gap restart the count at 1.
        /// </summary>
        private const int WheelBurstThreshold = 9;
        private const int WheelBurstWindowMs = 400;
        /// <summary>
        /// ConfigureGrid caches the operation column index so that OnCellFormatting need not look
        /// it up by name for every cell. The pump timer is a WinForms timer, so OnUiPumpTick runs
        /// on the UI thread every 50 ms.
        /// </summary>
        private int operationColumnIndex; private readonly System.Windows.Forms.Timer uiPumpTimer = new() { Interval = 50 };
        private LogViewMode viewMode = LogViewMode.Recommended;
        /// <summary>
        /// The constructor replaces this default with the persisted, clamped value, and
        /// ApplyViewMode and OnRowLimitChanged keep it within the current mode's cap.
        /// </summary>
        private int maxLogRows = 1000; // runtime-only: max rows to keep in the log view
        /// <summary>
        /// True while the search box shows its grey placeholder text. OnSearchTextChanged then
        /// treats the search as empty, so the placeholder never filters rows.
        /// </summary>
        private bool searchPlaceholderActive;
        /// <summary>
        /// Set first in ExitAsync. Most handlers return early on it, and OnFormClosing then lets
        /// the close go ahead instead of hiding the window to the tray.
        /// </summary>
        private bool isExiting;
        /// <summary>
        /// Captured on the constructing thread. Background work posts to it to reach the UI, as
        /// with the threat dialog and a failed monitor start. When no context is current, a base
        /// SynchronizationContext is used, which posts to the thread pool.
        /// </summary>
        private readonly SynchronizationContext uiContext;
        private bool isPaused; private System.Windows.Forms.Timer searchDebounceTimer;
        /// <summary>
        /// Row index of the last plain left-click. Shift+click selects from here to the clicked
        /// row. A value of -1 means no anchor, and ResetLogState restores that.
        /// </summary>
        private int selectionAnchor = -1;
        private bool lastWheelDown; // wheel direction: true = down, false = up
        /// <summary>
        /// ApplyFilter skips all work while the search equals lastAppliedFilter. Rule changes set
        /// it to null so that the next ApplyFilter re-evaluates every row against the new config.
        /// </summary>
        private string lastAppliedFilter = StringDecoder.GetString515(); private string searchText = string.Empty;
        /// <summary>
        /// OnGridMouseWheel and OnGridScroll both use these fields to detect a fast downward burst
        /// that should resume following.
        /// </summary>
        private DateTime lastScrollTime = DateTime.MinValue; private int scrollBurstCount;
        // Toolbar icon cache to avoid re-creating bitmaps on state changes
        private Image latestIconIdle, latestIconActive, pauseIcon, resumeIcon, copyIcon, clearIcon;
        /// <summary>
        /// Hover delay for rich tooltips. OnCellMouseEnter restarts it on every cell entry, so a
        /// tooltip only appears after the pointer has stayed 500 ms on one cell.
        /// </summary>
        private readonly System.Windows.Forms.Timer tooltipTimer = new() { Interval = 500 };
        private TooltipForm tooltip; // Rich tooltip control
        /// <summary>
        /// The cell that the pending timer tick will describe. Setting it to null cancels the
        /// tooltip.
        /// </summary>
        private (int row, int col)? tooltipTarget; // tooltip target cache
        /// <summary>
        /// Drives the accent colour and icon of the latest button. The pump and AddLogRow set it
        /// while rows arrive unseen. JumpToLatest, or scrolling to the bottom, clears it.
        /// </summary>
        private bool hasUnseenEvents; // newly arrived events available while not following
        /// <summary>
        /// BuildProcessTooltip sets this to the index of the earlier row whose process path it
        /// borrowed, or to -1. ShowTooltip passes it on to the tooltip form.
        /// </summary>
        private int preferredParentIndex = -1;
        private IContainer components;
        // Cache for parent process chains to avoid repeated slow queries
        private static readonly ConcurrentDictionary<int, (string chain, DateTime time)> ParentChainCache = new();
        private static readonly TimeSpan ParentChainTtl = TimeSpan.FromMinutes(1);

        /// <summary>
        /// The order here matters. The controls must exist before the view mode and row limit are
        /// applied, the grid columns must exist before rows arrive, and the monitor handlers are
        /// attached before the monitor is started on a background task.
        /// </summary>
        internal MainForm(bool showImmediately) {
            InitializeComponent();
            // Prefers the embedded icon resource. When the stream is missing, the icon set in
            // InitializeComponent remains.
            using var iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringDecoder.GetString573());
            if (iconStream != null) Icon = new Icon(iconStream);
            tooltipTimer.Tick += OnTooltipTimerTick;
            KeyPreview = true; // allow form to intercept Ctrl+F etc.
            KeyDown += OnFormKeyDown;
            uiContext = SynchronizationContext.Current ?? new();
            // The folder is created before Load so that a first run has a place to write. Saving
            // when the file was absent writes the loaded defaults to disk.
            if (!Directory.Exists(AppDataFolder)) Directory.CreateDirectory(AppDataFolder);
            config = RansomGuardConfig.Load(ConfigPath);
            if (!File.Exists(ConfigPath)) config.Save(ConfigPath);
            // Must run before the view-mode and row-limit steps below, which use the combos that
            // BuildLayout creates.
            BuildLayout();
            uiPumpTimer.Tick += OnUiPumpTick;
            uiPumpTimer.Start();
            // Apply persisted view mode
            viewModeCombo.SelectedIndex = Math.Min(Math.Max(config.ViewModeIndex, 0), viewModeCombo.Items.Count - 1);
            // Applies the mode even when the index stayed at 1 and no change event fired.
            // initializing=true keeps this call from saving config.
            ApplyViewMode(viewModeCombo.SelectedIndex, true);
            // Load persisted log row limit
            maxLogRows = ClampRowLimit(Math.Max(100, config.MaxLogRows));
            // If the value matches an item at an index other than the current one, this raises
            // OnRowLimitChanged, which re-reads the combo text and saves when the value differs
            // from config.
            SelectRowLimitItem(maxLogRows);
            // Columns are created only now. Until then, the ApplyFilter and TrimRows calls made by
            // ApplyViewMode do nothing, because the grid has no columns or rows.
            ConfigureGrid();
            trayIcon = CreateTrayIcon();
            // Starts hidden, at opacity 0 and out of the taskbar. OnShowWindow later restores the
            // window and fades it in.
            if (!showImmediately) { Opacity = 0; Visible = false; ShowInTaskbar = false; }
            else {
                trayIcon.ShowBalloonTip(0, StringDecoder.GetString574(), StringDecoder.GetString575(), ToolTipIcon.None);
            }
            // BackgroundLoader reports resolved process details through OnProcessInfoResolved,
            // which only queues them as hints.
            backgroundLoader = new BackgroundLoader(OnProcessInfoResolved);
            monitor = new(config);
            // The protection level receives the raw combo index, the same value that ApplyViewMode
            // passes later on.
            monitor.SetProtectionLevel(viewModeCombo.SelectedIndex);
            monitor.FileOperationDetected += OnFileOperation;
            monitor.ThreatDetected += OnThreatDetected;
            // Fire-and-forget. StartMonitor delays the start and reports its own failure through a
            // tray balloon.
            _ = Task.Run(StartMonitor);
        }

        /// <summary>
        /// The title bar attributes need a window handle, so they are applied each time a handle is
        /// created.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            ApplyDarkTitleBar();
        }
        /// <summary>
        /// The tracker is created only once the form loads, so placementTracker stays null for a
        /// form that was never shown. OnFormClosing allows for that.
        /// </summary>
        protected override void OnLoad(EventArgs e) {
            base.OnLoad(e);
            placementTracker = new(this);
            placementTracker.Restore(config.WindowPlacement);
        }
        /// <summary>
        /// BeginInvoke delays the jump to the newest row until the shown message has been handled.
        /// The startup task check runs on a pool thread, and its results come back through Invoke.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);
            BeginInvoke(new Action(ScrollToLatestOnShow));
            _ = Task.Run(SyncStartupOnShowAsync);
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // A user close only hides the window to the tray. The current bounds and state are
            // saved first so that ShowFromTray can restore them. Other close reasons, or a close
            // after ExitAsync set isExiting, take the real closing path below.
            if (!isExiting && e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = true;
                config.WindowPlacement.SetBounds(BoundsConverter.FromRectangle(Bounds));
                config.WindowPlacement.SetIsSaved(true);
                config.WindowPlacement.SetWindowState(WindowState);
                config.Save(ConfigPath);
                Opacity = 0; ShowInTaskbar = false; Hide();
                return;
            }
            // The tracker is null when OnLoad never ran, and the config is saved either way.
            placementTracker?.Capture(config.WindowPlacement);
            config.Save(ConfigPath);
            base.OnFormClosing(e);
        }
        /// <summary>
        /// After default processing, message 562 on a window that is not minimized stores the
        /// current bounds and state in config and saves them.
        /// </summary>
        protected override void WndProc(ref Message m) {
            base.WndProc(ref m);
            if (m.Msg == 562 && WindowState != FormWindowState.Minimized) {
                config.WindowPlacement.SetBounds(BoundsConverter.FromRectangle(Bounds));
                config.WindowPlacement.SetIsSaved(true);
                config.WindowPlacement.SetWindowState(WindowState);
                config.Save(ConfigPath);
            }
        }
        /// <summary>
        /// Opacity is set to 0 before Show so that the fade timer in OnShowWindow can raise it.
        /// Only a saved Maximized state is restored, and any other state, including Minimized,
        /// comes back as Normal.
        /// </summary>
        private void ShowFromTray() {
            SuspendLayout();
            Opacity = 0; ShowInTaskbar = true;
            if (config.WindowPlacement.IsSaved() && config.WindowPlacement.GetBounds() is { } saved) Bounds = saved.ToRectangle();
            WindowState = config.WindowPlacement.GetWindowState() == FormWindowState.Maximized ? FormWindowState.Maximized : FormWindowState.Normal;
            Show(); ResumeLayout(false);
        }
        public void ShowTrayReminder() {
            if (trayIcon is { }) {
                trayIcon.BalloonTipTitle = StringDecoder.GetString3();
                trayIcon.BalloonTipText = StringDecoder.GetString576();
                trayIcon.BalloonTipIcon = ToolTipIcon.Info;
                trayIcon.ShowBalloonTip(3000);
                // Removing the handler before adding it keeps exactly one balloon-click handler,
                // however often this method runs.
                trayIcon.BalloonTipClicked -= OnBalloonTipClicked;
                trayIcon.BalloonTipClicked += OnBalloonTipClicked;
            }
            OnShowWindow(null, EventArgs.Empty);
        }
        private void OnBalloonTipClicked(object? sender, EventArgs e) => OnShowWindow(sender, e);

        /// <summary>
        /// Builds the toolbar, the search box with its embedded clear button, the grid panel, the
        /// grid and the row context menu, and wires their handlers. Columns are added later by
        /// ConfigureGrid, and toolbar icons are drawn at the end.
        /// </summary>
        private void BuildLayout() {
            toolbar = new ToolStrip() { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.Top, BackColor = ThemeColors.WindowBackground, RenderMode = ToolStripRenderMode.ManagerRenderMode, Height = 40 };
            toolbar.Renderer = new ThemedToolStripRenderer();

            viewModeCombo = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 140, BackColor = ThemeColors.PanelBackground, ForeColor = Color.White, Margin = new Padding(5, 0, 13, 0) };
            viewModeCombo.Items.AddRange(new object[] { StringDecoder.GetString577(), StringDecoder.GetString578(), StringDecoder.GetString579() });
            viewModeCombo.AutoSize = false;
            viewModeCombo.ComboBox.Width = 140;
            viewModeCombo.ComboBox.DropDownWidth = 140;
            // Index 1 is set before the change handler is attached, so this assignment raises no
            // event. The constructor later applies the persisted index.
            viewModeCombo.SelectedIndex = 1;
            viewModeCombo.SelectedIndexChanged += OnViewModeChanged;
            viewModeCombo.ComboBox.BackColor = ThemeColors.PanelBackground;
            viewModeCombo.ComboBox.ForeColor = Color.White;
            viewModeCombo.ComboBox.FlatStyle = FlatStyle.Flat;
            viewModeCombo.ToolTipText = StringDecoder.GetString580();

            rowLimitCombo = new ToolStripComboBox() { DropDownStyle = ComboBoxStyle.DropDownList, AutoSize = false, Width = 61, BackColor = ThemeColors.PanelBackground, ForeColor = Color.White, Margin = new Padding(5, 0, 13, 0) };
            rowLimitCombo.Items.AddRange(new object[] {
                StringDecoder.GetString581(), StringDecoder.GetString582(), StringDecoder.GetString583(), StringDecoder.GetString584(), StringDecoder.GetString585(),
                StringDecoder.GetString586(), StringDecoder.GetString587(), StringDecoder.GetString588(), StringDecoder.GetString589(), StringDecoder.GetString590() });
            rowLimitCombo.AutoSize = false;
            rowLimitCombo.ComboBox.Width = 61;
            rowLimitCombo.ComboBox.DropDownWidth = 61;
            // As with the view combo, the default index 1 is set before OnRowLimitChanged is
            // attached.
            rowLimitCombo.SelectedIndex = 1;
            rowLimitCombo.SelectedIndexChanged += OnRowLimitChanged;
            rowLimitCombo.ComboBox.BackColor = ThemeColors.PanelBackground;
            rowLimitCombo.ComboBox.ForeColor = Color.White;
            rowLimitCombo.ComboBox.FlatStyle = FlatStyle.Flat;
            rowLimitCombo.ToolTipText = StringDecoder.GetString591();

            searchBox = new ToolStripTextBox() { AutoSize = false, Width = 300, ToolTipText = StringDecoder.GetString592(), BackColor = ThemeColors.PanelBackground, ForeColor = Color.White, BorderStyle = BorderStyle.None, Margin = new Padding(12, 0, 13, 0) };
            searchBox.TextChanged += OnSearchTextChanged;
            searchBox.Enter += OnSearchEnter;
            searchBox.Leave += OnSearchLeave;
            // The flag is set before the placeholder text is assigned. The TextChanged event that
            // this assignment raises therefore leaves searchText empty instead of filtering on the
            // placeholder.
            searchPlaceholderActive = true;
            searchBox.ForeColor = Color.Gray;
            searchBox.Text = StringDecoder.GetString593();

            var clearSearch = new Button() {
                Text = StringDecoder.GetString594(), Font = new Font(StringDecoder.GetString595(), 11f, FontStyle.Bold), ForeColor = Color.Gray, BackColor = ThemeColors.PanelBackground,
                FlatStyle = FlatStyle.Flat, Width = 18, Height = searchBox.Control.Height, Cursor = Cursors.Hand, Visible = false, TabStop = false
            };
            clearSearch.FlatAppearance.BorderSize = 0;
            // Placed against the right edge of the text box control. The right padding added below
            // leaves room for it.
            clearSearch.Location = new Point(searchBox.Width - clearSearch.Width + 1, -8);
            clearSearch.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Emptying the text goes through OnSearchTextChanged, which starts the debounce timer
            // and clears the filter after 300 ms.
            clearSearch.Click += (_, _) => { searchBox.Text = string.Empty; searchBox.Focus(); };
            searchBox.Control.Padding = new Padding(0, 0, 22, 0);
            searchBox.Control.Controls.Add(clearSearch);

            // Both labels are created hidden.
            var viewLabel = new ToolStripLabel(StringDecoder.GetString596()) { ForeColor = Color.White, Margin = new Padding(5, 0, 5, 0), Visible = false };
            var searchLabel = new ToolStripLabel(StringDecoder.GetString597()) { ForeColor = Color.White, Margin = new Padding(20, 0, 5, 0), Visible = false };

            clearButton = new ToolStripButton(StringDecoder.GetString598()) { ForeColor = Color.White, Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, ToolTipText = StringDecoder.GetString599() };
            clearButton.Click += OnClearClick;
            copyButton = new ToolStripButton(StringDecoder.GetString600()) { ForeColor = Color.White, Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, ToolTipText = StringDecoder.GetString601() };
            copyButton.Click += OnCopyClick;
            pauseButton = new ToolStripButton(StringDecoder.GetString602()) { ForeColor = Color.White, Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, ToolTipText = StringDecoder.GetString603() };
            pauseButton.Click += OnPauseClick;
            latestButton = new ToolStripButton(StringDecoder.GetString604()) { ForeColor = Color.White, Alignment = ToolStripItemAlignment.Right, DisplayStyle = ToolStripItemDisplayStyle.ImageAndText, ToolTipText = StringDecoder.GetString605() };
            latestButton.Click += OnLatestClick;

            toolbar.Items.Add(viewLabel);
            toolbar.Items.Add(viewModeCombo);
            toolbar.Items.Add(rowLimitCombo);
            toolbar.Items.Add(new ToolStripSeparator());
            toolbar.Items.Add(searchLabel);
            toolbar.Items.Add(searchBox);
            toolbar.Items.Add(new ToolStripSeparator());
            // The toggle's CheckedChanged handler registers or removes the scheduled startup task.
            // SyncStartupTaskAsync later sets the toggle from config.
            startupToggle = new ToggleSwitch();
            startupToggle.CheckedChanged += OnStartupToggleChanged;
            startupToggleHost = new ToolStripControlHost(startupToggle) { Margin = new Padding(10, 0, 5, 3), Alignment = ToolStripItemAlignment.Left };
            toolbar.Items.Add(startupToggleHost);
            var startupLabel = new ToolStripLabel(StringDecoder.GetString606()) { ForeColor = Color.White, Margin = new Padding(0, 0, 15, 0) };
            toolbar.Items.Add(startupLabel);
            toolbar.Items.Add(clearButton);
            toolbar.Items.Add(copyButton);
            toolbar.Items.Add(pauseButton);
            toolbar.Items.Add(latestButton);
            Controls.Add(toolbar);

            gridPanel = new Panel() { BackColor = ThemeColors.PanelBackground, Dock = DockStyle.Fill, Padding = new Padding(10, 35, 10, 10) };
            Controls.Add(gridPanel);
            logGrid = new DataGridView() {
                AllowUserToAddRows = false, AllowUserToResizeRows = false, BackgroundColor = ThemeColors.PanelBackground, BorderStyle = BorderStyle.None, ReadOnly = true,
                RowHeadersVisible = false, ScrollBars = ScrollBars.Vertical, SelectionMode = DataGridViewSelectionMode.FullRowSelect, Dock = DockStyle.Fill
            };

            rowMenu = new ContextMenuStrip() { BackColor = ThemeColors.WindowBackground, ShowImageMargin = false };
            rowMenu.Renderer = new ThemedToolStripRenderer();
            // The menu's copy item uses the same CopySelection path as Ctrl+C.
            var copyItem = new ToolStripMenuItem(StringDecoder.GetString600()) { ForeColor = Color.White };
            copyItem.Click += (_, _) => CopySelection();
            rowMenu.Items.Add(copyItem);
            // Menu items are given Names so that OnRowMenuOpening can find them by key and show or
            // hide them for each row.
            var filterItem = new ToolStripMenuItem(StringDecoder.GetString607()) { Name = StringDecoder.GetString608(), ForeColor = Color.White };
            filterItem.Click += OnFilterByProcessClick;
            rowMenu.Items.Add(filterItem);
            var openLocationItem = new ToolStripMenuItem(StringDecoder.GetString609()) { Name = StringDecoder.GetString610(), ForeColor = Color.White };
            openLocationItem.Click += OnOpenLocationClick;
            rowMenu.Items.Add(openLocationItem);
            rowMenu.Items.Add(new ToolStripSeparator());
            var ignoreExtensionItem = new ToolStripMenuItem(StringDecoder.GetString611()) { Name = StringDecoder.GetString612(), ForeColor = Color.White };
            ignoreExtensionItem.Click += OnIgnoreExtensionClick;
            rowMenu.Items.Add(ignoreExtensionItem);
            var ignoreFolderItem = new ToolStripMenuItem(StringDecoder.GetString613()) { Name = StringDecoder.GetString614(), ForeColor = Color.White };
            ignoreFolderItem.Click += OnIgnoreFolderClick;
            rowMenu.Items.Add(ignoreFolderItem);
            var trustProcessItem = new ToolStripMenuItem(StringDecoder.GetString615()) { Name = StringDecoder.GetString616(), ForeColor = Color.White };
            trustProcessItem.Click += OnTrustProcessClick;
            rowMenu.Items.Add(trustProcessItem);

            // The grid's handlers cover right-click selection, custom Shift range selection, hover
            // tooltips, and the wheel and scroll handling that pauses or resumes following.
            logGrid.ContextMenuStrip = rowMenu;
            rowMenu.Opening += OnRowMenuOpening;
            logGrid.CellMouseDown += OnCellMouseDown;
            logGrid.MouseDown += OnGridMouseDown;
            logGrid.CellMouseEnter += OnCellMouseEnter;
            logGrid.MouseMove += OnGridMouseMove;
            logGrid.MouseLeave += OnGridMouseLeave;
            logGrid.MouseWheel += OnGridMouseWheel;
            logGrid.Scroll += OnGridScroll;
            gridPanel.Controls.Add(logGrid);
            EnableDoubleBuffering(logGrid);
            CreateToolbarIcons();
            // This handler was attached after OnSearchTextChanged, so it sees the placeholder flag
            // already updated. The clear button shows only for real, non-empty text.
            searchBox.TextChanged += (_, _) => clearSearch.Visible = !string.IsNullOrEmpty(searchBox.Text) && !searchPlaceholderActive;
        }

        /// <summary>
        /// Draws the toolbar bitmaps once and keeps them. Later state changes only swap Image
        /// references, and Dispose releases the bitmaps. A drawing failure is swallowed, which
        /// leaves the buttons text-only.
        /// </summary>
        private void CreateToolbarIcons() {
            try {
                latestIconIdle = CreateArrowIcon(Color.White, 0);
                latestIconActive = CreateArrowIcon(ThemeColors.AccentCyan, 0);
                pauseIcon = CreatePauseIcon(0);
                resumeIcon = CreatePlayIcon(0);
                copyIcon = CreateCopyIcon(-1);
                clearIcon = CreateClearIcon(0);
                if (latestButton is not null) {
                    latestButton.Image = latestIconIdle;
                    latestButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                    latestButton.Margin = new Padding(0, 0, 5, 0);
                }
                if (pauseButton is not null) {
                    pauseButton.Image = pauseIcon;
                    pauseButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                    pauseButton.Margin = new Padding(5, 0, 5, 0);
                }
                if (copyButton is not null) {
                    copyButton.Image = copyIcon;
                    copyButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                    copyButton.Margin = new Padding(5, 0, 5, 0);
                }
                if (clearButton is not null) {
                    clearButton.Image = clearIcon;
                    clearButton.TextImageRelation = TextImageRelation.ImageBeforeText;
                    clearButton.Margin = new Padding(5, 0, 0, 0);
                }
            } catch { }
        }
        /// <summary>
        /// Returns a new 16×16 transparent bitmap with a filled downward triangle, which the caller
        /// then owns. offset moves it down; with offset 2 the tip sits at y=14.
        /// </summary>
        private static Bitmap CreateArrowIcon(Color color, int offset = 0) {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) {
                g.Clear(Color.Transparent);
                using var brush = new SolidBrush(color);
                g.FillPolygon(brush, new[] { new Point(4, 4 + offset), new Point(12, 4 + offset), new Point(8, 12 + offset) });
            }
            return bmp;
        }
        /// <summary>
        /// Two vertical bars, each 2 px wide and 11 px tall, at x=7 and x=11.
        /// </summary>
        private static Bitmap CreatePauseIcon(int offset = 0) {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) {
                g.Clear(Color.Transparent);
                using var brush = new SolidBrush(Color.White);
                g.FillRectangle(brush, 7, 3 + offset, 2, 11);
                g.FillRectangle(brush, 11, 3 + offset, 2, 11);
            }
            return bmp;
        }
        /// <summary>
        /// A triangle pointing right, in the magenta accent, used while following is paused.
        /// </summary>
        private static Bitmap CreatePlayIcon(int offset = 0) {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) {
                g.Clear(Color.Transparent);
                using var brush = new SolidBrush(ThemeColors.AccentMagenta);
                g.FillPolygon(brush, new[] { new Point(4, 3 + offset), new Point(12, 8 + offset), new Point(4, 13 + offset) });
            }
            return bmp;
        }
        /// <summary>
        /// Two overlapping 8×9 outlines, the front one with a 40-alpha white fill. The caller
        /// passes -1, which puts the top edge at y=3.
        /// </summary>
        private static Bitmap CreateCopyIcon(int offset = 0) {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) {
                g.Clear(Color.Transparent);
                using var pen = new Pen(Color.White, 1f);
                using var fill = new SolidBrush(Color.FromArgb(40, Color.White));
                int top = 4 + offset;
                g.FillRectangle(fill, 4, top, 8, 9);
                g.DrawRectangle(pen, 4, top, 8, 9);
                g.DrawRectangle(pen, 6, top + 2, 8, 9);
            }
            return bmp;
        }
        /// <summary>
        /// An X made of two 2 px diagonals from (4,4) to (12,12) and from (12,4) to (4,12), shifted
        /// down by offset.
        /// </summary>
        private static Bitmap CreateClearIcon(int offset = 0) {
            var bmp = new Bitmap(16, 16);
            using (var g = Graphics.FromImage(bmp)) {
                g.Clear(Color.Transparent);
                using var pen = new Pen(Color.White, 2f);
                g.DrawLine(pen, 4, 4 + offset, 12, 12 + offset);
                g.DrawLine(pen, 12, 4 + offset, 4, 12 + offset);
            }
            return bmp;
        }

        /// <summary>
        /// Creates five visible columns: the file path (fill width), process name, PID, operation
        /// and time. It also adds three hidden columns that later code fills with the process image
        /// path, the full file path and a SHA-256 hash. Tooltips, hints, filtering and trust
        /// actions read those hidden columns by name.
        /// </summary>
        private void ConfigureGrid() {
            logGrid.AutoGenerateColumns = false;
            logGrid.AllowUserToAddRows = false;
            logGrid.AllowUserToDeleteRows = false;
            logGrid.ReadOnly = true;
            logGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            logGrid.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            logGrid.RowHeadersVisible = false;
            logGrid.RowTemplate.Height = 32;
            logGrid.EnableHeadersVisualStyles = false;
            logGrid.ShowCellToolTips = false;
            logGrid.Columns.Clear();
            logGrid.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn { Name = StringDecoder.GetString617(), HeaderText = StringDecoder.GetString618(), DataPropertyName = StringDecoder.GetString617(), AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill, FillWeight = 200f },
                new DataGridViewTextBoxColumn { Name = StringDecoder.GetString619(), HeaderText = StringDecoder.GetString620(), DataPropertyName = StringDecoder.GetString619(), Width = 160 },
                new DataGridViewTextBoxColumn { Name = StringDecoder.GetString621(), HeaderText = StringDecoder.GetString622(), DataPropertyName = StringDecoder.GetString621(), Width = 60 },
                new DataGridViewTextBoxColumn { Name = StringDecoder.GetString623(), HeaderText = StringDecoder.GetString624(), DataPropertyName = StringDecoder.GetString623(), Width = 83 },
                new DataGridViewTextBoxColumn { Name = StringDecoder.GetString625(), HeaderText = StringDecoder.GetString625(), DataPropertyName = StringDecoder.GetString625(), Width = 92, DefaultCellStyle = new DataGridViewCellStyle { Format = StringDecoder.GetString626() } },
            });
            logGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = StringDecoder.GetString627(), Visible = false });
            logGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = StringDecoder.GetString628(), Visible = false });
            logGrid.Columns.Add(new DataGridViewTextBoxColumn { Name = StringDecoder.GetString629(), Visible = false });
            // Cached so that OnCellFormatting can read the operation value without a name lookup
            // on every cell paint.
            operationColumnIndex = logGrid.Columns[StringDecoder.GetString623()].Index;
            logGrid.ColumnHeadersDefaultCellStyle.BackColor = ThemeColors.WindowBackground;
            logGrid.ColumnHeadersDefaultCellStyle.ForeColor = ThemeColors.AccentCyan;
            logGrid.ColumnHeadersDefaultCellStyle.Font = new Font(logGrid.Font.FontFamily, logGrid.Font.Size + 2f, FontStyle.Bold);
            logGrid.DefaultCellStyle.BackColor = ThemeColors.PanelBackground;
            logGrid.DefaultCellStyle.ForeColor = ThemeColors.MutedText;
            logGrid.DefaultCellStyle.SelectionBackColor = Color.FromArgb(255, 50, 56, 70);
            logGrid.DefaultCellStyle.SelectionForeColor = Color.White;
            logGrid.DefaultCellStyle.Font = new Font(logGrid.Font.FontFamily, logGrid.Font.Size + 2f);
            logGrid.GridColor = Color.FromArgb(255, 60, 60, 70);
            logGrid.BackgroundColor = ThemeColors.PanelBackground;
            logGrid.BorderStyle = BorderStyle.None;
            logGrid.CellFormatting += OnCellFormatting;
            // Sorting stays off because other code treats row position as arrival order. TrimRows
            // removes index 0 as the oldest row, BuildProcessTooltip scans the rows above as
            // earlier events, and the Shift range uses raw indices.
            foreach (DataGridViewColumn column in logGrid.Columns) column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }

        /// <summary>
        /// Handles a right-click on a data row. It pauses following directly, without TogglePause,
        /// so nothing is flushed, and the row under the menu stays put. It then selects only that
        /// row and makes the clicked cell current, so the menu commands act on it.
        /// </summary>
        private void OnCellMouseDown(object? sender, DataGridViewCellMouseEventArgs e) {
            if (e.RowIndex < 0 || e.Button != MouseButtons.Right) return;
            // Right-click pauses following so the clicked row stays in place
            if (!isPaused) {
                isPaused = true;
                pauseButton.Text = StringDecoder.GetString630();
                pauseButton.ForeColor = ThemeColors.AccentMagenta;
                pauseButton.Image = resumeIcon;
            }
            logGrid.ClearSelection();
            if (e.RowIndex >= logGrid.Rows.Count) return;
            logGrid.Rows[e.RowIndex].Selected = true;
            if (e.ColumnIndex < 0 || e.ColumnIndex >= logGrid.Columns.Count) return;
            // Returns early when the clicked cell is already current, so CurrentCell is not
            // reassigned.
            if (logGrid.CurrentCell?.RowIndex == e.RowIndex && logGrid.CurrentCell?.ColumnIndex == e.ColumnIndex) return;
            logGrid.CurrentCell = logGrid.Rows[e.RowIndex].Cells[e.ColumnIndex];
        }

        /// <summary>
        /// Left-click selection is handled here rather than by the grid. Shift alone, with an
        /// anchor, selects every visible row between the anchor and the clicked row and keeps the
        /// anchor. With anchor 10 and a click on row 4, the visible rows 4 to 10 are selected. Any
        /// other click selects one row and moves the anchor.
        /// </summary>
        private void OnGridMouseDown(object? sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) return;
            int rowIndex = logGrid.HitTest(e.X, e.Y).RowIndex;
            if (rowIndex < 0 || rowIndex >= logGrid.RowCount) return;
            if (Control.ModifierKeys == Keys.Shift && selectionAnchor >= 0) {
                logGrid.ClearSelection();
                int from = Math.Min(selectionAnchor, rowIndex), to = Math.Max(selectionAnchor, rowIndex);
                for (int i = from; i <= to; i++) {
                    if (logGrid.Rows[i].Visible) logGrid.Rows[i].Selected = true;
                }
                return;
            }
            logGrid.ClearSelection();
            logGrid.Rows[rowIndex].Selected = true;
            selectionAnchor = rowIndex;
        }

        /// <summary>
        /// The wheel only matters while paused. A change of direction restarts the burst. Downward
        /// notches less than 400 ms apart add to the count, and the ninth, or reaching the bottom,
        /// resumes following through TogglePause, which also flushes the buffered events. Any
        /// upward notch resets the count.
        /// </summary>
        private void OnGridMouseWheel(object? sender, MouseEventArgs e) {
            if (isExiting || IsDisposed || !isPaused) return;
            var now = DateTime.UtcNow;
            bool down = e.Delta < 0;
            if (down != lastWheelDown) { scrollBurstCount = 0; lastScrollTime = now; }
            lastWheelDown = down;
            if (down) {
                if ((now - lastScrollTime).TotalMilliseconds < WheelBurstWindowMs) scrollBurstCount++;
                else scrollBurstCount = 1;
                lastScrollTime = now;
                // A burst of downward scrolling or reaching the bottom resumes following
                if (scrollBurstCount >= WheelBurstThreshold || IsScrolledToBottom()) {
                    if (isPaused) TogglePause();
                    scrollBurstCount = 0;
                }
            } else {
                scrollBurstCount = 0;
                lastScrollTime = now;
            }
        }

        /// <summary>
        /// Any scroll cancels a pending or visible tooltip. Scrolling up pauses following.
        /// Scrolling down while unseen events are flagged clears the indicator once the bottom is
        /// reached. While paused, a fast downward burst or reaching the bottom resumes following,
        /// using the same rule as the wheel.
        /// </summary>
        private void OnGridScroll(object? sender, ScrollEventArgs e) {
            if (isExiting || IsDisposed) return;
            tooltipTarget = null;
            tooltipTimer.Stop();
            tooltip?.Hide();
            var now = DateTime.UtcNow;
            if (e.NewValue < e.OldValue) {
                // Scrolling up pauses following
                if (!isPaused) TogglePause();
                scrollBurstCount = 0;
                lastScrollTime = now;
                return;
            }
            if (hasUnseenEvents && IsScrolledToBottom()) {
                hasUnseenEvents = false;
                latestButton.ForeColor = Color.White;
                latestButton.Image = latestIconIdle;
            }
            if (!isPaused) { lastScrollTime = now; return; }
            if ((now - lastScrollTime).TotalMilliseconds < WheelBurstWindowMs) scrollBurstCount++;
            else scrollBurstCount = 1;
            lastScrollTime = now;
            if (IsScrolledToBottom() || scrollBurstCount >= WheelBurstThreshold) {
                if (isPaused) TogglePause();
                scrollBurstCount = 0;
            }
        }

        /// <summary>
        /// Places the row's process name in the search box as real text. The placeholder flag is
        /// cleared first so that TextChanged stores it in searchText. The debounce timer that
        /// TextChanged started is then discarded, and the filter is applied at once.
        /// </summary>
        private void OnFilterByProcessClick(object? sender, EventArgs e) {
            if (logGrid.SelectedRows.Count == 0) return;
            var processName = logGrid.SelectedRows[0].Cells[StringDecoder.GetString619()].Value?.ToString();
            if (string.IsNullOrWhiteSpace(processName)) return;
            searchPlaceholderActive = false;
            searchBox.ForeColor = Color.White;
            searchBox.Text = processName;
            searchDebounceTimer?.Stop(); searchDebounceTimer?.Dispose(); searchDebounceTimer = null;
            ApplyFilter();
        }

        /// <summary>
        /// Chooses what to open. When the current cell is in the process-name or PID column, it
        /// uses the live process image path. Otherwise it uses the file path, and for a rename row
        /// ("old → new") the new path. An existing file is passed to the GetString423 program
        /// inside the argument text, otherwise its existing parent directory is passed. Every error
        /// is swallowed.
        /// </summary>
        private void OnOpenLocationClick(object? sender, EventArgs e) {
            try {
                if (logGrid.SelectedRows.Count == 0) return;
                var row = logGrid.SelectedRows[0];
                string? target = null;
                if (logGrid.CurrentCell is not null) {
                    var columnName = logGrid.Columns[logGrid.CurrentCell.ColumnIndex].Name;
                    if (columnName == StringDecoder.GetString619() || columnName == StringDecoder.GetString621()) {
                        if (int.TryParse(row.Cells[StringDecoder.GetString621()].Value?.ToString(), out var pid)) {
                            var info = TryGetProcessImage(pid);
                            if (info.HasValue) target = info.Value.path;
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(target)) {
                    var filePath = row.Cells[StringDecoder.GetString617()].Value?.ToString();
                    if (!string.IsNullOrWhiteSpace(filePath)) {
                        if (filePath.Contains('→')) {
                            var parts = filePath.Split(new[] { '→' }, 2).Select(part => part.Trim()).ToArray();
                            if (parts.Length == 2) target = parts[1];
                        } else {
                            target = filePath;
                        }
                    }
                }
                if (string.IsNullOrWhiteSpace(target)) return;
                if (File.Exists(target)) {
                    Process.Start(StringDecoder.GetString423(), StringDecoder.GetString631() + target + StringDecoder.GetString517());
                } else {
                    var dir = Path.GetDirectoryName(target);
                    if (!string.IsNullOrWhiteSpace(dir) && Directory.Exists(dir)) Process.Start(StringDecoder.GetString423(), dir);
                }
            } catch { }
        }

        // Resolve the executable path and signer of a live process
        private (string path, string signer, bool unsigned)? TryGetProcessImage(int pid) {
            try {
                string path;
                // When PathLookup fails, the process name is used. That is a bare name, not a
                // path, so File.Exists fails and callers that require a backslash reject it.
                if (PathLookup.TryGetProcessPath(pid, out var resolved)) path = resolved;
                else {
                    using var process = Process.GetProcessById(pid);
                    path = process.ProcessName;
                }
                if (string.IsNullOrWhiteSpace(path)) return null;
                var signer = StringDecoder.GetString324();
                var unsigned = true;
                // The signer is read from the certificate that X509Certificate2 obtains from the
                // file. If loading fails, the placeholder signer remains and unsigned stays true.
                if (File.Exists(path)) {
                    try {
                        using var cert = new X509Certificate2(path);
                        signer = cert.GetNameInfo(X509NameType.SimpleName, false);
                        unsigned = false;
                    } catch { }
                }
                return (path, signer, unsigned);
            } catch {
                return null;
            }
        }

        /// <summary>
        /// Walks from pid up through its parents and returns the names joined with a separator,
        /// root first. For pid 300 with parent 200 whose parent is 4, it collects 300 and then 200,
        /// stops at 4, and reverses to 200 then 300. The visited set stops cycles. The result is
        /// cached for one minute, and failures are cached too.
        /// </summary>
        internal static string BuildProcessChain(int pid) {
            if (ParentChainCache.TryGetValue(pid, out var cached) && DateTime.UtcNow - cached.time < ParentChainTtl) return cached.chain;
            var parts = new List<string>();
            var visited = new HashSet<int>();
            int current = pid;
            bool first = true;
            while (!visited.Contains(current)) {
                visited.Add(current);
                try {
                    using var process = Process.GetProcessById(current);
                    string name;
                    try { name = process.ProcessName; } catch { name = StringDecoder.GetString330(); }
                    parts.Add($"{name}{StringDecoder.GetString632()}{current}{StringDecoder.GetString333()}");
                    var parent = GetParentProcessId(process);
                    // GetParentProcessId returns -1 on failure. That, any PID up to 4, or a
                    // process that is its own parent ends the walk.
                    if (parent <= 4 || parent == current) break;
                    current = parent;
                    // Once the walk has moved past the starting PID, a failure on an ancestor ends
                    // it without adding a placeholder entry.
                    first = false;
                } catch (ArgumentException) {
                    if (first) parts.Add($"{StringDecoder.GetString633()}{current}{StringDecoder.GetString333()}");
                    break;
                } catch (InvalidOperationException) {
                    if (first) parts.Add($"{StringDecoder.GetString634()}{current}{StringDecoder.GetString333()}");
                    break;
                } catch (Win32Exception) {
                    break;
                }
            }
            // If nothing was collected, for example because the first lookup raised
            // Win32Exception, a single fallback entry keeps the chain non-empty.
            if (parts.Count == 0) parts.Add($"{StringDecoder.GetString635()}{pid}{StringDecoder.GetString333()}");
            parts.Reverse();
            var chain = string.Join(StringDecoder.GetString30(), parts);
            ParentChainCache[pid] = (chain, DateTime.UtcNow);
            return chain;
        }

        /// <summary>
        /// Opens a local CIM session for each call (a null computer name) and queries one instance
        /// filtered by this process's ID, then reads a uint property. Each ancestor in a chain
        /// costs one session and query, which is why BuildProcessChain caches its results. Any
        /// failure, or no match, returns -1.
        /// </summary>
        private static int GetParentProcessId(Process process) {
            try {
                using var session = CimSession.Create(null);
                var query = $"{StringDecoder.GetString636()}{process.Id}";
                var instance = session.QueryInstances(StringDecoder.GetString637(), StringDecoder.GetString638(), query).FirstOrDefault();
                if (instance is not null && instance.CimInstanceProperties[StringDecoder.GetString639()]?.Value is uint parentId) return (int)parentId;
            } catch { }
            return -1;
        }

        internal static void PruneProcessCache() {
            try {
                var cutoff = DateTime.UtcNow.AddMinutes(-5);
                // A ConcurrentDictionary can be enumerated while entries are removed, so pruning
                // needs no snapshot.
                foreach (var entry in ParentChainCache) {
                    if (entry.Value.time < cutoff) ParentChainCache.TryRemove(entry.Key, out _);
                }
            } catch { }
        }

        /// <summary>
        /// Classifies by lower-cased file name only, so a listed name matches in any directory. A
        /// blank path counts as critical system, which hides the trust menu item. The
        /// critical-system list is checked before the high-risk list.
        /// </summary>
        internal static ProcessTrustCategory ClassifyProcessPath(string path) {
            if (string.IsNullOrWhiteSpace(path)) return ProcessTrustCategory.CriticalSystem;
            var fileName = Path.GetFileName(path).ToLowerInvariant();
            if (ExclusionLists.CriticalSystemProcesses.Contains(fileName)) return ProcessTrustCategory.CriticalSystem;
            if (ExclusionLists.HighRiskRuntimes.Contains(fileName)) return ProcessTrustCategory.HighRiskRuntime;
            return ProcessTrustCategory.Normal;
        }

        /// <summary>
        /// Arms the hover timer only for the file-path, process-name and PID columns. Headers and
        /// other columns cancel any tooltip. While the pointer is over a visible tooltip, nothing
        /// changes, so the user can move onto it.
        /// </summary>
        private void OnCellMouseEnter(object? sender, DataGridViewCellEventArgs e) {
            if (isExiting || IsDisposed) return;
            try {
                if (tooltip is not null && tooltip.Visible && tooltip.ContainsPoint(Cursor.Position)) return; // Keep visible while hovering
                if (e.RowIndex < 0 || e.ColumnIndex < 0) {
                    tooltipTarget = null; tooltipTimer.Stop(); tooltip?.Hide();
                    return;
                }
                var columnName = logGrid.Columns[e.ColumnIndex].Name;
                bool processKind = columnName == StringDecoder.GetString619() || columnName == StringDecoder.GetString621();
                bool pathKind = columnName == StringDecoder.GetString617();
                if (!processKind && !pathKind) {
                    tooltipTarget = null; tooltipTimer.Stop(); tooltip?.Hide();
                    return;
                }
                tooltipTarget = (e.RowIndex, e.ColumnIndex);
                tooltipTimer.Stop();
                tooltipTimer.Start();
            } catch {
                tooltipTarget = null; tooltipTimer.Stop(); tooltip?.Hide();
            }
        }

        /// <summary>
        /// Hiding the window, including hiding to the tray, cancels any pending or visible tooltip.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e) {
            base.OnVisibleChanged(e);
            if (!Visible) ResetTooltip();
        }
        private void ResetTooltip() {
            tooltipTarget = null;
            tooltipTimer.Stop();
            if (tooltip is not null) tooltip.Hide();
        }
        /// <summary>
        /// Only acts while a tooltip is showing. It hides the tooltip when the pointer moves onto
        /// the header or empty grid area, unless the pointer is over the tooltip itself.
        /// </summary>
        private void OnGridMouseMove(object? sender, MouseEventArgs e) {
            if (isExiting || IsDisposed) return;
            try {
                if (tooltip is null || !tooltip.Visible) return;
                if (tooltip.ContainsPoint(Cursor.Position)) return;
                if (logGrid.HitTest(e.X, e.Y).RowIndex < 0) {
                    tooltipTarget = null; tooltipTimer.Stop(); tooltip?.Hide();
                }
            } catch { }
        }
        /// <summary>
        /// Leaving the grid hides the tooltip unless the pointer has moved onto it.
        /// </summary>
        private void OnGridMouseLeave(object? sender, EventArgs e) {
            if (isExiting || IsDisposed) return;
            if (tooltip is not null && tooltip.Visible && tooltip.ContainsPoint(Cursor.Position)) return;
            tooltipTarget = null; tooltipTimer.Stop(); tooltip?.Hide();
        }
        /// <summary>
        /// The tooltip form is created lazily, once, with this form as owner. Dispose releases it.
        /// </summary>
        private void EnsureTooltip() {
            if (isExiting || IsDisposed) return;
            if (tooltip is not null) return;
            tooltip = new TooltipForm() { Owner = this };
        }
        private void ShowTooltip(string text, Rectangle cellRect, TooltipKind kind) {
            if (isExiting || IsDisposed) return;
            if (string.IsNullOrWhiteSpace(text)) return;
            EnsureTooltip();
            // Hit-tests the cell rectangle's top-left corner, in grid coordinates, to find the
            // column name for placement.
            int columnIndex = logGrid.HitTest(cellRect.X, cellRect.Y).ColumnIndex;
            var columnName = logGrid.Columns[columnIndex].Name;
            var location = GetTooltipLocation(cellRect, columnName, kind);
            tooltip.ShowTooltip(text, location, kind, preferredParentIndex);
            tooltip.Owner = this;
        }
        /// <summary>
        /// Process tooltips are right-aligned to the cell. The tooltip is first shown with empty
        /// text at the origin so that its Width can be read, then placed so that its right edge
        /// meets the cell's right edge: with an anchor at x=900 and a width of 320, the left edge
        /// is 580. Path tooltips sit 2 px below the cell's bottom-left corner.
        /// </summary>
        private Point GetTooltipLocation(Rectangle cellRect, string columnName, TooltipKind kind) {
            if (kind == TooltipKind.Process) {
                // Right-align process tooltips with the cell edge; measure the tooltip first
                var anchor = logGrid.PointToScreen(new Point(cellRect.Right, cellRect.Top));
                tooltip.ShowTooltip(string.Empty, new Point(0, 0), TooltipKind.Process, -1);
                tooltip.Owner = this;
                int width = tooltip.Width;
                return new Point(anchor.X - width, anchor.Y);
            }
            return logGrid.PointToScreen(new Point(cellRect.Left, cellRect.Bottom + 2));
        }

        /// <summary>
        /// Runs once per arming, because it stops itself. The stored cell is checked again because
        /// rows may have been trimmed during the 500 ms delay.
        /// </summary>
        private void OnTooltipTimerTick(object? sender, EventArgs e) {
            if (isExiting || IsDisposed) return;
            if (tooltip is not null && tooltip.Visible && tooltip.ContainsPoint(Cursor.Position)) return; // Keep visible while hovering
            tooltipTimer.Stop(); if (!tooltipTarget.HasValue) return;

            var (rowIndex, columnIndex) = tooltipTarget.Value;
            if (rowIndex >= 0 && rowIndex < logGrid.RowCount && columnIndex >= 0 && columnIndex < logGrid.ColumnCount) {
                ShowCellTooltip(rowIndex, columnIndex);
            } else {
                tooltip?.Hide();
            }
        }

        /// <summary>
        /// Path cells get a tooltip only when it adds something. A rename row is split once on the
        /// separator text into two labelled lines. Other paths appear only when truncated, measured
        /// against the cell width minus 8: a 410 px path in a 400 px cell shows, because 410 &gt;
        /// 392. Process cells use BuildProcessTooltip.
        /// </summary>
        private void ShowCellTooltip(int rowIndex, int columnIndex) {
            if (isExiting || IsDisposed) return;
            if (rowIndex < 0 || rowIndex >= logGrid.RowCount || columnIndex < 0 || columnIndex >= logGrid.ColumnCount) {
                tooltip?.Hide(); return;
            }
            var colName = logGrid.Columns[columnIndex].Name;
            bool procKind = colName == StringDecoder.GetString619() || colName == StringDecoder.GetString621();
            bool pathKind = colName == StringDecoder.GetString617();
            var cellRect = logGrid.GetCellDisplayRectangle(columnIndex, rowIndex, true);
            if (pathKind) {
                var full = logGrid.Rows[rowIndex].Cells[StringDecoder.GetString617()].Value?.ToString() ?? string.Empty;
                string combined;
                if (full.Contains('→')) {
                    try {
                        var parts = full.Split(new[] { StringDecoder.GetString640() }, 2, StringSplitOptions.None).Select(part => part.Trim()).ToArray();
                        if (parts.Length == 2) combined = $"{StringDecoder.GetString641()}{Environment.NewLine}{parts[0]}{StringDecoder.GetString642()}{Environment.NewLine}{parts[1]}"; else combined = full;
                    } catch { combined = full; }
                } else {
                    var font = logGrid[columnIndex, rowIndex].InheritedStyle.Font ?? logGrid.Font;
                    var truncated = TextRenderer.MeasureText(full, font).Width > cellRect.Width - 8; if (!truncated) { tooltip?.Hide(); return; } combined = full;
                }
                ShowTooltip(combined, cellRect, TooltipKind.FilePath);
                return;
            }
            if (procKind) {
                var text = BuildProcessTooltip(rowIndex);
                if (string.IsNullOrWhiteSpace(text)) { tooltip?.Hide(); return; }
                ShowTooltip(text, cellRect, TooltipKind.Process);
            }
        }
        /// <summary>
        /// Each tick handles up to 250 events, then up to 100 hints, which is at most 5000 events a
        /// second at the 50 ms interval. Paused events go to the bounded buffer. The others become
        /// grid rows through AddLogRow, which matches each new row against the search on its own.
        /// </summary>
        private void OnUiPumpTick(object? sender, EventArgs e) {
            if (isExiting || IsDisposed) return;
            // Limit events processed per tick to prevent UI freeze during mass file renames
            const int maxBatchSize = 250;
            bool uiChanged = false;

            for (int i = 0; i < maxBatchSize && incomingEvents.TryDequeue(out var item); i++) {
                if (isPaused) {
                    // Following disabled: buffer instead of displaying
                    var limit = Math.Max(100, maxLogRows);
                    // With maxLogRows at 1000, the buffer keeps the newest 1000 events, and the
                    // 1001st pushes out the oldest.
                    if (pausedEvents.Count >= limit) pausedEvents.Dequeue();
                    pausedEvents.Enqueue(item);
                    // Show latest-event indicator when buffering
                    if (!hasUnseenEvents) { hasUnseenEvents = true; latestButton.ForeColor = ThemeColors.AccentCyan; latestButton.Image = latestIconActive; }
                } else {
                    AddLogRow(item);
                    uiChanged = true;
                }
            }

            // Batch-process runtime hints (hash/path) to reduce UI calls
            const int pathBatchSize = 100;
            for (int i = 0; i < pathBatchSize && pendingHints.TryDequeue(out var u); i++) { ApplyProcessHints(u.pid, u.path, u.hash); uiChanged = true; }

            // Only reapply filter if something actually changed to keep scrolling smooth
            if (uiChanged && !string.IsNullOrWhiteSpace(searchText)) ApplyFilter();
        }

        /// <summary>
        /// Selects the row, scrolls it to the top and flashes it in the accent colour for 350 ms.
        /// The original colour is restored only if the row is still attached to the grid. A row
        /// already showing the accent colour is not flashed again, so the accent is never saved as
        /// the colour to restore.
        /// </summary>
        internal void FocusLogRow(int index) {
            if (index < 0 || index >= logGrid.RowCount) return;
            logGrid.ClearSelection();
            logGrid.Rows[index].Selected = true;
            logGrid.CurrentCell = logGrid.Rows[index].Cells[0];
            logGrid.FirstDisplayedScrollingRowIndex = index;
            var row = logGrid.Rows[index];
            if (row.DefaultCellStyle.BackColor != ThemeColors.AccentCyan) {
                var orig = row.DefaultCellStyle.BackColor;
                row.DefaultCellStyle.BackColor = ThemeColors.AccentCyan;
                var t = new System.Windows.Forms.Timer() { Interval = 350 };
                t.Tick += (_, _) => {
                    if (!row.IsNewRow && row.DataGridView is not null) row.DefaultCellStyle.BackColor = orig;
                    t.Stop(); t.Dispose();
                };
                t.Start();
            }
        }

        /// <summary>
        /// Composes the process tooltip text. When live cached info lacks a real path, it borrows
        /// the path and hash from an earlier row of the same process. It then fills the name, PID,
        /// description, signer and hash lines and appends the indented process chain. Live cache
        /// entries are updated as a side effect. Any exception returns empty text, and the caller
        /// then hides the tooltip.
        /// </summary>
        private string BuildProcessTooltip(int rowIndex) {
            try {
                var row = logGrid.Rows[rowIndex];
                if (!int.TryParse(row.Cells[StringDecoder.GetString621()]?.Value?.ToString(), out var pid)) return string.Empty;

                var eventValue = logGrid.Columns.Contains(StringDecoder.GetString627()) ? row.Cells[StringDecoder.GetString627()]?.Value?.ToString() : null;
                var hashCell = logGrid.Columns.Contains(StringDecoder.GetString629()) ? row.Cells[StringDecoder.GetString629()]?.Value?.ToString() : null;
                var notesValue = logGrid.Columns.Contains(StringDecoder.GetString643()) ? row.Cells[StringDecoder.GetString643()]?.Value?.ToString() : null;
                var liveProc = FileInfoCache.Get(pid);

                preferredParentIndex = -1; // default: no special row preference
                var processDesc = StringDecoder.GetString29();
                var processName = StringDecoder.GetString330();
                var pidText = $"{StringDecoder.GetString644()}{pid}";
                var certSubject = StringDecoder.GetString645();
                var sha = StringDecoder.GetString646();
                var additionalChain = new List<string>();
                bool resolvedFromFamily = false;
                // Only a path containing a backslash counts as resolved. Otherwise the rows above
                // are searched, oldest first, for the same process name, ignoring case, whose
                // hidden path has a backslash. The first match supplies the path and hash, and its
                // index becomes preferredParentIndex.
                if (!(liveProc is not null && !string.IsNullOrWhiteSpace(liveProc.GetImagePath()) && liveProc.GetImagePath().Contains('\\'))) {
                    // Scan up the table for an earlier row of the same process with a resolved path
                    var rowProcessName = row.Cells[StringDecoder.GetString619()]?.Value?.ToString();
                    if (!string.IsNullOrWhiteSpace(rowProcessName)) {
                        for (int i = 0; i < rowIndex; i++) {
                            var candidateRow = logGrid.Rows[i];
                            if (!string.Equals(candidateRow.Cells[StringDecoder.GetString619()]?.Value?.ToString(),
                                               rowProcessName,
                                               StringComparison.OrdinalIgnoreCase)) continue;
                            var candidatePath = candidateRow.Cells[StringDecoder.GetString627()]?.Value?.ToString();
                            if (!string.IsNullOrWhiteSpace(candidatePath) && candidatePath.Contains('\\')) {
                                resolvedFromFamily = true;
                                eventValue = candidatePath;
                                hashCell = candidateRow.Cells[StringDecoder.GetString629()]?.Value?.ToString();
                                preferredParentIndex = i;
                                break;
                            }
                        }
                    }
                }

                // With no live cache entry, everything comes from the row. The description comes
                // from the hidden path or notes cell, whichever has a backslash first. The PID
                // text gets the GetString647 suffix, and the hash comes from the hash cell.
                if (liveProc is null) {
                    string? candidate = null;
                    if (!string.IsNullOrWhiteSpace(eventValue) && eventValue.Contains('\\')) candidate = eventValue;
                    else if (!string.IsNullOrWhiteSpace(notesValue) && notesValue.Contains('\\')) candidate = notesValue;
                    if (!string.IsNullOrWhiteSpace(candidate)) processDesc = candidate;

                    processName = row.Cells[StringDecoder.GetString619()]?.Value?.ToString() ?? (processDesc.Contains('\\') ? Path.GetFileName(processDesc) : StringDecoder.GetString330());
                    if (string.IsNullOrWhiteSpace(processName)) processName = StringDecoder.GetString330();
                    pidText = $"{StringDecoder.GetString644()}{pid}{StringDecoder.GetString647()}";
                    certSubject = StringDecoder.GetString645();
                    sha = !string.IsNullOrWhiteSpace(hashCell) ? hashCell : StringDecoder.GetString646();
                    var chain = BuildProcessChain(pid);
                    if (!string.IsNullOrWhiteSpace(chain)) {
                        var segments = chain.Split(new[] { StringDecoder.GetString640() }, StringSplitOptions.RemoveEmptyEntries);
                        for (int i = 0; i < segments.Length; i++) {
                            var text = segments[i].Trim();
                            // Each chain line after the first is indented by the base prefix plus
                            // GetString515 left-padded to i*2 characters, so deeper ancestors move
                            // right by two columns each.
                            var prefix = i == 0 ? StringDecoder.GetString648() : StringDecoder.GetString648() + StringDecoder.GetString515().PadLeft(i * 2) + StringDecoder.GetString649();
                            var idx = text.IndexOf(StringDecoder.GetString650(), StringComparison.OrdinalIgnoreCase);
                            if (idx > 0) {
                                var left = text.Substring(0, idx).Trim();
                                var right = text.Substring(idx).Trim();
                                additionalChain.Add(prefix + left + StringDecoder.GetString6() + right);
                            } else {
                                additionalChain.Add(prefix + text);
                            }
                        }
                    }
                } else {
                    // The path is chosen from the live image path, then the row's path, then
                    // notes. When the live entry had no path, the chosen one is written back into
                    // it. Finding no path marks the entry disabled before FileInfoCache.Refresh.
                    string? pathCandidate = null;
                    if (!string.IsNullOrWhiteSpace(liveProc.GetImagePath()) && liveProc.GetImagePath().Contains('\\')) pathCandidate = liveProc.GetImagePath();
                    else if (!string.IsNullOrWhiteSpace(eventValue) && eventValue.Contains('\\')) {
                        pathCandidate = eventValue; if (string.IsNullOrWhiteSpace(liveProc.GetImagePath())) liveProc.SetImagePath(eventValue);
                    } else if (!string.IsNullOrWhiteSpace(notesValue) && notesValue.Contains('\\')) {
                        pathCandidate = notesValue; if (string.IsNullOrWhiteSpace(liveProc.GetImagePath())) liveProc.SetImagePath(notesValue);
                    }
                    if (string.IsNullOrWhiteSpace(pathCandidate) || !pathCandidate.Contains('\\')) {
                        liveProc.SetIsEnabled(false); processDesc = StringDecoder.GetString29();
                    } else processDesc = pathCandidate;
                    FileInfoCache.Refresh(liveProc);
                    processName = !string.IsNullOrWhiteSpace(liveProc.GetProcessName()) ? liveProc.GetProcessName() : processDesc.Contains('\\') ? Path.GetFileName(processDesc) : StringDecoder.GetString330();
                    if (string.IsNullOrWhiteSpace(processName)) processName = StringDecoder.GetString330();

                    // Enabled entries show the bare PID. Otherwise the age since creation is shown
                    // in the largest fitting unit, with Math.Round's default to-even rounding: 90
                    // s is 1.5 min, shown as 2 minutes, while 150 s is 2.5 min, shown as 2.
                    if (liveProc.GetIsEnabled()) {
                        pidText = $"{StringDecoder.GetString644()}{pid}";
                    } else if (liveProc.GetCreated() != default) {
                        var age = DateTime.UtcNow - liveProc.GetCreated();
                        string ago;
                        if (age.TotalSeconds < 60) {
                            ago = (Math.Round(age.TotalSeconds)) + StringDecoder.GetString651();
                        } else if (age.TotalMinutes < 60) {
                            ago = (Math.Round(age.TotalMinutes)) + StringDecoder.GetString652();
                        } else if (age.TotalHours < 24) {
                            ago = (Math.Round(age.TotalHours)) + StringDecoder.GetString653();
                        } else {
                            ago = (Math.Round(age.TotalDays)) + StringDecoder.GetString654();
                        }
                        pidText = $"{StringDecoder.GetString644()}{pid}{StringDecoder.GetString655()}{ago}";
                    } else pidText = $"{StringDecoder.GetString644()}{pid}{StringDecoder.GetString647()}";
                    var status = liveProc.GetStatus();
                    switch (status) {
                        case SignerStatus.Trusted:
                            certSubject = StringDecoder.GetString656() + (liveProc.GetIsSigned() ? liveProc.GetPublisher() + StringDecoder.GetString657() : liveProc.GetPublisher());
                            break;
                        case SignerStatus.MicrosoftCatalog:
                            certSubject = StringDecoder.GetString658();
                            break;
                        case SignerStatus.Unsigned:
                        case SignerStatus.MalformedSignature:
                        case SignerStatus.Blocked:
                            certSubject = StringDecoder.GetString659() + liveProc.GetNote();
                            break;
                        case SignerStatus.Unverified:
                            certSubject = StringDecoder.GetString660() + liveProc.GetNote() + StringDecoder.GetString333();
                            break;
                        case SignerStatus.UnknownPublisher:
                        case SignerStatus.Unavailable:
                        default:
                            certSubject = StringDecoder.GetString661() + (liveProc.GetNote() ?? StringDecoder.GetString330());
                            break;
                    }

                    // A hash already in the row wins. Otherwise the cached or freshly computed
                    // hash is written into the hash cell, so later tooltips and hints find it
                    // there.
                    if (!string.IsNullOrWhiteSpace(hashCell)) sha = hashCell;
                    else {
                        var hashValue = liveProc.GetSha256() ?? FileInfoCache.ComputeHash(liveProc);
                        if (!string.IsNullOrWhiteSpace(hashValue) && logGrid.Columns.Contains(StringDecoder.GetString629())) row.Cells[StringDecoder.GetString629()].Value = hashValue;
                        sha = !string.IsNullOrWhiteSpace(hashValue) ? hashValue : StringDecoder.GetString646();
                    }
                    var chain = BuildProcessChain(pid).Split(new[] { StringDecoder.GetString640() }, StringSplitOptions.RemoveEmptyEntries);
                    additionalChain = new(chain.Length);
                    for (int i = 0; i < chain.Length; i++) {
                        var segment = chain[i].Trim();
                        var prefix = i == 0 ? StringDecoder.GetString648() : StringDecoder.GetString648() + StringDecoder.GetString515().PadLeft(i * 2) + StringDecoder.GetString649();
                        var idx = segment.IndexOf(StringDecoder.GetString650(), StringComparison.OrdinalIgnoreCase);
                        if (idx > 0) {
                            var left = segment.Substring(0, idx).Trim();
                            var right = segment.Substring(idx).Trim();
                            additionalChain.Add(prefix + left + StringDecoder.GetString6() + right);
                        } else {
                            additionalChain.Add(prefix + segment);
                        }
                    }
                }

                // The chain section is added only when the chain has at least two entries, that
                // is, when a parent was found.
                var extended = additionalChain.Count >= 2;
                using var measureGraphics = logGrid.CreateGraphics();
                // The label column width is the widest of the four labels plus 6 pixels. PadRight
                // takes a character count, so the width is divided by the width of one digit,
                // which gives rough alignment.
                var cw = (new[] { StringDecoder.GetString662(), StringDecoder.GetString663(), StringDecoder.GetString664(), StringDecoder.GetString665() }
                    .Max(label => TextRenderer.MeasureText(measureGraphics, label, logGrid.Font).Width) + 6)
                    / Math.Max(1, TextRenderer.MeasureText(measureGraphics, "0", logGrid.Font, Size.Empty, TextFormatFlags.NoPadding).Width);
                var sbuf = new StringBuilder(512);
                sbuf.AppendLine(resolvedFromFamily ? StringDecoder.GetString667() : StringDecoder.GetString666());
                sbuf.AppendLine();
                sbuf.AppendLine($"{StringDecoder.GetString662().PadRight(cw)}{processName}{StringDecoder.GetString331()}{pidText}{StringDecoder.GetString333()}");
                sbuf.AppendLine($"{StringDecoder.GetString663().PadRight(cw)}{processDesc}");
                sbuf.AppendLine($"{StringDecoder.GetString664().PadRight(cw)}{certSubject}");
                sbuf.AppendLine($"{StringDecoder.GetString665().PadRight(cw)}{sha}");
                if (extended) {
                    sbuf.AppendLine();
                    sbuf.AppendLine();
                    sbuf.AppendLine(StringDecoder.GetString668());
                    sbuf.AppendLine();
                    foreach (var line in additionalChain) {
                        sbuf.AppendLine(line);
                    }
                }
                return sbuf.ToString();
            } catch {
                return string.Empty;
            }
        }

        // Apply runtime hints (path, hash) to all rows of a given PID
        private void ApplyProcessHints(int pid, string? path, string? hash) {
            // A path hint is accepted only when it contains GetString27, and a hash hint only at
            // exactly 64 characters, so a 40-character value is dropped. Existing values are never
            // overwritten: a path fills only an empty or placeholder cell, and a hash fills only
            // an empty cell. Each hint scans every row comparing PID text.
            try {
                if (logGrid.Columns.Count == 0) return;
                var hasPathColumn = logGrid.Columns.Contains(StringDecoder.GetString627());
                var hasHashColumn = logGrid.Columns.Contains(StringDecoder.GetString629());
                if (!hasPathColumn && !hasHashColumn) return;

                var pidStr = pid.ToString();
                bool wantPath = !string.IsNullOrWhiteSpace(path) && path.Contains(StringDecoder.GetString27());
                bool wantHash = !string.IsNullOrWhiteSpace(hash) && hash.Length == 64;
                foreach (DataGridViewRow row in logGrid.Rows) {
                    if (row.IsNewRow) continue;
                    if (!string.Equals(row.Cells[StringDecoder.GetString621()]?.Value?.ToString(), pidStr, StringComparison.Ordinal)) continue;
                    if (hasPathColumn && wantPath) {
                        var cur = row.Cells[StringDecoder.GetString627()]?.Value?.ToString();
                        if (string.IsNullOrWhiteSpace(cur) || cur.Equals(StringDecoder.GetString29(), StringComparison.OrdinalIgnoreCase)) row.Cells[StringDecoder.GetString627()].Value = path;
                    }
                    if (hasHashColumn && wantHash) {
                        var curHash = row.Cells[StringDecoder.GetString629()]?.Value?.ToString();
                        if (string.IsNullOrWhiteSpace(curHash)) row.Cells[StringDecoder.GetString629()].Value = hash;
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Refreshes the menu for the selected row. Trust starts hidden and Open Location starts
        /// shown. If there is no selection, the PID does not parse, or the process can no longer be
        /// resolved, those defaults stay. A resolved path without a backslash hides trust. Open
        /// Location requires the executable and its folder to exist.
        /// </summary>
        private void OnRowMenuOpening(object? sender, CancelEventArgs e) {
            if (isExiting || IsDisposed) { e.Cancel = true; return; }
            if (rowMenu.Items[StringDecoder.GetString616()] is not ToolStripMenuItem trustProcessItem || rowMenu.Items[StringDecoder.GetString610()] is not ToolStripMenuItem openLocationItem) return;
            trustProcessItem.Visible = false; openLocationItem.Visible = true;
            if (logGrid.SelectedRows.Count == 0) return;
            if (!int.TryParse(logGrid.SelectedRows[0].Cells[StringDecoder.GetString621()].Value?.ToString(), out var pid)) return;
            var info = TryGetProcessImage(pid);
            if (!info.HasValue) return;
            var exePath = info.Value.path;
            if (string.IsNullOrWhiteSpace(exePath) || !exePath.Contains('\\')) { trustProcessItem.Visible = false; return; }
            openLocationItem.Visible = !string.IsNullOrWhiteSpace(exePath) && File.Exists(exePath) && Path.GetDirectoryName(exePath) is { } dir && Directory.Exists(dir);
            // Trust is offered only for Normal paths. Critical-system and high-risk names keep it
            // hidden.
            switch (ClassifyProcessPath(exePath)) {
                case ProcessTrustCategory.CriticalSystem:
                case ProcessTrustCategory.HighRiskRuntime:
                    // Do not offer trust for critical system or known high-risk runtime hosts
                    trustProcessItem.Visible = false;
                    break;
                case ProcessTrustCategory.Normal:
                    trustProcessItem.Visible = true;
                    break;
            }
        }
        /// <summary>
        /// Collects the lower-cased, dot-prefixed extensions of the selected rows' file paths. For
        /// a rename row, Path.GetExtension reads the text after the last dot, so "a.txt → a.locked"
        /// gives ".locked". After confirmation, any new extension is added, the config is saved and
        /// reloaded, the monitor is updated, and the grid is refiltered.
        /// </summary>
        private void OnIgnoreExtensionClick(object? sender, EventArgs e) {
            try {
                if (logGrid.SelectedRows.Count == 0) return;
                var extensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var obj in logGrid.SelectedRows) {
                    var path = ((DataGridViewRow)obj).Cells[StringDecoder.GetString617()].Value?.ToString();
                    if (string.IsNullOrWhiteSpace(path)) continue;
                    var ext = Path.GetExtension(path);
                    if (string.IsNullOrWhiteSpace(ext)) continue;
                    ext = ext.Trim().ToLowerInvariant();
                    if (!ext.StartsWith(".")) ext = StringDecoder.GetString32() + ext;
                    _ = extensions.Add(ext);
                }
                if (extensions.Count == 0) { _ = MessageBox.Show(StringDecoder.GetString669(), StringDecoder.GetString611(), MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
                var preview = string.Join(StringDecoder.GetString670(), extensions.OrderBy(x => x));
                var confirm = MessageBox.Show(StringDecoder.GetString671() + preview + StringDecoder.GetString672(), StringDecoder.GetString673(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (confirm != DialogResult.Yes) return;
                var changed = false; foreach (var ext in extensions) if (config.IgnoredExtensions.Add(ext)) changed = true;
                // lastAppliedFilter is cleared so that ApplyFilter does not return early and
                // instead runs IsIgnoredRow on every row, hiding the ones that are now ignored.
                if (changed) { config.Save(ConfigPath); config = RansomGuardConfig.Load(ConfigPath); monitor.ApplyConfiguration(config); lastAppliedFilter = null; ApplyFilter(); }
            } catch {
                _ = MessageBox.Show(StringDecoder.GetString674(), StringDecoder.GetString611(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Collects the folders of the selected rows. A rename row uses its new path. A path that
        /// is an existing directory is taken as it is, and any other path contributes its parent.
        /// Slashes become backslashes and a terminator is appended, which gives the same form that
        /// IsInIgnoredFolder builds for its prefix comparison. After confirmation it saves,
        /// reloads, updates the monitor and refilters, as the extension command does.
        /// </summary>
        private void OnIgnoreFolderClick(object? sender, EventArgs e) {
            try {
                if (logGrid.SelectedRows.Count == 0) return;
                var directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var obj in logGrid.SelectedRows) {
                    var path = ((DataGridViewRow)obj).Cells[StringDecoder.GetString617()].Value?.ToString();
                    if (string.IsNullOrWhiteSpace(path)) continue;
                    // A rename row holds "old → new"; the new path is the one used.
                    if (path.Contains('→')) path = path.Split(new[] { '→' }, 2)[1].Trim();
                    string? exeDirPath;
                    if (Directory.Exists(path)) exeDirPath = path;
                    else {
                        exeDirPath = Path.GetDirectoryName(path);
                    }
                    if (string.IsNullOrWhiteSpace(exeDirPath)) continue;
                    exeDirPath = exeDirPath.Trim();
                    exeDirPath = exeDirPath.Replace('/', '\\');
                    if (!exeDirPath.EndsWith("\\")) exeDirPath += StringDecoder.GetString27();
                    _ = directories.Add(exeDirPath);
                }
                if (directories.Count == 0) { _ = MessageBox.Show(StringDecoder.GetString675(), StringDecoder.GetString613(), MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
                var preview = string.Join(Environment.NewLine, directories.OrderBy(x => x));
                var confirm = MessageBox.Show(StringDecoder.GetString676() + preview + StringDecoder.GetString677(), StringDecoder.GetString678(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (confirm != DialogResult.Yes) return;
                var changed = false; foreach (var d in directories) if (config.IgnoredDirectories.Add(d)) changed = true;
                if (changed) {
                    config.Save(ConfigPath); config = RansomGuardConfig.Load(ConfigPath);
                    monitor.ApplyConfiguration(config); lastAppliedFilter = null; ApplyFilter();
                }
            } catch {
                _ = MessageBox.Show(StringDecoder.GetString679(), StringDecoder.GetString613(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Builds the list of processes to trust, one per selected row. The live image path is
        /// preferred, and the hidden process-path cell is the fallback. Only values containing a
        /// backslash are kept, so bare names never reach the whitelist. After confirmation,
        /// IsIgnoredRow hides rows whose hidden process path is now whitelisted.
        /// </summary>
        private void OnTrustProcessClick(object? sender, EventArgs e) {
            try {
                if (logGrid.SelectedRows.Count == 0) return;
                var processes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (DataGridViewRow row in logGrid.SelectedRows) {
                    string? pathCandidate = null;
                    if (int.TryParse(row.Cells[StringDecoder.GetString621()]?.Value?.ToString(), out var pid)) {
                        var info = TryGetProcessImage(pid);
                        if (info.HasValue && !string.IsNullOrWhiteSpace(info.Value.path) && info.Value.path.Contains('\\')) {
                            pathCandidate = info.Value.path;
                        }
                    }
                    if (string.IsNullOrWhiteSpace(pathCandidate)) {
                        pathCandidate = row.Cells[StringDecoder.GetString627()]?.Value?.ToString();
                    }
                    if (!string.IsNullOrWhiteSpace(pathCandidate) && pathCandidate.Contains('\\')) {
                        _ = processes.Add(pathCandidate.Trim());
                    }
                }
                if (processes.Count == 0) { _ = MessageBox.Show(StringDecoder.GetString680(), StringDecoder.GetString615(), MessageBoxButtons.OK, MessageBoxIcon.Information); return; }
                var preview = string.Join(Environment.NewLine, processes.OrderBy(x => x));
                var confirm = MessageBox.Show(StringDecoder.GetString681() + preview + StringDecoder.GetString682(), StringDecoder.GetString683(), MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (confirm != DialogResult.Yes) return;
                var changed = false; foreach (var p in processes)
                    if (config.WhitelistedProcesses.Add(p)) changed = true;
                if (changed) {
                    config.Save(ConfigPath); config = RansomGuardConfig.Load(ConfigPath);
                    monitor.ApplyConfiguration(config); lastAppliedFilter = null; ApplyFilter();
                }
            } catch {
                _ = MessageBox.Show(StringDecoder.GetString684(), StringDecoder.GetString615(), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// The tray menu has Show, Open Config, Open Backup Folder, a separator and Exit. The icon
        /// uses the embedded resource when present and otherwise the form's icon. The hover text is
        /// built from the assembly's major version and its minor version formatted with
        /// GetString689. A left button press restores the window, and right-click opens the menu.
        /// </summary>
        private NotifyIcon CreateTrayIcon() {
            var menu = new ContextMenuStrip() { BackColor = ThemeColors.WindowBackground, ShowImageMargin = false };
            menu.Renderer = new ThemedToolStripRenderer();
            _ = menu.Items.Add(new ToolStripMenuItem(StringDecoder.GetString685(), null, OnShowWindow) { ForeColor = Color.White });
            _ = menu.Items.Add(new ToolStripMenuItem(StringDecoder.GetString686(), null, OnOpenConfigClick) { ForeColor = Color.White });
            _ = menu.Items.Add(new ToolStripMenuItem(StringDecoder.GetString687(), null, OnOpenBackupFolderClick) { ForeColor = Color.White });
            _ = menu.Items.Add(new ToolStripSeparator());
            _ = menu.Items.Add(new ToolStripMenuItem(StringDecoder.GetString688(), null, OnExitClick) { ForeColor = Color.White });
            using var s = Assembly.GetExecutingAssembly().GetManifestResourceStream(StringDecoder.GetString573());
            var notifyIcon = new NotifyIcon() {
                Icon = s is { } z ? new Icon(z) : Icon,
                Visible = true
            };
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            notifyIcon.Text = $"{StringDecoder.GetString572()}{version.Major}{StringDecoder.GetString32()}{version.Minor.ToString(StringDecoder.GetString689())}";
            notifyIcon.ContextMenuStrip = menu;
            // Left click restores the window
            notifyIcon.MouseDown += OnTrayMouseDown;
            return notifyIcon;
        }
        /// <summary>
        /// ShowFromTray leaves opacity at 0. The 12 ms timer then adds 0.1 per tick, so the window
        /// is fully opaque after about ten ticks, roughly 120 ms. The timer then disposes itself
        /// and activates the window. The queued JumpToLatest also resumes following if it was
        /// paused.
        /// </summary>
        private void OnShowWindow(object? sender, EventArgs e) {
            ShowFromTray();
            System.Windows.Forms.Timer fadeInTimer = new() { Interval = 12 };
            fadeInTimer.Tick += (s, args) => {
                if (Opacity < 1) Opacity += .1;
                else {
                    fadeInTimer.Stop();
                    fadeInTimer.Dispose();
                    Activate();
                    BringToFront();
                }
            };
            fadeInTimer.Start();
            _ = BeginInvoke(new Action(() => JumpToLatest(true)));
        }
        private void OnViewModeChanged(object? sender, EventArgs e) {
            ApplyViewMode(viewModeCombo.SelectedIndex);
            _ = logGrid.Focus();
        }
        // Set runtime log-row limit based on the selected view mode.
        private void ApplyViewMode(int index, bool initializing = false) {
            viewMode = index switch {
                0 => LogViewMode.UserSpace,
                1 => LogViewMode.Recommended,
                2 => LogViewMode.Forensics,
                _ => LogViewMode.Recommended,
            };
            int v = ClampRowLimit(maxLogRows);
            if (v != maxLogRows) {
                maxLogRows = v;
                // Selecting an item can raise OnRowLimitChanged, which may save config and trim on
                // its own.
                SelectRowLimitItem(maxLogRows);
                TrimRows();
                if (!initializing) {
                    config.MaxLogRows = maxLogRows;
                    config.Save(ConfigPath);
                }
            }
            if (!initializing) {
                config.ViewModeIndex = index;
                config.Save(ConfigPath);
            }
            monitor?.SetProtectionLevel(index);
            ApplyFilter();
        }
        // Clamp the requested row count to the maximum allowed for the current view mode
        private int ClampRowLimit(int requested) {
            // A non-positive request falls back to 1000 without a mode cap. 1000 is below every
            // cap anyway.
            if (requested <= 0) return 1000;
            int v = viewMode switch {
                LogViewMode.UserSpace => Math.Min(requested, MaxRowsUserSpace),
                LogViewMode.Recommended => Math.Min(requested, MaxRowsRecommended),
                LogViewMode.Forensics => Math.Min(requested, MaxRowsForensics),
                _ => Math.Min(requested, MaxRowsRecommended),
            };
            return v;
        }
        // Handle changes to the log-row combo
        private void OnRowLimitChanged(object? sender, EventArgs e) {
            if (!int.TryParse(rowLimitCombo.Text, out var v)) v = 1000;
            maxLogRows = ClampRowLimit(v);
            SelectRowLimitItem(maxLogRows);
            if (config.MaxLogRows != maxLogRows) {
                config.MaxLogRows = maxLogRows;
                config.Save(ConfigPath);
            }
            TrimRows();
            _ = logGrid.Focus();
        }
        // Select the log-row combo item matching the value
        private void SelectRowLimitItem(int value) {
            for (int i = 0; i < rowLimitCombo.Items.Count; i++) {
                if (int.TryParse(rowLimitCombo.Items[i].ToString(), out int v) && v == value) { rowLimitCombo.SelectedIndex = i; return; }
            }
            rowLimitCombo.SelectedIndex = 1;
        }
        // Remove oldest rows above current limit
        private void TrimRows() {
            if (maxLogRows <= 0 || logGrid.Rows.Count <= maxLogRows) return;
            int remove = logGrid.Rows.Count - maxLogRows;
            for (int i = 0; i < remove; i++) logGrid.Rows.RemoveAt(0);
        }
        /// <summary>
        /// Debounces the filter. Each change discards the previous timer and starts a new 300 ms
        /// one, so ApplyFilter runs 300 ms after the last keystroke. While the placeholder is
        /// active, the search is empty and no timer starts.
        /// </summary>
        private void OnSearchTextChanged(object? sender, EventArgs e) {
            if (searchPlaceholderActive) { searchText = string.Empty; if (clearSearchButton is not null) clearSearchButton.Visible = false; return; }
            searchText = searchBox.Text?.Trim() ?? string.Empty; if (clearSearchButton is not null) clearSearchButton.Visible = !string.IsNullOrEmpty(searchText);
            searchDebounceTimer?.Stop(); searchDebounceTimer?.Dispose();
            searchDebounceTimer = new System.Windows.Forms.Timer() { Interval = 300 }; searchDebounceTimer.Tick += OnSearchDebounceTick; searchDebounceTimer.Start();
        }
        /// <summary>
        /// Entering the box clears the flag before the text, so the resulting TextChanged sees an
        /// empty real search.
        /// </summary>
        private void OnSearchEnter(object? sender, EventArgs e) {
            if (searchPlaceholderActive) { searchPlaceholderActive = false; searchBox.Text = string.Empty; searchBox.ForeColor = Color.White; }
        }
        /// <summary>
        /// The flag is set before the placeholder text, so the TextChanged that follows treats the
        /// search as empty.
        /// </summary>
        private void OnSearchLeave(object? sender, EventArgs e) {
            if (string.IsNullOrWhiteSpace(searchBox.Text)) { searchPlaceholderActive = true; searchBox.ForeColor = Color.Gray; searchBox.Text = StringDecoder.GetString593(); }
        }
        private void OnFormKeyDown(object? sender, KeyEventArgs e) {
            if (e.Control && e.KeyCode == Keys.F) { searchBox.Focus(); searchBox.SelectAll(); e.Handled = true; }
        }
        /// <summary>
        /// Recomputes visibility for every row: a row is visible when it matches the search (or the
        /// search is empty) and is not ignored by the current config. Ignore rules are only
        /// re-evaluated when the search differs from lastAppliedFilter. Any visibility change
        /// clears the selection, so hidden rows are not left selected.
        /// </summary>
        private void ApplyFilter() {
            if (logGrid is null || logGrid.Columns.Count == 0) return;
            string search = searchText?.Trim() ?? StringDecoder.GetString515();
            var hasSearch = search.Length > 0;
            // Avoid unnecessary heavy refresh work when the effective filter hasn't changed
            if (string.Equals(lastAppliedFilter, search, StringComparison.Ordinal)) return;
            lastAppliedFilter = search; // remember last applied filter
            foreach (DataGridViewRow row in logGrid.Rows) {
                if (row.IsNewRow) continue; // skip new row placeholder
                row.Visible = (!hasSearch || RowMatches(row, search)) && !IsIgnoredRow(row);
            }
            logGrid.ClearSelection();
        }
        // Rows of an ignored extension or folder, tested as in AddLogRow, or of a trusted process.
        private bool IsIgnoredRow(DataGridViewRow row) {
            // A row without a file path is never hidden by rules. For the whitelist, the hidden
            // process-path cell is checked, not the file path.
            var path = row.Cells[StringDecoder.GetString617()].Value?.ToString();
            if (string.IsNullOrWhiteSpace(path)) return false;
            return config.IgnoredExtensions.Contains(Path.GetExtension(path).ToLowerInvariant())
                || IsInIgnoredFolder(path)
                || config.IsWhitelisted(row.Cells[StringDecoder.GetString627()].Value?.ToString());
        }
        /// <summary>
        /// Builds the file's directory in the same normalized form, with backslashes and a trailing
        /// terminator, that OnIgnoreFolderClick stores. A case-insensitive prefix match against the
        /// stored folders then also covers every subfolder beneath them.
        /// </summary>
        private bool IsInIgnoredFolder(string path) {
            var currentDirectory = Path.GetDirectoryName(path)?.Trim().Replace('/', '\\') ?? StringDecoder.GetString515();
            if (!string.IsNullOrWhiteSpace(currentDirectory) && !currentDirectory.EndsWith("\\")) currentDirectory += StringDecoder.GetString27();

            return config.IgnoredDirectories.Any(s => currentDirectory.StartsWith(s, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Searches every cell, hidden ones included, so a search can match the full file path, the
        /// process image path or the hash, as well as visible text. The match is a case-insensitive
        /// substring test.
        /// </summary>
        private static bool RowMatches(DataGridViewRow row, string search) {
            foreach (DataGridViewCell cell in row.Cells) {
                if (cell?.Value != null && cell.Value.ToString().IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0) return true;
            }
            return false;
        }
        private bool IsScrolledToBottom() {
            if (logGrid.RowCount == 0) return true;
            int displayed = logGrid.DisplayedRowCount(false);
            int first = logGrid.FirstDisplayedScrollingRowIndex;
            if (displayed <= 0 || first < 0) return true;
            // The view counts as at the bottom when the last fully displayed row is the last
            // visible row. The displayed count covers visible rows only, so the walk from the first
            // displayed row steps over rows the search hides. An empty grid, or one with no
            // displayed rows, counts as at the bottom.
            int last = first;
            for (int shown = 1; shown < displayed && last >= 0; shown++) last = logGrid.Rows.GetNextRow(last, DataGridViewElementStates.Visible);
            return last < 0 || last >= logGrid.Rows.GetLastRow(DataGridViewElementStates.Visible);
        }

        /// <summary>
        /// Scans back from the end for the last visible row and makes it the first displayed row.
        /// The grid scrolls only as far as it can, which leaves that row at the bottom. Any
        /// exception is ignored.
        /// </summary>
        private void ScrollToLastVisibleRow(bool scroll) {
            if (!scroll) return;
            try {
                if (logGrid.RowCount == 0) return;
                // Find last visible row: iterate from end until found
                int lastVisible = -1;
                for (int i = logGrid.RowCount - 1; i >= 0; i--) {
                    if (logGrid.Rows[i].Visible) { lastVisible = i; break; }
                }
                if (lastVisible < 0) {
                    // No visible rows (all filtered out) - nothing to scroll to
                    return;
                }
                if (lastVisible >= 0 && lastVisible < logGrid.RowCount && logGrid.Rows[lastVisible].Visible) {
                    if (lastVisible != logGrid.FirstDisplayedScrollingRowIndex) logGrid.FirstDisplayedScrollingRowIndex = lastVisible;
                }
            } catch { }
        }

        /// <summary>
        /// Only queues the hint. Info with neither a path nor a hash is dropped, because
        /// ApplyProcessHints could do nothing with it.
        /// </summary>
        private void OnProcessInfoResolved(SignerInfo? info) {
            if (isExiting) return;
            if (info is null || (string.IsNullOrWhiteSpace(info.GetImagePath()) && string.IsNullOrWhiteSpace(info.GetSha256()))) return;
            pendingHints.Enqueue((info.GetId(), info.GetImagePath(), info.GetSha256()));
        }

        /// <summary>
        /// Only queues the event, leaving grid work to the UI pump. Events without a file path are
        /// dropped here.
        /// </summary>
        private void OnFileOperation(object? sender, SignerEventArgs? e) {
            if (isExiting) return;
            if (e is null || string.IsNullOrWhiteSpace(e.GetFilePath())) return;
            incomingEvents.Enqueue(e);
        }

        /// <summary>
        /// Counts as a placeholder: blank text, the GetString29 placeholder, or text that ends with
        /// the suffix FormatProcessName appends and lacks GetString517. A value that looks like a
        /// formatted process name rather than a path is therefore rejected.
        /// </summary>
        private static bool IsPlaceholderPath(string s) {
            if (string.IsNullOrWhiteSpace(s)) return true;
            var t = s.Trim();
            if (t.Equals(StringDecoder.GetString29(), StringComparison.OrdinalIgnoreCase)) return true;
            if (!t.Contains(StringDecoder.GetString517()) && t.EndsWith(StringDecoder.GetString106(), StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// Appends one row for an event. Whether the view was at the bottom is read before the row
        /// is added, because once it is added the newest row lies below the view. Events with
        /// ignored extensions or folders are not added at all, not even as hidden rows. The PID is
        /// queued for background resolution so that hints can fill the hidden cells later.
        /// </summary>
        private void AddLogRow(SignerEventArgs item) {
            if (isExiting || logGrid.IsDisposed || logGrid.Columns.Count == 0) return;
            // Auto-scroll only if the view is already at the bottom
            bool shouldAutoScroll = IsScrolledToBottom();

            try {
                if (config.IgnoredExtensions.Contains(item.GetExtension())) return;

                if (IsInIgnoredFolder(item.GetFilePath())) return;
            } catch { }

            backgroundLoader?.Enqueue(item.GetProcessId());

            // The GetString19 operation is shown as GetString18, which OnCellFormatting paints in
            // the red accent.
            var operationText = item.GetOperation().Equals(StringDecoder.GetString19(), StringComparison.OrdinalIgnoreCase) ? StringDecoder.GetString18() : item.GetOperation();

            // Determine the best available process path for the hidden path column
            string? preferredPath = null;
            try {
                // The hidden process-path cell prefers the event's own path, then the live cache
                // path. It is left null when both are placeholders, so that a later hint can fill
                // it.
                if (!IsPlaceholderPath(item.ProcessPath)) preferredPath = item.ProcessPath;
                else {
                    var live = FileInfoCache.Get(item.GetProcessId());
                    if (live is { } && !IsPlaceholderPath(live.GetImagePath())) preferredPath = live.GetImagePath();
                }
            } catch { }

            int rowIndex = logGrid.Rows.Add(item.GetFilePath(), FormatProcessName(item.ProcessName),
                          item.GetProcessId().ToString(),
                          operationText, item.GetCheckedAt().ToLocalTime().ToString(StringDecoder.GetString626()));
            var row = logGrid.Rows[rowIndex];
            if (logGrid.Columns.Contains(StringDecoder.GetString627())) {
                if (!IsPlaceholderPath(preferredPath)) row.Cells[StringDecoder.GetString627()].Value = preferredPath; else row.Cells[StringDecoder.GetString627()].Value = null; // leave null for hydration
            }
            if (logGrid.Columns.Contains(StringDecoder.GetString628())) {
                row.Cells[StringDecoder.GetString628()].Value = item.GetFilePath(); // Full file path
            }

            // Removing one row per insert keeps the count at the limit, because a lowered limit is
            // enforced separately by TrimRows.
            if (logGrid.Rows.Count > maxLogRows) logGrid.Rows.RemoveAt(0);

            // Apply current search filter to the newly added row
            if (!string.IsNullOrWhiteSpace(searchText)) row.Visible = RowMatches(row, searchText);
            else row.Visible = true; // Explicitly ensure it's visible when no filter is active

            // When the view is not at the bottom, or following is paused, the new row only lights
            // the latest indicator, so the reader's place is kept.
            if (shouldAutoScroll && !isPaused) {
                ScrollToLastVisibleRow(true);
            }
            else {
                hasUnseenEvents = true;
                latestButton.ForeColor = ThemeColors.AccentCyan;
                latestButton.Image = latestIconActive;
            }
        }
        /// <summary>
        /// A blank name becomes the GetString330 placeholder. Otherwise the GetString106 suffix is
        /// appended unless the name already ends with it, ignoring case.
        /// </summary>
        private static string FormatProcessName(string name) => string.IsNullOrWhiteSpace(name) ? StringDecoder.GetString330() : (name.EndsWith(StringDecoder.GetString106(), StringComparison.OrdinalIgnoreCase) ? name : name + StringDecoder.GetString106());
        /// <summary>
        /// The dialog is posted to the UI context so the monitor thread is not blocked. Exceptions
        /// from showing it are swallowed.
        /// </summary>
        private void OnThreatDetected(object? sender, ScanReport? threat) {
            if (isExiting || IsDisposed) return;
            if (threat == null) return;

            uiContext.Post(_ => {
                try {
                    ShowThreatDialog(threat);
                } catch { }
            }, null);
        }
        /// <summary>
        /// Re-invokes itself on the UI thread if called elsewhere. The process tree is suspended
        /// before the modal dialog opens. Abort terminates the tree and backs up the process image
        /// to BackupFolder, Retry only terminates it, and Ignore and Cancel forget the process and
        /// record its tree. Any other dialog result takes no further action.
        /// </summary>
        private void ShowThreatDialog(ScanReport? threat) {
            if (isExiting || IsDisposed) return;
            if (threat is null) return;
            if (InvokeRequired) { BeginInvoke(new Action(() => ShowThreatDialog(threat))); return; }
            // Hold the process tree while the user decides
            ProcessTreeTools.SuspendProcessTree(threat.GetProcessId());
            using var dlg = new WarningForm(threat); var result = dlg.ShowDialog();
            switch (result) {
                case DialogResult.Abort:
                    ProcessTreeTools.TerminateProcessTree(threat.GetProcessId());
                    {
                        bool ok = ProcessTreeTools.BackupFile(threat.ProcessPath, BackupFolder);
                        ShowBalloon(ok ? StringDecoder.GetString691() : StringDecoder.GetString690(), threat.ProcessPath);
                    }
                    break;
                case DialogResult.Retry:
                    ProcessTreeTools.TerminateProcessTree(threat.GetProcessId());
                    ShowBalloon(StringDecoder.GetString692(), threat.ProcessPath);
                    break;
                case DialogResult.Ignore: // trust process and ignore events from that process
                    // The process is whitelisted only when its path looks real: it contains a
                    // backslash and is not the placeholder. Unlike the menu commands, the
                    // in-memory config is saved here without being reloaded.
                    if (!string.IsNullOrWhiteSpace(threat.ProcessPath) && !threat.ProcessPath.Equals(StringDecoder.GetString29(), StringComparison.OrdinalIgnoreCase) && threat.ProcessPath.Contains('\\')) {
                        if (config.WhitelistedProcesses.Add(threat.ProcessPath)) {
                            config.Save(ConfigPath);
                            monitor.ApplyConfiguration(config);
                            ApplyFilter();
                        }
                        monitor.ForgetProcess(threat.GetProcessId());
                        ProcessTreeTools.RecordProcessTree(threat.GetProcessId());
                        ShowBalloon(StringDecoder.GetString693(), threat.ProcessPath);
                    } else {
                        monitor.ForgetProcess(threat.GetProcessId());
                        ProcessTreeTools.RecordProcessTree(threat.GetProcessId());
                        ShowBalloon(StringDecoder.GetString694(), StringDecoder.GetString695());
                    }
                    break;
                case DialogResult.Cancel:
                    monitor.ForgetProcess(threat.GetProcessId());
                    ProcessTreeTools.RecordProcessTree(threat.GetProcessId());
                    ShowBalloon(StringDecoder.GetString696(), threat.ProcessPath);
                    break;
            }
        }

        /// <summary>
        /// Balloons need a non-empty message, so a blank msg shows nothing.
        /// NotifyIcon.ShowBalloonTip rejects empty text. The balloon is requested for 3000 ms.
        /// </summary>
        private void ShowBalloon(string title, string msg) {
            if (isExiting || IsDisposed) return;
            try {
                if (string.IsNullOrWhiteSpace(title) && string.IsNullOrWhiteSpace(msg)) return;
                if (string.IsNullOrWhiteSpace(msg)) return;
                trayIcon.ShowBalloonTip(3000, title ?? string.Empty, msg, ToolTipIcon.None);
            } catch { }
        }
        /// <summary>
        /// Starts the GetString697 program with the config file path as its argument.
        /// </summary>
        private void OnOpenConfigClick(object? sender, EventArgs e) => Process.Start(StringDecoder.GetString697(), ConfigPath);
        private void OnOpenBackupFolderClick(object? sender, EventArgs e) {
            if (Directory.Exists(BackupFolder)) Process.Start(StringDecoder.GetString423(), BackupFolder);
            else MessageBox.Show(StringDecoder.GetString698(), StringDecoder.GetString3(), MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// Sets a non-public instance property on the control through reflection, named by
        /// GetString699, to true. A failure is ignored.
        /// </summary>
        private void EnableDoubleBuffering(Control control) {
            try { typeof(Control).InvokeMember(StringDecoder.GetString699(), BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetProperty, null, control, new object[] { true }); } catch { }
        }
        /// <summary>
        /// Clearing also resets pausing, the paused buffer, the indicator and the tooltip state.
        /// Events still in incomingEvents arrive on the next tick.
        /// </summary>
        private void OnClearClick(object? sender, EventArgs e) {
            logGrid.Rows.Clear();
            ResetLogState();
        }
        /// <summary>
        /// Copies tab-separated text with a header of every column, hidden ones included. Selected
        /// rows are copied in grid order by index, whatever order they were selected in. With no
        /// selection, every visible row is copied. The balloon text differs for the two cases.
        /// </summary>
        private void OnCopyClick(object? sender, EventArgs e) {
            try {
                if (logGrid.Rows.Count == 0) { ShowBalloon(StringDecoder.GetString700(), StringDecoder.GetString701()); return; }
                // Build header
                var sb = new StringBuilder();
                for (int i = 0; i < logGrid.Columns.Count; i++) {
                    if (i > 0) sb.Append('\t');
                    sb.Append(logGrid.Columns[i].HeaderText);
                }
                sb.AppendLine();
                var rowsToCopy = logGrid.SelectedRows.Count > 0 ? logGrid.SelectedRows.Cast<DataGridViewRow>().OrderBy(r => r.Index) : logGrid.Rows.Cast<DataGridViewRow>().Where(r => r.Visible && !r.IsNewRow);
                foreach (DataGridViewRow row in rowsToCopy) {
                    for (int i = 0; i < row.Cells.Count; i++) {
                        if (i > 0) sb.Append('\t');
                        sb.Append(row.Cells[i].Value?.ToString());
                    }
                    sb.AppendLine();
                }
                var text = sb.ToString();
                if (string.IsNullOrWhiteSpace(text)) { ShowBalloon(StringDecoder.GetString702(), StringDecoder.GetString703()); return; }
                SetClipboardText(text);
                var suffix = logGrid.SelectedRows.Count > 0 ? StringDecoder.GetString705() : StringDecoder.GetString704();
                ShowBalloon(StringDecoder.GetString706(), suffix);
            } catch {
                ShowBalloon(StringDecoder.GetString707(), StringDecoder.GetString708());
            }
        }
        private void OnPauseClick(object? sender, EventArgs e) => TogglePause();
        private void OnLatestClick(object? sender, EventArgs e) {
            JumpToLatest(true);
        }
        /// <summary>
        /// Resumes following first, which flushes buffered events into the grid. It then scrolls to
        /// the last visible row and clears the latest indicator.
        /// </summary>
        private void JumpToLatest(bool scroll) {
            if (isExiting || IsDisposed) return;
            if (isPaused) TogglePause();
            ScrollToLastVisibleRow(scroll);
            hasUnseenEvents = false;
            latestButton.ForeColor = Color.White;
            latestButton.Image = latestIconIdle;
        }

        /// <summary>
        /// Tries up to five times, 50 ms apart, because Clipboard.SetText throws while another
        /// process holds the clipboard. A fifth failure is swallowed, and the caller is not told.
        /// </summary>
        private void SetClipboardText(string text) {
            for (var i = 0; i < 5; i++) {
                try { Clipboard.SetText(text); } catch { Thread.Sleep(50); continue; }
                break;
            }
        }
        /// <summary>
        /// These shortcuts are handled before the focused control sees them, so Ctrl+C in the grid
        /// goes to CopySelection instead of the grid's own copy. Ctrl+Shift+C copies all visible
        /// rows as CSV, Ctrl+A selects the visible rows, and Ctrl+F focuses the search. keyData
        /// must match a combination exactly.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData) {
            // While the search box has focus, copy and select-all act on its text.
            if (searchBox.Focused && (keyData == (Keys.Control | Keys.C) || keyData == (Keys.Control | Keys.A))) return base.ProcessCmdKey(ref msg, keyData);
            if (keyData == (Keys.Control | Keys.C)) { CopySelection(); return true; }
            if (keyData == (Keys.Control | Keys.Shift | Keys.C)) { CopyAllAsCsv(); return true; }
            if (keyData == (Keys.Control | Keys.A)) { SelectAllVisibleRows(); return true; }
            if (keyData == (Keys.Control | Keys.F)) { searchBox.Focus(); searchBox.SelectAll(); return true; }
            return base.ProcessCmdKey(ref msg, keyData);
        }
        /// <summary>
        /// Chooses what to copy in this order: the current cell's non-blank value when no rows are
        /// selected, then the selected rows through OnCopyClick, then every visible row as CSV.
        /// Only when nothing is visible does it report that there is nothing to copy.
        /// </summary>
        private void CopySelection() {
            try {
                // Prioritize CurrentCell if user is focused on a cell and no rows are selected
                if (logGrid.CurrentCell is not null && logGrid.SelectedRows.Count == 0) {
                    var cellValue = logGrid.CurrentCell.Value?.ToString();
                    if (!string.IsNullOrWhiteSpace(cellValue)) {
                        SetClipboardText(cellValue);
                        ShowBalloon(StringDecoder.GetString709(), cellValue); // Show copied content for cell
                        return;
                    }
                }
                // Row-level fallback
                if (logGrid.SelectedRows.Count > 0) {
                    OnCopyClick(this, EventArgs.Empty);
                    return;
                }
                if (logGrid.Rows.Cast<DataGridViewRow>().Any(r => r.Visible && !r.IsNewRow)) { CopyAllAsCsv(); return; }
                ShowBalloon(StringDecoder.GetString700(), StringDecoder.GetString710());
            } catch {
                ShowBalloon(StringDecoder.GetString711(), StringDecoder.GetString712());
            }
        }
        /// <summary>
        /// Builds comma-separated text with a header of every column and only visible rows, passing
        /// each field through EscapeCsv. A null cell becomes GetString515 before escaping.
        /// </summary>
        private void CopyAllAsCsv() {
            try {
                if (logGrid.Rows.Count == 0) { ShowBalloon(StringDecoder.GetString713(), StringDecoder.GetString714()); return; }
                var sb = new StringBuilder();
                for (int i = 0; i < logGrid.Columns.Count; i++) {
                    if (i > 0) sb.Append(',');
                    sb.Append(EscapeCsv(logGrid.Columns[i].HeaderText));
                }
                sb.AppendLine();
                foreach (DataGridViewRow row in logGrid.Rows) {
                    if (!row.Visible || row.IsNewRow) continue;
                    for (int i = 0; i < row.Cells.Count; i++) {
                        if (i > 0) sb.Append(',');
                        sb.Append(EscapeCsv(row.Cells[i].Value?.ToString() ?? StringDecoder.GetString515()));
                    }
                    sb.AppendLine();
                }
                SetClipboardText(sb.ToString());
                ShowBalloon(StringDecoder.GetString715(), StringDecoder.GetString716());
            } catch {
                ShowBalloon(StringDecoder.GetString711(), StringDecoder.GetString717());
            }
        }
        /// <summary>
        /// Only values containing a double quote, a comma or a line feed are wrapped in
        /// GetString517, with each GetString517 inside replaced by GetString718. A value with a
        /// carriage return alone is left as it is.
        /// </summary>
        private static string EscapeCsv(string value) {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            if (value.Contains('"') || value.Contains(',') || value.Contains('\n')) return StringDecoder.GetString517() + value.Replace(StringDecoder.GetString517(), StringDecoder.GetString718()) + StringDecoder.GetString517();
            return value;
        }
        /// <summary>
        /// Selects only visible rows, so text that Ctrl+C copies afterwards leaves out rows hidden
        /// by the search or by rules.
        /// </summary>
        private void SelectAllVisibleRows() {
            logGrid.ClearSelection();
            foreach (DataGridViewRow row in logGrid.Rows) { if (row.Visible && !row.IsNewRow) row.Selected = true; }
            ShowBalloon(StringDecoder.GetString719(), StringDecoder.GetString720());
        }
        /// <summary>
        /// Pausing only updates the button. Resuming also drains the buffered events into the grid.
        /// </summary>
        private void TogglePause() {
            isPaused = !isPaused;
            pauseButton.Text = isPaused ? StringDecoder.GetString630() : StringDecoder.GetString602();
            pauseButton.ForeColor = isPaused ? ThemeColors.AccentMagenta : Color.White;
            pauseButton.Image = isPaused ? resumeIcon : pauseIcon;
            if (!isPaused) FlushPausedEvents(); // resume: push buffered events into the grid
        }
        /// <summary>
        /// Returns following and scrolling to their initial state. The paused buffer is emptied, so
        /// events held while paused are discarded rather than shown.
        /// </summary>
        private void ResetLogState() {
            // Stop following state and clear buffers
            isPaused = false;
            pausedEvents.Clear();
            pauseButton.Text = StringDecoder.GetString602();
            pauseButton.ForeColor = Color.White;
            if (pauseIcon is not null) pauseButton.Image = pauseIcon;
            // Clear the new-events indicator
            hasUnseenEvents = false;
            latestButton.ForeColor = Color.White;
            latestButton.Image = latestIconIdle;
            selectionAnchor = -1; // Reset selection anchor
            scrollBurstCount = 0; // Reset scroll accumulator
            lastWheelDown = false; // Reset direction state
            tooltipTarget = null; // Reset tooltip state
            tooltipTimer.Stop(); // Stop any pending tooltips
            tooltip?.Hide(); // Hide visible tooltip
            pausedEvents.Clear(); // Clear pending events buffer
            hasUnseenEvents = false;
        }
        // Push buffered events into the grid
        private void FlushPausedEvents() {
            if (pausedEvents.Count == 0) return;
            try {
                // Adds at most 500 rows per call. Refiltering runs even if AddLogRow throws. With
                // 1200 buffered events, the drain takes three calls of 500, 500 and 200, and UI
                // messages are handled in between.
                for (int i = 0; pausedEvents.Count > 0 && i < 500; i++) {
                    var item = pausedEvents.Dequeue(); AddLogRow(item);
                }
            } finally {
                ApplyFilter();
            }
            // keep draining over subsequent UI ticks
            if (pausedEvents.Count > 0) BeginInvoke(new Action(FlushPausedEvents));
        }
        private async void OnExitClick(object? sender, EventArgs e) {
            await ExitAsync();
        }
        /// <summary>
        /// isExiting is set before anything else, so handlers stop queuing and touching the UI. The
        /// tray icon is hidden before exit, and Application.Exit then reaches OnFormClosing, which
        /// closes for real and saves the placement.
        /// </summary>
        private async Task ExitAsync() {
            isExiting = true; // Signal shutdown request first
            monitor.Stop(); trayIcon.Visible = false; await Task.Delay(50); Application.Exit();
        }
        /// <summary>
        /// async void, so all failures must be caught here. The task is changed first and the flag
        /// saved afterwards. On failure the error is shown and the toggle is flipped back to its
        /// previous position.
        /// </summary>
        private async void OnStartupToggleChanged(object? sender, EventArgs e) {
            try {
                if (startupToggle.GetChecked()) { await RegisterStartupTaskAsync(); config.StartWithWindows = true; }
                else { await RemoveStartupTaskAsync(); config.StartWithWindows = false; }
                // Persist after changing the scheduled task
                config.Save(ConfigPath);
            } catch (Exception ex) {
                MessageBox.Show(StringDecoder.LookupString1363() + ex.Message, StringDecoder.LookupString1364(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                startupToggle.SetChecked(!startupToggle.GetChecked());
            }
        }
        private async Task RegisterStartupTaskAsync() {
            await Task.Run(() => {
                try {
                    var exePath = Application.ExecutablePath;
                    var taskName = StringDecoder.LookupString1350();
                    // Single quotes in the executable path are doubled so that the path survives
                    // inside a single-quoted literal in the command text.
                    var psCommand = $"{StringDecoder.LookupString1351()}{taskName}{StringDecoder.LookupString1352()}{exePath.Replace("'", "''")}{StringDecoder.LookupString1353()}{StringDecoder.LookupString1354()}";

                    // Runs the GetString902 program hidden, with output redirected, and waits for
                    // it. A non-zero exit code reads stderr into the exception message. The outer
                    // catch wraps every failure with a leading message for the toggle handler to
                    // show.
                    using var process = Process.Start(new ProcessStartInfo {
                        FileName = StringDecoder.GetString902(),
                        Arguments = psCommand,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });

                    if (process is { }) {
                        process.WaitForExit();
                        if (process.ExitCode != 0) {
                            var error = process.StandardError.ReadToEnd();
                            throw new Exception($"{StringDecoder.LookupString1355()}{process.ExitCode}{StringDecoder.GetString7()}{error}");
                        }
                    }
                } catch (Exception ex) {
                    throw new Exception(StringDecoder.LookupString1356() + ex.Message, ex);
                }
            });
        }
        private async Task RemoveStartupTaskAsync() {
            await Task.Run(() => {
                try {
                    var taskName = StringDecoder.LookupString1350();

                    using var process = Process.Start(new ProcessStartInfo {
                        FileName = StringDecoder.GetString902(),
                        Arguments = StringDecoder.LookupString1357() + taskName + StringDecoder.LookupString1358(),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });

                    if (process is { }) {
                        process.WaitForExit();
                        // Exit code 1 means task doesn't exist - that's fine
                        if (process.ExitCode != 0 && process.ExitCode != 1) {
                            var error = process.StandardError.ReadToEnd();
                            throw new Exception($"{StringDecoder.LookupString1355()}{process.ExitCode}{StringDecoder.GetString7()}{error}");
                        }
                    }
                } catch (Exception ex) {
                    throw new Exception(StringDecoder.LookupString1359() + ex.Message, ex);
                }
            });
        }
        /// <summary>
        /// Exit code 0 from the query means the task exists. Any failure to start or run the query
        /// counts as not registered.
        /// </summary>
        private async Task<bool> IsStartupTaskRegisteredAsync() {
            return await Task.Run(() => {
                try {
                    var taskName = StringDecoder.LookupString1350();

                    using var process = Process.Start(new ProcessStartInfo {
                        FileName = StringDecoder.GetString902(),
                        Arguments = StringDecoder.LookupString1360() + taskName + StringDecoder.GetString517(),
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });

                    if (process is { }) {
                        process.WaitForExit();
                        return process.ExitCode == 0;
                    }
                    return false;
                } catch { return false; }
            });
        }
        /// <summary>
        /// Reads stdout before waiting for exit. It returns the text after the first line that
        /// starts with the LookupString1362 label, trimmed of spaces and then quotes. When there is
        /// no such line or the exit code is non-zero, it returns null.
        /// </summary>
        private async Task<string?> GetStartupTaskPathAsync() {
            return await Task.Run(() => {
                try {
                    var psCommand = $"Get-ScheduledTask -TaskName 'RansomGuard' | Select-Object -ExpandProperty Actions | Select-Object -First 1 | Select-Object Execute | Format-List";

                    using var process = Process.Start(new ProcessStartInfo {
                        FileName = StringDecoder.GetString902(),
                        Arguments = psCommand,
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true
                    });

                    if (process is { }) {
                        var output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();

                        if (process.ExitCode == 0) {
                            // Parse output to extract Execute path
                            var lines = output.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (var line in lines) {
                                if (line.StartsWith(StringDecoder.LookupString1362(), StringComparison.OrdinalIgnoreCase)) {
                                    return line.Substring(StringDecoder.LookupString1362().Length).Trim().Trim('"');
                                }
                            }
                        }
                    }
                    return null;
                } catch { return null; }
            });
        }
        // Bring the scheduled task in line with the saved startup setting
        private async Task SyncStartupTaskAsync() {
            // Runs on a pool thread from OnShown, so the toggle is updated through Invoke. An
            // existing task is re-registered when its stored executable differs from the running
            // one, ignoring case, for example after the program folder moved. A null path leaves
            // the task unchanged. Failures only set the toggle from config.
            try {
                var current = Application.ExecutablePath;
                var exists = await IsStartupTaskRegisteredAsync();
                var task = exists ? await GetStartupTaskPathAsync() : null;
                if (config.StartWithWindows) {
                    if (!exists) await RegisterStartupTaskAsync();
                    else if (task is not null && !task.Equals(current, StringComparison.OrdinalIgnoreCase)) await RegisterStartupTaskAsync();
                } else {
                    if (exists) await RemoveStartupTaskAsync();
                }
                _ = Invoke(new Action(ApplyStartupSetting));
            } catch {
                _ = Invoke(new Action(RestoreStartupSetting));
            }
        }
        private void ApplyDarkTitleBar() {
            try {
                // Enable dark title bar where supported
                int enable = 1;
                _ = NativeMethods.DwmSetWindowAttribute(Handle, 20, ref enable, sizeof(int)); // immersive dark mode
                _ = NativeMethods.DwmSetWindowAttribute(Handle, 19, ref enable, sizeof(int)); // immersive dark mode (older builds)
            } catch { }
        }
        /// <summary>
        /// Calls SetWindowPos on this handle with HwndBottom, zero position and size, and flag
        /// value 19. Exceptions are ignored.
        /// </summary>
        internal void RefreshTitleBarFrame() {
            try { _ = NativeMethods.SetWindowPos(Handle, NativeMethods.HwndBottom, 0, 0, 0, 0, 19u); } catch { }
        }
        /// <summary>
        /// Releases what the form owns outside its control tree: the tooltip form, the timers, the
        /// cached toolbar bitmaps, and the tray icon with its menu. Child controls are disposed by
        /// the base Form.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                components?.Dispose();
                tooltip?.Dispose();
                tooltipTimer?.Dispose();
                searchDebounceTimer?.Dispose();
                latestIconIdle?.Dispose();
                latestIconActive?.Dispose();
                pauseIcon?.Dispose();
                resumeIcon?.Dispose();
                copyIcon?.Dispose();
                clearIcon?.Dispose();
                uiPumpTimer.Dispose();
                trayIcon?.ContextMenuStrip?.Dispose();
                trayIcon?.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Sets the basic form properties. The icon loaded here from the resource manager is
        /// replaced in the constructor when the embedded icon stream exists.
        /// </summary>
        private void InitializeComponent() {
            var resources = new ComponentResourceManager(typeof(MainForm));
            SuspendLayout();
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(27, 28, 33);
            ClientSize = new Size(1358, 708);
            DoubleBuffered = true;
            Icon = (Icon)resources.GetObject(StringDecoder.GetString721());
            Name = StringDecoder.GetString722();
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringDecoder.GetString723();
            ResumeLayout(false);
        }
        private void StartMonitor() {
            try {
                // The monitor starts after a 500 ms delay on a background thread, so the
                // constructor and first paint are not held up. A start failure is shown from the
                // tray on the UI thread.
                Thread.Sleep(500);
                monitor.Start();
            } catch (Exception ex) { uiContext.Post(_ => ShowBalloon(StringDecoder.GetString3(), ex.Message), null); }
        }
        /// <summary>
        /// Posted from OnShown. It also resumes following if the window opens while paused.
        /// </summary>
        private void ScrollToLatestOnShow() => JumpToLatest(true);
        private async Task SyncStartupOnShowAsync() {
            await SyncStartupTaskAsync();
        }
        /// <summary>
        /// Runs for every cell, so the whole row's text takes the colour of its operation value.
        /// The cached operation column index avoids a lookup by name. Rows with a non-string
        /// operation keep the default style.
        /// </summary>
        private void OnCellFormatting(object? sender, DataGridViewCellFormattingEventArgs e) {
            if (e.RowIndex < 0 || e.CellStyle is null) return;
            if (logGrid.Rows[e.RowIndex].Cells[operationColumnIndex]?.Value is not string operation) return;
            Color color;
            if (operation == StringDecoder.GetString23()) color = ThemeColors.AccentBlue;
            else if (operation == StringDecoder.GetString22()) color = ThemeColors.AccentGold;
            else if (operation == StringDecoder.GetString24()) color = ThemeColors.AccentOrange;
            else if (operation == StringDecoder.GetString18()) color = ThemeColors.AccentRed;
            else if (operation == StringDecoder.GetString20() || operation == StringDecoder.GetString21()) color = ThemeColors.AccentPurple;
            else color = ThemeColors.MutedText;
            e.CellStyle.ForeColor = color;
        }
        private void OnTrayMouseDown(object? sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Left) OnShowWindow(this, EventArgs.Empty);
        }
        /// <summary>
        /// A one-shot timer: it disposes itself before filtering, so at most one debounce timer
        /// exists at a time.
        /// </summary>
        private void OnSearchDebounceTick(object? sender, EventArgs e) {
            searchDebounceTimer?.Stop(); searchDebounceTimer?.Dispose(); searchDebounceTimer = null;
            ApplyFilter();
        }

        /// <summary>
        /// Called through Invoke after a successful startup sync. RestoreStartupSetting, used on
        /// failure, sets the same value.
        /// </summary>
        private void ApplyStartupSetting() {
            startupToggle.SetChecked(config.StartWithWindows);
        }

        private void RestoreStartupSetting() => startupToggle.SetChecked(config.StartWithWindows);

        /// <summary>
        /// Paints the toolbar and menus in the dark theme. The border is only a bottom line,
        /// separators are 1 px bars, and buttons and menu items are lightened on hover. The search
        /// clear button, found by the LookupString1349 name, gets the panel background, a
        /// translucent highlight, and grey or highlight text.
        /// </summary>
        private sealed class ThemedToolStripRenderer : ToolStripProfessionalRenderer {
            private static readonly Color BorderColor = Color.FromArgb(255, 60, 60, 70);
            private static readonly Color SeparatorColor = Color.FromArgb(255, 60, 60, 70);
            private static readonly Color HighlightColor = SystemColors.Highlight;

            /// <summary>
            /// Adds 20 to each colour channel, capped at 255, and keeps alpha. (250, 30, 40)
            /// becomes (255, 50, 60).
            /// </summary>
            private static Color Lighten(Color color) {
                int r = Math.Min(255, color.R + 20);
                int g = Math.Min(255, color.G + 20);
                int b = Math.Min(255, color.B + 20);
                return Color.FromArgb(color.A, r, g, b);
            }
            protected override void OnRenderToolStripBorder(ToolStripRenderEventArgs e) {
                using var pen = new Pen(BorderColor);
                e.Graphics.DrawLine(pen, 0, e.ToolStrip.Height - 1, e.ToolStrip.Width, e.ToolStrip.Height - 1);
            }
            protected override void OnRenderToolStripBackground(ToolStripRenderEventArgs e) {
                using var brush = new SolidBrush(ThemeColors.WindowBackground);
                e.Graphics.FillRectangle(brush, e.AffectedBounds);
            }
            protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e) {
                using var brush = new SolidBrush(SeparatorColor);
                var rect = e.Item.ContentRectangle;
                rect.Width = 1;
                e.Graphics.FillRectangle(brush, rect);
            }
            protected override void OnRenderButtonBackground(ToolStripItemRenderEventArgs e) {
                if (e.Item is ToolStripButton button) {
                    bool isSearchClear = string.Equals(button.Name, StringDecoder.LookupString1349(), StringComparison.Ordinal);
                    var rect = new Rectangle(Point.Empty, e.Item.Size);
                    if (isSearchClear) {
                        using (var brush = new SolidBrush(ThemeColors.PanelBackground)) e.Graphics.FillRectangle(brush, rect);
                        if (button.Selected || button.Pressed) {
                            using var hover = new SolidBrush(Color.FromArgb(80, HighlightColor));
                            e.Graphics.FillRectangle(hover, rect);
                        }
                        return;
                    }
                    // Uses the strip's own back colour when one is set, otherwise the window
                    // background, so the hover shade is derived from the actual background.
                    var back = e.ToolStrip is not null && e.ToolStrip.BackColor != Color.Empty ? e.ToolStrip.BackColor : ThemeColors.WindowBackground;
                    using (var brush = new SolidBrush(back)) e.Graphics.FillRectangle(brush, rect);
                    if (button.Selected || button.Pressed) {
                        using var hover = new SolidBrush(Lighten(back));
                        e.Graphics.FillRectangle(hover, rect);
                    }
                    return;
                }
                base.OnRenderButtonBackground(e);
            }
            protected override void OnRenderMenuItemBackground(ToolStripItemRenderEventArgs e) {
                var rect = new Rectangle(Point.Empty, e.Item.Size);
                var back = e.ToolStrip is not null && e.ToolStrip.BackColor != Color.Empty ? e.ToolStrip.BackColor : ThemeColors.WindowBackground;
                using (var brush = new SolidBrush(back)) e.Graphics.FillRectangle(brush, rect);
                if (e.Item.Selected || e.Item.Pressed) {
                    using var hover = new SolidBrush(Lighten(back));
                    e.Graphics.FillRectangle(hover, rect);
                }
            }
            protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e) {
                if (e.Item is ToolStripButton button && string.Equals(button.Name, StringDecoder.LookupString1349(), StringComparison.Ordinal)) {
                    bool active = button.Selected || button.Pressed;
                    e.TextColor = active ? HighlightColor : Color.Gray;
                }
                base.OnRenderItemText(e);
            }
        }

        /// <summary>
        /// The values match the view combo's item indices 0 to 2, which ApplyViewMode maps
        /// directly.
        /// </summary>
        private enum LogViewMode {
            UserSpace = 0,
            Recommended = 1,
            Forensics = 2,
        }
        /// <summary>
        /// Result of ClassifyProcessPath. OnRowMenuOpening offers trust only for Normal.
        /// </summary>
        internal enum ProcessTrustCategory {
            CriticalSystem = 0,
            HighRiskRuntime = 1,
            Normal = 2,
        }
    }
}
