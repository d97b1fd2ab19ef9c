using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace sytevik
{
    /// <summary>
    /// All state lives in this one form: the loaded messages, the filtered views of them, the two
    /// layouts, the search hits, the current page and the busy flags. Handlers are wired in
    /// InitializeComponent, and most of them end in the same sequence: filter, rebuild layout,
    /// rebuild search, render.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Virtual host name that both WebView2 controls map to the viewer folder in MainForm_Load.
        /// Navigation URLs elsewhere spell this host out literally, so they must be kept in step
        /// with it if it changes.
        /// </summary>
        private const string AppHost = "appassets.example";
        private const string MeasureHost = "measureassets.example";
        /// <summary>
        /// Name of the text file in the viewer folder that holds the last chosen own name;
        /// FillMyNameDropdown prefers it over the current selection when an archive is loaded.
        /// </summary>
        private const string MyNameSettingFile = "selected-myname.txt";

        /// <summary>
        /// Master list of parsed messages for the loaded archive, replaced in place on each load.
        /// Almost every handler treats Count == 0 as "no archive loaded" and then does nothing or
        /// shows the welcome page.
        /// </summary>
        private readonly List<ChatMessage> _messages = new List<ChatMessage>();
        /// <summary>
        /// Messages for the All view in display order, rebuilt by ApplyCurrentFilter; it is left
        /// empty while a media filter is active.
        /// </summary>
        private List<ChatMessage> _filteredMessages = new List<ChatMessage>();
        /// <summary>
        /// Media items that match the current non-All filter, sorted by timestamp and file name; it
        /// is only read when _currentFilter is not All.
        /// </summary>
        private List<ChatMedia> _filteredMediaItems = new List<ChatMedia>();
        /// <summary>
        /// One-based page numbers of _messageLayout pages that contain a search hit, in ascending
        /// order, filled by BuildSearchResults.
        /// </summary>
        private readonly List<int> _searchResultPages = new List<int>();

        /// <summary>
        /// Position in _searchResultPages of the page being shown, or -1 when no hit is selected or
        /// the current page holds no hit.
        /// </summary>
        private int _currentSearchResultIndex = -1;
        private readonly PageLayoutEngine _layoutEngine = new PageLayoutEngine();
        /// <summary>
        /// Layout used while the filter is All; _mediaLayout below serves every other filter.
        /// GetTotalPages and RenderCurrentPage choose between the two by _currentFilter.
        /// </summary>
        private PageLayoutEngine.LayoutResult _messageLayout = new PageLayoutEngine.LayoutResult();
        private PageLayoutEngine.LayoutResult _mediaLayout = new PageLayoutEngine.LayoutResult();
        /// <summary>
        /// Split-aware items built from _filteredMessages; a long message can appear here as two
        /// segments that share the same SourceMessage.
        /// </summary>
        private List<PageLayoutEngine.LayoutMessageItem> _messageItems = new List<PageLayoutEngine.LayoutMessageItem>();

        /// <summary>
        /// One-based; RenderCurrentPage and UpdatePagingControls clamp it against the page count
        /// before use.
        /// </summary>
        private int _currentPage = 1;
        private string _viewerRootFolder = "";
        private string _mediaFolder = "";
        private string _searchText = "";
        /// <summary>
        /// Message id to scroll to and highlight after the next navigation completes;
        /// OpenMessageFromMedia sets it and ScrollToPendingMessageIfNeeded clears it.
        /// </summary>
        private string _pendingScrollMessageId = "";
        /// <summary>
        /// Busy flags. _isRebuildingLayout serialises RebuildLayoutsAsync. The two Updating flags
        /// silence the dropdown handlers while their items are set in code. The archive and resize
        /// flags stop resize rebuilds and own-name changes from starting while a load or rebuild is
        /// under way.
        /// </summary>
        private bool _isRebuildingLayout = false;
        private bool _isUpdatingLanguageUi = false;
        private bool _isUpdatingViewModeUi = false;
        private bool _isInitializingArchiveUi = false;
        private bool _isLoadingArchive = false;
        private bool _pendingResizeRebuild = false;
        private bool _isResizeRebuildInProgress = false;

        /// <summary>
        /// Both are created in MainForm_Load. The session tracker is created only after the startup
        /// check allows the start, so it stays null if the form closes early; the load methods skip
        /// source registration while it is null.
        /// </summary>
        private StartupTrackingService? _startupTrackingService;
        private SessionViewTracker? _sessionViewTracker;

        /// <summary>
        /// Chooses what is shown: All renders paged messages, and every other value renders a
        /// gallery of matching attachments.
        /// </summary>
        private enum MediaFilter { All, Photos, Videos, Audio, Other }
        private MediaFilter _currentFilter = MediaFilter.All;
        /// <summary>
        /// Debounce timer for window resizing. Each Resize restarts it, so only the last resize in
        /// a burst leads to a rebuild.
        /// </summary>
        private readonly System.Windows.Forms.Timer _resizeDebounceTimer = new System.Windows.Forms.Timer();
        private readonly InstallationIdentityService _installationIdentityService = new InstallationIdentityService();

/// <summary>
/// Plain text settings files in the viewer folder; each holds one enum name.
/// </summary>
private const string ViewModeSettingFile = "view-mode.txt";
private const string LanguageSettingFile = "language.txt";

/// <summary>
/// Order matters: dropdown indexes 0, 1 and 2 map to Small, Normal and Large in
/// InitializeViewModeDropdown, ApplyViewModeLabel and cboViewMode_SelectedIndexChanged.
/// </summary>
private enum ViewMode
{
    Small,
    Normal,
    Large
}
/// <summary>
/// Null until the startup check in MainForm_Load returns; UpdateTrialStatusLabel does nothing while
/// it is null.
/// </summary>
private StartupCheckResult? _startupCheckResult;

private ViewMode _viewMode = ViewMode.Normal;
        /// <summary>
        /// Folders are prepared here so that _viewerRootFolder is set before MainForm_Load reads
        /// the language and view mode settings from it.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            PrepareViewerFolders();
        }

        /// <summary>
        /// Keyboard shortcuts for paging, view size and search navigation, active only once an
        /// archive is loaded and while no layout rebuild is running. A handled key returns true
        /// even when it changes nothing, such as PageDown on the last page, so the key does not
        /// reach the focused control. Every other key goes to the base class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_messages.Count > 0 && !_isRebuildingLayout)
            {
                if (keyData == Keys.PageDown)
                {
                    if (_currentPage < GetTotalPages())
                    {
                        _currentPage++;
                        RenderCurrentPage();
                    }
                    return true;
                }

                if (keyData == Keys.PageUp)
                {
                    if (_currentPage > 1)
                    {
                        _currentPage--;
                        RenderCurrentPage();
                    }
                    return true;
                }

                if (keyData == Keys.Home)
                {
                    _currentPage = 1;
                    RenderCurrentPage();
                    return true;
                }

                if (keyData == Keys.End)
                {
                    _currentPage = GetTotalPages();
                    RenderCurrentPage();
                    return true;
                }

                // Ctrl with either plus key moves toward Large (fewer, wider columns), and Ctrl
                // with minus moves toward Small. The task is not awaited, so the key handler
                // returns at once.
                if (keyData == (Keys.Control | Keys.Add) ||
                    keyData == (Keys.Control | Keys.Oemplus))
                {
                    _ = ChangeViewModeAsync(+1);
                    return true;
                }

                if (keyData == (Keys.Control | Keys.Subtract) ||
                    keyData == (Keys.Control | Keys.OemMinus))
                {
                    _ = ChangeViewModeAsync(-1);
                    return true;
                }

                // F3 and Shift+F3 step forward and backward through the search hit pages, wrapping
                // at either end.
                if (keyData == Keys.F3)
                {
                    NavigateSearchResult(true);
                    return true;
                }

                if (keyData == (Keys.Shift | Keys.F3))
                {
                    NavigateSearchResult(false);
                    return true;
                }
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Startup sequence. The startup check runs first, using the saved or system language and
        /// the region name. If it refuses the start, a dialog may be shown and the form closes
        /// before any WebView2 work. Otherwise both browsers are created, the dropdowns, texts and
        /// tooltips are set, and the welcome page is shown.
        /// </summary>
        private async void MainForm_Load(object? sender, EventArgs e)
        {
            _startupTrackingService = new StartupTrackingService(GetStartupTrackingConnectionString(), _installationIdentityService);

            AppLanguage startupLanguage = LoadLanguage();
            string countryName = GetWindowsCountryName();

            _startupCheckResult = await _startupTrackingService.CheckAndRegisterStartupAsync(startupLanguage, countryName);

            LocalizationManager.CurrentLanguage = startupLanguage;
            _viewMode = LoadViewMode();

            string? version = FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion;
            Text = "sytevik " + version;
            picLogo.Image = Icon?.ToBitmap();
            MinimumSize = new Size(1100, 700);
            UpdateTopRightHeaderLayout();

            // A blocked start shows a dialog only for UnsupportedVersion and TrialExpired; for any
            // other block reason the form closes without a message.
            if (!_startupCheckResult.AllowStartup)
            {
                if (_startupCheckResult.BlockReason == StartupBlockReason.UnsupportedVersion)
                {
                    BlockingMessageForm.ShowUnsupportedVersionDialog(LocalizationManager.CurrentLanguage, this);
                }
                else if (_startupCheckResult.BlockReason == StartupBlockReason.TrialExpired)
                {
                    BlockingMessageForm.ShowTrialExpiredDialog(LocalizationManager.CurrentLanguage, this);
                }

                Close();
                return;
            }

            _sessionViewTracker = new SessionViewTracker(_startupTrackingService, _startupCheckResult.SessionId);

            // The constructor already did this; Directory.CreateDirectory does nothing for folders
            // that exist, so the repeat only recomputes the same paths.
            PrepareViewerFolders();

            // Both WebView2 controls share one environment whose user data lives under the viewer
            // folder, so the browser profile data sits beside the application's other local files.
            string userDataFolder = Path.Combine(_viewerRootFolder, "webview2");
            Directory.CreateDirectory(userDataFolder);

            var webViewEnvironment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, null);
            await webView.EnsureCoreWebView2Async(webViewEnvironment);
            await measureWebView.EnsureCoreWebView2Async(webViewEnvironment);

            // Every completed navigation of the visible browser checks for a pending jump to a
            // message; see ScrollToPendingMessageIfNeeded.
            webView.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
            webView.CoreWebView2.NavigationCompleted += (s, e) => ScrollToPendingMessageIfNeeded();
            // Both browsers map the same virtual host to the viewer folder, so the HTML files
            // written there (chat.html, welcome.html, empty.html, print.html) and the media folder
            // beneath it can be loaded by URL.
            webView.CoreWebView2.SetVirtualHostNameToFolderMapping(AppHost, _viewerRootFolder, CoreWebView2HostResourceAccessKind.Allow);
            measureWebView.CoreWebView2.SetVirtualHostNameToFolderMapping(AppHost, _viewerRootFolder, CoreWebView2HostResourceAccessKind.Allow);
            webView.ZoomFactor = 1.0;

            _resizeDebounceTimer.Interval = 400;
            _resizeDebounceTimer.Tick += ResizeDebounceTimer_Tick;

            // Order matters: the dropdowns are filled first, then ApplyLanguage sets every text
            // and fills them again.
            InitializeLanguageDropdown();
            InitializeViewModeDropdown();
            ApplyLanguage();

            toolTipMain.AutoPopDelay = 5000;
            toolTipMain.InitialDelay = 400;
            toolTipMain.ReshowDelay = 200;
            toolTipMain.ShowAlways = true;
            ApplyNavigationToolTips();

            ShowWelcomePage();
            UpdateFilterButtons();
            UpdatePagingControls();
            UpdateSearchHitsLabel();
            UpdateStatusLabel();
            UpdateTrialStatusLabel();

            // Posted to the message queue, so it runs after this handler returns. It gives the
            // header layout, the paging controls and the trial label a second pass after the
            // current message has been processed.
            BeginInvoke(new Action(() =>
            {
                UpdateTopRightHeaderLayout();
                UpdatePagingControls();
                UpdateTrialStatusLabel();
                PerformLayout();
                Invalidate(true);
                Update();
            }));
        }

        /// <summary>
        /// The header always follows the new width, but a layout rebuild is scheduled only when an
        /// archive is loaded and nothing else is loading or rebuilding. Stop then Start restarts
        /// the 400 ms interval, so dragging the border for a second results in one rebuild, 400 ms
        /// after the last Resize event.
        /// </summary>
        private void MainForm_Resize(object? sender, EventArgs e)
        {
			UpdateTopRightHeaderLayout();
			
            if (_messages.Count == 0)
                return;

            if (_isLoadingArchive || _isInitializingArchiveUi || _isRebuildingLayout || _isResizeRebuildInProgress)
                return;

            _pendingResizeRebuild = true;
            _resizeDebounceTimer.Stop();
            _resizeDebounceTimer.Start();
        }

        /// <summary>
        /// Runs once per debounce. The busy checks are repeated because a load or rebuild may have
        /// started during the wait; in that case _pendingResizeRebuild stays true and nothing
        /// happens until the next Resize restarts the timer.
        /// </summary>
        private async void ResizeDebounceTimer_Tick(object? sender, EventArgs e)
        {
            _resizeDebounceTimer.Stop();

            if (!_pendingResizeRebuild)
                return;

            if (_messages.Count == 0)
                return;

            if (_isLoadingArchive || _isInitializingArchiveUi || _isRebuildingLayout || _isResizeRebuildInProgress)
                return;

            _pendingResizeRebuild = false;
            _isResizeRebuildInProgress = true;

            try
            {
                ShowLoading(LocalizationManager.T("msg.loading.rebuildAfterResize"));

                // The old page number is kept and clamped after the rebuild, because the new width
                // can change the page count: with page 12 before and 9 pages after, page 9 is
                // shown.
                int oldPage = _currentPage;

                ApplyCurrentFilter();
                await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));

                // Search hits exist only for the message layout, so media views clear them
                // instead.
                if (_currentFilter == MediaFilter.All)
                {
                    BuildSearchResults();
                }
                else
                {
                    ClearSearchUiForNonAll();
                }

                int total = GetTotalPages();
                if (oldPage < 1) oldPage = 1;
                if (oldPage > total) oldPage = total;

                _currentPage = oldPage;

                UpdateStatusLabel();
                RenderCurrentPage();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.resizeRebuildFailed") + Environment.NewLine + ex.Message,
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                _isResizeRebuildInProgress = false;
                HideLoading();
            }
        }

        /// <summary>
        /// Every viewer file lives under LocalApplicationData\sytevik\viewer, with copied media in
        /// its media subfolder; both folders are created if missing.
        /// </summary>
        private void PrepareViewerFolders()
        {
            _viewerRootFolder = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "sytevik",
                "viewer");

            _mediaFolder = Path.Combine(_viewerRootFolder, "media");
            Directory.CreateDirectory(_viewerRootFolder);
            Directory.CreateDirectory(_mediaFolder);
        }
		
private static AppLanguage GetDefaultLanguageFromWindows()
{
    string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();

    return culture switch
    {
        "nl" => AppLanguage.Dutch,
        "de" => AppLanguage.German,
        "fr" => AppLanguage.French,
        "it" => AppLanguage.Italian,
        "pt" => AppLanguage.Portuguese,
        "es" => AppLanguage.Spanish,
        "en" => AppLanguage.English,
        _ => AppLanguage.English
    };
}

/// <summary>
/// Any exception while reading or decrypting the resource yields an empty string, so form load
/// continues and StartupTrackingService receives the empty value.
/// </summary>
private static string GetStartupTrackingConnectionString()
{
    try
    {
        return ConnectionStringProtector.Decrypt(Properties.Resources.StartupTrackingConnectionStringEncrypted);
    }
    catch
    {
        return "";
    }
}

/// <summary>
/// These three helpers put each setting in its own file directly in the viewer folder.
/// </summary>
private string GetMyNameSettingsPath()
{
    return Path.Combine(_viewerRootFolder, MyNameSettingFile);
}

private string GetViewModeSettingsPath()
{
    return Path.Combine(_viewerRootFolder, ViewModeSettingFile);
}

private string GetLanguageSettingsPath()
{
    return Path.Combine(_viewerRootFolder, LanguageSettingFile);
}

/// <summary>
/// Stores the selected item's text. Nothing is written when no item is selected, and write errors
/// are swallowed so a settings failure never interrupts the UI.
/// </summary>
private void SaveSelectedMyName()
{
    try
    {
        if (cboMyName.SelectedItem == null)
            return;

        var value = cboMyName.SelectedItem.ToString();
        File.WriteAllText(GetMyNameSettingsPath(), value ?? "");
    }
    catch
    {
    }
}

/// <summary>
/// Returns the trimmed saved name, or an empty string when the file is missing or cannot be read.
/// </summary>
private string LoadSavedMyName()
{
    try
    {
        var path = GetMyNameSettingsPath();
        if (File.Exists(path))
            return File.ReadAllText(path).Trim();
    }
    catch
    {
    }

    return "";
}

/// <summary>
/// Writes the enum name, for example Large, which LoadViewMode reads back.
/// </summary>
private void SaveViewMode()
{
    try
    {
        File.WriteAllText(GetViewModeSettingsPath(), _viewMode.ToString());
    }
    catch
    {
    }
}

/// <summary>
/// Only Small and Large are recognised, ignoring case. Normal, any other text, and a missing or
/// unreadable file all give Normal.
/// </summary>
private ViewMode LoadViewMode()
{
    try
    {
        var path = GetViewModeSettingsPath();
        if (File.Exists(path))
        {
            var raw = File.ReadAllText(path).Trim();

            if (string.Equals(raw, "Small", StringComparison.OrdinalIgnoreCase))
                return ViewMode.Small;

            if (string.Equals(raw, "Large", StringComparison.OrdinalIgnoreCase))
                return ViewMode.Large;
        }
    }
    catch
    {
    }

    return ViewMode.Normal;
}

private void SaveLanguage()
{
    try
    {
        File.WriteAllText(GetLanguageSettingsPath(), LocalizationManager.CurrentLanguage.ToString());
    }
    catch
    {
    }
}

/// <summary>
/// The saved file wins when Enum.TryParse accepts it (case is ignored). Without it, the Windows UI
/// language picks a supported language by its two-letter code; a code outside the list, such as sv,
/// falls back to English.
/// </summary>
private AppLanguage LoadLanguage()
{
    try
    {
        var path = GetLanguageSettingsPath();
        if (File.Exists(path))
        {
            var raw = File.ReadAllText(path).Trim();
            if (Enum.TryParse<AppLanguage>(raw, true, out var language))
                return language;
        }
    }
    catch
    {
    }

    var culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName.ToLowerInvariant();
    return culture switch
    {
        "nl" => AppLanguage.Dutch,
        "es" => AppLanguage.Spanish,
        "de" => AppLanguage.German,
        "fr" => AppLanguage.French,
        "pt" => AppLanguage.Portuguese,
        "it" => AppLanguage.Italian,
        _ => AppLanguage.English
    };
}

/// <summary>
/// Fills the language list in the order of GetSupportedLanguages and selects the current language;
/// cboLanguage_SelectedIndexChanged relies on that same order to map an index back. The flag stops
/// that handler from reacting to these programmatic changes, and a current language missing from
/// the list selects the first entry.
/// </summary>
private void InitializeLanguageDropdown()
{
    if (cboLanguage == null)
        return;

    _isUpdatingLanguageUi = true;
    try
    {
        cboLanguage.Items.Clear();

        foreach (var language in LocalizationManager.GetSupportedLanguages())
            cboLanguage.Items.Add(LocalizationManager.GetLanguageDisplayName(language));

        int index = LocalizationManager.GetSupportedLanguages().IndexOf(LocalizationManager.CurrentLanguage);
        if (index < 0)
            index = 0;

        cboLanguage.SelectedIndex = index;
    }
    finally
    {
        _isUpdatingLanguageUi = false;
    }
}

/// <summary>
/// Same pattern for view mode: three texts in Small, Normal, Large order, the current mode
/// selected, and the handler silenced by _isUpdatingViewModeUi while this runs.
/// </summary>
private void InitializeViewModeDropdown()
{
    if (cboViewMode == null)
        return;

    _isUpdatingViewModeUi = true;
    try
    {
        cboViewMode.Items.Clear();
        cboViewMode.Items.Add(LocalizationManager.T("view.small"));
        cboViewMode.Items.Add(LocalizationManager.T("view.normal"));
        cboViewMode.Items.Add(LocalizationManager.T("view.large"));

        cboViewMode.SelectedIndex = _viewMode switch
        {
            ViewMode.Small => 0,
            ViewMode.Large => 2,
            _ => 1
        };
    }
    finally
    {
        _isUpdatingViewModeUi = false;
    }
}

/// <summary>
/// Sets every fixed control text and then refills both dropdowns, whose item texts also depend on
/// the language. Refilling them here is why both dropdowns are guarded by their Updating flags.
/// </summary>
private void ApplyLanguage()
{
    if (lblSource != null) lblSource.Text = LocalizationManager.T("label.source");
    if (lblMyName != null) lblMyName.Text = LocalizationManager.T("label.myName");
    if (lblSearch != null) lblSearch.Text = LocalizationManager.T("label.search");
    if (lblViewMode != null) lblViewMode.Text = LocalizationManager.T("label.viewMode");
    if (lblLanguage != null) lblLanguage.Text = LocalizationManager.T("label.language");

    btnOpenFolder.Text = LocalizationManager.T("button.openFolder");
    btnOpenZip.Text = LocalizationManager.T("button.openZip");
    btnReload.Text = LocalizationManager.T("button.reload");
    btnGoPage.Text = LocalizationManager.T("button.go");
    btnSearchPrev.Text = LocalizationManager.T("button.searchPrev");
    btnSearchNext.Text = LocalizationManager.T("button.searchNext");
    btnStopSearch.Text = LocalizationManager.T("button.stopSearch");
    btnPrintPdf.Text = LocalizationManager.T("button.print");

    InitializeLanguageDropdown();
    InitializeViewModeDropdown();
}

/// <summary>
/// Rebuilds the view mode items without setting _isUpdatingViewModeUi, so
/// cboViewMode_SelectedIndexChanged can run. It returns early both for the -1 index after Clear and
/// for the new index, which maps to the _viewMode already set, so no second rebuild starts.
/// </summary>
private void ApplyViewModeLabel()
{
    if (cboViewMode == null)
        return;

    cboViewMode.Items.Clear();
    cboViewMode.Items.Add(LocalizationManager.T("view.small"));
    cboViewMode.Items.Add(LocalizationManager.T("view.normal"));
    cboViewMode.Items.Add(LocalizationManager.T("view.large"));

    int selected = _viewMode switch
    {
        ViewMode.Small => 0,
        ViewMode.Large => 2,
        _ => 1
    };

    if (cboViewMode.SelectedIndex != selected)
        cboViewMode.SelectedIndex = selected;
}

/// <summary>
/// Added to the column count computed from the width: Small gives one extra, narrower column and
/// Large one fewer, wider column. The result is clamped again afterwards.
/// </summary>
private int GetViewColumnCountAdjustment()
{
    return _viewMode switch
    {
        ViewMode.Small => 1,
        ViewMode.Large => -1,
        _ => 0
    };
}

/// <summary>
/// CSS class passed to HtmlRenderer for every message page and gallery, matching the current view
/// mode.
/// </summary>
private string GetViewModeCssClass()
{
    return _viewMode switch
    {
        ViewMode.Small => "view-small",
        ViewMode.Large => "view-large",
        _ => "view-normal"
    };
}

/// <summary>
/// Moves one step through Small, Normal and Large in the given direction and stops at either end;
/// for example, Small with -1 stays Small. The choice is saved and, when an archive is loaded, the
/// layout, search hits and current page are rebuilt for the new column count.
/// </summary>
private async Task ChangeViewModeAsync(int direction)
{
    if (direction < 0)
    {
        if (_viewMode == ViewMode.Large)
            _viewMode = ViewMode.Normal;
        else if (_viewMode == ViewMode.Normal)
            _viewMode = ViewMode.Small;
    }
    else if (direction > 0)
    {
        if (_viewMode == ViewMode.Small)
            _viewMode = ViewMode.Normal;
        else if (_viewMode == ViewMode.Normal)
            _viewMode = ViewMode.Large;
    }

    ApplyViewModeLabel();
    SaveViewMode();

    if (_messages.Count > 0)
    {
        await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
        BuildSearchResults();
        await RenderCurrentPageAsync();
    }
}

        /// <summary>
        /// Shows the overlay with a message. When called off the UI thread, it re-posts itself with
        /// BeginInvoke and returns at once. Disabling topPanel blocks the toolbar while work runs,
        /// and the two Refresh calls paint immediately, so the overlay is visible before the
        /// following work begins.
        /// </summary>
        private void ShowLoading(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(ShowLoading), text);
                return;
            }

            lblLoading.Text = text;

            foreach (Control control in loadingOverlay.Controls)
            {
                control.Visible = true;
                control.Enabled = true;
            }

            loadingOverlay.Enabled = true;
            loadingOverlay.Visible = true;
            loadingOverlay.BringToFront();

            topPanel.Enabled = false;
            UseWaitCursor = true;

            loadingOverlay.Refresh();
            this.Refresh();
        }

        /// <summary>
        /// Changes only the overlay text; Refresh paints it at once, so progress shows between the
        /// steps of long work.
        /// </summary>
        private void UpdateLoading(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action<string>(UpdateLoading), text);
                return;
            }

            lblLoading.Text = text;
            lblLoading.Refresh();
        }

        /// <summary>
        /// Undoes ShowLoading and also enables webView and brings it to the front, since the
        /// overlay and the browser share the same docked area. It can be called when no overlay is
        /// shown; it then just resets the same states.
        /// </summary>
        private void HideLoading()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(HideLoading));
                return;
            }

            lblLoading.Text = "";
            loadingOverlay.Visible = false;
            loadingOverlay.Enabled = false;

            foreach (Control control in loadingOverlay.Controls)
            {
                control.Visible = false;
                control.Enabled = false;
            }

            loadingOverlay.SendToBack();

            webView.Visible = true;
            webView.Enabled = true;
            webView.BringToFront();

            topPanel.Enabled = true;
            UseWaitCursor = false;

            Invalidate(true);
            Update();
            this.Refresh();
        }

        /// <summary>
        /// Returns a map from message id to rendered pixel height, measured in the hidden browser
        /// at the column width the layout will use. The column count is floor((width - 28 + 18) /
        /// (210 + 18)), clamped to 1..12, plus the view mode adjustment, clamped again. For a 1200
        /// px view in Normal mode that is floor(1190 / 228) = 5 columns of (1172 - 4*18) / 5 = 220
        /// px.
        /// </summary>
        private async Task<Dictionary<string, int>> MeasureMessageHeightsAsync(List<ChatMessage> messages)
        {
            var result = new Dictionary<string, int>();

            if (messages == null || messages.Count == 0)
                return result;

            // The width never goes below 900, so a very narrow window is measured as if it were
            // 900 px wide.
            int pageWidth = Math.Max(900, webView.Width);

            const int gap = 18;
            const int horizontalPadding = 28;
            const int minColumnWidth = 210;
            const int maxColumns = 12;

            double availableWidth = pageWidth;
            int providedColumns =
                (int)Math.Floor((availableWidth - horizontalPadding + gap) / (minColumnWidth + gap));

            if (providedColumns < 1)
                providedColumns = 1;

            if (providedColumns > maxColumns)
                providedColumns = maxColumns;

            providedColumns += GetViewColumnCountAdjustment();

            if (providedColumns < 1)
                providedColumns = 1;

            if (providedColumns > maxColumns)
                providedColumns = maxColumns;

            // The column width never goes below 210. In Small mode at 1200 px, 6 columns give
            // (1172 - 90) / 6 = 180, which is raised to 210; Large gives 4 columns of (1172 - 54)
            // / 4 = 279.
            int availableColumnWidth = (int)Math.Max(400, availableWidth - horizontalPadding);
            int gaps = (providedColumns - 1) * gap;

            int columnWidth = (availableColumnWidth - gaps) / providedColumns;

            if (columnWidth < minColumnWidth)
                columnWidth = minColumnWidth;

            UpdateLoading(string.Format(LocalizationManager.T("msg.loading.measureMessages"), 0, messages.Count));
            const int batchSize = 200;

            // Messages are measured 200 at a time. Each batch replaces the hidden page, waits for
            // its navigation to complete, and then reads all .measure-item heights in one script
            // call.
            for (int offset = 0; offset < messages.Count; offset += batchSize)
            {
                var batch = messages.Skip(offset).Take(batchSize).ToList();

                string html = HtmlRenderer.BuildMeasurementHtml(batch, columnWidth);
                measureWebView.NavigateToString(html);
                await WaitForNavigationAsync(measureWebView);

                // The script returns a JSON string, and ExecuteScriptAsync wraps its result in
                // JSON again, so the result is deserialised twice: first to a string, then to the
                // list of MeasureItem.
                string script = @"
(function() {
    var items = document.querySelectorAll('.measure-item');
    var result = [];
    for (var i = 0; i < items.length; i++) {
        var el = items[i];
        result.push({
            id: el.getAttribute('data-id') || '',
            height: Math.ceil(el.getBoundingClientRect().height)
        });
    }
    return JSON.stringify(result);
})();
";

                string json = await measureWebView.CoreWebView2.ExecuteScriptAsync(script);

                if (!string.IsNullOrWhiteSpace(json))
                {
                    var jsonText = JsonSerializer.Deserialize<string>(json);

                    if (!string.IsNullOrWhiteSpace(jsonText))
                    {
                        var parsed = JsonSerializer.Deserialize<List<MeasureItem>>(jsonText);

                        if (parsed != null)
                        {
                            foreach (var item in parsed)
                            {
                                // Items without a data-id are skipped; a repeated id keeps the
                                // height measured last.
                                if (!string.IsNullOrWhiteSpace(item.id))
                                {
                                    // genoeg marge, zodat de paginering eerder knipt
                                    result[item.id] = item.height + 18;
                                }
                            }
                        }
                    }
                }

                // Progress is reported at every thousand and at the end. With 2350 messages the
                // text updates at 1000, 2000 and 2350, since batches of 200 land exactly on each
                // thousand.
                int handled = Math.Min(offset + batch.Count, messages.Count);
                if (handled == messages.Count || handled % 1000 == 0)
                    UpdateLoading(string.Format(LocalizationManager.T("msg.loading.measureMessages"), handled, messages.Count));
            }

            return result;
        }



/// <summary>
/// Measures one text on its own by building a throwaway copy of the message with a fresh id and no
/// media, as the first or the continuation part of a split. A continuation drops the sender and
/// gets a &gt;&gt;&gt; prefix. Each call navigates the hidden browser once, and 120 is returned
/// when no height came back.
/// </summary>
private async Task<int> MeasureSingleSegmentHeightAsync(ChatMessage sourceMessage, string text, bool isContinuation)
{
    var temp = new ChatMessage
    {
        MessageId = Guid.NewGuid().ToString("N"),
        Sender = isContinuation ? "" : sourceMessage.Sender,
        Timestamp = sourceMessage.Timestamp,
        IsMine = sourceMessage.IsMine,
        IsSystemMessage = sourceMessage.IsSystemMessage,
        Text = isContinuation ? ">>> " + text : text,
        MediaItems = new List<ChatMedia>()
    };

    var list = new List<ChatMessage> { temp };
    var measured = await MeasureMessageHeightsAsync(list);

    if (measured.TryGetValue(temp.MessageId, out int height))
        return height;

    return 120;
}

/// <summary>
/// Binary search for the longest first part of fullText that still fits remainingHeight when
/// rendered. Each probe snaps the midpoint to a nearby break with FindSplitIndexForMeasurement and
/// measures that prefix in the browser, so every step costs one navigation. Returns the best
/// fitting split index, or 0 when no probe fitted or the text is blank.
/// </summary>
private async Task<int> FindBestMeasuredSplitIndexAsync(
    ChatMessage message,
    string fullText,
    int remainingHeight)
{
    if (string.IsNullOrWhiteSpace(fullText))
        return 0;

    int low = 20;
    // Twenty characters are kept out of each end, so neither part can be shorter than about 20
    // characters. For a text shorter than 40 characters, high starts below low and the method
    // returns 0.
    int high = fullText.Length - 20;
    int best = 0;

    while (low <= high)
    {
        int mid = (low + high) / 2;

        int candidateIndex = FindSplitIndexForMeasurement(fullText, mid);
        if (candidateIndex <= 0 || candidateIndex >= fullText.Length)
            break;

        string first = fullText.Substring(0, candidateIndex).Trim();
        if (string.IsNullOrWhiteSpace(first))
            break;

        int firstHeight = await MeasureSingleSegmentHeightAsync(message, first, false);

        if (firstHeight <= remainingHeight)
        {
            best = candidateIndex;
            low = candidateIndex + 1;
        }
        else
        {
            high = candidateIndex - 1;
        }
    }

    return best;
}

/// <summary>
/// Snaps approximateLength to a break within 50 characters: the first break character at or after
/// it, otherwise the nearest one before it, down to a floor of 20. The returned index is one past
/// the break, so the break character stays with the first part. With no break in range, the
/// approximate length comes back unchanged.
/// </summary>
private int FindSplitIndexForMeasurement(string text, int approximateLength)
{
    if (string.IsNullOrWhiteSpace(text))
        return 0;

    if (approximateLength >= text.Length)
        return text.Length;

    int min = Math.Max(20, approximateLength - 50);
    int max = Math.Min(text.Length - 1, approximateLength + 50);

    for (int i = approximateLength; i <= max; i++)
    {
        if (IsGoodMeasurementSplitChar(text[i]))
            return i + 1;
    }

    for (int i = approximateLength; i >= min; i--)
    {
        if (IsGoodMeasurementSplitChar(text[i]))
            return i + 1;
    }

    return Math.Min(approximateLength, text.Length);
}

/// <summary>
/// Whitespace and the punctuation marks . , ; : ! ? count as break points.
/// </summary>
private bool IsGoodMeasurementSplitChar(char c)
{
    return char.IsWhiteSpace(c) ||
           c == '.' ||
           c == ',' ||
           c == ';' ||
           c == ':' ||
           c == '!' ||
           c == '?';
}


        /// <summary>
        /// Turns each message into one layout item, or into two when it is long enough to split. A
        /// split needs a non-system, text-only message of at least 140 characters whose measured
        /// height is over 32% of the reading height; every other message passes through whole. A
        /// message with a blank id gets a new id here, so it finds no measured height and uses 120.
        /// </summary>
        private List<PageLayoutEngine.LayoutMessageItem> BuildSplitAwareMessageItems(
            List<ChatMessage> messages,
            Dictionary<string, int> measuredHeights,
            int viewportHeight)
        {
            var result = new List<PageLayoutEngine.LayoutMessageItem>();

            if (messages == null || messages.Count == 0)
                return result;

            // The reading height is the viewport minus the layout engine's reserved height, never
            // below its minimum column height; every split decision compares against it.
            int readingHeight = Math.Max(PageLayoutEngine.MinColumnHeight, viewportHeight - PageLayoutEngine.ReservedHeight);
            foreach (var message in messages)
            {
                string segmentId = string.IsNullOrWhiteSpace(message.MessageId)
                    ? Guid.NewGuid().ToString("N")
                    : message.MessageId;

                int fullHeight = 120;
                if (measuredHeights != null &&
                    measuredHeights.TryGetValue(segmentId, out int measured))
                {
                    fullHeight = measured;
                }

                string fullText = message.Text ?? "";

                bool canSplit =
                    !message.IsSystemMessage &&
                    (message.MediaItems == null || message.MediaItems.Count == 0) &&
                    !string.IsNullOrWhiteSpace(fullText) &&
                    fullText.Length >= 140 &&
                    fullHeight > readingHeight * 0.32;

                if (!canSplit)
                {
                    result.Add(new PageLayoutEngine.LayoutMessageItem
                    {
                        SourceMessage = message,
                        SegmentId = segmentId,
                        DisplayText = fullText,
                        IsContinuation = false,
                        ShowSender = true,
                        ShowMedia = true,
                        ShowTimestamp = true,
                        MeasuredHeight = fullHeight
                    });
                    continue;
                }

                // The first part aims at 68% of the full height, capped at the reading height
                // minus 55 and raised to at least 120. Its share of the text is that height ratio
                // times 1.08, kept within 0.38 and 0.82. Without the caps this is always 0.68 *
                // 1.08 = 0.7344, so a 1000-character text gets a target split at 734.
                int remainingHeight = (int)Math.Round(fullHeight * 0.68);
                if (remainingHeight > readingHeight - 55)
                    remainingHeight = readingHeight - 55;

                if (remainingHeight < 120)
                    remainingHeight = 120;

                double textRatio = (double)remainingHeight / Math.Max(1, fullHeight);
                textRatio *= 1.08;

                if (textRatio > 0.82)
                    textRatio = 0.82;

                if (textRatio < 0.38)
                    textRatio = 0.38;


                int approximateLength = (int)Math.Round(fullText.Length * textRatio);

                // The split point prefers a sentence end near the target; see
                // FindSplitIndexBySentencePreference.
                int splitIndex = FindSplitIndexBySentencePreference(fullText, approximateLength);

                // A split within 30 characters of either end is not made, and the message stays
                // whole.
                if (splitIndex <= 30 || splitIndex >= fullText.Length - 30)
                {
                    result.Add(new PageLayoutEngine.LayoutMessageItem
                    {
                        SourceMessage = message,
                        SegmentId = segmentId,
                        DisplayText = fullText,
                        IsContinuation = false,
                        ShowSender = true,
                        ShowMedia = true,
                        ShowTimestamp = true,
                        MeasuredHeight = fullHeight
                    });
                    continue;
                }

                string first = fullText.Substring(0, splitIndex).Trim();
                string second = fullText.Substring(splitIndex).Trim();

                // The first part gets a trailing >>> marker; the second part is marked only by
                // IsContinuation and the hidden sender.
                if (!string.IsNullOrWhiteSpace(first))
                    first += " >>>";

                if (string.IsNullOrWhiteSpace(first) || string.IsNullOrWhiteSpace(second))
                {
                    result.Add(new PageLayoutEngine.LayoutMessageItem
                    {
                        SourceMessage = message,
                        SegmentId = segmentId,
                        DisplayText = fullText,
                        IsContinuation = false,
                        ShowSender = true,
                        ShowMedia = true,
                        ShowTimestamp = true,
                        MeasuredHeight = fullHeight
                    });
                    continue;
                }

                // Segment heights are estimated in proportion to the full height rather than
                // measured. With fullHeight 600 and a 1000-character text split at 734, the first
                // part of about 738 characters estimates about 443, and the second part of about
                // 265 characters about 159 + 64 = 223.
                int firstHeight = EstimateSegmentHeight(fullHeight, fullText, first, false);
                int secondHeight = EstimateSegmentHeight(fullHeight, fullText, second, true);

                // The __seg1 and __seg2 suffixes keep the two segment ids distinct from each other
                // and from unsplit ids. The sender appears only on the first part, and both parts
                // show the timestamp.
                result.Add(new PageLayoutEngine.LayoutMessageItem
                {
                    SourceMessage = message,
                    SegmentId = segmentId + "__seg1",
                    DisplayText = first,
                    IsContinuation = false,
                    ShowSender = true,
                    ShowMedia = false,
                    ShowTimestamp = true,
                    MeasuredHeight = firstHeight
                });

                result.Add(new PageLayoutEngine.LayoutMessageItem
                {
                    SourceMessage = message,
                    SegmentId = segmentId + "__seg2",
                    DisplayText = second,
                    IsContinuation = true,
                    ShowSender = false,
                    ShowMedia = false,
                    ShowTimestamp = true,
                    MeasuredHeight = secondHeight
                });
            }

            return result;
        }

        /// <summary>
        /// Scales fullHeight by the segment's share of the full text's length, rounding up. A
        /// continuation gets 64 extra, and no estimate goes below 70; a blank full text gives 80.
        /// </summary>
        private int EstimateSegmentHeight(int fullHeight, string fullText, string segmentText, bool isContinuation)
        {
            if (string.IsNullOrWhiteSpace(fullText))
                return 80;

            double ratio = (double)Math.Max(1, segmentText.Length) / Math.Max(1, fullText.Length);
            int estimated = (int)Math.Ceiling(fullHeight * ratio);

            if (isContinuation)
                estimated += 64;

            if (estimated < 70)
                estimated = 70;

            return estimated;
        }

        /// <summary>
        /// Returns a task that completes at the next NavigationCompleted event of target, whether
        /// the navigation succeeded or not; the one-shot handler removes itself. It does not start
        /// a navigation itself; the caller starts one.
        /// </summary>
        private Task WaitForNavigationAsync(Microsoft.Web.WebView2.WinForms.WebView2 target)
        {
            var tcs = new TaskCompletionSource<bool>();

            void Handler(object? sender, CoreWebView2NavigationCompletedEventArgs args)
            {
                target.CoreWebView2.NavigationCompleted -= Handler;
                tcs.TrySetResult(true);
            }

            target.CoreWebView2.NavigationCompleted += Handler;
            return tcs.Task;
        }

        /// <summary>
        /// Like WaitForNavigationAsync, but the handler is attached before Navigate is called, so
        /// the completion of this navigation cannot be missed.
        /// </summary>
        private Task NavigateAndWaitAsync(Microsoft.Web.WebView2.WinForms.WebView2 target, string url)
        {
            var tcs = new TaskCompletionSource<bool>();

            void Handler(object? sender, CoreWebView2NavigationCompletedEventArgs args)
            {
                target.CoreWebView2.NavigationCompleted -= Handler;
                tcs.TrySetResult(true);
            }

            target.CoreWebView2.NavigationCompleted += Handler;
            target.CoreWebView2.Navigate(url);
            return tcs.Task;
        }

        /// <summary>
        /// Completes as soon as the navigation has been started, not when the page has loaded.
        /// </summary>
        private Task RenderCurrentPageAsync()
        {
            RenderCurrentPage();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Handles messages posted by page script. Commands are prefix|payload strings matched
        /// without regard to case: open-file and context-open launch a file, the copy and save
        /// commands act on a media file, open-message and context-go-to-chat jump to a message, and
        /// page-next and page-prev turn the page. Unknown texts are ignored, and any exception is
        /// shown in a message box.
        /// </summary>
        private void CoreWebView2_WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                string msg = e.TryGetWebMessageAsString();
                if (string.IsNullOrWhiteSpace(msg))
                    return;

                if (msg.StartsWith("open-file|", StringComparison.OrdinalIgnoreCase))
                {
                    string filePath = msg.Substring("open-file|".Length);
                    OpenFileExternally(filePath);
                    return;
                }

                // A blank id is ignored here; context-go-to-chat leaves that check to
                // OpenMessageFromMedia.
                if (msg.StartsWith("open-message|", StringComparison.OrdinalIgnoreCase))
                {
                    string messageId = msg.Substring("open-message|".Length);
                    if (!string.IsNullOrWhiteSpace(messageId))
                        OpenMessageFromMedia(messageId);
                    return;
                }

                if (msg.StartsWith("context-open|", StringComparison.OrdinalIgnoreCase))
                {
                    string filePath = msg.Substring("context-open|".Length);
                    OpenFileExternally(filePath);
                    return;
                }

                if (msg.StartsWith("context-copy-media|", StringComparison.OrdinalIgnoreCase))
                {
                    string filePath = msg.Substring("context-copy-media|".Length);
                    CopyMediaToClipboard(filePath);
                    return;
                }

                if (msg.StartsWith("context-save-media|", StringComparison.OrdinalIgnoreCase))
                {
                    string filePath = msg.Substring("context-save-media|".Length);
                    SaveMediaAs(filePath);
                    return;
                }

                if (msg.StartsWith("context-go-to-chat|", StringComparison.OrdinalIgnoreCase))
                {
                    string messageId = msg.Substring("context-go-to-chat|".Length);
                    OpenMessageFromMedia(messageId);
                    return;
                }

                // Paging from the page script keeps the same bounds as the toolbar buttons.
                if (string.Equals(msg, "page-next", StringComparison.OrdinalIgnoreCase))
                {
                    if (_currentPage < GetTotalPages())
                    {
                        _currentPage++;
                        RenderCurrentPage();
                    }
                    return;
                }

                if (string.Equals(msg, "page-prev", StringComparison.OrdinalIgnoreCase))
                {
                    if (_currentPage > 1)
                    {
                        _currentPage--;
                        RenderCurrentPage();
                    }
                    return;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    "Fout:" + Environment.NewLine + ex.Message,
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Picks a split index near approximateLength in four passes, stopping at the first hit. It
        /// looks for a sentence end (. ! ? ;) up to 120 characters later, then a soft break
        /// (whitespace , :) in that same forward window, then a sentence end and a soft break
        /// searching backward to the lower bound. The index is one past the found character. With a
        /// target of 734 and the next period at 780, the result is 781, even if a space sits at
        /// 740.
        /// </summary>
        private int FindSplitIndexBySentencePreference(string text, int approximateLength)
        {
            if (string.IsNullOrWhiteSpace(text))
                return 0;

            if (approximateLength >= text.Length)
                return text.Length;

            // The backward search never goes below 30, matching the 30-character margin that
            // BuildSplitAwareMessageItems applies to the result.
            int min = Math.Max(30, approximateLength - 120);
            int max = Math.Min(text.Length - 1, approximateLength + 120);

            for (int i = approximateLength; i <= max; i++)
            {
                char c = text[i];
                if (c == '.' || c == '!' || c == '?' || c == ';')
                    return i + 1;
            }

            for (int i = approximateLength; i <= max; i++)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c) || c == ',' || c == ':')
                    return i + 1;
            }

            for (int i = approximateLength; i >= min; i--)
            {
                char c = text[i];
                if (c == '.' || c == '!' || c == '?' || c == ';')
                    return i + 1;
            }

            for (int i = approximateLength; i >= min; i--)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c) || c == ',' || c == ':')
                    return i + 1;
            }

            return Math.Min(approximateLength, text.Length);
        }

        /// <summary>
        /// Only a path that resolves to the FullPath of a media item in the loaded archive is
        /// opened; any other path returns silently. The file then opens in its associated program
        /// through the shell.
        /// </summary>
        private void OpenFileExternally(string filePath)
        {
            if (string.IsNullOrWhiteSpace(filePath))
                return;

            if (!IsLoadedMediaPath(filePath))
                return;

            if (!File.Exists(filePath))
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.fileNotFound"),
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            var psi = new ProcessStartInfo
            {
                FileName = filePath,
                UseShellExecute = true
            };

            Process.Start(psi);
        }

        /// <summary>
        /// Compares full paths, ignoring case, against every media item of every message. A
        /// requested path that Path.GetFullPath rejects gives false, and media paths it rejects are
        /// skipped.
        /// </summary>
        private bool IsLoadedMediaPath(string filePath)
        {
            string requested;
            try
            {
                requested = Path.GetFullPath(filePath);
            }
            catch
            {
                return false;
            }

            foreach (var message in _messages)
            {
                if (message.MediaItems == null)
                    continue;

                foreach (var media in message.MediaItems)
                {
                    if (string.IsNullOrWhiteSpace(media.FullPath))
                        continue;

                    try
                    {
                        if (string.Equals(Path.GetFullPath(media.FullPath), requested, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                    catch
                    {
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Image extensions go to the clipboard as a bitmap, and other files as a file drop list.
        /// The image is copied into a new Bitmap before the original is disposed, because
        /// Image.FromFile keeps the file open while the image exists.
        /// </summary>
        private void CopyMediaToClipboard(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    MessageBox.Show(
                        LocalizationManager.T("msg.fileNotFound"),
                        "sytevik",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                string ext = Path.GetExtension(filePath).ToLowerInvariant();

                if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".bmp" || ext == ".gif")
                {
                    using var img = Image.FromFile(filePath);
                    Clipboard.SetImage(new Bitmap(img));
                }
                else
                {
                    var files = new StringCollection();
                    files.Add(filePath);
                    Clipboard.SetFileDropList(files);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.copyFailed") + Environment.NewLine + ex.Message,
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Copies the media file to a location chosen in a save dialog, overwriting an existing
        /// target. A missing source shows a warning, and copy errors are reported in a message box.
        /// </summary>
        private void SaveMediaAs(string filePath)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    MessageBox.Show(
                        LocalizationManager.T("msg.fileNotFound"),
                        "sytevik",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                using var dialog = new SaveFileDialog();
                dialog.FileName = Path.GetFileName(filePath);
                dialog.Filter = "Alle bestanden|*.*";

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    File.Copy(filePath, dialog.FileName, true);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.saveAsFailed") + Environment.NewLine + ex.Message,
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Both pickers put the chosen path in txtSource first, so Reload can load the same source
        /// again later.
        /// </summary>
        private async void btnOpenFolder_Click(object? sender, EventArgs? e)
        {
            using var dialog = new FolderBrowserDialog();
            dialog.Description = LocalizationManager.T("dialog.chooseFolderDescription");
            dialog.ShowNewFolderButton = false;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtSource.Text = dialog.SelectedPath;
                await LoadArchiveFromFolderAsync(dialog.SelectedPath);
            }
        }

        private async void btnOpenZip_Click(object? sender, EventArgs? e)
        {
            using var dialog = new OpenFileDialog();
            dialog.Title = LocalizationManager.T("dialog.chooseZipTitle");
            dialog.Filter = "Zip-bestanden (*.zip)|*.zip|Alle bestanden (*.*)|*.*";
            dialog.Multiselect = false;
            dialog.CheckFileExists = true;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                txtSource.Text = dialog.FileName;
                await LoadArchiveFromZipAsync(dialog.FileName);
            }
        }

        /// <summary>
        /// Reloads whatever txtSource names: an existing file ending in .zip takes the ZIP path, an
        /// existing folder takes the folder path, and anything else shows a warning. A folder named
        /// like archive.zip is treated as a folder, because File.Exists is false for directories.
        /// </summary>
        private async void btnReload_Click(object? sender, EventArgs? e)
        {
            string source = txtSource.Text.Trim();
            if (string.IsNullOrWhiteSpace(source))
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.chooseSourceFirst"),
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            if (File.Exists(source) && string.Equals(Path.GetExtension(source), ".zip", StringComparison.OrdinalIgnoreCase))
            {
                await LoadArchiveFromZipAsync(source);
            }
            else if (Directory.Exists(source))
            {
                await LoadArchiveFromFolderAsync(source);
            }
            else
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.sourceMissing"),
                    "sytevik",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Prepares the ZIP on a worker thread, records the ZIP path with the session tracker, then
        /// continues with the shared folder load. Errors caught here come from preparation or
        /// registration, since LoadArchiveFromPreparedFolderAsync reports its own.
        /// </summary>
        private async Task LoadArchiveFromZipAsync(string zipPath)
        {
            try
            {
                ShowLoading(LocalizationManager.T("msg.loading.extractZip"));

                string workingFolder = await Task.Run(() => ArchiveLoader.PrepareZipSource(zipPath));

                txtSource.Text = zipPath;

                if (_sessionViewTracker != null)
                    await _sessionViewTracker.RegisterViewedSourceAsync(zipPath);

                await LoadArchiveFromPreparedFolderAsync(workingFolder, LocalizationManager.T("status.zipLoaded"));
            }
            catch (Exception ex)
            {
                HideLoading();
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblStatus.Text = LocalizationManager.T("status.loadError");
            }
        }

        /// <summary>
        /// First and last jump directly; previous and next stop at the ends without wrapping.
        /// </summary>
        private void btnFirstPage_Click(object? sender, EventArgs e)
        {
            _currentPage = 1;
            RenderCurrentPage();
        }

        private void btnPrevPage_Click(object? sender, EventArgs e)
        {
            if (_currentPage > 1)
            {
                _currentPage--;
                RenderCurrentPage();
            }
        }

        private void btnNextPage_Click(object? sender, EventArgs e)
        {
            if (_currentPage < GetTotalPages())
            {
                _currentPage++;
                RenderCurrentPage();
            }
        }

        private void btnLastPage_Click(object? sender, EventArgs e)
        {
            _currentPage = GetTotalPages();
            RenderCurrentPage();
        }

        /// <summary>
        /// Non-numeric input is ignored. Numbers are clamped, so 0 goes to page 1, and 999 with 40
        /// pages goes to page 40.
        /// </summary>
        private void btnGoPage_Click(object? sender, EventArgs e)
        {
            if (!int.TryParse(txtPageNumber.Text.Trim(), out int page))
                return;

            int totalPages = GetTotalPages();
            if (page < 1) page = 1;
            if (page > totalPages) page = totalPages;

            _currentPage = page;
            RenderCurrentPage();
        }

        /// <summary>
        /// Enter in the page box acts as the Go button, and the key is suppressed so it goes no
        /// further.
        /// </summary>
        private void txtPageNumber_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                btnGoPage_Click(sender, EventArgs.Empty);
                e.SuppressKeyPress = true;
            }
        }

        /// <summary>
        /// Choosing another own name changes which messages and media count as mine, so the filter,
        /// layouts and search are rebuilt from page 1. Selection changes made during an archive
        /// load or a rebuild return early, so the name is saved only for changes made outside
        /// those.
        /// </summary>
        private async void cboMyName_SelectedIndexChanged(object? sender, EventArgs? e)
        {
            if (_messages.Count == 0)
                return;

            if (_isRebuildingLayout)
                return;

            if (_isLoadingArchive || _isInitializingArchiveUi || _isResizeRebuildInProgress)
                return;

            SaveSelectedMyName();

            _currentPage = 1;
            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            BuildSearchResults();
            RenderCurrentPage();
            UpdateStatusLabel();
        }

        /// <summary>
        /// Maps the selected index into GetSupportedLanguages, in the order
        /// InitializeLanguageDropdown used, and ignores programmatic changes and reselecting the
        /// current language. After saving, every text, tooltip and label is refreshed, and the page
        /// is rendered again, or the welcome page is shown when nothing is loaded.
        /// </summary>
        private void cboLanguage_SelectedIndexChanged(object? sender, EventArgs? e)
{
    if (_isUpdatingLanguageUi)
        return;

    if (cboLanguage == null || cboLanguage.SelectedIndex < 0)
        return;

    var languages = LocalizationManager.GetSupportedLanguages();
    if (cboLanguage.SelectedIndex >= languages.Count)
        return;

    var selected = languages[cboLanguage.SelectedIndex];
    if (LocalizationManager.CurrentLanguage == selected)
        return;

    LocalizationManager.CurrentLanguage = selected;
    SaveLanguage();

    ApplyLanguage();
    ApplyNavigationToolTips();
    UpdateTrialStatusLabel();
	// UpdateTrialStatusLabel runs just before this call, so the header layout has the final say
	// over the trial label's visibility.
	UpdateTopRightHeaderLayout();
    UpdateFilterButtons();
    UpdatePagingControls();
    UpdateSearchHitsLabel();
    UpdateStatusLabel();

    if (_messages.Count == 0)
    {
        ShowWelcomePage();
        return;
    }

    RenderCurrentPage();
}


/// <summary>
/// Indexes 0, 1 and 2 map to Small, Normal and Large. The handler is ignored during programmatic
/// updates and while a resize rebuild runs. Otherwise the new mode is saved and, with an archive
/// loaded, the layout and search are rebuilt.
/// </summary>
private async void cboViewMode_SelectedIndexChanged(object? sender, EventArgs? e)
{
    if (_isUpdatingViewModeUi || _isResizeRebuildInProgress)
        return;

    if (cboViewMode == null || cboViewMode.SelectedIndex < 0)
        return;

    var selected = cboViewMode.SelectedIndex switch
    {
        0 => ViewMode.Small,
        2 => ViewMode.Large,
        _ => ViewMode.Normal
    };

    if (_viewMode == selected)
        return;

    _viewMode = selected;
    SaveViewMode();

    if (_messages.Count > 0)
    {
        await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
        BuildSearchResults();
        await RenderCurrentPageAsync();
        UpdateStatusLabel();
    }
}


        /// <summary>
        /// The All filter rebuilds the message layout and its search hits. The four media filters
        /// below rebuild the gallery layout and clear the search state instead, since search covers
        /// only message pages. Each filter starts again at page 1.
        /// </summary>
        private async void btnFilterAll_Click(object? sender, EventArgs e)
        {
            _currentFilter = MediaFilter.All;
            _currentPage = 1;

            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            BuildSearchResults();
            await RenderCurrentPageAsync();
            UpdateStatusLabel();
        }

        /// <summary>
        /// Same sequence as the other media filters, differing only in the filter value.
        /// </summary>
        private async void btnFilterPhotos_Click(object? sender, EventArgs e)
        {
            _currentFilter = MediaFilter.Photos;
            _currentPage = 1;

            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            ClearSearchUiForNonAll();
            await RenderCurrentPageAsync();
            UpdateStatusLabel();
        }

        private async void btnFilterVideos_Click(object? sender, EventArgs e)
        {
            _currentFilter = MediaFilter.Videos;
            _currentPage = 1;

            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            ClearSearchUiForNonAll();
            await RenderCurrentPageAsync();
            UpdateStatusLabel();
        }

        private async void btnFilterAudio_Click(object? sender, EventArgs e)
        {
            _currentFilter = MediaFilter.Audio;
            _currentPage = 1;

            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            ClearSearchUiForNonAll();
            await RenderCurrentPageAsync();
            UpdateStatusLabel();
        }

        private async void btnFilterOther_Click(object? sender, EventArgs e)
        {
            _currentFilter = MediaFilter.Other;
            _currentPage = 1;

            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            ClearSearchUiForNonAll();
            await RenderCurrentPageAsync();
            UpdateStatusLabel();
        }

        /// <summary>
        /// Search hits are dropped but _searchText is kept, so the search returns when All is
        /// selected again.
        /// </summary>
        private void ClearSearchUiForNonAll()
        {
            _searchResultPages.Clear();
            _currentSearchResultIndex = -1;
            UpdateSearchHitsLabel();
        }

        /// <summary>
        /// Each change recomputes the hits over all message pages and re-renders, with the text
        /// passed on to the renderer. Under a media filter only the label changes, but the text is
        /// still stored for a later return to All.
        /// </summary>
        private void txtSearch_TextChanged(object? sender, EventArgs e)
        {
            _searchText = (txtSearch.Text ?? "").Trim();

            if (_currentFilter != MediaFilter.All)
            {
                lblSearchHits.Text = LocalizationManager.T("label.searchOnlyInAll");
                return;
            }

            BuildSearchResults();
            RenderCurrentPage();
        }

        /// <summary>
        /// Enter repeats the search for the current text; the key is suppressed under every filter.
        /// </summary>
        private void txtSearch_KeyDown(object? sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                if (_currentFilter == MediaFilter.All)
                {
                    _searchText = (txtSearch.Text ?? "").Trim();
                    BuildSearchResults();
                    RenderCurrentPage();
                }
                e.SuppressKeyPress = true;
            }
        }

        private void btnSearchPrev_Click(object? sender, EventArgs e)
        {
            NavigateSearchResult(false);
        }

        private void btnSearchNext_Click(object? sender, EventArgs e)
        {
            NavigateSearchResult(true);
        }

        /// <summary>
        /// Clearing the text box raises txtSearch_TextChanged first; the fields are then reset
        /// explicitly and the page is rendered without a search text.
        /// </summary>
        private void btnStopSearch_Click(object? sender, EventArgs e)
        {
            txtSearch.Text = "";
            _searchText = "";
            _searchResultPages.Clear();
            _currentSearchResultIndex = -1;
            _pendingScrollMessageId = "";
            UpdateSearchHitsLabel();
            RenderCurrentPage();
        }

        /// <summary>
        /// Prints by screenshots. After a range dialog and a save dialog, each page in the range is
        /// rendered and captured as a PNG, the images are placed in print.html with one landscape
        /// page each, the browser navigates there, and WebView2 prints it to the chosen PDF. The
        /// original page is rendered again at the end, because the browser is left showing
        /// print.html.
        /// </summary>
        private async void btnPrintPdf_Click(object? sender, EventArgs? e)
        {
            if (_messages.Count == 0)
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.noMessagesToPrint"),
                    LocalizationManager.T("button.print"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            using var form = new PrintRangeForm(_currentPage, GetTotalPages());
if (form.ShowDialog(this) != DialogResult.OK)
    return;

using var saveDialog = new SaveFileDialog();
saveDialog.Title = LocalizationManager.T("dialog.savePdfTitle");
saveDialog.Filter = "PDF-bestanden (*.pdf)|*.pdf";
saveDialog.FileName = "chat-export.pdf";

if (saveDialog.ShowDialog(this) != DialogResult.OK)
    return;

            try
            {
                ShowLoading(LocalizationManager.T("msg.loading.preparePdf"));

                int originalPage = _currentPage;
                int totalPages = GetTotalPages();

                int fromPage = 1;
                int toPage = totalPages;

                // CurrentPage prints only the page shown. PageRange takes the dialog's values,
                // with from raised to at least 1 and to lowered to the page count. Any other mode
                // prints all pages.
                if (form.SelectedMode == PrintRangeForm.PrintMode.CurrentPage)
                {
                    fromPage = originalPage;
                    toPage = originalPage;
                }
                else if (form.SelectedMode == PrintRangeForm.PrintMode.PageRange)
                {
                    fromPage = form.FromPage;
                    toPage = form.ToPage;

                    if (fromPage < 1) fromPage = 1;
                    if (toPage > totalPages) toPage = totalPages;
                }

                List<string> images = await CapturePageRangeAsImagesAsync(fromPage, toPage);

                UpdateLoading(LocalizationManager.T("msg.loading.buildPrintDocument"));
                string printHtml = BuildMultiScreenshotPrintHtml(images);

                string printPath = Path.Combine(_viewerRootFolder, "print.html");
                File.WriteAllText(printPath, printHtml);

                UpdateLoading(LocalizationManager.T("msg.loading.generatePdf"));

                // The ticks query gives each navigation a distinct URL for the same file name.
                string printUrl = "https://appassets.example/print.html?v=" + DateTime.Now.Ticks.ToString();
                await NavigateAndWaitAsync(webView, printUrl);

                var settings = webView.CoreWebView2.Environment.CreatePrintSettings();
                settings.Orientation = CoreWebView2PrintOrientation.Landscape;
                settings.ShouldPrintBackgrounds = true;
                settings.ShouldPrintHeaderAndFooter = false;
                // An empty range prints every page of print.html, which already holds only the
                // chosen pages.
                settings.PageRanges = "";
                bool ok = await webView.CoreWebView2.PrintToPdfAsync(saveDialog.FileName, settings);
                if (!ok)
                {
                    MessageBox.Show(
                        LocalizationManager.T("msg.pdfFailed"),
                        LocalizationManager.T("button.print"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                }
else
{
    MessageBox.Show(
        LocalizationManager.T("msg.pdfSaved"),
        LocalizationManager.T("button.print"),
        MessageBoxButtons.OK,
        MessageBoxIcon.Information);
}

                await RenderSpecificPageForCaptureAsync(originalPage);
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    LocalizationManager.T("msg.printFailed") + Environment.NewLine + ex.Message,
                    LocalizationManager.T("button.print"),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
                if (_currentPage < 1)
                    _currentPage = 1;

                RenderCurrentPage();
            }
            finally
            {
                HideLoading();
            }
        }

        private string BuildPrintHtmlFromCurrentScreenPages(PrintRangeForm form)
        {
            return "";
        }

        /// <summary>
        /// Returns each source message on the current page once, in page order, even when both
        /// parts of a split message are on it. Outside All, or for a page out of range, the list is
        /// empty.
        /// </summary>
        private List<ChatMessage> GetCurrentPageMessages()
        {
            if (_currentFilter == MediaFilter.All)
            {
                if (_messageLayout.Pages.Count == 0)
                    return new List<ChatMessage>();

                int layoutIndex = _currentPage - 1;
                if (layoutIndex < 0 || layoutIndex >= _messageLayout.Pages.Count)
                    return new List<ChatMessage>();

                var result = new List<ChatMessage>();
                foreach (var item in _messageLayout.Pages[layoutIndex].AllItems)
                {
                    if (item.SourceMessage != null && !result.Contains(item.SourceMessage))
                        result.Add(item.SourceMessage);
                }

                return result;
            }

            // In filter-modus heeft PDF geen meaning voor berichten-pagina's.
            return new List<ChatMessage>();
        }

        /// <summary>
        /// Captures only what the browser shows at its current size, as a base64 PNG data URL.
        /// </summary>
        private async Task<string> CaptureCurrentViewAsDataUrlAsync()
        {
            using var ms = new MemoryStream();
            await webView.CoreWebView2.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, ms);
            string base64 = Convert.ToBase64String(ms.ToArray());
            return "data:image/png;base64," + base64;
        }


        /// <summary>
        /// Renders the given page, waits for the next navigation to complete, then waits 150 ms
        /// more before a capture is taken.
        /// </summary>
        private async Task RenderSpecificPageForCaptureAsync(int pageNumber)
        {
            _currentPage = pageNumber;
            RenderCurrentPage();
            await WaitForNavigationAsync(webView);

            // kleine marge voor layout/paint
            await Task.Delay(150);
        }

        /// <summary>
        /// Captures pages fromPage through toPage in order, one data URL per page. The finally
        /// block renders the original page again even when a capture fails.
        /// </summary>
        private async Task<List<string>> CapturePageRangeAsImagesAsync(int fromPage, int toPage)
        {
            var images = new List<string>();
            int originalPage = _currentPage;

            try
            {
                for (int page = fromPage; page <= toPage; page++)
                {
                    UpdateLoading(LocalizationManager.T("msg.loading.capturePage") + " " + page.ToString() + " / " + toPage.ToString() + "...");
                    await RenderSpecificPageForCaptureAsync(page);

                    string img = await CaptureCurrentViewAsDataUrlAsync();
                    images.Add(img);
                }
            }
            finally
            {
                await RenderSpecificPageForCaptureAsync(originalPage);
            }

            return images;
        }

        /// <summary>
        /// Single-image variant of the print page: one screenshot scaled to fit a landscape page
        /// with no margins.
        /// </summary>
        private string BuildSingleScreenshotPrintHtml(string imageDataUrl)
        {
            return @"<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'>
<style>
@page {
    size: landscape;
    margin: 0;
}
html, body {
    margin: 0;
    padding: 0;
    width: 100%;
    height: 100%;
    background: white;
    overflow: hidden;
}
.page {
    width: 100vw;
    height: 100vh;
    display: flex;
    align-items: stretch;
    justify-content: stretch;
    overflow: hidden;
}
.page img {
    width: 100%;
    height: 100%;
    object-fit: contain;
    display: block;
}
</style>
</head>
<body>
    <div class='page'>
        <img src='" + imageDataUrl + @"' />
    </div>
</body>
</html>";
        }


        /// <summary>
        /// One div per image, each filling a landscape page and followed by a page break. The last
        /// div drops the break, so no blank page trails the document.
        /// </summary>
        private string BuildMultiScreenshotPrintHtml(List<string> imageDataUrls)
        {
            var sb = new StringBuilder();

            sb.AppendLine("<!DOCTYPE html>");
            sb.AppendLine("<html>");
            sb.AppendLine("<head>");
            sb.AppendLine("<meta charset='utf-8'>");
            sb.AppendLine("<style>");
            sb.AppendLine("@page { size: landscape; margin: 0; }");
            sb.AppendLine("html, body { margin: 0; padding: 0; background: white; }");
            sb.AppendLine(".print-page { width: 100vw; height: 100vh; overflow: hidden; page-break-after: always; }");
            sb.AppendLine(".print-page:last-child { page-break-after: auto; }");
            sb.AppendLine(".print-page img { width: 100%; height: 100%; object-fit: contain; display: block; }");
            sb.AppendLine("</style>");
            sb.AppendLine("</head>");
            sb.AppendLine("<body>");

            foreach (var img in imageDataUrls)
            {
                sb.AppendLine("<div class='print-page'>");
                sb.AppendLine("<img src='" + img + "' />");
                sb.AppendLine("</div>");
            }

            sb.AppendLine("</body>");
            sb.AppendLine("</html>");

            return sb.ToString();
        }

        /// <summary>
        /// Returns what lies between the opening body tag and the last closing body tag; for
        /// example, &lt;html&gt;&lt;body class='x'&gt;hi&lt;/body&gt;&lt;/html&gt; gives hi.
        /// Without &lt;body the whole input comes back, and without &lt;/body&gt; everything after
        /// the opening tag does.
        /// </summary>
        private string ExtractBodyContent(string fullHtml)
        {
            if (string.IsNullOrWhiteSpace(fullHtml))
                return "";

            int bodyStart = fullHtml.IndexOf("<body", StringComparison.OrdinalIgnoreCase);
            if (bodyStart < 0)
                return fullHtml;

            int bodyTagClose = fullHtml.IndexOf(">", bodyStart, StringComparison.OrdinalIgnoreCase);
            if (bodyTagClose < 0)
                return fullHtml;

            int bodyEnd = fullHtml.LastIndexOf("</body>", StringComparison.OrdinalIgnoreCase);
            if (bodyEnd < 0)
                bodyEnd = fullHtml.Length;

            return fullHtml.Substring(bodyTagClose + 1, bodyEnd - bodyTagClose - 1);
        }

        /// <summary>
        /// Folder counterpart of LoadArchiveFromZipAsync: it prepares the folder on a worker
        /// thread, records the folder with the session tracker, then loads from the prepared
        /// folder.
        /// </summary>
        private async Task LoadArchiveFromFolderAsync(string folder)
        {
            try
            {
                ShowLoading(LocalizationManager.T("msg.loading.checkFolder"));

                string workingFolder = await Task.Run(() => ArchiveLoader.PrepareFolderSource(folder));

                txtSource.Text = folder;

                if (_sessionViewTracker != null)
                    await _sessionViewTracker.RegisterViewedSourceAsync(folder);

                await LoadArchiveFromPreparedFolderAsync(workingFolder, LocalizationManager.T("status.folderLoaded"));
            }
            catch (Exception ex)
            {
                HideLoading();
                MessageBox.Show(ex.Message, "Fout", MessageBoxButtons.OK, MessageBoxIcon.Error);
                lblStatus.Text = LocalizationManager.T("status.loadError");
            }
        }

        /// <summary>
        /// Rebuilds the list the current view shows. All takes every message ordered by timestamp,
        /// with missing timestamps first, then by id length and id, so with equal times, ids 9, 10
        /// and 11 keep numeric order. Media filters set each item's IsMine from the chosen own
        /// name, keep the items the filter accepts and order them by timestamp and file name. The
        /// filter button counts are refreshed at the end.
        /// </summary>
        private void ApplyCurrentFilter()
        {
            _filteredMessages = new List<ChatMessage>();
            _filteredMediaItems = new List<ChatMedia>();

            string myName = cboMyName.SelectedItem == null
                ? ""
                : NormalizeName(cboMyName.SelectedItem.ToString());

            if (_currentFilter == MediaFilter.All)
            {
                _filteredMessages = _messages
                    .OrderBy(m => m.Timestamp ?? DateTime.MinValue)
                    .ThenBy(m => (m.MessageId ?? "").Length)
                    .ThenBy(m => m.MessageId ?? "")
                    .ToList();
            }
            else
            {
                var medias = new List<ChatMedia>();

                foreach (var msg in _messages)
                {
                    if (msg.MediaItems == null || msg.MediaItems.Count == 0)
                        continue;

                    foreach (var media in msg.MediaItems)
                    {
                        media.IsMine =
                            !string.IsNullOrWhiteSpace(myName) &&
                            string.Equals(NormalizeName(media.Sender), myName, StringComparison.OrdinalIgnoreCase);

                        if (MediaMatchesCurrentFilter(media))
                            medias.Add(media);
                    }
                }

                _filteredMediaItems = medias
                    .OrderBy(m => m.Timestamp ?? DateTime.MinValue)
                    .ThenBy(m => m.FileName ?? "")
                    .ToList();
            }

            UpdateFilterButtons();
        }

/// <summary>
/// Shared load after a folder or ZIP has been prepared. The loading flags keep resize rebuilds and
/// the own-name handler out while the dropdown is refilled. The steps run in order: parse on a
/// worker thread, copy media into the stable folder (which rewrites FullPath), fill names, filter,
/// rebuild layouts, build search, render. _isInitializingArchiveUi is cleared before rendering, and
/// the finally block clears both flags after success or failure.
/// </summary>
private async Task LoadArchiveFromPreparedFolderAsync(string folder, string sourceDescription)
{
    try
    {
        _isLoadingArchive = true;
        _isInitializingArchiveUi = true;

        ShowLoading(LocalizationManager.T("msg.loading.loadChat"));

        var parser = new WhatsAppParser();
        var parsed = await Task.Run(() => parser.Parse(folder));

        // The list is replaced in place because it is a readonly field shared by every handler.
        _messages.Clear();
        _messages.AddRange(parsed);

        UpdateLoading(LocalizationManager.T("msg.loading.prepareMedia"));
        await Task.Run(() => CopyMediaToStableFolder(folder));

        FillMyNameDropdown();

        _currentPage = 1;
        ApplyCurrentFilter();

        UpdateLoading(LocalizationManager.T("msg.loading.buildLayout"));
        await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));

        UpdateLoading(LocalizationManager.T("msg.loading.buildSearchResults"));
        BuildSearchResults();

        UpdateStatusLabel();

        _isInitializingArchiveUi = false;

        RenderCurrentPage();
        HideLoading();
    }
    catch (Exception ex)
    {
        HideLoading();
        MessageBox.Show(
            ex.ToString(),
            LocalizationManager.T("title.error"),
            MessageBoxButtons.OK,
            MessageBoxIcon.Error);
        lblStatus.Text = LocalizationManager.T("status.loadError");
    }
    finally
    {
        _isInitializingArchiveUi = false;
        _isLoadingArchive = false;
    }
}

        /// <summary>
        /// Waits in 50 ms steps while another rebuild runs, then builds either the message layout
        /// or the media layout. No await separates the end of the wait from setting the flag, so
        /// two rebuilds on the UI thread cannot both pass. The All view measures heights, splits
        /// long messages and hands the items to PageLayoutEngine; media views skip measuring. Width
        /// and height are raised to at least 900 and 320, and zoom is fixed at 1.0.
        /// </summary>
        private async Task RebuildLayoutsAsync(string loadingText)
        {
            while (_isRebuildingLayout)
                await Task.Delay(50);

            _isRebuildingLayout = true;

            try
            {
                UpdateLoading(loadingText);

                if (_currentFilter == MediaFilter.All)
                {
                    var measuredHeights = await MeasureMessageHeightsAsync(_filteredMessages);

                    UpdateLoading(LocalizationManager.T("msg.loading.buildMessageItems"));
var viewportHeight = Math.Max(320, webView.Height);
_messageItems = BuildSplitAwareMessageItems(_filteredMessages, measuredHeights, viewportHeight);


                    UpdateLoading(LocalizationManager.T("msg.loading.buildPages"));
                    _messageLayout = _layoutEngine.BuildMessageLayout(
                        _messageItems,
                        Math.Max(900, webView.Width),
                        Math.Max(320, webView.Height),
                        1.0,
                        GetViewColumnCountAdjustment());
                }
                else
                {
                    UpdateLoading(LocalizationManager.T("msg.loading.buildPages"));
                    _mediaLayout = _layoutEngine.BuildMediaLayout(
                        _filteredMediaItems,
                        Math.Max(900, webView.Width),
                        Math.Max(320, webView.Height),
                        1.0,
                        GetViewColumnCountAdjustment());
                }
            }
            finally
            {
                _isRebuildingLayout = false;
            }
        }

        /// <summary>
        /// Finds the one-based pages of the message layout that contain the search text in a
        /// sender, a segment's displayed text or a media file name, using trimmed lowercase
        /// substring matching. The selected hit becomes the current page's position in that list:
        /// with hits 2, 5 and 9 and page 5 shown, the index is 1. A page without a hit leaves it at
        /// -1.
        /// </summary>
        private void BuildSearchResults()
        {
            _searchResultPages.Clear();
            _currentSearchResultIndex = -1;

            if (_currentFilter != MediaFilter.All)
            {
                UpdateSearchHitsLabel();
                return;
            }

            string search = NormalizeSearch(_searchText);

            if (string.IsNullOrWhiteSpace(search))
            {
                UpdateSearchHitsLabel();
                return;
            }

            for (int i = 0; i < _messageLayout.Pages.Count; i++)
            {
                var pageItems = _messageLayout.Pages[i];

                bool found = pageItems.AllItems.Any(item =>
                {
                    if (item == null)
                        return false;

                    if (item.SourceMessage != null)
                    {
                        if (NormalizeSearch(item.SourceMessage.Sender).Contains(search))
                            return true;

                        // DisplayText is the segment's text, so for a split message the hit page
                        // is the one holding the matching part.
                        if (NormalizeSearch(item.DisplayText).Contains(search))
                            return true;

                        if (item.SourceMessage.MediaItems != null)
                        {
                            foreach (var media in item.SourceMessage.MediaItems)
                            {
                                if (NormalizeSearch(media.FileName).Contains(search))
                                    return true;
                            }
                        }
                    }

                    return false;
                });

                if (found)
                    _searchResultPages.Add(i + 1);
            }

            if (_searchResultPages.Count > 0)
            {
                _currentSearchResultIndex = _searchResultPages.IndexOf(_currentPage);
            }

            UpdateSearchHitsLabel();
        }

        /// <summary>
        /// Shows the position and count of hit pages. With no hit selected, the position reads 0
        /// (for example 0 / 3), since the index is -1.
        /// </summary>
        private void UpdateSearchHitsLabel()
        {
            if (_currentFilter != MediaFilter.All)
            {
                lblSearchHits.Text = LocalizationManager.T("label.searchOnlyInAll");
                return;
            }

            if (string.IsNullOrWhiteSpace(_searchText))
            {
                lblSearchHits.Text = LocalizationManager.T("label.noSearchText");
                return;
            }

            if (_searchResultPages.Count == 0)
            {
                lblSearchHits.Text = "0 " + LocalizationManager.T("label.page").ToLowerInvariant() + "'s";
                return;
            }

            lblSearchHits.Text =
                (_currentSearchResultIndex + 1).ToString() + " / " + _searchResultPages.Count.ToString() + " " + LocalizationManager.T("label.page").ToLowerInvariant() + "'s";
        }

        /// <summary>
        /// Steps the hit index with wrap-around. From -1, forward lands on the first hit and
        /// backward on the last, since -2 is below zero.
        /// </summary>
        private void NavigateSearchResult(bool forward)
        {
            if (_currentFilter != MediaFilter.All)
                return;

            if (_searchResultPages.Count == 0)
                return;

            if (forward)
            {
                _currentSearchResultIndex++;
                if (_currentSearchResultIndex >= _searchResultPages.Count)
                    _currentSearchResultIndex = 0;
            }
            else
            {
                _currentSearchResultIndex--;
                if (_currentSearchResultIndex < 0)
                    _currentSearchResultIndex = _searchResultPages.Count - 1;
            }

            _currentPage = _searchResultPages[_currentSearchResultIndex];
            UpdateSearchHitsLabel();
            RenderCurrentPage();
        }

        /// <summary>
        /// Same matching rules as BuildSearchResults, applied to one whole message and its full
        /// text.
        /// </summary>
        private bool MessageMatchesSearch(ChatMessage message)
        {
            if (message == null)
                return false;

            string search = NormalizeSearch(_searchText);
            if (string.IsNullOrWhiteSpace(search))
                return false;

            string sender = NormalizeSearch(message.Sender);
            string text = NormalizeSearch(message.Text);

            if (sender.Contains(search))
                return true;

            if (text.Contains(search))
                return true;

            if (message.MediaItems != null)
            {
                foreach (var media in message.MediaItems)
                {
                    string fileName = NormalizeSearch(media.FileName);
                    if (fileName.Contains(search))
                        return true;
                }
            }

            return false;
        }

        private string NormalizeSearch(string value)
        {
            return (value ?? "").Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Other is the complement of Photos, Videos and Audio; All and any other value accept
        /// everything.
        /// </summary>
        private bool MediaMatchesCurrentFilter(ChatMedia media)
        {
            if (media == null)
                return false;

            switch (_currentFilter)
            {
                case MediaFilter.Photos:
                    return IsImageMedia(media);

                case MediaFilter.Videos:
                    return IsVideoMedia(media);

                case MediaFilter.Audio:
                    return IsAudioMedia(media);

                case MediaFilter.Other:
                    return !IsImageMedia(media) && !IsVideoMedia(media) && !IsAudioMedia(media);

                default:
                    return true;
            }
        }

        /// <summary>
        /// Counts come from the whole archive, not from the current filter, so the buttons show the
        /// same numbers under every filter. A media item is counted once in each category whose
        /// check accepts it.
        /// </summary>
        private void UpdateFilterButtons()
        {
            int allCount = _messages.Count;
            int photoCount = CountMediaItems(IsImageMedia);
            int videoCount = CountMediaItems(IsVideoMedia);
            int audioCount = CountMediaItems(IsAudioMedia);
            int otherCount = CountMediaItems(m => !IsImageMedia(m) && !IsVideoMedia(m) && !IsAudioMedia(m));

            btnFilterAll.Text = LocalizationManager.T("filter.all") + " (" + allCount.ToString() + ")";
            btnFilterPhotos.Text = LocalizationManager.T("filter.photos") + " (" + photoCount.ToString() + ")";
            btnFilterVideos.Text = LocalizationManager.T("filter.videos") + " (" + videoCount.ToString() + ")";
            btnFilterAudio.Text = LocalizationManager.T("filter.audio") + " (" + audioCount.ToString() + ")";
            btnFilterOther.Text = LocalizationManager.T("filter.other") + " (" + otherCount.ToString() + ")";
        }

        /// <summary>
        /// Shows the item and page counts for whichever list the current filter uses; the page part
        /// is left out while there are no pages.
        /// </summary>
        private void UpdateStatusLabel()
        {
            if (_messages.Count == 0)
            {
                lblStatus.Text = "";
                return;
            }

            if (_currentFilter == MediaFilter.All)
            {
                if (_messageLayout != null && _messageLayout.Pages != null && _messageLayout.Pages.Count > 0)
                {
                    lblStatus.Text = LocalizationManager.T("label.items") + ": " + _filteredMessages.Count.ToString() +
                                     " - " + LocalizationManager.T("label.pages") + ": " + _messageLayout.Pages.Count.ToString();
                }
                else
                {
                    lblStatus.Text = LocalizationManager.T("label.items") + ": " + _filteredMessages.Count.ToString();
                }
                return;
            }

            if (_mediaLayout != null && _mediaLayout.Pages != null && _mediaLayout.Pages.Count > 0)
            {
                lblStatus.Text = LocalizationManager.T("label.items") + ": " + _filteredMediaItems.Count.ToString() +
                                 " - " + LocalizationManager.T("label.pages") + ": " + _mediaLayout.Pages.Count.ToString();
            }
            else
            {
                lblStatus.Text = LocalizationManager.T("label.items") + ": " + _filteredMediaItems.Count.ToString();
            }
        }




        /// <summary>
        /// Shows the trial label only while DaysRemaining is above zero; zero or less clears and
        /// hides it. UpdateTopRightHeaderLayout also sets its visibility, so whichever runs last
        /// decides.
        /// </summary>
        private void UpdateTrialStatusLabel()
        {
            if (_startupCheckResult == null)
                return;

            if (lblTrialStatus == null)
                return;

            if (_startupCheckResult.DaysRemaining > 0)
            {
                lblTrialStatus.Text = LocalizationManager.TF("label.trialStatus", _startupCheckResult.DaysRemaining);
                lblTrialStatus.Visible = true;
            }
            else
            {
                lblTrialStatus.Text = "";
                lblTrialStatus.Visible = false;
            }
        }

        /// <summary>
        /// Applies matcher to every media item of every message, skipping messages without media.
        /// </summary>
        private int CountMediaItems(Func<ChatMedia, bool> matcher)
        {
            int count = 0;

            foreach (var message in _messages)
            {
                if (message.MediaItems == null)
                    continue;

                foreach (var media in message.MediaItems)
                {
                    if (matcher(media))
                        count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Lists the distinct non-system sender names, normalised, compared without regard to case
        /// and sorted. The saved name wins over the previous selection, and a name differing only
        /// in case still matches. With no match, the first name is chosen when nothing is selected.
        /// Setting SelectedIndex raises cboMyName_SelectedIndexChanged, which returns early during
        /// a load.
        /// </summary>
        private void FillMyNameDropdown()
        {
            var savedMyName = LoadSavedMyName();
            var previousSelection = cboMyName.SelectedItem == null ? "" : cboMyName.SelectedItem.ToString();

            var fromSenders = _messages
                .Where(m => !m.IsSystemMessage)
                .Select(m => NormalizeName(m.Sender))
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(s => s)
                .ToList();

            cboMyName.Items.Clear();

            foreach (var name in fromSenders)
            {
                cboMyName.Items.Add(name);
            }

            string selectedName = !string.IsNullOrWhiteSpace(savedMyName)
                ? savedMyName
                : previousSelection;

            if (!string.IsNullOrWhiteSpace(selectedName))
            {
                for (int i = 0; i < cboMyName.Items.Count; i++)
                {
                    if (string.Equals(cboMyName.Items[i].ToString(), selectedName, StringComparison.OrdinalIgnoreCase))
                    {
                        cboMyName.SelectedIndex = i;
                        return;
                    }
                }
            }

            if (cboMyName.Items.Count > 0 && cboMyName.SelectedIndex < 0)
            {
                cboMyName.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// Empties the media folder, skipping files it cannot delete, then copies files with the
        /// listed media and document extensions from the top level of the source folder,
        /// overwriting. Afterwards, each media item whose file name now exists in the media folder
        /// points there; the others keep their original path. Runs on a worker thread during the
        /// load.
        /// </summary>
        private void CopyMediaToStableFolder(string sourceFolder)
        {
            if (string.IsNullOrWhiteSpace(sourceFolder) || !Directory.Exists(sourceFolder))
                throw new DirectoryNotFoundException("Source folder not found: " + sourceFolder);

            if (string.IsNullOrWhiteSpace(_mediaFolder))
                PrepareViewerFolders();

            Directory.CreateDirectory(_mediaFolder);

            foreach (var existing in Directory.GetFiles(_mediaFolder))
            {
                try { File.Delete(existing); } catch { }
            }

            var files = Directory.GetFiles(sourceFolder);
            foreach (var sourceFile in files)
            {
                string ext = Path.GetExtension(sourceFile).ToLowerInvariant();

                if (IsImageExtension(ext) ||
                    IsVideoExtension(ext) ||
                    IsAudioExtension(ext) ||
                    ext == ".pdf" ||
                    ext == ".doc" || ext == ".docx" ||
                    ext == ".xls" || ext == ".xlsx" ||
                    ext == ".ppt" || ext == ".pptx" ||
                    ext == ".txt")
                {
                    string targetPath = Path.Combine(_mediaFolder, Path.GetFileName(sourceFile));
                    File.Copy(sourceFile, targetPath, true);
                }
            }

            foreach (var message in _messages)
            {
                if (message.MediaItems == null)
                    continue;

                foreach (var media in message.MediaItems)
                {
                    var newPath = Path.Combine(_mediaFolder, media.FileName);
                    if (File.Exists(newPath))
                        media.FullPath = newPath;
                }
            }
        }

        /// <summary>
        /// These extension helpers expect a lowercase extension with its leading dot, as
        /// Path.GetExtension returns after ToLowerInvariant.
        /// </summary>
        private bool IsImageExtension(string ext)
        {
            return ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".gif" || ext == ".bmp" || ext == ".webp";
        }

        private bool IsVideoExtension(string ext)
        {
            return ext == ".mp4" || ext == ".mov" || ext == ".avi" || ext == ".mkv" || ext == ".3gp";
        }

        private bool IsAudioExtension(string ext)
        {
            return ext == ".mp3" || ext == ".wav" || ext == ".opus" || ext == ".m4a" || ext == ".aac" || ext == ".amr";
        }

        /// <summary>
        /// The img- name prefix is checked first, then MediaType image, then the extension list.
        /// </summary>
        private bool IsImageMedia(ChatMedia media)
        {
            if (media == null)
                return false;

            var name = (media.FileName ?? "").ToLowerInvariant();
            var ext = Path.GetExtension(name);

            if (name.StartsWith("img-"))
                return true;

            if (media.MediaType == "image")
                return true;

            return IsImageExtension(ext);
        }

        /// <summary>
        /// The prefix decides first: vid- is video, while aud- and ptt- are never video, even when
        /// MediaType says video. A .3gp file counts as video unless it has one of those audio
        /// prefixes; for example, clip.3gp is video and aud-1.3gp is not.
        /// </summary>
        private bool IsVideoMedia(ChatMedia media)
        {
            if (media == null)
                return false;

            var name = (media.FileName ?? "").ToLowerInvariant();
            var ext = Path.GetExtension(name);

            if (name.StartsWith("vid-"))
                return true;

            if (name.StartsWith("aud-") || name.StartsWith("ptt-"))
                return false;

            if (media.MediaType == "video")
                return true;

            if (ext == ".3gp")
            {
                if (name.StartsWith("aud-") || name.StartsWith("ptt-"))
                    return false;
            }

            return ext == ".mp4" || ext == ".mov" || ext == ".avi" || ext == ".mkv" ||
                   (ext == ".3gp" && !name.StartsWith("aud-") && !name.StartsWith("ptt-"));
        }

        /// <summary>
        /// The aud- and ptt- prefixes mean audio first, then MediaType audio, then the extension
        /// list. A .3gp file without such a prefix is not in that list, so clip.3gp is not audio.
        /// </summary>
        private bool IsAudioMedia(ChatMedia media)
        {
            if (media == null)
                return false;

            var name = (media.FileName ?? "").ToLowerInvariant();
            var ext = Path.GetExtension(name);

            if (name.StartsWith("aud-") || name.StartsWith("ptt-"))
                return true;

            if (media.MediaType == "audio")
                return true;

            if (ext == ".3gp")
            {
                if (name.StartsWith("aud-") || name.StartsWith("ptt-"))
                    return true;
            }

            return IsAudioExtension(ext);
        }

        /// <summary>
        /// Jumps from a gallery item to its message: it switches to All, rebuilds, and finds the
        /// first page with an item whose source message has this id, ignoring case. The id is
        /// stored before rendering, so the following NavigationCompleted can scroll to it. When no
        /// page holds the id, the current page number is rendered again.
        /// </summary>
        private async void OpenMessageFromMedia(string messageId)
        {
            if (string.IsNullOrWhiteSpace(messageId))
                return;

            _currentFilter = MediaFilter.All;
            ApplyCurrentFilter();
            await RebuildLayoutsAsync(LocalizationManager.T("msg.loading.buildLayout"));
            UpdateStatusLabel();
            BuildSearchResults();

            for (int i = 0; i < _messageLayout.Pages.Count; i++)
            {
                bool found = _messageLayout.Pages[i].AllItems.Any(item =>
                    item.SourceMessage != null &&
                    string.Equals(item.SourceMessage.MessageId, messageId, StringComparison.OrdinalIgnoreCase));

                if (found)
                {
                    _pendingScrollMessageId = messageId;
                    _currentPage = i + 1;
                    RenderCurrentPage();
                    return;
                }
            }

            RenderCurrentPage();
        }

        /// <summary>
        /// Runs after each navigation of the main browser but acts only when an id is pending. The
        /// id is cleared before the wait, so it is used once. Backslashes are escaped before
        /// quotes, so the backslash added for a quote is not doubled: a'b becomes a\'b inside the
        /// script's quoted string. After 150 ms, the element with that id is scrolled to the middle
        /// and highlighted for 2.2 s; script errors are ignored.
        /// </summary>
        private async void ScrollToPendingMessageIfNeeded()
        {
            if (string.IsNullOrWhiteSpace(_pendingScrollMessageId))
                return;

            string safeId = _pendingScrollMessageId
                .Replace("\\", "\\\\")
                .Replace("'", "\\'");

            _pendingScrollMessageId = "";

            try
            {
                await Task.Delay(150);

                string script = @"
(function() {
    var el = document.getElementById('" + safeId + @"');
    if (!el) return;

    el.scrollIntoView({ behavior: 'smooth', block: 'center' });
    el.classList.add('jump-highlight');

    setTimeout(function() {
        el.classList.remove('jump-highlight');
    }, 2200);
})();
";

                await webView.CoreWebView2.ExecuteScriptAsync(script);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the current page as chat.html and navigates to it. IsMine is recomputed on every
        /// render for every message and media item, from the own-name dropdown. The page number is
        /// clamped first; All renders the split-aware message page with the search text, and media
        /// filters render a gallery. An empty layout shows the empty page instead, and no archive
        /// shows the welcome page.
        /// </summary>
        private void RenderCurrentPage()
        {
            if (_messages.Count == 0)
            {
                ShowWelcomePage();
                UpdatePagingControls();
                return;
            }

            string myName = cboMyName.SelectedItem == null
                ? ""
                : NormalizeName(cboMyName.SelectedItem.ToString());

            foreach (var message in _messages)
            {
                string sender = NormalizeName(message.Sender);
                message.IsMine = !string.IsNullOrWhiteSpace(myName) &&
                                 string.Equals(sender, myName, StringComparison.OrdinalIgnoreCase);

                if (message.MediaItems != null)
                {
                    foreach (var media in message.MediaItems)
                    {
                        media.IsMine = !string.IsNullOrWhiteSpace(myName) &&
                                       string.Equals(NormalizeName(media.Sender), myName, StringComparison.OrdinalIgnoreCase);
                    }
                }
            }

            if (_currentFilter == MediaFilter.All)
            {
                if (_messageLayout.Pages == null || _messageLayout.Pages.Count == 0)
                {
                    ShowEmptyFilterPage();
                    UpdatePagingControls(0);
                    return;
                }

                int totalPages = GetTotalPages();
                if (_currentPage < 1) _currentPage = 1;
                if (_currentPage > totalPages) _currentPage = totalPages;

                // The layout's column count is passed along, so the HTML uses the same number of
                // columns the pages were built for.
                string html = HtmlRenderer.RenderPagedMessageLayout(_messageLayout.Pages[_currentPage - 1], _searchText, _messageLayout.ColumnCount, GetViewModeCssClass());

                string htmlPath = Path.Combine(_viewerRootFolder, "chat.html");
                File.WriteAllText(htmlPath, html);
                string appUrl = "https://appassets.example/chat.html?v=" + DateTime.Now.Ticks.ToString();
                webView.CoreWebView2.Navigate(appUrl);
                UpdatePagingControls(_messageLayout.Pages.Count, 1);
            }
            else
            {
                if (_mediaLayout.Pages == null || _mediaLayout.Pages.Count == 0)
                {
                    ShowEmptyFilterPage();
                    UpdatePagingControls(0);
                    return;
                }

                int totalPages = GetTotalPages();
                if (_currentPage < 1) _currentPage = 1;
                if (_currentPage > totalPages) _currentPage = totalPages;

                var pageDefinition = _mediaLayout.Pages[_currentPage - 1];
                var items = new List<ChatMedia>();

                // Only the first media item of each source message is collected, in column order.
                foreach (var column in pageDefinition.Columns)
                {
                    foreach (var item in column.Items)
                    {
                        if (item.SourceMessage != null &&
                            item.SourceMessage.MediaItems != null &&
                            item.SourceMessage.MediaItems.Count > 0)
                        {
                            items.Add(item.SourceMessage.MediaItems[0]);
                        }
                    }
                }

                string html = HtmlRenderer.RenderMediaGallery(items, _currentFilter.ToString(), _mediaLayout.ColumnCount, GetViewModeCssClass());

                string htmlPath = Path.Combine(_viewerRootFolder, "chat.html");
                File.WriteAllText(htmlPath, html);
                string appUrl = "https://appassets.example/chat.html?v=" + DateTime.Now.Ticks.ToString();
                webView.CoreWebView2.Navigate(appUrl);
                UpdatePagingControls(_mediaLayout.Pages.Count, 1);
            }
        }

        /// <summary>
        /// Never returns less than 1, so clamping and the paging buttons work even with an empty
        /// layout.
        /// </summary>
        private int GetTotalPages()
        {
            if (_currentFilter == MediaFilter.All)
                return _messageLayout.Pages != null && _messageLayout.Pages.Count > 0 ? _messageLayout.Pages.Count : 1;

            return _mediaLayout.Pages != null && _mediaLayout.Pages.Count > 0 ? _mediaLayout.Pages.Count : 1;
        }

        private void UpdatePagingControls()
        {
            UpdatePagingControls(GetTotalPages(), 1);
        }

        private void UpdatePagingControls(int pageCount)
        {
            UpdatePagingControls(pageCount, 1);
        }

        /// <summary>
        /// Clamps _currentPage to 1..pageCount, treating a pageCount of 0 or less as 1, then
        /// updates the page label, the page box and the enabled state of the four paging buttons.
        /// </summary>
        private void UpdatePagingControls(int pageCount, int pageSize)
        {
            int totalPages = pageCount <= 0 ? 1 : pageCount;

            if (_currentPage < 1) _currentPage = 1;
            if (_currentPage > totalPages) _currentPage = totalPages;

            lblPageInfo.Text = LocalizationManager.T("label.page") + " " + _currentPage.ToString() + " / " + totalPages.ToString();

            btnFirstPage.Enabled = _currentPage > 1;
            btnPrevPage.Enabled = _currentPage > 1;
            btnNextPage.Enabled = _currentPage < totalPages;
            btnLastPage.Enabled = _currentPage < totalPages;
            txtPageNumber.Text = _currentPage.ToString();
        }

        /// <summary>
        /// Trims, then collapses runs of spaces to one. It repeats because one Replace pass only
        /// halves a run: three spaces between two words become two, then one. Only the space
        /// character is collapsed; tabs stay. Blank or null input gives an empty string.
        /// </summary>
        private string NormalizeName(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return "";

            string normalized = value.Trim();
            while (normalized.Contains("  "))
                normalized = normalized.Replace("  ", " ");

            return normalized;
        }

        /// <summary>
        /// Writes welcome.html with the welcome title and text strings inserted as raw HTML, then
        /// navigates to it. It is shown at startup and whenever no archive is loaded.
        /// </summary>
        private void ShowWelcomePage()
        {
            string welcomePath = Path.Combine(_viewerRootFolder, "welcome.html");
            string html = @"<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'>
<style>
body {
    font-family: Segoe UI, Arial, sans-serif;
    background: #e5ddd5;
    margin: 0;
    padding: 40px;
    color: #111b21;
}
.box {
    max-width: 700px;
    margin: 40px auto;
    background: white;
    border-radius: 12px;
    padding: 24px;
    box-shadow: 0 2px 8px rgba(0,0,0,.08);
}
h1 { margin-top: 0; }
</style>
</head>
<body>
    <div class='box'>
        <h1>" + LocalizationManager.T("label.welcomeTitle") + @"</h1>
        <p>" + LocalizationManager.T("label.welcomeText") + @"</p>
    </div>
</body>
</html>";
            File.WriteAllText(welcomePath, html);
            webView.CoreWebView2.Navigate("https://appassets.example/welcome.html");
        }

/// <summary>
/// Positions are recomputed from topPanel's width on every call, because each band uses different
/// sizes and places for the logo, separator and trial label. At a client width of 1600 px the
/// middle band applies: the trial label and separator are hidden and the logo is 72 px.
/// </summary>
private void UpdateTopRightHeaderLayout()
{
    int width = ClientSize.Width;

    // >= 1650  : toon LANG + Print + WT
    // 1530-1649: toon LANG + Print, verberg WT, bewaar afstand naast vinkje
    // < 1530   : toon LANG + Print, verberg zowel WT als vinkje + hele strookje

    const int FullBreakpoint = 1650;
    const int ReducedBreakpoint = 1530;

    if (width >= FullBreakpoint)
    {
        lblLanguage.Visible = true;
        cboLanguage.Visible = true;
        btnPrintPdf.Visible = true;
        lblTrialStatus.Visible = true;
        topRightSeparator.Visible = true;
        picLogo.Visible = true;

        lblTrialStatus.Location = new Point(topPanel.ClientSize.Width - 240, 15);
        lblTrialStatus.Size = new Size(210, 30);

        topRightSeparator.Location = new Point(topPanel.ClientSize.Width - 250, 48);
        topRightSeparator.Size = new Size(220, 1);

        picLogo.Location = new Point(topPanel.ClientSize.Width - 130, 60);
        picLogo.Size = new Size(96, 96);
        return;
    }

    if (width >= ReducedBreakpoint)
    {
        lblLanguage.Visible = true;
        cboLanguage.Visible = true;
        btnPrintPdf.Visible = true;
        lblTrialStatus.Visible = false;
        topRightSeparator.Visible = false;
        picLogo.Visible = true;

        picLogo.Location = new Point(topPanel.ClientSize.Width - 105, 62);
        picLogo.Size = new Size(72, 72);
        return;
    }

    lblLanguage.Visible = true;
    cboLanguage.Visible = true;
    btnPrintPdf.Visible = true;
    lblTrialStatus.Visible = false;
    topRightSeparator.Visible = false;
    picLogo.Visible = false;
}


/// <summary>
/// Tooltip texts are fixed per language here rather than looked up by key; unlisted languages get
/// English.
/// </summary>
private void ApplyNavigationToolTips()
{
    switch (LocalizationManager.CurrentLanguage)
    {
        case AppLanguage.Dutch:
            toolTipMain.SetToolTip(btnFirstPage, "Eerste pagina");
            toolTipMain.SetToolTip(btnPrevPage, "Pagina terug");
            toolTipMain.SetToolTip(btnNextPage, "Volgende pagina");
            toolTipMain.SetToolTip(btnLastPage, "Laatste pagina");
            break;

        case AppLanguage.English:
            toolTipMain.SetToolTip(btnFirstPage, "First page");
            toolTipMain.SetToolTip(btnPrevPage, "Previous page");
            toolTipMain.SetToolTip(btnNextPage, "Next page");
            toolTipMain.SetToolTip(btnLastPage, "Last page");
            break;

        case AppLanguage.French:
            toolTipMain.SetToolTip(btnFirstPage, "Première page");
            toolTipMain.SetToolTip(btnPrevPage, "Page précédente");
            toolTipMain.SetToolTip(btnNextPage, "Page suivante");
            toolTipMain.SetToolTip(btnLastPage, "Dernière page");
            break;

        case AppLanguage.German:
            toolTipMain.SetToolTip(btnFirstPage, "Erste Seite");
            toolTipMain.SetToolTip(btnPrevPage, "Vorherige Seite");
            toolTipMain.SetToolTip(btnNextPage, "Nächste Seite");
            toolTipMain.SetToolTip(btnLastPage, "Letzte Seite");
            break;

        case AppLanguage.Spanish:
            toolTipMain.SetToolTip(btnFirstPage, "Primera página");
            toolTipMain.SetToolTip(btnPrevPage, "Página anterior");
            toolTipMain.SetToolTip(btnNextPage, "Página siguiente");
            toolTipMain.SetToolTip(btnLastPage, "Última página");
            break;

        case AppLanguage.Italian:
            toolTipMain.SetToolTip(btnFirstPage, "Prima pagina");
            toolTipMain.SetToolTip(btnPrevPage, "Pagina precedente");
            toolTipMain.SetToolTip(btnNextPage, "Pagina successiva");
            toolTipMain.SetToolTip(btnLastPage, "Ultima pagina");
            break;

        case AppLanguage.Portuguese:
            toolTipMain.SetToolTip(btnFirstPage, "Primeira página");
            toolTipMain.SetToolTip(btnPrevPage, "Página anterior");
            toolTipMain.SetToolTip(btnNextPage, "Página seguinte");
            toolTipMain.SetToolTip(btnLastPage, "Última página");
            break;

        default:
            toolTipMain.SetToolTip(btnFirstPage, "First page");
            toolTipMain.SetToolTip(btnPrevPage, "Previous page");
            toolTipMain.SetToolTip(btnNextPage, "Next page");
            toolTipMain.SetToolTip(btnLastPage, "Last page");
            break;
    }
}

/// <summary>
/// Shown when the active layout has no pages; it does nothing while a rebuild runs.
/// </summary>
private void ShowEmptyFilterPage()
{
    if (_isRebuildingLayout)
        return;

    string emptyPath = Path.Combine(_viewerRootFolder, "empty.html");
    string html = @"<!DOCTYPE html>
<html>
<head>
<meta charset='utf-8'>
<style>
body {
    font-family: Segoe UI, Arial, sans-serif;
    background: #e5ddd5;
    margin: 0;
    padding: 40px;
    color: #111b21;
}
.box {
    max-width: 700px;
    margin: 40px auto;
    background: white;
    border-radius: 12px;
    padding: 24px;
    box-shadow: 0 2px 8px rgba(0,0,0,.08);
}
h1 { margin-top: 0; }
</style>
</head>
<body>
    <div class='box'>
        <h1>" + LocalizationManager.T("label.noResults") + @"</h1>
        <p>" + LocalizationManager.T("label.noResultsForFilter") + @"</p>
    </div>
</body>
</html>";
    File.WriteAllText(emptyPath, html);
    webView.CoreWebView2.Navigate("https://appassets.example/empty.html");
}

        /// <summary>
        /// English region name passed to the startup check, or Unknown if it cannot be read.
        /// </summary>
        private static string GetWindowsCountryName()
        {
            try
            {
                return RegionInfo.CurrentRegion.EnglishName;
            }
            catch
            {
                return "Unknown";
            }
        }





/// <summary>
/// Target type for the measurement JSON. The lowercase property names match the script's id and
/// height keys, because System.Text.Json matches names case-sensitively by default.
/// </summary>
private class MeasureItem
{
    public string id { get; set; } = "";
    public int height { get; set; }
}

/// <summary>
/// Disposes the designer component container, which owns the tooltip.
/// </summary>
protected override void Dispose(bool disposing)
{
    if (disposing && (components != null))
    {
        components.Dispose();
    }

    base.Dispose(disposing);
}

#region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.components = new System.ComponentModel.Container();
            this.toolTipMain = new System.Windows.Forms.ToolTip(this.components);
            this.topPanel = new System.Windows.Forms.Panel();
            this.picLogo = new System.Windows.Forms.PictureBox();
            this.topRightSeparator = new System.Windows.Forms.Panel();
            this.lblTrialStatus = new System.Windows.Forms.Label();
            this.cboLanguage = new System.Windows.Forms.ComboBox();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.cboViewMode = new System.Windows.Forms.ComboBox();
            this.lblViewMode = new System.Windows.Forms.Label();
            this.btnOpenFolder = new System.Windows.Forms.Button();
            this.btnOpenZip = new System.Windows.Forms.Button();
            this.btnReload = new System.Windows.Forms.Button();
            this.txtSource = new System.Windows.Forms.TextBox();
            this.lblSource = new System.Windows.Forms.Label();
            this.lblMyName = new System.Windows.Forms.Label();
            this.cboMyName = new System.Windows.Forms.ComboBox();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnFirstPage = new System.Windows.Forms.Button();
            this.btnPrevPage = new System.Windows.Forms.Button();
            this.btnNextPage = new System.Windows.Forms.Button();
            this.btnLastPage = new System.Windows.Forms.Button();
            this.lblPageInfo = new System.Windows.Forms.Label();
            this.txtPageNumber = new System.Windows.Forms.TextBox();
            this.btnGoPage = new System.Windows.Forms.Button();
            this.btnFilterAll = new System.Windows.Forms.Button();
            this.btnFilterPhotos = new System.Windows.Forms.Button();
            this.btnFilterVideos = new System.Windows.Forms.Button();
            this.btnFilterAudio = new System.Windows.Forms.Button();
            this.btnFilterOther = new System.Windows.Forms.Button();
            this.lblSearch = new System.Windows.Forms.Label();
            this.txtSearch = new System.Windows.Forms.TextBox();
            this.btnSearchPrev = new System.Windows.Forms.Button();
            this.btnSearchNext = new System.Windows.Forms.Button();
            this.btnStopSearch = new System.Windows.Forms.Button();
            this.lblSearchHits = new System.Windows.Forms.Label();
            this.btnPrintPdf = new System.Windows.Forms.Button();
            this.webView = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.measureWebView = new Microsoft.Web.WebView2.WinForms.WebView2();
            this.loadingOverlay = new System.Windows.Forms.Panel();
            this.loadingBox = new System.Windows.Forms.Panel();
            this.lblLoading = new System.Windows.Forms.Label();
            this.progressLoading = new System.Windows.Forms.ProgressBar();
            this.topPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.measureWebView)).BeginInit();
            this.loadingOverlay.SuspendLayout();
            this.loadingBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.topPanel.Controls.Add(this.picLogo);
            this.topPanel.Controls.Add(this.topRightSeparator);
            this.topPanel.Controls.Add(this.lblTrialStatus);
            this.topPanel.Controls.Add(this.cboLanguage);
            this.topPanel.Controls.Add(this.lblLanguage);
            this.topPanel.Controls.Add(this.cboViewMode);
            this.topPanel.Controls.Add(this.lblViewMode);
            this.topPanel.Controls.Add(this.btnOpenFolder);
            this.topPanel.Controls.Add(this.btnOpenZip);
            this.topPanel.Controls.Add(this.btnReload);
            this.topPanel.Controls.Add(this.txtSource);
            this.topPanel.Controls.Add(this.lblSource);
            this.topPanel.Controls.Add(this.lblMyName);
            this.topPanel.Controls.Add(this.cboMyName);
            this.topPanel.Controls.Add(this.lblStatus);
            this.topPanel.Controls.Add(this.btnFirstPage);
            this.topPanel.Controls.Add(this.btnPrevPage);
            this.topPanel.Controls.Add(this.btnNextPage);
            this.topPanel.Controls.Add(this.btnLastPage);
            this.topPanel.Controls.Add(this.lblPageInfo);
            this.topPanel.Controls.Add(this.txtPageNumber);
            this.topPanel.Controls.Add(this.btnGoPage);
            this.topPanel.Controls.Add(this.btnFilterAll);
            this.topPanel.Controls.Add(this.btnFilterPhotos);
            this.topPanel.Controls.Add(this.btnFilterVideos);
            this.topPanel.Controls.Add(this.btnFilterAudio);
            this.topPanel.Controls.Add(this.btnFilterOther);
            this.topPanel.Controls.Add(this.lblSearch);
            this.topPanel.Controls.Add(this.txtSearch);
            this.topPanel.Controls.Add(this.btnSearchPrev);
            this.topPanel.Controls.Add(this.btnSearchNext);
            this.topPanel.Controls.Add(this.btnStopSearch);
            this.topPanel.Controls.Add(this.lblSearchHits);
            this.topPanel.Controls.Add(this.btnPrintPdf);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.topPanel.Name = "topPanel";
            this.topPanel.Padding = new System.Windows.Forms.Padding(14, 17, 14, 17);
            this.topPanel.Size = new System.Drawing.Size(2457, 250);
            this.topPanel.TabIndex = 0;
            // 
            // picLogo
            // 
            this.picLogo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.picLogo.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
            this.picLogo.Location = new System.Drawing.Point(2295, 60);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(128, 128);
            this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.picLogo.TabIndex = 35;
            this.picLogo.TabStop = false;
            // 
            // topRightSeparator
            // 
            this.topRightSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.topRightSeparator.BackColor = System.Drawing.Color.LightGray;
            this.topRightSeparator.Location = new System.Drawing.Point(2145, 48);
            this.topRightSeparator.Name = "topRightSeparator";
            this.topRightSeparator.Size = new System.Drawing.Size(278, 1);
            this.topRightSeparator.TabIndex = 36;
            // 
            // lblTrialStatus
            // 
            this.lblTrialStatus.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTrialStatus.AutoSize = false;
            this.lblTrialStatus.Location = new System.Drawing.Point(1915, 15);
            this.lblTrialStatus.Name = "lblTrialStatus";
            this.lblTrialStatus.Size = new System.Drawing.Size(508, 30);
            this.lblTrialStatus.TabIndex = 34;
            this.lblTrialStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblTrialStatus.Visible = false;
            // 
            // cboLanguage
            // 
            this.cboLanguage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLanguage.FormattingEnabled = true;
            this.cboLanguage.Location = new System.Drawing.Point(1643, 19);
            this.cboLanguage.Name = "cboLanguage";
            this.cboLanguage.Size = new System.Drawing.Size(182, 33);
            this.cboLanguage.TabIndex = 33;
            this.cboLanguage.SelectedIndexChanged += new System.EventHandler(this.cboLanguage_SelectedIndexChanged);
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(1536, 18);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(93, 25);
            this.lblLanguage.TabIndex = 32;
            this.lblLanguage.Text = "Language:";
            // 
            // cboViewMode
            // 
            this.cboViewMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboViewMode.FormattingEnabled = true;
            this.cboViewMode.Items.AddRange(new object[] {
            "Klein",
            "Normaal",
            "Groot"});
            this.cboViewMode.Location = new System.Drawing.Point(1029, 139);
            this.cboViewMode.Name = "cboViewMode";
            this.cboViewMode.Size = new System.Drawing.Size(120, 33);
            this.cboViewMode.TabIndex = 31;
            this.cboViewMode.SelectedIndexChanged += new System.EventHandler(this.cboViewMode_SelectedIndexChanged);
            // 
            // lblViewMode
            // 
            this.lblViewMode.AutoSize = true;
            this.lblViewMode.Location = new System.Drawing.Point(929, 142);
            this.lblViewMode.Name = "lblViewMode";
            this.lblViewMode.Size = new System.Drawing.Size(94, 25);
            this.lblViewMode.TabIndex = 30;
            this.lblViewMode.Text = "Weergave:";
            // 
            // btnOpenFolder
            // 
            this.btnOpenFolder.Location = new System.Drawing.Point(929, 13);
            this.btnOpenFolder.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOpenFolder.Name = "btnOpenFolder";
            this.btnOpenFolder.Size = new System.Drawing.Size(129, 43);
            this.btnOpenFolder.TabIndex = 0;
            this.btnOpenFolder.Text = "Map kiezen";
            this.btnOpenFolder.UseVisualStyleBackColor = true;
            this.btnOpenFolder.Click += new System.EventHandler(this.btnOpenFolder_Click);
            // 
            // btnOpenZip
            // 
            this.btnOpenZip.Location = new System.Drawing.Point(1064, 13);
            this.btnOpenZip.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnOpenZip.Name = "btnOpenZip";
            this.btnOpenZip.Size = new System.Drawing.Size(129, 43);
            this.btnOpenZip.TabIndex = 1;
            this.btnOpenZip.Text = "ZIP kiezen";
            this.btnOpenZip.UseVisualStyleBackColor = true;
            this.btnOpenZip.Click += new System.EventHandler(this.btnOpenZip_Click);
            // 
            // btnReload
            // 
            this.btnReload.Location = new System.Drawing.Point(1200, 13);
            this.btnReload.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnReload.Name = "btnReload";
            this.btnReload.Size = new System.Drawing.Size(114, 43);
            this.btnReload.TabIndex = 2;
            this.btnReload.Text = "Herladen";
            this.btnReload.UseVisualStyleBackColor = true;
            this.btnReload.Click += new System.EventHandler(this.btnReload_Click);
            // 
            // txtSource
            // 
            this.txtSource.Location = new System.Drawing.Point(114, 17);
            this.txtSource.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSource.Name = "txtSource";
            this.txtSource.Size = new System.Drawing.Size(798, 31);
            this.txtSource.TabIndex = 3;
            // 
            // lblSource
            // 
            this.lblSource.AutoSize = true;
            this.lblSource.Location = new System.Drawing.Point(14, 23);
            this.lblSource.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSource.Name = "lblSource";
            this.lblSource.Size = new System.Drawing.Size(53, 25);
            this.lblSource.TabIndex = 4;
            this.lblSource.Text = "Bron:";
            // 
            // lblMyName
            // 
            this.lblMyName.AutoSize = true;
            this.lblMyName.Location = new System.Drawing.Point(14, 83);
            this.lblMyName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblMyName.Name = "lblMyName";
            this.lblMyName.Size = new System.Drawing.Size(99, 25);
            this.lblMyName.TabIndex = 5;
            this.lblMyName.Text = "Mijn naam:";
            // 
            // cboMyName
            // 
            this.cboMyName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMyName.FormattingEnabled = true;
            this.cboMyName.Location = new System.Drawing.Point(114, 77);
            this.cboMyName.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.cboMyName.Name = "cboMyName";
            this.cboMyName.Size = new System.Drawing.Size(313, 33);
            this.cboMyName.TabIndex = 6;
            this.cboMyName.SelectedIndexChanged += new System.EventHandler(this.cboMyName_SelectedIndexChanged);
            // 
            // lblStatus
            // 
            this.lblStatus.AutoSize = true;
            this.lblStatus.Location = new System.Drawing.Point(457, 83);
            this.lblStatus.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(68, 25);
            this.lblStatus.TabIndex = 7;
            this.lblStatus.Text = "Gereed";
            // 
            // btnFirstPage
            // 
            this.btnFirstPage.Location = new System.Drawing.Point(929, 73);
            this.btnFirstPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFirstPage.Name = "btnFirstPage";
            this.btnFirstPage.Size = new System.Drawing.Size(64, 43);
            this.btnFirstPage.TabIndex = 8;
            this.btnFirstPage.Text = "<<";
            this.btnFirstPage.UseVisualStyleBackColor = true;
            this.btnFirstPage.Click += new System.EventHandler(this.btnFirstPage_Click);
            // 
            // btnPrevPage
            // 
            this.btnPrevPage.Location = new System.Drawing.Point(1000, 73);
            this.btnPrevPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnPrevPage.Name = "btnPrevPage";
            this.btnPrevPage.Size = new System.Drawing.Size(64, 43);
            this.btnPrevPage.TabIndex = 9;
            this.btnPrevPage.Text = "<";
            this.btnPrevPage.UseVisualStyleBackColor = true;
            this.btnPrevPage.Click += new System.EventHandler(this.btnPrevPage_Click);
            // 
            // btnNextPage
            // 
            this.btnNextPage.Location = new System.Drawing.Point(1071, 73);
            this.btnNextPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnNextPage.Name = "btnNextPage";
            this.btnNextPage.Size = new System.Drawing.Size(64, 43);
            this.btnNextPage.TabIndex = 10;
            this.btnNextPage.Text = ">";
            this.btnNextPage.UseVisualStyleBackColor = true;
            this.btnNextPage.Click += new System.EventHandler(this.btnNextPage_Click);
            // 
            // btnLastPage
            // 
            this.btnLastPage.Location = new System.Drawing.Point(1143, 73);
            this.btnLastPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnLastPage.Name = "btnLastPage";
            this.btnLastPage.Size = new System.Drawing.Size(64, 43);
            this.btnLastPage.TabIndex = 11;
            this.btnLastPage.Text = ">>";
            this.btnLastPage.UseVisualStyleBackColor = true;
            this.btnLastPage.Click += new System.EventHandler(this.btnLastPage_Click);
            // 
            // lblPageInfo
            // 
            this.lblPageInfo.AutoSize = true;
            this.lblPageInfo.Location = new System.Drawing.Point(1221, 83);
            this.lblPageInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblPageInfo.Name = "lblPageInfo";
            this.lblPageInfo.Size = new System.Drawing.Size(106, 25);
            this.lblPageInfo.TabIndex = 12;
            this.lblPageInfo.Text = "Pagina 1 / 1";
            // 
            // txtPageNumber
            // 
            this.txtPageNumber.Location = new System.Drawing.Point(1336, 77);
            this.txtPageNumber.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtPageNumber.Name = "txtPageNumber";
            this.txtPageNumber.Size = new System.Drawing.Size(98, 31);
            this.txtPageNumber.TabIndex = 13;
            this.txtPageNumber.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.txtPageNumber.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtPageNumber_KeyDown);
            // 
            // btnGoPage
            // 
            this.btnGoPage.Location = new System.Drawing.Point(1446, 73);
            this.btnGoPage.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnGoPage.Name = "btnGoPage";
            this.btnGoPage.Size = new System.Drawing.Size(71, 43);
            this.btnGoPage.TabIndex = 14;
            this.btnGoPage.Text = "Ga";
            this.btnGoPage.UseVisualStyleBackColor = true;
            this.btnGoPage.Click += new System.EventHandler(this.btnGoPage_Click);
            // 
            // btnFilterAll
            // 
            this.btnFilterAll.Location = new System.Drawing.Point(14, 133);
            this.btnFilterAll.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFilterAll.Name = "btnFilterAll";
            this.btnFilterAll.Size = new System.Drawing.Size(114, 43);
            this.btnFilterAll.TabIndex = 15;
            this.btnFilterAll.Text = "Alles";
            this.btnFilterAll.UseVisualStyleBackColor = true;
            this.btnFilterAll.Click += new System.EventHandler(this.btnFilterAll_Click);
            // 
            // btnFilterPhotos
            // 
            this.btnFilterPhotos.Location = new System.Drawing.Point(136, 133);
            this.btnFilterPhotos.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFilterPhotos.Name = "btnFilterPhotos";
            this.btnFilterPhotos.Size = new System.Drawing.Size(143, 43);
            this.btnFilterPhotos.TabIndex = 16;
            this.btnFilterPhotos.Text = "Foto's";
            this.btnFilterPhotos.UseVisualStyleBackColor = true;
            this.btnFilterPhotos.Click += new System.EventHandler(this.btnFilterPhotos_Click);
            // 
            // btnFilterVideos
            // 
            this.btnFilterVideos.Location = new System.Drawing.Point(286, 133);
            this.btnFilterVideos.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFilterVideos.Name = "btnFilterVideos";
            this.btnFilterVideos.Size = new System.Drawing.Size(143, 43);
            this.btnFilterVideos.TabIndex = 17;
            this.btnFilterVideos.Text = "Video\'s";
            this.btnFilterVideos.UseVisualStyleBackColor = true;
            this.btnFilterVideos.Click += new System.EventHandler(this.btnFilterVideos_Click);
            // 
            // btnFilterAudio
            // 
            this.btnFilterAudio.Location = new System.Drawing.Point(436, 133);
            this.btnFilterAudio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFilterAudio.Name = "btnFilterAudio";
            this.btnFilterAudio.Size = new System.Drawing.Size(186, 43);
            this.btnFilterAudio.TabIndex = 18;
            this.btnFilterAudio.Text = "Spraakberichten";
            this.btnFilterAudio.UseVisualStyleBackColor = true;
            this.btnFilterAudio.Click += new System.EventHandler(this.btnFilterAudio_Click);
            // 
            // btnFilterOther
            // 
            this.btnFilterOther.Location = new System.Drawing.Point(629, 133);
            this.btnFilterOther.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnFilterOther.Name = "btnFilterOther";
            this.btnFilterOther.Size = new System.Drawing.Size(129, 43);
            this.btnFilterOther.TabIndex = 19;
            this.btnFilterOther.Text = "Overig";
            this.btnFilterOther.UseVisualStyleBackColor = true;
            this.btnFilterOther.Click += new System.EventHandler(this.btnFilterOther_Click);
            // 
            // lblSearch
            // 
            this.lblSearch.AutoSize = true;
            this.lblSearch.Location = new System.Drawing.Point(14, 200);
            this.lblSearch.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(74, 25);
            this.lblSearch.TabIndex = 20;
            this.lblSearch.Text = "Zoeken:";
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(114, 193);
            this.txtSearch.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Size = new System.Drawing.Size(313, 31);
            this.txtSearch.TabIndex = 21;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
            // 
            // btnSearchPrev
            // 
            this.btnSearchPrev.Location = new System.Drawing.Point(443, 190);
            this.btnSearchPrev.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnSearchPrev.Name = "btnSearchPrev";
            this.btnSearchPrev.Size = new System.Drawing.Size(100, 43);
            this.btnSearchPrev.TabIndex = 22;
            this.btnSearchPrev.Text = "Vorige";
            this.btnSearchPrev.UseVisualStyleBackColor = true;
            this.btnSearchPrev.Click += new System.EventHandler(this.btnSearchPrev_Click);
            // 
            // btnSearchNext
            // 
            this.btnSearchNext.Location = new System.Drawing.Point(550, 190);
            this.btnSearchNext.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnSearchNext.Name = "btnSearchNext";
            this.btnSearchNext.Size = new System.Drawing.Size(107, 43);
            this.btnSearchNext.TabIndex = 23;
            this.btnSearchNext.Text = "Volgende";
            this.btnSearchNext.UseVisualStyleBackColor = true;
            this.btnSearchNext.Click += new System.EventHandler(this.btnSearchNext_Click);
            // 
            // btnStopSearch
            // 
            this.btnStopSearch.Location = new System.Drawing.Point(664, 190);
            this.btnStopSearch.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnStopSearch.Name = "btnStopSearch";
            this.btnStopSearch.Size = new System.Drawing.Size(129, 43);
            this.btnStopSearch.TabIndex = 24;
            this.btnStopSearch.Text = "Stop zoeken";
            this.btnStopSearch.UseVisualStyleBackColor = true;
            this.btnStopSearch.Click += new System.EventHandler(this.btnStopSearch_Click);
            // 
            // lblSearchHits
            // 
            this.lblSearchHits.AutoSize = true;
            this.lblSearchHits.Location = new System.Drawing.Point(807, 200);
            this.lblSearchHits.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblSearchHits.Name = "lblSearchHits";
            this.lblSearchHits.Size = new System.Drawing.Size(19, 25);
            this.lblSearchHits.TabIndex = 25;
            this.lblSearchHits.Text = "-";
            // 
            // btnPrintPdf
            // 
            this.btnPrintPdf.Location = new System.Drawing.Point(1757, 73);
            this.btnPrintPdf.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.btnPrintPdf.Name = "btnPrintPdf";
            this.btnPrintPdf.Size = new System.Drawing.Size(129, 43);
            this.btnPrintPdf.TabIndex = 29;
            this.btnPrintPdf.Text = "Afdrukken";
            this.btnPrintPdf.UseVisualStyleBackColor = true;
            this.btnPrintPdf.Click += new System.EventHandler(this.btnPrintPdf_Click);
            // 
            // webView
            // 
            this.webView.AllowExternalDrop = true;
            this.webView.CreationProperties = null;
            this.webView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 250);
            this.webView.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(2457, 1550);
            this.webView.TabIndex = 2;
            this.webView.ZoomFactor = 1D;
            // 
            // measureWebView
            // 
            this.measureWebView.AllowExternalDrop = false;
            this.measureWebView.CreationProperties = null;
            this.measureWebView.DefaultBackgroundColor = System.Drawing.Color.White;
            this.measureWebView.Location = new System.Drawing.Point(-7143, -8333);
            this.measureWebView.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.measureWebView.Name = "measureWebView";
            this.measureWebView.Size = new System.Drawing.Size(1143, 1000);
            this.measureWebView.TabIndex = 0;
            this.measureWebView.Visible = false;
            this.measureWebView.ZoomFactor = 1D;
            // 
            // loadingOverlay
            // 
            this.loadingOverlay.BackColor = System.Drawing.Color.FromArgb(180, 0, 0, 0);
            this.loadingOverlay.Controls.Add(this.loadingBox);
            this.loadingOverlay.Dock = System.Windows.Forms.DockStyle.Fill;
            this.loadingOverlay.Location = new System.Drawing.Point(0, 250);
            this.loadingOverlay.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.loadingOverlay.Name = "loadingOverlay";
            this.loadingOverlay.Size = new System.Drawing.Size(2457, 1550);
            this.loadingOverlay.TabIndex = 1;
            this.loadingOverlay.Visible = false;
            // 
            // loadingBox
            // 
            this.loadingBox.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.loadingBox.BackColor = System.Drawing.Color.White;
            this.loadingBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.loadingBox.Controls.Add(this.lblLoading);
            this.loadingBox.Controls.Add(this.progressLoading);
            this.loadingBox.Location = new System.Drawing.Point(943, 658);
            this.loadingBox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.loadingBox.Name = "loadingBox";
            this.loadingBox.Size = new System.Drawing.Size(571, 232);
            this.loadingBox.TabIndex = 0;
            // 
            // lblLoading
            // 
            this.lblLoading.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblLoading.Font = new System.Drawing.Font("Segoe UI", 12F, System.Drawing.FontStyle.Bold);
            this.lblLoading.Location = new System.Drawing.Point(0, 0);
            this.lblLoading.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblLoading.Name = "lblLoading";
            this.lblLoading.Padding = new System.Windows.Forms.Padding(29, 42, 29, 17);
            this.lblLoading.Size = new System.Drawing.Size(569, 125);
            this.lblLoading.TabIndex = 0;
            this.lblLoading.Text = "Bezig met laden...";
            this.lblLoading.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // progressLoading
            // 
            this.progressLoading.Location = new System.Drawing.Point(57, 142);
            this.progressLoading.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.progressLoading.MarqueeAnimationSpeed = 30;
            this.progressLoading.Name = "progressLoading";
            this.progressLoading.Size = new System.Drawing.Size(457, 38);
            this.progressLoading.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressLoading.TabIndex = 1;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(2457, 1800);
            this.Controls.Add(this.measureWebView);
            this.Controls.Add(this.loadingOverlay);
            this.Controls.Add(this.webView);
            this.Controls.Add(this.topPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "sytevik";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            this.topPanel.ResumeLayout(false);
            this.topPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.webView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.measureWebView)).EndInit();
            this.loadingOverlay.ResumeLayout(false);
            this.loadingBox.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer? components = null;
        private System.Windows.Forms.Panel topPanel;
        private System.Windows.Forms.Button btnOpenFolder;
        private System.Windows.Forms.Button btnOpenZip;
        private System.Windows.Forms.Button btnReload;
        private System.Windows.Forms.TextBox txtSource;
        private System.Windows.Forms.Label lblSource;
        private System.Windows.Forms.Label lblMyName;
        private System.Windows.Forms.ComboBox cboMyName;
        private System.Windows.Forms.Label lblStatus;
        private System.Windows.Forms.Button btnFirstPage;
        private System.Windows.Forms.Button btnPrevPage;
        private System.Windows.Forms.Button btnNextPage;
        private System.Windows.Forms.Button btnLastPage;
        private System.Windows.Forms.Label lblPageInfo;
        private System.Windows.Forms.TextBox txtPageNumber;
        private System.Windows.Forms.Button btnGoPage;
        private System.Windows.Forms.Button btnFilterAll;
        private System.Windows.Forms.Button btnFilterPhotos;
        private System.Windows.Forms.Button btnFilterVideos;
        private System.Windows.Forms.Button btnFilterAudio;
        private System.Windows.Forms.Button btnFilterOther;
        private System.Windows.Forms.Label lblSearch;
        private System.Windows.Forms.TextBox txtSearch;
        private System.Windows.Forms.Button btnSearchPrev;
        private System.Windows.Forms.Button btnSearchNext;
        private System.Windows.Forms.Button btnStopSearch;
        private System.Windows.Forms.Label lblSearchHits;
        private System.Windows.Forms.Button btnPrintPdf;
        /// <summary>
        /// Visible browser, docked to fill the area below topPanel. Its width and height drive both
        /// the measurement width and the page layout.
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 webView;
        /// <summary>
        /// Hidden browser placed far off screen and used only to render measurement batches. Its
        /// own size does not set the column width, which comes from webView.
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 measureWebView;
        /// <summary>
        /// Covers the same docked area as webView; ShowLoading and HideLoading swap which of the
        /// two is in front.
        /// </summary>
        private System.Windows.Forms.Panel loadingOverlay;
        private System.Windows.Forms.Panel loadingBox;
        private System.Windows.Forms.Label lblLoading;
        private System.Windows.Forms.ProgressBar progressLoading;
        private System.Windows.Forms.Label lblViewMode;
        private System.Windows.Forms.ComboBox cboViewMode;
        private System.Windows.Forms.ComboBox cboLanguage;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.Label lblTrialStatus;
        private System.Windows.Forms.PictureBox picLogo;
        private System.Windows.Forms.Panel topRightSeparator;
        private System.Windows.Forms.ToolTip toolTipMain;
    }
}
