/*
 * Runs as a background daemon that listens for device arrivals and, when launched as a plugin,
 * picks the import plugin for the arrived device. StartService checks the detector proxy,
 * registers the application's import plugins with the ImportPluginDetectorDelegate singleton and
 * subscribes to its device-added event. By default it does this on a pool thread that sends the
 * registration back to the caller's dispatcher. Each arrival stores the event and its path hint in
 * Properties and launches this plugin; OnExecuteCore then resolves candidate importers from the
 * AutoPlay handler, the drive hint or the event. One candidate runs directly, several go to a
 * selection view, and the completion callback can chain a second import for combined video and
 * photo devices.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;
using RtDevDetectorLib;
using System.Windows.Controls.Primitives;
using System.Threading;

namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "A40479EB-236D-434c-AF13-D0CBC0C16B28")]
    public class ImportProxyPlugin : MediaPluginBase, IMediaDaemon
    {
        /// <summary>
        /// Keys into the inherited Properties dictionary. DeviceHint and Handler are also looked up
        /// in lower case.
        /// </summary>
        protected const string strDeviceArgs = "DeviceArgs";
        protected const string strDeviceHint = "DeviceHint";
        protected const string strHandler = "Handler";
        protected const string strVideoCameraArrival = "VideoCameraArrival";
        /// <summary>
        /// AutoPlay handler names matched in OnExecuteCore. Both the WIA handler with its GUID
        /// suffix and the plain "WIA" form select the digital camera importer, while
        /// strVideoCameraArrival selects the DV camcorder importer.
        /// </summary>
        protected const string strWIAHandler = "WIA_{D64D173B-3874-4ad8-B5DB-58311ED6B457}";
        protected const string strWIAInXP = "WIA";

		#region Member Variants
		private bool _VideoAndPhotoDevice = false;
		protected SelectImportPluginsView _selectImportPluginsView;
		protected IList<IMediaPlugin> _importPluginList;
        /// <summary>
        /// _IsPreparingStartService is true while the pool thread started by StartService is still
        /// getting the detector. A StopService call in that window only sets _StopDuringPreparing,
        /// and the dispatcher callback performs the stop afterwards.
        /// </summary>
        protected bool _IsPreparingStartService = false;
        protected bool _StopDuringPreparing = false;
        protected bool _IsRunning = false;
        protected IAppBehavior _appBehavior;
		#endregion

		#region Public Properties
		/// <summary>
		/// Stored in Properties so the launched plugin can read the detector event that triggered
		/// it. A missing or wrongly typed entry reads as null.
		/// </summary>
		public DetectorEventArgs DeviceArgs
        {
            set
            {
                Properties[strDeviceArgs] = value;
            }
            get
            {
                object args;
                if (Properties.TryGetValue(strDeviceArgs, out args)
                    && args is DetectorEventArgs)
                    return args as DetectorEventArgs;
                else
                    return null;
            }
        }
        /// <summary>
        /// Reads the exact key first, then its lower-case form. Non-string values are ignored, and
        /// an absent hint reads as an empty string.
        /// </summary>
        public string DeviceHint
        {
            set
            {
                Properties[strDeviceHint] = value;
            }
            get
            {
                object hint;
                if (Properties.TryGetValue(strDeviceHint, out hint) && hint is string)
                    return hint as string;
                if (Properties.TryGetValue(strDeviceHint.ToLower(), out hint) && hint is string)
                    return hint as string;
                return "";
            }
        }
        public string AutoPlayHandler
        {
            get
            {
                object handler;
                if (Properties.TryGetValue(strHandler, out handler) && handler is string)
                    return handler as string;
                if (Properties.TryGetValue(strHandler.ToLower(), out handler) && handler is string)
                    return handler as string;
                return "";
            }
        }
        /// <summary>
        /// True when an AutoPlay handler name was passed in; OnExecuteCore then skips the
        /// confirmation prompt.
        /// </summary>
        public bool IsAutoPlay
        {
            get
            {
                return AutoPlayHandler != "";
            }
        }

        /// <summary>
        /// Set only by the drive-hint branch of OnExecuteCore. When true, CompleteCallback offers
        /// the other kind of import once.
        /// </summary>
        public bool VideoAndPhotoDevice
        {
            get { return _VideoAndPhotoDevice; }
            set { _VideoAndPhotoDevice = value; }
        }

        /// <summary>
        /// Loaded on the first read and cached. A null list is not cached, so each later read asks
        /// again.
        /// </summary>
        public IList<IMediaPlugin> ImportPluginList
        {
            get
            {
                if (_importPluginList == null)
                {
                    _importPluginList = _appService.HeaderController.GetAppPluginsByCategory("Import");
                }
                return _importPluginList;
            }
        }
		#endregion

		/// <summary>
		/// Accepts only paths whose root is a three-character drive root, such as "E:\" from
		/// "E:\DCIM\100". UNC and relative paths give other roots and return false. Network, RAM,
		/// unknown and no-root drive types also return false, as does any DriveInfo failure.
		/// </summary>
		protected bool IsNormalDrive(string driveHint)
        {
            if (driveHint == null || driveHint == "")
                return false;
            string strDrive = Path.GetPathRoot(driveHint);
            if (strDrive.Length == 3)
            {
                try
                {
                    DriveInfo driveInfo = new DriveInfo(strDrive);
                    if (driveInfo.DriveType == DriveType.Fixed
                     || driveInfo.DriveType == DriveType.CDRom
                     || driveInfo.DriveType == DriveType.Removable)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Detector startup defaults to the thread pool; callers can change
        /// StartServiceInWorkerThread before calling StartService.
        /// </summary>
        public ImportProxyPlugin()
        {
            StartServiceInWorkerThread = true;
            _title = ResourceLoader.LoadString("IMPORTER_IMPORTPROXY");
        }
        protected override bool InitializeCore()
        {
            return true;
        }

        /// <summary>
        /// Two hints match on case-insensitive equality. They also match when both exist as
        /// directories on the same root, so "E:\DCIM" matches "e:\" when both exist.
        /// </summary>
        private bool CompareDriveHint(string hint1, string hint2)
        {
            if (hint1 == hint2 || hint1.ToLower() == hint2.ToLower())
                return true;
            if (Directory.Exists(hint1) && Directory.Exists(hint2) &&
                Path.GetPathRoot(hint1).ToLower() == Path.GetPathRoot(hint2).ToLower())
                return true;
            return false;
        }

        protected override void OnExecuteCore()
        {
            NavigateNullPage();
            // Registers the import plugins with the detector only while nothing is registered yet,
            // the same check StartService uses.
            if (IsAutoPlay
                && ImportPluginDetectorDelegate.Singleton._CategorySet == 0
                && ImportPluginList != null)
                ImportPluginDetectorDelegate.Singleton.RegisterByList(ImportPluginList);

            // Query Whether Disable Device Detection Pop-up Dialog from PASM
            ePASM_FEATURE_STATUS status;
            _appService.PASMService.FindFeatureStatus("MO-HIDE_DEVICE_DETECTION_MESSAGE", out status);
            TraceEx.WriteInfo(string.Format("Get PASM ID = MO-HIDE_DEVICE_DETECTION_MESSAGE, return {0}", status), "ImportProxyPlugin");
            // Detection goes on only when the feature entry exists; a missing entry aborts at
            // once. AutoPlay launches skip the prompt, and otherwise any answer but No continues.
            if (status != ePASM_FEATURE_STATUS.PASM_FEATURE_STATUS_NOT_EXIST)
            {
                if (IsAutoPlay || _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_NEWDEVICE_DETECTION"), MessageBoxButton.YesNo) != MessageBoxResult.No)
                {
                    List<IMediaPlugin> targetPluginList = new List<IMediaPlugin>();
                    // The device source is chosen in this order: the AutoPlay handler name, then a
                    // local drive hint, then any other hint, and last the stored detector event.
                    if (AutoPlayHandler == strVideoCameraArrival)
                    {
                        IMediaPlugin plugin = FindImportPluginByCategory(_EDeviceCategory.DVCamcorder);
                        if (plugin != null)
                            targetPluginList.Add(plugin);
                        else
                        {
                            TraceEx.WriteError("On VideoCameraArrival but this applications don't have DV/HDV Plugins","DeviceDetector");
                            Abort();
                        }
                    }
                    else if (AutoPlayHandler == strWIAHandler ||
                        AutoPlayHandler == strWIAInXP)
                    {
                        IMediaPlugin plugin = FindImportPluginByCategory(_EDeviceCategory.DigitalCamera);
                        if (plugin != null)
                            targetPluginList.Add(plugin);
                        else
                        {
                            TraceEx.WriteError("On WIA Device but this applications don't have Digital Camera Plugins", "DeviceDetector");
                            Abort();
                        }
                    }
                    else if (IsNormalDrive(DeviceHint))
                    { // Call proxyClass.CreateDeviceListSnapshotByDrive() get devices list.
                        // Lists the detected devices on this drive. Only devices whose path hint
                        // matches DeviceHint contribute plugins, and Contains keeps each plugin
                        // once when several devices map to it.
                        uint snapshotCount = proxyClass.CreateDeviceListSnapshotByDrive(unchecked((_EDeviceCategory)(-1)), DeviceHint);
                        if (snapshotCount <= 0)
                        {
                            Abort();
                            return;
                        }

                        bool isAVCHDCamcorder = false;
                        bool isDigitalCamera = false;
                        for (uint i = 0; i < snapshotCount; i++)
                        {
                            DeviceItem deviceItem = proxyClass.GetDeviceItemFromSnapshot(i);
                            if (CompareDriveHint(deviceItem.m_pPathHint, DeviceHint))
                            {
                                IMediaPlugin plugin = FindImportPluginByCategory(deviceItem.m_deviceCategory);
                                if (plugin != null && !targetPluginList.Contains(plugin))
                                    targetPluginList.Add(plugin);

                                isDigitalCamera |= (deviceItem.m_deviceCategory == _EDeviceCategory.DigitalCamera);
                                isAVCHDCamcorder |= (deviceItem.m_deviceCategory == _EDeviceCategory.AVCHDCamcorder);
                            }
                        }
                        // A drive that holds both an AVCHD camcorder and a digital camera is
                        // flagged so CompleteCallback can offer the second import; any other mix
                        // clears the flag.
                        if (isAVCHDCamcorder && isDigitalCamera)
                            VideoAndPhotoDevice = true;
                        else
                            VideoAndPhotoDevice = false;
                    }
                    else if (DeviceHint != "")
                    { // Call proxyClass.CreateDeviceListSnapshot() get devices list.
                        // A hint that is not a local drive uses the full device snapshot and
                        // filters by the same path comparison, without setting
                        // VideoAndPhotoDevice.
                        uint snapshotCount = proxyClass.CreateDeviceListSnapshot(unchecked((_EDeviceCategory)(-1)));
                        if (snapshotCount <= 0)
                        {
                            Abort();
                            return;
                        }
                        for (uint i = 0; i < snapshotCount; i++)
                        {
                            DeviceItem deviceItem = proxyClass.GetDeviceItemFromSnapshot(i);
                            if (CompareDriveHint(deviceItem.m_pPathHint, DeviceHint))
                            {
                                IMediaPlugin plugin = FindImportPluginByCategory(deviceItem.m_deviceCategory);
                                if (plugin != null && !targetPluginList.Contains(plugin))
                                    targetPluginList.Add(plugin);
                            }
                        }
                    }
                    else
                    {
                        // Got Device detect Message, Such as Register Event Fired
                        DetectorEventArgs args = DeviceArgs;
                        // Reached when no path hint was stored. The event's DeviceCategory text is
                        // parsed as an enum member name.
                        IMediaPlugin plugin = FindImportPluginByCategory((_EDeviceCategory)Enum.Parse(typeof(_EDeviceCategory), args.DeviceCategory));
                        if (plugin != null)
                            targetPluginList.Add(plugin);
                        else
                        {
                            TraceEx.WriteError("On WIA Device but this applications don't have Digital Camera Plugins", "DeviceDetector");
                            Abort();
                        }
                    }
                    // With exactly two candidates, the generic MediaItemImportPlugin gives way to
                    // the specific one. Index 1 is checked first so its removal does not shift
                    // index 0: [DSC, MediaItem] becomes [DSC], and [MediaItem, Camcorder] becomes
                    // [Camcorder]. Checking index 0 first would leave one item and make the index
                    // 1 read go out of range.
                    if (targetPluginList.Count == 2)
                    {
                        if (targetPluginList[1].GetType() == typeof(MediaItemImportPlugin))
                        {
                            targetPluginList.RemoveAt(1);
                        }
                        if (targetPluginList[0].GetType() == typeof(MediaItemImportPlugin))
                        {
                            targetPluginList.RemoveAt(0);
                        }
                    }

                    // A single candidate runs directly, two or more are offered in the selection
                    // view, and none ends the proxy.
                    if (targetPluginList.Count == 1)
                    {
                        _appService.ExecuteExternalPlugin(targetPluginList[0], ExecutePurpose.Edit, null, new ExternalPluginCallback(AbortCallback), new ExternalPluginCallback(CompleteCallback));
                    }
                    else if (targetPluginList.Count >= 2)
                    {
                        // Launch "select" plugin-interface.
                        if (_selectImportPluginsView == null)
                        {
                            // The view and its click handler are created once and reused; only the
                            // DataContext changes on each launch.
                            _selectImportPluginsView = new SelectImportPluginsView();
                            _selectImportPluginsView.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(SelectPluginsViewOnButtonClick));
                        }
                        _selectImportPluginsView.DataContext = targetPluginList;

                        _appService.Navigate(_selectImportPluginsView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Expand);
                    }
                    else
                    { // Current Application doesn't support this device (Ex, WIA;Handler=WIA)
                        Abort();
                        return;
                    }
                }
                else
                {
                    Abort();
                    return;
                }
            }
            else
            {
                Abort();
                return;           
            }
        }

        /// <summary>
        /// Handles every button click that bubbles up from the selection view. The exit button ends
        /// the proxy. Any other button carries its import plugin in DataContext, and that plugin is
        /// flagged as run by the proxy when it is a DSC or camcorder importer.
        /// </summary>
        private void SelectPluginsViewOnButtonClick(object sender, RoutedEventArgs args)
        {
            if (args.OriginalSource is Button)
            {
                if (args.OriginalSource == _selectImportPluginsView.ExitButton)
                {
                    // No Need to launch. 
                    Abort();
                    return;
                }

                // Launch it.
                IMediaPlugin plugin = (args.OriginalSource as Button).DataContext as IMediaPlugin;

                if (plugin is DSCImportPlugin)
                {
                    (plugin as DSCImportPlugin).ExecuteByProxy = true;
                }
                else if (plugin is CamcorderImportPlugin)
                {
                    (plugin as CamcorderImportPlugin).ExecuteByProxy = true;
                }
                _appService.ExecuteExternalPlugin(plugin, ExecutePurpose.Edit, null, new ExternalPluginCallback(AbortCallback), new ExternalPluginCallback(CompleteCallback));
            }
        }

        /// <summary>
        /// A cancelled import of any kind ends the proxy with Abort.
        /// </summary>
        private void AbortCallback(IMediaPlugin externalPlugin)
        {
            Abort();
        }

        /// <summary>
        /// Every path ends in Abort except the launch of the follow-up import. The flag is cleared
        /// before that launch, so when the follow-up completes this method reaches the final Abort
        /// instead of prompting again. For example: DSC finishes, the user answers Yes, the
        /// camcorder import runs and completes, the flag is false, and the proxy aborts.
        /// </summary>
        private void CompleteCallback(IMediaPlugin externalPlugin)
        {
            if (VideoAndPhotoDevice)
            {
                VideoAndPhotoDevice = false; // avoid infinity loop!
                if (externalPlugin is DSCImportPlugin)
                {
                    MessageBoxResult msgResult = _appService.MessageBox.Show(
                        ResourceLoader.LoadString("IMPORTER_DESCRIPTION_PHOTO_COMPLETE_IMPORT_VIDEO"), MessageBoxButton.YesNo);

                    if (MessageBoxResult.Yes == msgResult)
                    {
                        IMediaPlugin targetPlugin = FindImportPluginByCategory(_EDeviceCategory.AVCHDCamcorder);

                        _appService.ExecuteExternalPlugin(targetPlugin, ExecutePurpose.Edit, null, new ExternalPluginCallback(AbortCallback), new ExternalPluginCallback(CompleteCallback));
                    }
                    else
                        Abort();
                }
                else if (externalPlugin is CamcorderImportPlugin)
                {
                    MessageBoxResult msgResult = _appService.MessageBox.Show(
                        ResourceLoader.LoadString("IMPORTER_DESCRIPTION_VIDEO_COMPLETE_IMPORT_PHOTO"), MessageBoxButton.YesNo);

                    if (MessageBoxResult.Yes == msgResult)
                    {
                        IMediaPlugin targetPlugin = FindImportPluginByCategory(_EDeviceCategory.DigitalCamera);

                        _appService.ExecuteExternalPlugin(targetPlugin, ExecutePurpose.Edit, null, new ExternalPluginCallback(AbortCallback), new ExternalPluginCallback(CompleteCallback));
                    }
                    else
                        Abort();
                }
                else
                    Abort();
            }
            else
                Abort();
        }
        private IMediaPlugin FindImportPluginByCategory(_EDeviceCategory category)
        {
            if (ImportPluginList == null)
                return null;
            foreach (IMediaPlugin plugin in ImportPluginList)
            {
                if (ImportPluginDetectorDelegate.GetCategoryFromImportType(plugin.GetType()) == category)
                {
                    return plugin;
                }
            }
            return null;
        }
        /// <summary>
        /// These overrides only pass through to the base class.
        /// </summary>
        protected override void OnAbortCore()
        {
            base.OnAbortCore();
        }
        protected override void OnCloseCore()
        {
            base.OnCloseCore();
        }
        protected override void OnCleanup()
        {
            base.OnCleanup();
        }
        /// <summary>
        /// The shared detector proxy held by the ImportPluginDetectorDelegate singleton; every
        /// snapshot call goes through it.
        /// </summary>
        protected RtDeviceDetectorProxyClass proxyClass
        {
            get
            {
                return ImportPluginDetectorDelegate.Singleton.RtDeviceDetectorProxy;
            }
        }
        #region IMediaDaemon Members

        public bool IsRunning
        {
            get { return _IsRunning; }
        }

        public bool StartServiceInWorkerThread
        {
            get;
            set;
        }

        /// <summary>
        /// Returns true at once if already running. Both services must be present, or it returns
        /// false and stays stopped. _IsRunning becomes true before any detector work, so on the
        /// worker path a later failure resets it only through the dispatcher.
        /// </summary>
        public bool StartService(System.ComponentModel.Design.ServiceContainer serviceContainer)
        {
            if (_IsRunning)
                return _IsRunning;

            _appBehavior = serviceContainer.GetService(typeof(IAppBehavior)) as IAppBehavior;
            if (_appBehavior == null)
                return false;
            _appService = serviceContainer.GetService(typeof(IAppService)) as IAppService;
            if (_appService == null)
                return false;
            _IsRunning = true;
            _serviceContainer = serviceContainer;

            if (StartServiceInWorkerThread)
            {
                _IsPreparingStartService = true;
                // A stop deferred by an earlier preparation does not carry over to this start.
                _StopDuringPreparing = false;
                return StartServiceCoreInThread();
            }
            else
                return StartServiceCore();
        }

        /// <summary>
        /// Reading the proxy is the availability check: if getting it throws, the service is marked
        /// stopped and false is returned. The event handler is attached only after the plugin list
        /// is registered.
        /// </summary>
        private bool StartServiceCore()
        {
            try
            {
                RtDeviceDetectorProxyClass proxyClass = ImportPluginDetectorDelegate.Singleton.RtDeviceDetectorProxy;
            }
            catch (Exception e)
            {
                TraceEx.WriteError("Can't Launch RtDeviceDetector Service >> " + e.Message, "AppFramework");
                _IsRunning = false;
                return false;
            }

            // Setup Plugin information for detector
            if (ImportPluginDetectorDelegate.Singleton._CategorySet == 0
                && ImportPluginList != null)
                ImportPluginDetectorDelegate.Singleton.RegisterByList(ImportPluginList);

            ImportPluginDetectorDelegate.Singleton.DetectDeviceAdded += new EventHandler<DetectorEventArgs>(Singleton_DetectDeviceAdded);
            return true;
        }

        /// <summary>
        /// Captures the calling thread's dispatcher so the worker can send registration back to it.
        /// Returns true before the detector is known to work.
        /// </summary>
        private bool StartServiceCoreInThread()
        {
            Dispatcher dispSelf = Dispatcher.CurrentDispatcher;
            ThreadPool.QueueUserWorkItem(new WaitCallback(StartServiceTask), dispSelf);
            return true;
        }

        /// <summary>
        /// Runs on a pool thread at lowest priority and restores Normal before returning, since
        /// pool threads are reused. Registration, the event subscription and any deferred stop are
        /// posted to the caller's dispatcher. _IsPreparingStartService is cleared there first, so a
        /// deferred StopService takes the full stop path.
        /// </summary>
        private void StartServiceTask(object state)
        {
            Thread.CurrentThread.Priority = ThreadPriority.Lowest;
            TraceEx.WriteLine("StartServiceTask Begin", "DeviceDetector");
            Dispatcher dispCaller = null;
            if (state is Dispatcher)
            {
                dispCaller = state as Dispatcher;
            }
            try
            {
                RtDeviceDetectorProxyClass proxyClass = ImportPluginDetectorDelegate.Singleton.RtDeviceDetectorProxy;
            }
            catch (Exception e)
            {
                TraceEx.WriteError("Can't Launch RtDeviceDetector Service >> " + e.Message, "AppFramework");
                dispCaller.BeginInvoke(new Action(() => { _IsRunning = false; }));
                Thread.CurrentThread.Priority = ThreadPriority.Normal;
                return;
            }
            dispCaller.BeginInvoke(new Action(() =>
            {
                _IsPreparingStartService = false;
                // Setup Plugin information for detector
                if (ImportPluginDetectorDelegate.Singleton._CategorySet == 0
                    && ImportPluginList != null)
                    ImportPluginDetectorDelegate.Singleton.RegisterByList(ImportPluginList);

                ImportPluginDetectorDelegate.Singleton.DetectDeviceAdded += new EventHandler<DetectorEventArgs>(Singleton_DetectDeviceAdded);
                if (_StopDuringPreparing)
                    StopService();
            }));
            TraceEx.WriteLine("StartServiceTask Completed", "DeviceDetector");
            Thread.CurrentThread.Priority = ThreadPriority.Normal;
        }

        /// <summary>
        /// Device added event handler.
        /// </summary>
        private void Singleton_DetectDeviceAdded(object sender, DetectorEventArgs args)
        {
            // Ignored while another plugin is open. The event and its path hint are stored in
            // Properties before launch. OnExecuteCore therefore takes a drive or hint branch,
            // unless PathHint is empty; in that case it falls back to the event's category.
            if (!_appBehavior.IsInPlugin)
            {
                DeviceArgs = args;
                DeviceHint = args.PathHint;
                _appBehavior.LaunchPlugin(this);
            }
        }

        /// <summary>
        /// Returns false only when not running. During preparation it records the request and
        /// returns true without stopping. Otherwise it unregisters the plugins, detaches the
        /// handler and uninitialises the proxy, and _IsRunning is cleared in finally even if the
        /// detach or Uninit throws.
        /// </summary>
        public bool StopService()
        {
            if (!_IsRunning)
                return false;
            if (_IsPreparingStartService)
                _StopDuringPreparing = true;
            else
            {
                if (ImportPluginList != null)
                {
                    TraceEx.WriteLine("UnRegisterByList Begin", "DeviceDetector");
                    ImportPluginDetectorDelegate.Singleton.UnRegisterByList(ImportPluginList);
                    TraceEx.WriteLine("UnRegisterByList Completed", "DeviceDetector");
                }
                try
                {
                    // Removing a new delegate instance works because delegate equality compares
                    // target and method.
                    ImportPluginDetectorDelegate.Singleton.DetectDeviceAdded -= new EventHandler<DetectorEventArgs>(Singleton_DetectDeviceAdded);
                    TraceEx.WriteLine("UnRegisterByList Uninit Begin", "DeviceDetector");
                    ImportPluginDetectorDelegate.Singleton.RtDeviceDetectorProxy.Uninit();
                    TraceEx.WriteLine("UnRegisterByList Uninit Completed", "DeviceDetector");
                }
                catch (Exception e)
                {
                    TraceEx.WriteError("Can't Stop RtDeviceDetector Service >> " + e.Message, "AppFramework");
                }
                finally
                {
                    _IsRunning = false;
                }
            }
            return true;
        }
        #endregion
    }
}
