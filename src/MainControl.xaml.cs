/*
 * Drives a user control that finds, pairs and controls a lighting bridge through
 * PhilipsHueHttpClient, and shows one panel for each step. Status reports come from the singleton
 * PhilipsHueClient through OnStatusChanged. FilterStatusIfBridgeIsDisable screens them, and a
 * switch turns each one into a panel change through HuePages, a group selection on the
 * HueViewModel, or a further request to the HTTP client. btnHueMode is the central toggle: checked
 * sends a pair request and loads the group, brightness and effects; unchecked asks the bridge, on
 * a BackgroundWorker, to enable its own lighting again. ShowRefreshAnimation and AfterRefreshDone
 * lock and unlock the UI around each long operation, and the tab mouse handlers record navigation
 * history.
 */
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CommonResources;
using Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Enums;
using Ixtelin.Synapse3.Configurator.Plugins.ContractsAndEnums.Message;
using Ixtelin.Synapse3.HueModel;
using Ixtelin.Synapse3.HueViewModel;
using Ixtelin.Synapse3.Logging;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using Contract.PhilipsHue;
using System.Windows.Shapes;
using System.Threading;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using Control = System.Windows.Controls.Control;
using System.Windows.Threading;
using Contract.Common;
using Ixtelin.Synapse3.CombinedLightingEffects;

namespace Ixtelin.Synapse3.Hue
{
    /// <summary>
    /// Interaction logic for MainControl.xaml
    /// </summary>
    public partial class MainControl : UserControl, CommonNavigationalPropertiesInterface
    {
        private bool isFirstRun;
        /// <summary>
        /// Starts at -1. UpdatePluginHistory passes it to TraceAndUpdateUserNavigationHistory and
        /// then sets it back to -1.
        /// </summary>
        private int isBackForward;
        /// <summary>
        /// Stays false until the first tab selection is recorded. After that,
        /// tbPluginSubMenu_SelectionChanged and TabItem_MouseLeftButtonUp keep it true.
        /// </summary>
        private bool isMouseUp;
        /// <summary>
        /// Set by TabItem_MouseLeftButtonDown and cleared on the matching button-up. While it is
        /// true, tbPluginSubMenu_SelectionChanged restores the tab from history instead of
        /// recording a new selection.
        /// </summary>
        private bool isMouseDown;
        /// <summary>
        /// Fills ProgressFill on the FinishPair panel. Reset disables it on every HuePages call,
        /// and FIRMWARE_UPDATING only shows FinishPair while it is not running, so a repeated
        /// status does not restart the fill.
        /// </summary>
        DispatcherTimer _pairingTimer = new DispatcherTimer();
        /// <summary>
        /// Copied from the advanced effect widget so that EnableDisableBridge keeps LightingEffects
        /// disabled in advanced mode even while the toggle is checked.
        /// </summary>
        bool _isAdvanceMode;
        /// <summary>
        /// Number of one-second ticks counted by PairingTimer_Tick. Reset and the FinishPair case
        /// both set it back to 0.
        /// </summary>
        private int timeLapse = 0;
        /// <summary>
        /// Serves as the DataContext. DISCOVERED_HUE_COMPLETED replaces it with a fresh instance,
        /// and the ViewModel property then returns the new one.
        /// </summary>
        private HueViewModel.HueViewModel _viewModel = null;
        PhilipsHueHttpClient _philipsHueHttpClient = null;
        private HueSetting _setting = null;
        private PhilipsHueClient _philipsHueClient = null;
        /// <summary>
        /// Path.Combine appends "..\HueSetting.txt" to the assembly's file path. When Windows
        /// resolves the result, for example dir\Plugin.dll\..\HueSetting.txt, it names
        /// HueSetting.txt in the folder that holds the assembly.
        /// </summary>
        private string _filePath = System.IO.Path.Combine(Assembly.GetExecutingAssembly().Location, @"..\HueSetting.txt");
        /// <summary>
        /// Set to true when a pair request is sent, either from the AUTHORIZING status or by
        /// checking the toggle. While it is true, a DONE_COMPLETE status is ignored so the toggle
        /// is not forced back off. Statuses such as EMPTY, HARDWARE_NOT_FOUND, NO_GROUP_FOUND and
        /// AUTHORIZING_PAIRING clear it.
        /// </summary>
        private bool _waitingForDoneComplete = false;

        /// <summary>
        /// A new worker is created on each Loaded. It runs PutIsBridgeLightingEnabled(true) off the
        /// UI thread, and AfterRefreshDone reads its IsBusy to keep the toggle disabled until the
        /// request finishes.
        /// </summary>
        private BackgroundWorker _worker = null;
        public MainControl()
        {
            InitializeComponent();
            InitializePlugin();
        }

        /// <summary>
        /// Each event handler is removed before it is added, so calling this method again still
        /// leaves only one subscription per event.
        /// </summary>
        public void InitializePlugin()
        {
            isFirstRun = false;
            isBackForward = -1;
            isMouseUp = false;
            _viewModel = new HueViewModel.HueViewModel();
            _philipsHueHttpClient = new PhilipsHueHttpClient();
            _philipsHueClient = PhilipsHueClient.Instance();
            // IsUICall is false while the DataContext is assigned. Handlers that check it, such as
            // cmbGroup_SelectionChanged, therefore treat changes raised during binding as non-user
            // changes; it is set back to true right after.
            _viewModel.IsUICall = false;
            this.DataContext = _viewModel;
            _viewModel.IsUICall = true;
            this.Loaded -= MainControl_Loaded;
            this.Loaded += MainControl_Loaded;
            this.Unloaded -= MainControl_Unloaded;
            this.Unloaded += MainControl_Unloaded;

            // The Tag records which resource the LIGHTING header shows, so
            // UtilityFunctions_LanguageChange can reload the same text in the new language.
            LIGHTING.Content = Application.Current.TryFindResource("HOME")?.ToString();
            LIGHTING.Tag = "home";

            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;
        }

        private void UtilityFunctions_LanguageChange()
        {
            // Reapplies the toggle-dependent state, which also reloads HueCondition.Text from the
            // new language's resources.
            EnableDisableBridge();
            // A missing Tag counts as not "home", so the header falls back to the lighting text.
            string currentTab = LIGHTING.Tag?.ToString();
            if (currentTab == "home")
            {
                LIGHTING.Content = Application.Current.TryFindResource("HOME")?.ToString();
                LIGHTING.Tag = "home";
            }
            else
            {
                LIGHTING.Content = Application.Current.TryFindResource("DEVICE_TAB_LIGHTING")?.ToString();
                LIGHTING.Tag = "lighting";
            }

        }

        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Invoke runs the UI updates on the control's thread, whichever thread raises the
            // completion event.
            this.Dispatcher.Invoke(() =>
            {
                // Re-enables the toggle that SetHueBridgeState disabled before it started the
                // worker.
                btnHueMode.IsEnabled = true;
                AfterRefreshDone();                
            });
        }

        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Blocks the worker thread until the bridge has been told to enable its own lighting
            // again. RunWorkerCompleted then unlocks the UI.
            _philipsHueHttpClient.PutIsBridgeLightingEnabled(true);
        }

        private void LoadHueSettings()
        {
            // When the file is missing, defaults are created and written at once, so later loads
            // take the read branch.
            if (!File.Exists(_filePath))
            {
                RzLogger.WriteLogs("HueSetting.txt does not exist, Synapse will create file with default values");
                _setting = new HueSetting();
                WriteSetting();
            }
            else
            {
                // Reads through the FileStream, so its ReadWrite sharing lets a file that another
                // process is writing be read.
                using (FileStream fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string fileContent = sr.ReadToEnd();
                        // The whole file is read as one JSON document and replaces _setting.
                        _setting = JsonConvert.DeserializeObject<HueSetting>(fileContent);
                    }
                }
            }

        }

        private void WriteSetting()
        {
            // Overwrites the entire file with the serialized _setting.
            string json = JsonConvert.SerializeObject(_setting);
            File.WriteAllText(_filePath, json);
        }

        private void helpBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            // Opens the help tooltip beside the button while the pointer is over it.
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = helpBtn;
            HelpBtnTooltip.Placement = PlacementMode.Right;
        }

        private void helpBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = false;
        }

        private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Reopens the tooltip on a click, with the same placement as on hover.
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = helpBtn;
            HelpBtnTooltip.Placement = PlacementMode.Right;
        }

        private void MainControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The high-contrast flag is used up here. One unload with it set only clears the flag
            // and keeps every subscription, so the next unload detaches normally.
            if (ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme)
            {
                ApplicationSetting.GetApplicationSettingInstance().WindowsHighContrastTheme = false;
            }
            else
            {
                // Detaches from the singleton client and the static language event so a control
                // that is no longer shown does not keep receiving events or keep itself alive.
                _philipsHueClient.OnStatusChanged -= _philipsHueClient_OnStatusChanged;
                UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
                // _worker is only assigned in MainControl_Loaded, so this branch relies on Loaded
                // having run before Unloaded.
                _worker.DoWork -= _worker_DoWork;
                _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                
                // Clearing the index means that selecting any tab later, including the same one,
                // raises SelectionChanged again. The SelectionChanged handler ignores -1.
                tbPluginSubMenu.SelectedIndex = -1;
                // Hides the busy indicator so it is not left showing if the control loads again.
                if (BusyAnimation != null) BusyAnimation.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Status false and is off will not disable the brightness
        /// </summary>
        /// <param name="status"></param>
        /// <returns></returns>
        private bool FilterStatusIfBridgeIsDisable(PhilipsHueStatus status)
        {
            // Returns false to drop a status. With no bridge known, DONE_COMPLETE is dropped. With
            // the toggle exactly false, AUTHORIZING, AUTHORIZING_PAIRING, DONE_COMPLETE and EMPTY
            // are dropped, because those cases would pair or load groups. A null IsChecked does
            // not equal false here, so those statuses pass.
            if (_viewModel.Bridge == null)
            {
                if (status == PhilipsHueStatus.DONE_COMPLETE) return false;
            }
            if (btnHueMode.IsChecked == !true)
            {
                if (status == PhilipsHueStatus.AUTHORIZING ||
                    status == PhilipsHueStatus.AUTHORIZING_PAIRING ||
                    status == PhilipsHueStatus.DONE_COMPLETE ||
                    status == PhilipsHueStatus.EMPTY)
                {
                    return false;
                }
            }
            return true;
        }

        private void _philipsHueClient_OnStatusChanged(PhilipsHueStatus status)
        {
            // The whole body runs inside Dispatcher.Invoke, so it can touch controls whichever
            // thread raises the event.
            Dispatcher.Invoke(() =>
            {
                RzLogger.WriteLine("_philipsHueClient_OnStatusChanged before filter:" + status);
                if (!FilterStatusIfBridgeIsDisable(status)) return;

                RzLogger.WriteLine("_philipsHueClient_OnStatusChanged after filter:" + status);
                // Every status that passes the filter first ends any running refresh animation.
                // Cases that start new work call ShowRefreshAnimation again.
                AfterRefreshDone();
                switch (status)
                {
                    case PhilipsHueStatus.BRIDGE_REQUEST_ABORTED:
                        break;
                    case PhilipsHueStatus.BRIDGE_ADDRESS_INVALID:
                        break;
                    case PhilipsHueStatus.CONVERTING_STARTED:
                        break;
                    case PhilipsHueStatus.HARDWARE_NOT_FOUND:
                        _waitingForDoneComplete = false;
                        btnHueMode.Visibility = Visibility.Collapsed;
                        // With no bridge known, the NotFound panel is shown for entering an
                        // address by hand. Otherwise a known bridge became unreachable and the
                        // error panel explains it.
                        if (_viewModel.Bridge == null)
                        {
                            HuePages("NotFound");
                        }
                        else
                        {
                            HuePages("BridgeNotFound");
                            txtError.Text = Application.Current.TryFindResource("BridgeNotFoundError")?.ToString();
                            txtErrorDesc.Text = Application.Current.TryFindResource("BridgeNotFoundErrorDesc")?.ToString();
                        }
                        break;
                    case PhilipsHueStatus.DISCOVERED_HUE:
                        HuePages("FoundNewBridge");
                        break;
                    case PhilipsHueStatus.DISCOVERED_HUE_COMPLETED:
                        _waitingForDoneComplete = false;
                        AfterRefreshDone();
                        // A fresh view model is built and rebound so the UI reflects the newly
                        // discovered bridge instead of the old state.
                        _viewModel = new HueViewModel.HueViewModel();
                        this.DataContext = _viewModel;
                        HuePages("ScanAndPair");
                        break;
                    case PhilipsHueStatus.EMPTY:
                        _waitingForDoneComplete = false;
                        btnHueMode.Visibility = Visibility.Visible;
                        // Task.Run posts the work back to the dispatcher with InvokeAsync, so this
                        // handler finishes first. The async lambda then awaits the request that
                        // turns bridge lighting off before it reloads the bridge and selects a
                        // group.
                        Task.Run(() => Dispatcher.InvokeAsync(async () =>
                        {
                            ShowRefreshAnimation();
                            RzLogger.WriteLine("_philipsHueClient_OnStatusChanged after Done_Completed");
                            await _philipsHueHttpClient.PutIsBridgeLightingEnabledAsync(false);
                            ShowBridge();
                            // AfterRefreshDone collapses Brightness, so the branches below set its
                            // visibility again afterwards.
                            AfterRefreshDone();
                            // Mirrors on the local model the value just sent to the bridge.
                            if (_viewModel.Bridge != null) _viewModel.Bridge.IsBridgeLightingEnabled = false;
                            _viewModel.SelectGroup(PhilipsHueStatus.EMPTY);
                            // No selectable group leaves the error panel showing. Otherwise
                            // Brightness is shown and OnSelectedGroupDone loads the controls.
                            if (_viewModel.SelectedGroup == null)
                            {
                                Brightness.Visibility = Visibility.Collapsed;
                                HuePages("BridgeNotFound");
                            }
                            else
                            {
                                Brightness.Visibility = Visibility.Visible;
                                OnSelectedGroupDone();
                            }
                        }));
                        break;
                    case PhilipsHueStatus.EXIT_PAIRING_MODE:
                        HuePages("ScanAndPair");
                        break;
                    case PhilipsHueStatus.FIRMWARE_UPDATING:
                        // A repeated FIRMWARE_UPDATING status while the timer runs leaves the
                        // current fill going, because HuePages would reset it to 0.
                        if (!_pairingTimer.IsEnabled)
                        {
                            HuePages("FinishPair");
                        }
                        break;
                    case PhilipsHueStatus.UNAUTHORIZED:
                        btnHueMode.Visibility = Visibility.Collapsed;
                        HuePages("BridgeNotFound");
                        txtError.Text = Application.Current.TryFindResource("UpdateRequired")?.ToString();
                        txtErrorDesc.Text = Application.Current.TryFindResource("UpdateAppDesc")?.ToString();
                        break;
                    case PhilipsHueStatus.UNAUTHORIZED_GUEST:
                        btnHueMode.Visibility = Visibility.Collapsed;
                        HuePages("BridgeNotFound");
                        txtError.Text = Application.Current.TryFindResource("UpdateRequired")?.ToString();
                        txtErrorDesc.Text = Application.Current.TryFindResource("UpdateAppDesc")?.ToString();                        
                        break;
                    case PhilipsHueStatus.NO_GROUP_FOUND:
                        _waitingForDoneComplete = false;
                        ShowBridge();
                        btnHueMode.Visibility = Visibility.Hidden;
                        HuePages("BridgeNotFound");
                        txtError.Text = Application.Current.TryFindResource("NoGroupFound")?.ToString();
                        txtErrorDesc.Text = Application.Current.TryFindResource("CreateGroup")?.ToString();
                        break;
                    case PhilipsHueStatus.DONE_COMPLETE:
                        // This return leaves the whole dispatcher lambda, so
                        // SetProductNameProductBar is skipped too while a pair request is
                        // outstanding.
                        if (_waitingForDoneComplete) return;
                        btnHueMode.Visibility = Visibility.Visible;
                        // Forces the toggle off and applies it through SetHueBridgeState. That
                        // call marks bridge lighting as enabled on the local model and, when
                        // IsUICall is true, starts the worker.
                        btnHueMode.IsChecked = false;
                        SetHueBridgeState();
                        HuePages("BridgeNotConnected");
                        break;
                    case PhilipsHueStatus.DO_REFRESH:
                        // The animation stays until the next status that passes the filter calls
                        // AfterRefreshDone.
                        ShowRefreshAnimation();
                        _viewModel.SelectGroup(PhilipsHueStatus.DO_REFRESH);
                        if (_viewModel.SelectedGroup == null)
                        {
                            HuePages("BridgeNotFound");
                        }

                        break;
                    case PhilipsHueStatus.USING_AS_IP:
                        HuePages("Retry");
                        break;
                    case PhilipsHueStatus.AUTHORIZING_PAIRED:
                        // ShowBridge reloads the bridge and syncs the toggle from its lighting
                        // flag before a group is selected.
                        ShowBridge();
                        _viewModel.SelectGroup(PhilipsHueStatus.EMPTY);
                        OnSelectedGroupDone();
                        Brightness.Visibility = Visibility.Visible;
                        break;
                    case PhilipsHueStatus.AUTHORIZING_PAIRING:
                        _waitingForDoneComplete = false;
                        btnHueMode.Visibility = Visibility.Collapsed;
                        HuePages("BridgeNotFound");
                        txtError.Text = Application.Current.TryFindResource("BridgeNotFoundError")?.ToString();
                        txtErrorDesc.Text = Application.Current.TryFindResource("BridgeNotFoundErrorDesc")?.ToString();
                        break;
                    case PhilipsHueStatus.AUTHORIZING:
                        ShowRefreshAnimation(); 
                        btnHueMode.Visibility = Visibility.Visible;
                        // Set before Pair so that a DONE_COMPLETE status produced by this attempt
                        // is ignored.
                        _waitingForDoneComplete = true;
                        _philipsHueHttpClient?.Pair();
                        Brightness.Visibility = Visibility.Visible;
                        break;
                    case PhilipsHueStatus.WHITE_BALANCE_COLOR:                       
                        // WHITE_BALANCE_COLOR is passed to SelectGroup as its mode, and then the
                        // brightness and effect controls are loaded for the selected group.
                        _viewModel.SelectGroup(PhilipsHueStatus.WHITE_BALANCE_COLOR);
                        OnSelectedGroupDone();
                        Brightness.Visibility = Visibility.Visible;
                        break;
                    case PhilipsHueStatus.CONVERTING_COMPLETED:
                        ShowBridge();
                        ShowRefreshAnimation();
                        break;
                    case PhilipsHueStatus.ACTIVATION_DONE_COMPLETED:
                        btnHueMode.Visibility = Visibility.Visible;
                        // Same group handling as the EMPTY case, but without the request to the
                        // bridge and without reloading the bridge.
                        _viewModel.SelectGroup(PhilipsHueStatus.EMPTY);
                        if (_viewModel.SelectedGroup == null)
                        {
                            Brightness.Visibility = Visibility.Collapsed;
                            HuePages("BridgeNotFound");
                        }
                        else
                        {
                            Brightness.Visibility = Visibility.Visible;
                            OnSelectedGroupDone();
                        }
                        break;
                    case PhilipsHueStatus.REFRESH_UI:
                        // Starts a new discovery, as the refresh button does.
                        DoRefresh();
                        break;
                    case PhilipsHueStatus.CONVERTING_LINKED_FLOW:
                        btnHueMode.Visibility = Visibility.Hidden;
                        HuePages("BridgeNotFound");
                        txtError.Text = "Update required";
                        txtErrorDesc.Text = "Use the Philips Hue app on your iOS or Android device to update your Hue devices.";
                        break;
                    case PhilipsHueStatus.AUTHORIZING_FAILED:
                        RzLogger.WriteLine("_philipsHueClient_OnStatusChanged:" + PhilipsHueStatus.AUTHORIZING_FAILED);
                        break;
                    case PhilipsHueStatus.PAIR_FROM_KV:
                        _viewModel.SelectGroup(PhilipsHueStatus.WHITE_BALANCE_COLOR);
                        if (_viewModel.SelectedGroup == null)
                        {
                            Brightness.Visibility = Visibility.Collapsed;
                            HuePages("BridgeNotFound");
                        }
                        else
                        {
                            Brightness.Visibility = Visibility.Visible;
                            OnSelectedGroupDone();
                        }
                        break;
                }

                // Shows the bridge name in the main window's product bar, falling back to the HUE
                // resource when the name is empty.
                this.SetProductNameProductBar();
            });
        }

        private void popUpIxtelinHypershift_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Changes only the in-memory settings object that LoadHueSettings produced.
            _setting.IsFirstLoad = false;
        }

        private void MainControl_Loaded(object sender, RoutedEventArgs e)
        {
            var mainWindow = Window.GetWindow(this);
            // Looks up the host window's content area by name and clears its margin so this
            // control fills it.
            var pluginContent = (ContentControl)mainWindow.FindName("pluginContent");
            pluginContent.Margin = new Thickness(0, 0, 0, 0);
            LoadHueSettings();

            // A new worker is created on every load, so handlers removed in Unloaded are attached
            // to a fresh instance.
            _worker = new BackgroundWorker();
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            // Unloaded keeps these subscriptions when the high-contrast theme switches, so they
            // are removed before they are added.
            _philipsHueClient.OnStatusChanged -= _philipsHueClient_OnStatusChanged;
            _philipsHueClient.OnStatusChanged += _philipsHueClient_OnStatusChanged;
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;

            // The new thread only posts the work to the dispatcher at Background priority, so the
            // work runs after pending layout and input instead of inside Loaded.
            new Thread(() => Dispatcher.InvokeAsync(() =>
            {
                // Without a bridge, discovery starts and the Scanning panel shows. With a bridge,
                // its status is queried only while the toggle is checked.
                if (!ShowBridge())
                {
                    _philipsHueHttpClient?.Discover();
                    HuePages("Scanning");
                }
                else
                {
                    if (btnHueMode.IsChecked != true) return;
                    _philipsHueHttpClient?.QueryStatus();
                    ShowRefreshAnimation();
                    EnableDisableBridge();
                }
            }, DispatcherPriority.Background)).Start();
        }

        public HueViewModel.HueViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                _viewModel = value;
            }
        }

        public bool IsMouseDown
        {
            get
            {
                return isMouseDown;
            }
            set
            {
                isMouseDown = value;
            }
        }

        public bool IsMouseUp
        {
            get
            {
                return isMouseUp;
            }
            set
            {
                isMouseUp = value;
            }
        }

        public bool IsFirstRun
        {
            get
            {
                return isFirstRun;
            }
            set
            {
                isFirstRun = value;
            }
        }
        public int IsBackForward
        {
            get
            {
                return isBackForward;
            }
            set
            {
                isBackForward = value;
            }
        }

        /// <summary>
        /// Write-only. Setting an index selects that tab and raises
        /// tbPluginSubMenu_SelectionChanged.
        /// </summary>
        public int SelectedTab
        {
            set
            {
                tbPluginSubMenu.SelectedIndex = value;
            }
        }

        public string SelectedGrid
        {
            set
            {
            }
        }

        private void tbPluginSubMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The e.Source check skips SelectionChanged events that bubble up from selectors
            // inside the tabs. -1 is the cleared state set in Unloaded.
            if (e.Source is TabControl && tbPluginSubMenu.SelectedIndex != -1)
            {
                // Selections made without a pending mouse press, from code or on button-up, are
                // recorded in history.
                if (!IsMouseDown)
                {
                    if (!IsMouseUp)
                    {
                        TabItem tiSelected = tbPluginSubMenu.Items[0] as TabItem;
                        updateTabStyle(tiSelected, false);
                    }
                    // Records the tab in history before IsMouseUp is set.
                    UpdatePluginHistory();

                    TabItem ti = (TabItem)((TabControl)sender).SelectedItem;
                    updateTabStyle(ti, false);
                    IsMouseUp = true;
                    var mainWindow = Window.GetWindow(this);
                    var pluginContent = (ContentControl)mainWindow.FindName("pluginContent");
                    pluginContent.Margin = new Thickness(0, 0, 0, 0);
                }
                else
                {
                    // During a mouse press the selection is put back to the current history
                    // entry's index. TabItem_MouseLeftButtonUp then selects the tab on release,
                    // after clearing isMouseDown, so that second selection is the one recorded.
                    e.Handled = false;
                    if (UserNavigationHistory.GetInstance().UserNavigation.Count > 0)
                        tbPluginSubMenu.SelectedIndex = UserNavigationHistory.GetInstance().UserNavigation.Where(p => p.IsCurrent.Equals(true)).FirstOrDefault().SubMenuItemIndex;
                }
            }
        }
        private void AdvanceEffectWidget_EffectModeChanged(object sender, AdvancedLightingEffects.EffectModeEventArgs e)
        {
            try
            {
                // Changes are ignored only while the toggle is exactly false. A null IsChecked
                // lets the mode through.
                if (btnHueMode.IsChecked == false)
                {
                    return;
                }
                _isAdvanceMode = e.IsAdvanceMode;
                // In advanced mode the standard effects panel is disabled. EnableDisableBridge
                // reads the same flag through _isAdvanceMode.
                if (e.IsAdvanceMode)
                    LightingEffects.IsEnabled = false;
                else
                    LightingEffects.IsEnabled = true;              
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("GabbieUI: Error in AdvanceEffectWidget_EffectModeChanged" + ex);
            }
        }

        private void ConnectedBulbs_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Turns vertical wheel input into horizontal scrolling. One notch up, with Delta 120,
            // adds 120 to the horizontal offset.
            ScrollViewer scroll = (ScrollViewer)sender;
            scroll.ScrollToHorizontalOffset(scroll.HorizontalOffset + e.Delta);
            // Marking the event handled stops the parent from scrolling vertically as well.
            e.Handled = true;
        }

        private void TabItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only after a press started on a tab label, which sets isMouseDown.
            if (isMouseDown)
            {
                if (sender is TabItem)
                {
                    isMouseDown = false;
                    IsMouseUp = true;
                    TabItem ti = (TabItem)sender;
                    Grid grid = ti.Header as Grid;
                    // The tab header is a Grid whose first child is the label, so that label's
                    // opacity returns to 1 after being dimmed on press.
                    Label headerLabel = grid.Children[0] as Label;
                    headerLabel.Opacity = 1;
                    updateTabStyle(ti, false);
                    ti.IsSelected = true;
                    tbPluginSubMenu.SelectedItem = ti;                    
                }
                else if (sender is Label)
                {
                    Label label = (Label)sender;
                    label.Opacity = 1;
                }
            }
        }

        private void UpdatePluginHistory()
        {
            try
            {
                var tiSelected = tbPluginSubMenu.SelectedItem as TabItem;
                UserNavigationModel userNavigationModel = new UserNavigationModel();
                // Takes the first menu key mapped to the value 21. When no key matches, the key is
                // null.
                userNavigationModel.MenuItem = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 21).Select(p => p.Key).FirstOrDefault();
                // The header is a Grid around the tab's label, so the label's text names the tab.
                userNavigationModel.SubMenuItem = ((tiSelected.Header as Grid).Children[0] as Label).Content?.ToString();
                userNavigationModel.SubMenuItemIndex = tbPluginSubMenu.SelectedIndex;
                userNavigationModel.IsCurrent = true;
                userNavigationModel.DeviceName = Constants.IXTELIN_HUE_MODULE?.ToUpperInvariant();
                // Clears IsHistoryUpdate before the history entry is traced and updated.
                UserNavigationHistory.GetInstance().IsHistoryUpdate = false;
                UtilityFunctions.TraceAndUpdateUserNavigationHistory(userNavigationModel, IsBackForward);
                // Resets the direction so that later selections are not recorded as back or
                // forward steps.
                IsBackForward = -1;
            }
            catch (Exception ex)
            {
                // Failures, such as a selected item without a Grid header, are logged and leave
                // history unchanged.
                RzLogger.Error("UpdatePluginHistory" + ex);
            }
        }

        private void TabItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks a pending press so tbPluginSubMenu_SelectionChanged defers the actual switch
            // to the button-up.
            isMouseDown = true;
            var tiSelected = tbPluginSubMenu.SelectedItem as TabItem;

            Grid grid = tiSelected.Header as Grid;
            Label headerLabel = grid.Children[0] as Label;

            Label label = (Label)sender;
            // Dims a pressed label to half opacity unless it belongs to the tab already selected.
            // The control is found by name in the tab control's name scope.
            if (label.Name != headerLabel.Name)
            {
                Control ctrTitle = (Control)tbPluginSubMenu.FindName(label.Name);
                if (ctrTitle != null) ctrTitle.Opacity = 0.5;
            }
        }

        private void updateTabStyle(TabItem ti, bool IsFirstTab)
        {
        }

        private void TabItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // Brightens the label's text while the pointer is over it.
            Label label = (Label)sender;
            if (label != null)
                label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF"));
        }

        private void TabItem_MouseLeave(object sender, MouseEventArgs e)
        {
            var tiSelected = tbPluginSubMenu.SelectedItem as TabItem;

            Grid grid = tiSelected.Header as Grid;
            Label headerLabel = grid.Children[0] as Label;

            Label label = (Label)sender;
            // Labels are compared by their text. The selected tab's header keeps its hover color,
            // and other labels return to the dimmer color at full opacity.
            if (label.Content.ToString() != headerLabel.Content.ToString())
            {
                if (label != null)
                {
                    label.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CFFFFFF"));
                    label.Opacity = 1;
                }
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _philipsHueHttpClient?.Abort();
        }

        private void btnRetry_Click(object sender, RoutedEventArgs e)
        {
            // The retry buttons stay disabled until AfterRefreshDone re-enables them when the next
            // status arrives.
            BusyAnimation.Visibility = Visibility.Visible;
            btnRetry.IsEnabled = false;
            btnStartAgain.IsEnabled = false;
            _philipsHueHttpClient?.Pair();
        }

        private void btnStartAgain_Click(object sender, RoutedEventArgs e)
        {
            BusyAnimation.Visibility = Visibility.Visible;
            btnRetry.IsEnabled = false;
            btnStartAgain.IsEnabled = false;
            // Unpairs the bridge so the pairing flow can start over.
            _philipsHueHttpClient?.Unpair();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Handled stops the combo box's SelectionChanged from bubbling up to
            // tbPluginSubMenu_SelectionChanged.
            e.Handled = true;
        }

        private void ConfigureLighting_Click(object sender, RoutedEventArgs e)
        {
            // Index 1 is the second tab.
            tbPluginSubMenu.SelectedIndex = 1;
        }

        private void btnHueMode_Click(object sender, RoutedEventArgs e)
        {
            // A click counts as a user action, so SetHueBridgeState sends requests to the bridge.
            _viewModel.IsUICall = true;
            SetHueBridgeState();
        }

        private void SetHueBridgeState()
        {
            EnableDisableBridge();
            // The local flag is the inverse of the toggle, and a null IsChecked gives false. For
            // example, checked sets IsBridgeLightingEnabled to false.
            if (_viewModel.Bridge != null)
                _viewModel.Bridge.IsBridgeLightingEnabled = (!btnHueMode.IsChecked) ?? false;

            // When IsUICall is false, for instance while ShowBridge syncs the toggle, only the UI
            // state is updated and no request is sent.
            if (!_viewModel.IsUICall) return;

            // The Task.Run and Invoke pair queues the checked branch behind this method, so the
            // unchecked branch below runs first. Each click still takes only one of the two
            // branches.
            Task.Run(() => Dispatcher.Invoke(() =>
            {
                if (btnHueMode.IsChecked == true)
                {
                    // Set before Pair so that a DONE_COMPLETE status from this attempt is ignored.
                    _waitingForDoneComplete = true;
                    _philipsHueHttpClient.Pair();
                    ShowRefreshAnimation();
                    btnHueMode.Visibility = Visibility.Visible;
                }
            }));

            if (btnHueMode.IsChecked == false)
            {
                // Disables the toggle while the worker runs. RunWorkerCompleted re-enables it.
                btnHueMode.IsEnabled = false;
                Brightness.Visibility = Visibility.Collapsed;
                ShowRefreshAnimation();
                _worker.RunWorkerAsync();
            }
        }

        private void EnableDisableBridge()
        {
            // Runs inline on the UI thread and is marshaled there from any other thread.
            Dispatcher.Invoke(() =>
            {
                // The two checks treat a null IsChecked differently. Only an exact false disables
                // Brightness and LightingEffects, while the group combo and the enabled text need
                // an exact true.
                if (btnHueMode.IsChecked == false)
                {
                    Brightness.IsEnabled = LightingEffects.IsEnabled = false;                
                }
                else
                {
                    Brightness.IsEnabled = true;
                    LightingEffects.IsEnabled = !_isAdvanceMode;
                }
                if (btnHueMode.IsChecked ?? false)
                {
                    cmbGroup.Visibility = Visibility.Visible;
                    HueCondition.Text = TryFindResource("HueWithSynapse")?.ToString();
                    DisableBridge.Visibility = Visibility.Collapsed;
                }
                else
                {
                    HueCondition.Text = TryFindResource("EnableHueText")?.ToString();
                    DisableBridge.Visibility = Visibility.Visible;
                    cmbGroup.Visibility = Visibility.Collapsed;
                }

            });
        }

        private void BtnScan_Click(object sender, RoutedEventArgs e)
        {
            // Shows the Scanning panel before discovery starts, so a fast status reply replaces it
            // rather than being hidden by it.
            HuePages("Scanning");
            _philipsHueHttpClient?.Discover();

        }

        private void HuePages(string state)
        {
            // Reset hides every panel first, so each state shows only the panels listed in its
            // case. An unknown state string leaves everything hidden. For example, "Scanning"
            // shows the canvas at 0.3 opacity, the busy animation and the Scanning panel.
            Dispatcher.Invoke(() =>
            {
                Reset();

                switch (state)
                {
                    case "FoundNewBridge":
                        CanvasV2.Visibility = Visibility.Visible;
                        FoundNewBridge.Visibility = Visibility.Visible;
                        break;

                    case "ScanAndPair":
                        CanvasV2.Opacity = 0.3;
                        CanvasV2.Visibility = Visibility.Visible;
                        ScanAndPair.Visibility = Visibility.Visible;
                        break;

                    case "Scanning":
                        CanvasV2.Opacity = 0.3;
                        BusyAnimation.Visibility = Visibility.Visible;
                        CanvasV2.Visibility = Visibility.Visible;
                        Scanning.Visibility = Visibility.Visible;
                        break;
                    case "NotFound":
                        CanvasV2.Opacity = 0.3;
                        CanvasV2.Visibility = Visibility.Visible;
                        NotFound.Visibility = Visibility.Visible;
                        Ip.Address = "...";
                        break;

                    case "FirstGen":
                        FirstGen.Visibility = Visibility.Visible;
                        break;

                    case "FinishPair":
                        FinishPair.Visibility = Visibility.Visible;
                        // Restarts the fill from 0. Removing the Tick handler before adding it
                        // keeps one handler even after repeated FinishPair calls.
                        timeLapse = 0;
                        // Together with PairingTimer_Tick this gives a 120-second fill: one tick
                        // per second, 120 ticks to reach 100.
                        _pairingTimer.Interval = new TimeSpan(0, 0, 1);
                        _pairingTimer.Tick -= PairingTimer_Tick;
                        _pairingTimer.Tick += PairingTimer_Tick;
                        _pairingTimer.Start();
                        break;

                    case "Retry":
                        CanvasV2.Visibility = Visibility.Visible;
                        Retry.Visibility = Visibility.Visible;
                        break;

                    case "BridgeConnected":
                        HueFound.Visibility = Visibility.Visible;
                        HueNotConnected.Visibility = Visibility.Collapsed;
                        HueNotFound.Visibility = Visibility.Collapsed;
                        Bridge.Visibility = Visibility.Visible;
                        // Once a bridge is shown, the tab header switches to the lighting text.
                        // BridgeNotFound keeps the "home" header that Reset set.
                        LIGHTING.Content = Application.Current.TryFindResource("DEVICE_TAB_LIGHTING")?.ToString();
                        LIGHTING.Tag = "lighting";
                        break;

                    case "BridgeNotConnected":
                        HueFound.Visibility = Visibility.Collapsed;
                        HueNotConnected.Visibility = Visibility.Visible;
                        Bridge.Visibility = Visibility.Visible;
                        HueNotFound.Visibility = Visibility.Collapsed;
                        LIGHTING.Content = Application.Current.TryFindResource("DEVICE_TAB_LIGHTING")?.ToString();
                        LIGHTING.Tag = "lighting";
                        // Lighting controls stay disabled while the bridge is not under this
                        // control's control.
                        Brightness.IsEnabled = LightingEffects.IsEnabled = false;                        
                        break;
                    case "BridgeNotFound":
                        HueFound.Visibility = Visibility.Collapsed;
                        HueNotConnected.Visibility = Visibility.Collapsed;
                        Bridge.Visibility = Visibility.Visible;
                        HueNotFound.Visibility = Visibility.Visible;
                        Brightness.IsEnabled = LightingEffects.IsEnabled = false;                        
                        break;
                }
            });
        }

        private void SetProductNameProductBar()
        {
            // Finds the product-name text block in the main window by name. Nothing changes if it
            // is absent.
            var productName = UtilityFunctions.FindElementByName<TextBlock>(Application.Current.MainWindow, "txtProductName");
            if (productName != null)
            {
                productName.Text = _viewModel?.Bridge?.Name;
                if (String.IsNullOrEmpty(productName.Text))
                {
                    productName.Text = Application.Current.TryFindResource("HUE")?.ToString();
                }
            }
        }

        private bool ShowBridge()
        {
            // Shows the connected panel before GetBridge runs, and GetBridge's result decides the
            // return value.
            HuePages("BridgeConnected");

            var gotBridge = _viewModel.GetBridge(_philipsHueHttpClient);
            if (!gotBridge)
            {
                // False tells MainControl_Loaded to start discovery instead.
                return false;
            }

            Dispatcher.Invoke(() =>
            {
                // IsUICall is false while the toggle is synced from the bridge, so
                // SetHueBridgeState and group changes do not treat this as user input.
                _viewModel.IsUICall = false;
                // The toggle is the inverse of the bridge flag: the bridge still running its own
                // lighting leaves the toggle unchecked.
                btnHueMode.IsChecked = !_viewModel.Bridge.IsBridgeLightingEnabled;
                if (btnHueMode.IsChecked == false)
                {
                    Brightness.Visibility = Visibility.Collapsed;
                }
                _viewModel.IsUICall = true;
            });
            return true;
        }

        private void PairingTimer_Tick(object sender, EventArgs e)
        {
            timeLapse++;
            // Multiplying by 1.0 forces floating-point division, which integer division would
            // truncate. Tick 30 gives 30 / 120 × 100 = 25; tick 120 gives 100 and stops the timer.
            double value = timeLapse * 1.0 / 120 * 100;

            ProgressFill.Value = value;
            if (value >= 100)
            {
                _pairingTimer.IsEnabled = false;
            }
        }

        private void BtnScanAgain_Click(object sender, RoutedEventArgs e)
        {
            HuePages("Scanning");
            _philipsHueHttpClient?.Discover();
        }

        private void BtnPair_Click(object sender, RoutedEventArgs e)
        {
            _philipsHueHttpClient?.Pair();
        }

        private void cmbGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only user selections send requests. Binding changes made while IsUICall is false are
            // ignored.
            if (_viewModel.IsUICall)
            {
                ShowRefreshAnimation();

                if (_viewModel.SelectedGroup != null)
                {
                    // The group request runs on the thread pool so the UI thread is not blocked.
                    // The animation stays until the next status arrives.
                    Task.Run(() =>
                    {
                        _philipsHueHttpClient?.SelectGroup(_viewModel.SelectedGroup);
                    });
                }
            }

            e.Handled = true;
        }

        private void OnSelectedGroupDone()
        {
            Dispatcher.Invoke(() =>
            {
                // When the bridge drives its own lighting, nothing is loaded.
                if (_viewModel.IsBridgeLightingEnabled)
                {
                    RzLogger.WriteLine("OnSelectedGroupDone: synapse is not controlling the bridge");
                    return;
                }
                // Takes the first plugged device whose Product_ID equals 0x00000301. Without one,
                // the controls are not loaded.
                var device = ApplicationSetting._instance.PlugedDevices.FirstOrDefault(x => x.Product_ID == 0x00000301);     
                if (device == null)
                {
                    RzLogger.WriteLine("OnSelectedGroupDone: no device found");
                    return;
                }

                Brightness.OnLoad();
                _viewModel.NotifyProperties();
                // CurrentDevice and ActiveProfile are assigned before LightingEffects.OnLoad runs.
                ApplicationSetting._instance.CurrentDevice = new DeviceInfo(device);
                ApplicationSetting._instance.ActiveProfile = new ProfileControllerClient().GetActiveProfileByDeviceHandle(ApplicationSetting._instance.CurrentDevice.ConvertDevice().Handle);
                LightingEffects.OnLoad();
            });
        }

        private void btnClearAvatar_Click(object sender, RoutedEventArgs e)
        {
            // Opens a confirmation popup. Unpairing happens only in btnDeleteConfirm_Click.
            rzClearAvatarPop.IsOpen = true;

        }
        private void btnDeleteConfirm_Click(object sender, RoutedEventArgs e)
        {
            rzClearAvatarPop.IsOpen = false;
            ShowRefreshAnimation();
            // Unpairs on the thread pool while the refresh animation locks the UI.
            Task.Run(() => _philipsHueHttpClient?.Unpair());
        }

        private void BtnSearchAgain_Click(object sender, RoutedEventArgs e)
        {
            // An empty address does nothing, and the current panel stays.
            if (String.IsNullOrEmpty(Ip.Address)) return;
            HuePages("Scanning");
            _philipsHueHttpClient?.FindBridge(Ip.Address);
        }

        private void BtnCancelScan_Click(object sender, RoutedEventArgs e)
        {
            // Aborts the running request and returns to the scan-and-pair panel.
            _philipsHueHttpClient?.Abort();
            HuePages("ScanAndPair");
        }

        private void Reset()
        {
            // Stops any pairing fill, so switching panels never leaves the timer running.
            if (_pairingTimer != null)
            {
                _pairingTimer.IsEnabled = false;
            }
            ProgressFill.Value = 0;
            CanvasV2.Opacity = 1;
            timeLapse = 0;
            FoundNewBridge.Visibility = Visibility.Collapsed;
            ScanAndPair.Visibility = Visibility.Collapsed;
            Scanning.Visibility = Visibility.Collapsed;
            NotFound.Visibility = Visibility.Collapsed;
            FirstGen.Visibility = Visibility.Collapsed;
            FinishPair.Visibility = Visibility.Collapsed;
            Retry.Visibility = Visibility.Collapsed;
            HueNotConnected.Visibility = Visibility.Collapsed;
            CanvasV2.Visibility = Visibility.Collapsed;
            Bridge.Visibility = Visibility.Collapsed;
            HueFound.Visibility = Visibility.Collapsed;
            HueNotFound.Visibility = Visibility.Collapsed;
            LIGHTING.Content = Application.Current.TryFindResource("HOME")?.ToString();
            LIGHTING.Tag = "home";
            // Everything is enabled first, then EnableDisableBridge disables it again according to
            // the toggle. Reset runs inside HuePages' Invoke, so the nested Invoke runs inline.
            Brightness.IsEnabled = LightingEffects.IsEnabled = true;
            EnableDisableBridge();
            BusyAnimation.Visibility = Visibility.Collapsed;
        }

        private void btnRefresh_Click(object sender, RoutedEventArgs e)
        {
            DoRefresh();
        }

        private void DoRefresh()
        {
            ShowRefreshAnimation();
            // Discovery runs on the thread pool. Its status reply ends the animation through
            // AfterRefreshDone.
            Task.Run(() => {
                _philipsHueHttpClient?.Discover();
            });
        }
        private void ShowRefreshAnimation()
        {
            // Can be called from any thread because it goes through Dispatcher.Invoke. The UI
            // stays locked until AfterRefreshDone runs.
            Dispatcher.Invoke(() =>
                {
                    AnimationGrid.Visibility = Visibility.Visible;
                    MainGrid.IsEnabled = false;
                    Brightness.IsEnabled = LightingEffects.IsEnabled = false;
                    cmbGroup.IsEnabled = false;
                    btnHueMode.IsEnabled = false;
                }
            );
        }
        private void AfterRefreshDone()
        {
            Dispatcher.Invoke(() =>
                {
                    BusyAnimation.Visibility = Visibility.Hidden;
                    btnRetry.IsEnabled = true;
                    btnStartAgain.IsEnabled = true;
                    AnimationGrid.Visibility = Visibility.Collapsed;
                    MainGrid.IsEnabled = true;
                    // Enables everything, then EnableDisableBridge reapplies the toggle-dependent
                    // state. Brightness is collapsed at the end, so callers that want it shown set
                    // it visible afterwards.
                    Brightness.IsEnabled = LightingEffects.IsEnabled = true;
                    cmbGroup.IsEnabled = true;
                    // While the worker runs the toggle stays disabled; RunWorkerCompleted enables it.
                    btnHueMode.IsEnabled = _worker == null || !_worker.IsBusy;
                    EnableDisableBridge();
                    Brightness.Visibility = Visibility.Collapsed;
                }
            );
        }
    }
}
