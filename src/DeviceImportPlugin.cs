using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;
using Microsoft.Win32;
using System.Threading;
namespace Cyrofen.FensaVik.MediaImporter
{
    public class DeviceImportPlugin : MediaPluginBase
    {
        //Fix for defect 115648
        public delegate void AddToMLEFinishedEventHandler();
        /// <summary>
        /// Raised through the UI dispatcher once the worker-thread merge in MergetToMLEFunction has
        /// finished, after the progress panel shows completion and its OK button is enabled; the
        /// synchronous merge used when _ImmediatelyNotify is false does not raise it.
        /// </summary>
        public event AddToMLEFinishedEventHandler AddToMLEFinishedEvent;

        /// <summary>
        /// Cleared by OEMEventNameChanged when the panel text changes without the one-shot flag
        /// below being set, and reset to true by OEMInitializeCore at the start of each run.
        /// </summary>
        protected bool _UpdateNewEventPanelText = true;
        /// <summary>
        /// One-shot flag: when it is set before a panel text change, OEMEventNameChanged leaves
        /// _UpdateNewEventPanelText as it is for that one change and then clears this flag.
        /// </summary>
        protected bool _UpdateNewEventPanelTextFromGLBSelectionChanged = false;
        /// <summary>
        /// Gates the F5 handler in MainWindow_PreviewKeyDown; InitializeCore sets it back to true
        /// on every start.
        /// </summary>
        protected bool _CanRefresh = true;
        /// <summary>
        /// Safety margin that ImportFolderChecking adds to ImportTotalSize: 500 * 1024 * 1024 =
        /// 524,288,000 bytes, small enough to be computed in int before it is widened to long.
        /// </summary>
        protected long _MinImportSize = 500 * 1024 * 1024;
        /// <summary>
        /// Library folders unmonitored for the duration of an import; every merge path monitors
        /// each entry that still exists again and then clears the list, so an entry lasts only
        /// until the next merge.
        /// </summary>
        protected MediaImportCollection<string> _MultiImport_UnMonitorFolderList = new MediaImportCollection<string>();
        protected AddImportItemToMLEPanel _AddImportItemToMLEPanel = null;
        protected bool _Loaded = false;
        protected int _CanAddMediaItemCount = 0;
        protected bool _AutoCreateImportDateSupport = true;
        /// <summary>
        /// Chooses, in both MergeToMLE overloads, between the worker-thread merge with a progress
        /// panel and the synchronous merge; it also decides whether ImportComplete and ImportAbort
        /// navigate back to the import view or end the plugin.
        /// </summary>
        protected bool _ImmediatelyNotify = true;
        /// <summary>
        /// When set, the import goes to the user-chosen folder plus the event name instead of a
        /// folder built by the data model, and the disk-ready, recycle-bin and registry steps
        /// apply.
        /// </summary>
        protected bool _SpecificFolderImport = false;
        /// <summary>
        /// Fallback import folder taken from EnvironmentHelper.GetMyPictures() in the constructor;
        /// used when the registry holds no stored folder.
        /// </summary>
        protected string _DefaultImportFolder;

        /// <summary>
        /// Last folder unmonitored by SingleImport_ImportToEventSetting; the same path is also
        /// queued in _MultiImport_UnMonitorFolderList, and that list is what the merge monitors
        /// again.
        /// </summary>
        protected string _UnMonitorFolder;

        protected NewEventPanel _NewEventPanel;
        protected ChooseFolderView _ChooseFolderView = null;
        /// <summary>
        /// Mirrors the auto-create-date check box. When true, GetImportItemFileTime groups items by
        /// file creation time instead of the typed event name; OnCleanup resets it to false.
        /// </summary>
        protected bool _IsAutoCreateImportDate = false;
        /// <summary>
        /// True only when the panel exists and its device radio button is checked; IsChecked is a
        /// nullable bool, so an indeterminate state reads as false.
        /// </summary>
        protected bool IsToDevice
        {
            get
            {
                if (null != _NewEventPanel)
                {
                    if (_NewEventPanel.DeviceRadio.IsChecked == true)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Same test as IsToDevice, applied to the event radio button; a missing panel also gives
        /// false here.
        /// </summary>
        protected bool IsToEvent
        {
            get
            {
                if (null != _NewEventPanel)
                {
                    if (_NewEventPanel.EventRadio.IsChecked == true)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns null in this class, yet most import, folder and event-selection methods below
        /// dereference it, so a subclass must override it before any of them runs.
        /// </summary>
        protected virtual ImportDeviceDataModel ImportDeviceDataModel
        {
            get { return null; }
        }

        /// <summary>
        /// Null in this class; the completion, abort and folder-chooser code enables, disables and
        /// navigates to it, so subclasses supply the real view.
        /// </summary>
        protected virtual UIElement ImportDeviceView
        {
            get { return null; }
        }

        #region 提供给 MainWindow 调用的函数

        public DeviceImportPlugin()
        {
            // Seeds the fallback import folder once per instance;
            // GetSpecificImportPathFromRegistry and ReLayoutView fall back to it.
            _DefaultImportFolder = EnvironmentHelper.GetMyPictures();
        }

        protected virtual void AbortCallback(FensaVik.PluginCommon.IMediaPlugin externalPlugin)
        {
            // Application exit is allowed again first; ImportAbort then either returns to the
            // import view or aborts the plugin.
            _appService.HeaderController.AllowsExitApp = true;
            this.ImportAbort();
        }

        protected virtual void CompleteCallback(FensaVik.PluginCommon.IMediaPlugin externalPlugin)
        {
            // Same order as AbortCallback, ending in ImportComplete instead.
            _appService.HeaderController.AllowsExitApp = true;
            this.ImportComplete();
        }


        #endregion

        #region OEM function

        //Fix for defect 115648
        private void OEMMergeToMLE(Hashtable importItemsTable)
        {
            // Flattens every event's file list into one list. The event-folder keys are dropped,
            // because the worker path assigns each file to the event of its own parent folder.
            // Each value must be a List<string>, since a null from the cast makes ForEach throw.
            List<string> importItemsList = new List<string>();

            foreach (object o in importItemsTable.Keys)
            {
                List<string> fileList = importItemsTable[o] as List<string>;
                fileList.ForEach(delegate(string s)
                {
                    importItemsList.Add(s);
                });
            }

            OEMMergeToMLE(importItemsList);
            importItemsList = null;
        }

        private void OEMMergeToMLE(List<string> importItemsList)
        {
            OEMMergeToMLESync(importItemsList);
        }

        protected virtual void OEMMergeToMLESync(List<string> importItemsList)
        {
            // The progress panel must exist before the thread starts, because the worker's
            // dispatcher callbacks write to its progress bar, message and OK button.
            this.CreateAddImportItemToMLEPanel();
            // The list travels as the thread's start argument and MergetToMLEFunction casts it
            // back; the caller returns at once without waiting, and nulling the local afterwards
            // does not affect the thread's own reference.
            Thread aWorkThread = new Thread(new ParameterizedThreadStart(this.MergetToMLEFunction));
            aWorkThread.Start(importItemsList);
            importItemsList = null;
        }

        protected virtual void CreateAddImportItemToMLEPanel()
        {
            // The panel is created once and reused across imports; each later call only resets its
            // message text to the processing string.
            if (null == _AddImportItemToMLEPanel)
                _AddImportItemToMLEPanel = new AddImportItemToMLEPanel();

            if (null != _AddImportItemToMLEPanel)
            {
                _AddImportItemToMLEPanel.ImportingMsg.Text = ResourceLoader.LoadString("IMPORTER_IMPORTING_PROCESSING");
            }
        }

        /// <summary>
        /// Runs on the worker thread started by OEMMergeToMLESync. Library work happens here, while
        /// every UI change is posted to the dispatcher at Send priority, so the progress bar,
        /// message and OK button are touched only on the UI thread.
        /// </summary>
        protected void MergetToMLEFunction(object o)
        {
            try
            {
                List<string> importItemsList = o as List<string>;
                // A null or non-list argument, or an empty list, skips the per-file loop, but the
                // finishing step below is still posted, setting progress to 100 and enabling OK.
                if (null != importItemsList)
                {
                    int n = importItemsList.Count;
                    if (n != 0)
                    {
                        List<string> unMonitorFolderList = new List<string>();//No duplicate Folder
                        for (int i = 0; i < n; i++)
                        {
                            string strPath = importItemsList[i];
                            string folder = string.Empty;
                            try
                            {
                                // Returns the parent folder only when this call created a new
                                // event for it, otherwise an empty string; an exception leaves
                                // folder at its empty starting value.
                                folder = AddItemToMLESync(strPath);
                            }
                            catch (Exception ex)
                            {
                                // A failure on one file is traced, and the rest still go through.
                                System.Diagnostics.Trace.WriteLine(string.Format("Add {0} to the library failed: {1}", strPath, ex.Message));
                            }
                            // Empty strings are collected as well, at most once, and the
                            // IsNullOrEmpty test below filters them out before monitoring.
                            if (!unMonitorFolderList.Contains(folder))
                            {
                                unMonitorFolderList.Add(folder);
                            }
                            // Each queued update carries the progress of its own file, (i + 1) *
                            // 100 / n in integer math, e.g. 3 of 8 files gives 37.
                            int progress = (i + 1) * 100 / n;
                            Application.Current.Dispatcher.BeginInvoke(
                                new Action(() => _AddImportItemToMLEPanel.AddProgress.Value = progress),
                                DispatcherPriority.Send, null);
                        }

                        // Folders whose events were newly created in this run are put under
                        // monitoring only after all files are added, skipping any that no longer
                        // exist.
                        foreach (string p in unMonitorFolderList)
                        {
                            if (!string.IsNullOrEmpty(p) && Directory.Exists(p))
                            {
                                _appService.MediaLibrary.MonitorFolder(p);
                            }
                        }

                        unMonitorFolderList = null;
                    }
                }

                // Queued after all per-file progress updates at the same Send priority, so on the
                // UI thread it runs after them and the bar ends at 100.
                Application.Current.Dispatcher.BeginInvoke(
                    new Action(
                    delegate
                    {
                        _AddImportItemToMLEPanel.AddProgress.Value = 100;
                        _AddImportItemToMLEPanel.ImportingMsg.Text = ResourceLoader.LoadString("IMPORTER_IMPORTING_FINISHED");
                        // The folders unmonitored before the import are monitored again here on
                        // the UI thread, and the shared list is cleared so the next import starts
                        // empty.
                        foreach (string p in _MultiImport_UnMonitorFolderList)
                        {
                            if (!string.IsNullOrEmpty(p) && Directory.Exists(p))
                            {
                                _appService.MediaLibrary.MonitorFolder(p);
                            }
                        }
                        _MultiImport_UnMonitorFolderList.Clear();
                        // Then each imported file is placed in the workspace tray, and a file the
                        // library does not yet know is added to the library first.
                        OEMAddImportItemToTray(importItemsList);
                        _AddImportItemToMLEPanel.OKButton.IsEnabled = true;
                        if (null != AddToMLEFinishedEvent)
                        {
                            AddToMLEFinishedEvent();
                        }
                    }),
                    DispatcherPriority.Send);
            }
            catch (Exception ex)
            {
                // Any other failure on the worker thread is only traced, so neither the finishing
                // step nor AddToMLEFinishedEvent runs and the OK button stays disabled.
                System.Diagnostics.Trace.WriteLine(string.Format("Debug for bug 115648, exception message is {0}", ex.ToString()));
            }
        }

        /// <summary>
        /// Adds one file under the event for its parent folder, creating and registering that event
        /// if needed. Example: for D:\Pics\Trip\a.jpg with no event for D:\Pics\Trip, the event is
        /// created and "D:\Pics\Trip" is returned; if the event already exists, the file is added
        /// and an empty string is returned.
        /// </summary>
        private string AddItemToMLESync(string strPath)
        {
            string eventFolder = string.Empty;
            DirectoryInfo di = null;
            try
            {
                di = Directory.GetParent(strPath);

            }
            catch
            {
                // A path that Directory.GetParent rejects yields an empty string, which callers
                // treat as no new folder.
                return string.Empty;
            }

            string diFullName = System.IO.Path.GetFullPath(di.FullName);
            IMediaEvent eventFolderItem = _appService.MediaLibrary.GetMediaEvent(diFullName);

            if (null == eventFolderItem)
            {
                eventFolder = diFullName;

                eventFolderItem = _appService.MediaLibrary.CreateEvent(diFullName);
                // If the library refuses the new event, the file is not added and an empty string
                // is returned.
                if (!_appService.MediaLibrary.AddEvent(eventFolderItem))
                    return string.Empty;

                // Only a newly created event is switched to editing mode here; an existing event
                // keeps its current mode.
                eventFolderItem.EventMode = EventMode.Editing;
            }

            // Records the event to open; when many files are added one after another, the last
            // file processed decides the value.
            _appService.AppProperties["MediaOrganizer.OpenMediaEventByFolder"] = eventFolderItem.Uri;

            // The path is normalized with GetFullPath before adding, the same form
            // OEMAddImportItemToTray uses for its library lookup.
            strPath = System.IO.Path.GetFullPath(strPath);
            eventFolderItem.AddMediaItem(strPath);

            eventFolderItem = null;
            return eventFolder;
            
        }

        #endregion


        #region 公共函数

        protected void OKButton_Click(object sender, RoutedEventArgs e)
        {
            _appService.HeaderController.AllowsExitApp = true;
            this.Close();
        }

        /// <summary>
        /// For each file, one already in the library goes into the workspace tray, while one not
        /// found is added to the library through AddItemToMLESync, and a newly created parent event
        /// folder is put under monitoring. An exception on a single file is swallowed so the
        /// remaining files are still handled.
        /// </summary>
        private void OEMAddImportItemToTray(List<string> importItemsList)
        {
            if (null == importItemsList)
                return;

            foreach (string p in importItemsList)
            {
                try
                {
                    string strPath = System.IO.Path.GetFullPath(p);
                    IMediaItem mediaItem = _appService.MediaLibrary.GetMediaItem(strPath);
                    if (null == mediaItem)
                    {
                        string folder = AddItemToMLESync(strPath);
                        if (!string.IsNullOrEmpty(folder))
                        {
                            _appService.MediaLibrary.MonitorFolder(folder);
                        }
                        else
                        {
                            ImportHelper.ShowExceptionMessage(null, "Add to Tray Failed, File Name is: " + strPath, "[MediaImporter][OEM_DeviceImportPlugin][OEMAddImportItemToTray]");
                        }
                    }
                    else
                    {
                        _appService.WorkspaceController.MediaTrayItemCollection.Add(mediaItem);
                    }

                    mediaItem = null;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Walks each event's file list; a value that is not a List&lt;string&gt; becomes null and
        /// is stopped by the null check in the list overload.
        /// </summary>
        private void OEMAddImportItemToTray(Hashtable importItemsTable)
        {
            if (null == importItemsTable)
                return;

            foreach (object o in importItemsTable.Keys)
            {
                List<string> fileList = importItemsTable[o] as List<string>;
                OEMAddImportItemToTray(fileList);
            }
        }

        /// <summary>
        /// Called from InitializeCore, so the notify mode and name-update flags are reset on every
        /// start and flag state from an earlier import does not carry over.
        /// </summary>
        private void OEMInitializeCore()
        {
            this._ImmediatelyNotify = true;
            this._UpdateNewEventPanelText = true;
            this._UpdateNewEventPanelTextFromGLBSelectionChanged = false;
        }

        /// <summary>
        /// Runs on every panel text change. Example: code sets
        /// _UpdateNewEventPanelTextFromGLBSelectionChanged and then changes the text; that change
        /// keeps _UpdateNewEventPanelText and resets the flag. The next change, made with the flag
        /// clear, sets _UpdateNewEventPanelText to false.
        /// </summary>
        private void OEMEventNameChanged()
        {
            if (!this._UpdateNewEventPanelTextFromGLBSelectionChanged)
            {
                this._UpdateNewEventPanelText = false;
            }

            this._UpdateNewEventPanelTextFromGLBSelectionChanged = false;
        }


        #endregion

        #region 单条任务导入相关

        /// <summary>
        /// Synchronous single-event merge. Every file goes into the event for the data model's
        /// ImportFolder, which is created and registered when the library has none; if registering
        /// fails, no file is added.
        /// </summary>
        public void AddImportItemToMLE(IEnumerable<string> strFileNames)
        {
            string event_folder = this.ImportDeviceDataModel.ImportFolder;

            IMediaEvent eventFolderItem = _appService.MediaLibrary.GetMediaEvent(event_folder);
            if (null == eventFolderItem)
            {
                eventFolderItem = _appService.MediaLibrary.CreateEvent(event_folder);
                if (!_appService.MediaLibrary.AddEvent(eventFolderItem))
                    return;
            }

            _appService.AppProperties["MediaOrganizer.OpenMediaEventByFolder"] = eventFolderItem.Uri;
            // The event stays in editing mode during the batch add and is switched to shared
            // afterwards.
            eventFolderItem.EventMode = EventMode.Editing;

            IList sources = new ArrayList();
            // The try surrounds the whole loop, so a path GetFullPath rejects ends collection at
            // that point. Example: for a, a bad path and c, only a is added.
            try
            {
                foreach (String key in strFileNames)
                {
                    sources.Add(System.IO.Path.GetFullPath(key));
                }
            }
            catch
            {
            }

            string tracemessage = ResourceLoader.LoadString("IMPORTER_ACTION_ADDDIRECTORY") + ":" + event_folder + " Count = " + sources.Count.ToString();
            TraceEx.WriteWarning(tracemessage);

            eventFolderItem.BeginElementUpdate();
            eventFolderItem.AddMediaItems(sources);
            eventFolderItem.EndElementUpdate();
            eventFolderItem.EventMode = EventMode.Shared;
            sources = null;
            eventFolderItem = null;

        }

        /// <summary>
        /// Work is shut down in order: wait for running work, clear the media item list with
        /// progress 0, release the device and device-list data, and only then force a collection,
        /// after every reference held through the hooks has been dropped.
        /// </summary>
        protected void PluginClearMemory()
        {
            _CanAddMediaItemCount = 1;
            this.WaitProgressingWork();  //保证导入已经停止
            this.PluginClearMediaItemList(0);     //清空系统，截断系统访问
            this.ClearCurrentDeviceAndDeviceList();    //清除数据模型中消耗大量内存的变量

            ImportHelper.ForceGC();
        }

        /// <summary>
        /// Returns the folder itself when it is already an event, else its parent when that is an
        /// event, else empty. A root path has no parent, so only the folder itself is looked up.
        /// </summary>
        protected string GetUnMonitorFolder(string strImportFolder)
        {
            if (string.IsNullOrEmpty(strImportFolder))
                return string.Empty;
            IMediaEvent eventFolderItem = _appService.MediaLibrary.GetMediaEvent(strImportFolder);
            DirectoryInfo di = Directory.GetParent(strImportFolder);
            IMediaEvent eventParentFolderItem = di == null ? null : _appService.MediaLibrary.GetMediaEvent(di.FullName);
            string UnMonitorFolder = string.Empty;
            // Example: for D:\Pics\Trip, the result is D:\Pics\Trip if that folder is an event;
            // otherwise it is D:\Pics if D:\Pics is an event; otherwise it is empty.
            if (null != eventFolderItem)
            {
                UnMonitorFolder = strImportFolder;
            }
            else if (null != eventParentFolderItem)
            {
                UnMonitorFolder = di.FullName;
            }
            eventFolderItem = null;
            eventParentFolderItem = null;
            return UnMonitorFolder;
        }

        /// <summary>
        /// Entry point for a single file list. With _ImmediatelyNotify the list goes to the
        /// worker-thread merge; otherwise the files are added synchronously to the import folder's
        /// event, the unmonitored folders are monitored again, and the caller's list is emptied.
        /// </summary>
        protected void MergeToMLE(object o)
        {
            List<string> strPaths = o as List<string>;
            if (_ImmediatelyNotify)
                OEMMergeToMLE(strPaths);
            else
            {
                AddImportItemToMLE(strPaths);
                foreach (string p in _MultiImport_UnMonitorFolderList)
                {
                    if (!string.IsNullOrEmpty(p) && Directory.Exists(p))
                    {
                        _appService.MediaLibrary.MonitorFolder(p);
                    }
                }
                _MultiImport_UnMonitorFolderList.Clear();

                // The list is cleared only on the synchronous path, because on the worker path the
                // thread still reads it.
                strPaths.Clear();
            }

            strPaths = null;
        }

        /// <summary>
        /// Esc during device enumeration only asks the manager to stop and returns without marking
        /// the key handled. Ctrl+A runs SelectAllBehavior, and F5 runs RefreshBehavior while
        /// _CanRefresh is true; both mark the key handled.
        /// </summary>
        protected void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (GGDeviceIOManager.GetInstance().IsEnuming)
                {
                    GGDeviceIOManager.GetInstance().SetStopEnumFlag();
                    return;
                }
            }

            if (e.Key == Key.A)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    this.SelectAllBehavior();
                    e.Handled = true;
                    return;
                }
            }

            if (e.Key == Key.F5)
            {
                if (this._CanRefresh)
                {
                    this.RefreshBehavior();
                    e.Handled = true;
                }
            }
        }

        protected void EventComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first added item becomes the selected event; an item that is not an IMediaEvent
            // sets the selection to null.
            if (e.AddedItems.Count > 0)
            {
                this.ImportDeviceDataModel.SelectedEvent = e.AddedItems[0] as IMediaEvent;
            }
            // Shows the parent of the selected event's folder as the import location. Any
            // exception here, such as from an invalid folder path, is ignored and the button keeps
            // its previous content.
            try
            {
                if (this.ImportDeviceDataModel.SelectedEvent != null)
                {
                    System.IO.DirectoryInfo di = System.IO.Directory.GetParent(this.ImportDeviceDataModel.SelectedEvent.Folder);
                    if (null != di)
                        _NewEventPanel.ImportLocationButton.Content = di.FullName;
                }
            }
            catch
            {
            }
        }

        protected void AutoCreateDateCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Wired to both Checked and Unchecked, so the field follows the box in both
            // directions.
            _IsAutoCreateImportDate = (bool)(_NewEventPanel.AutoCreateDateCheckBox.IsChecked);
        }

        private void _NewEventPanel_TextChanged(object sender, TextChangedEventArgs e)
        {
            OEMEventNameChanged();
        }


        /// <summary>
        /// When importing to an event without a chosen folder, the typed text is applied as
        /// SelectedValue so that a matching event can become selected, which raises
        /// EventComboBox_SelectionChanged. The text is saved first and written back, because a
        /// selection change can replace it.
        /// </summary>
        protected void ConfirmSelectedEvent()
        {
            // User edit name
            if (IsToEvent && !_SpecificFolderImport)
            {
                string tempStr = _NewEventPanel.EventComboBox.Text;
                _NewEventPanel.EventComboBox.SelectedValue = _NewEventPanel.EventComboBox.Text;
                _NewEventPanel.EventComboBox.Text = tempStr;
            }
        }

        /// <summary>
        /// The manager is a shared instance, so every install must be paired with
        /// UnInstallDeviceNotify; until then its events keep references to this plugin and call the
        /// DeviceAdded and DeviceRemoved hooks.
        /// </summary>
        protected void InstallDeviceNotify()
        {
            GGDeviceIOManager.GetInstance().DeviceAdded += this.DeviceImportPlugin_DeviceAdded;
            GGDeviceIOManager.GetInstance().DeviceRemoved += this.DeviceImportPlugin_DeviceRemoved;
        }

        private void DeviceImportPlugin_DeviceRemoved(MediaDevice md)
        {
            this.DeviceRemoved(md);
        }

        private void DeviceImportPlugin_DeviceAdded(MediaDevice md)
        {
            this.DeviceAdded(md);
        }

        protected void UnInstallDeviceNotify()
        {
            GGDeviceIOManager.GetInstance().DeviceAdded -= this.DeviceImportPlugin_DeviceAdded;
            GGDeviceIOManager.GetInstance().DeviceRemoved -= this.DeviceImportPlugin_DeviceRemoved;
        }

        /// <summary>
        /// If a message box is already showing, its text and buttons are replaced instead of
        /// opening a second one, and None is returned at once; only a newly shown box returns the
        /// user's choice.
        /// </summary>
        protected MessageBoxResult ShowMessageBoxWithCheck(string strMessage, MessageBoxButton messageBoxButton)
        {
            if (_appService.MessageBox.IsShowing)
            {
                _appService.MessageBox.SetMessage(strMessage);
                _appService.MessageBox.SetButtonState(messageBoxButton);
            }
            else
            {
                return _appService.MessageBox.Show(strMessage, messageBoxButton);
            }
            return MessageBoxResult.None;
        }

        protected bool ImportPreWorkFolderSetting(FolderType folderType, string strSpecificFolder)
        {
            // This overload discards the new-event result.
            bool bIsToNewEvent = true;
            return ImportPreWorkFolderSetting(folderType, strSpecificFolder, ref bIsToNewEvent);
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure. Device targets skip them all;
        /// then come disk readiness for a chosen folder, a non-blank event name, SetImportFolder,
        /// which also reports through bIsToNewEvent whether a new event is made, and finally the
        /// recycle-bin test. bIsToNewEvent is left unchanged when an earlier step returns.
        /// </summary>
        protected bool ImportPreWorkFolderSetting(FolderType folderType, string strSpecificFolder, ref bool bIsToNewEvent)
        {
            //if import to device, no need to check and set folder
            if (IsToDevice)
                return true;

            if (!CheckDiskIsReadyForSpecificFolder(strSpecificFolder))
                return false;

            string strEventName = GetImportEventName();
            if (!CheckEventNameIsNotBlank(strEventName))
                return false;

            bIsToNewEvent = SetImportFolder(strEventName, folderType, strSpecificFolder);

            if (!CheckEventIsNotInRecycled())
            {
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_IMPORT_EVENT_INVALID"), MessageBoxButton.OK);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only tests free space at the current import folder; on failure the hook runs and a
        /// message is shown, and no other drive is searched.
        /// </summary>
        protected bool CheckDiskSpaceIsEnoughForSpecificFolder(long lTotalSize)
        {
            string importFolder = this.ImportDeviceDataModel.ImportFolder;
            if (FolderHelper.CheckFolderDiskSpaceIsEnough(lTotalSize, importFolder))
            {
                return true;
            }
            else
            {
                DiskFullorInvalidForSpecificFolderAction();
                System.Diagnostics.Trace.WriteLine("return true", "[MediaImporter][DeviceImportPlugin][CheckDiskSpaceIsEnoughForSpecificFolder]");
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_MEMORY_DISKSPACE"), MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Strips each character in the list below. Example: "Trip: 2/3?" becomes "Trip 23".
        /// </summary>
        protected string RemoveBadChars(string strEvent)
        {
            if (string.IsNullOrEmpty(strEvent))
            {
                return string.Empty;
            }
            char[] badChars = new char[] { '/', '\\', ':', '*', '?', '<', '>', '|', '\"' };
            foreach (char badChar in badChars)
            {
                strEvent = strEvent.Replace(badChar.ToString(), "");
            }
            return strEvent;
        }

        /// <summary>
        /// The event list comes from the library's filtered event view and the initial text from
        /// FolderHelper's default folder; both the choose-folder and location buttons open the
        /// folder chooser. IsSynchronizedWithCurrentItem is off, so picking an event here does not
        /// move the shared view's current item.
        /// </summary>
        protected void InstallNewEventPanelSetting(NewEventPanel newEventPanel)
        {
            _NewEventPanel = newEventPanel;
            _NewEventPanel.EventComboBox.IsSynchronizedWithCurrentItem = false;
            _NewEventPanel.EventComboBox.ItemsSource = _appService.MediaLibrary.AllEventsList.FilterView;
            _NewEventPanel.EventComboBox.Text = FolderHelper.GetDefaultImportFolder(_appService);
            _NewEventPanel.EventComboBox.SelectionChanged += new SelectionChangedEventHandler(EventComboBox_SelectionChanged);
            _NewEventPanel.ChooseImportFolderButton.Click += new RoutedEventHandler(ChooseFolderButton_Click);
            _NewEventPanel.ImportLocationButton.Click += new RoutedEventHandler(ChooseFolderButton_Click);
            _NewEventPanel.AutoCreateDateCheckBox.Checked += new RoutedEventHandler(AutoCreateDateCheckBox_Checked);
            _NewEventPanel.AutoCreateDateCheckBox.Unchecked += new RoutedEventHandler(AutoCreateDateCheckBox_Checked);
            _NewEventPanel.TextChanged += new TextChangedEventHandler(_NewEventPanel_TextChanged);
            // Mode flags are only OR-ed in, so flags already set on the panel stay on.
            if (_AutoCreateImportDateSupport)
                _NewEventPanel.Mode |= NewEventPanelMode.AutoCreateDate;
            if (_SpecificFolderImport)
                _NewEventPanel.Mode |= NewEventPanelMode.ChooseFolder;

            _NewEventPanel.ImportLocationButton.Content = this.ImportDeviceDataModel.SpecificImportFolder;
        }

        /// <summary>
        /// Must run before another InstallNewEventPanelSetting, or the handlers would be attached
        /// twice. Removing with new delegate instances works because delegates compare equal by
        /// target and method.
        /// </summary>
        protected void UnInstallNewEventPanelSetting()
        {
            _NewEventPanel.EventComboBox.ItemsSource = null;
            _NewEventPanel.EventComboBox.SelectionChanged -= new SelectionChangedEventHandler(EventComboBox_SelectionChanged);
            _NewEventPanel.ChooseImportFolderButton.Click -= new RoutedEventHandler(ChooseFolderButton_Click);
            _NewEventPanel.ImportLocationButton.Click -= new RoutedEventHandler(ChooseFolderButton_Click);
            _NewEventPanel.AutoCreateDateCheckBox.Checked -= new RoutedEventHandler(AutoCreateDateCheckBox_Checked);
            _NewEventPanel.AutoCreateDateCheckBox.Unchecked -= new RoutedEventHandler(AutoCreateDateCheckBox_Checked);
            _NewEventPanel.TextChanged -= new TextChangedEventHandler(_NewEventPanel_TextChanged);
            _NewEventPanel = null;
        }

        /// <summary>
        /// When the current import folder lacks space, the subclass hook may supply an event name,
        /// the folder's own name is kept, and other drives are searched for room under that name;
        /// an empty folder name fails without any message.
        /// </summary>
        private bool CheckDiskSpaceIsEnough(long lTotalSize, bool bIsToNewEvent, FolderType folderType)
        {
            string importFolder = this.ImportDeviceDataModel.ImportFolder;
            if (FolderHelper.CheckFolderDiskSpaceIsEnough(lTotalSize, importFolder))
            {
                return true;
            }
            else
            {
                string strEventName = OriginalDiskNotEnoughAction(bIsToNewEvent, folderType);
                string folderName = FolderHelper.GetFolderName(this.ImportDeviceDataModel.ImportFolder);
                if (string.IsNullOrEmpty(folderName))
                    return false;

                return FindEnoughSpaceDisk(lTotalSize, bIsToNewEvent, folderType, folderName, strEventName);
            }
        }

        /// <summary>
        /// Takes the first ready fixed drive, in GetDrives order, whose free space is strictly
        /// above the total, and points the import folder at that drive's user folder. Example:
        /// drive C:\ with FolderType.RecordedTV and folder name Party gives C:\Users\{user
        /// name}\Recorded TV\Party; other types use the enum name as the folder.
        /// </summary>
        private bool FindEnoughSpaceDisk(long lTotalSize, bool bIsToNewEvent, FolderType folderType, string strFolderName, string strEventName)
        {
            string folderTypeString = folderType == FolderType.RecordedTV ? "Recorded TV" : folderType.ToString();
            foreach (DriveInfo driveInfo in DriveInfo.GetDrives())
            {
                if (driveInfo.IsReady)
                {
                    System.Diagnostics.Trace.WriteLine(driveInfo.Name + " free space : " + driveInfo.TotalFreeSpace.ToString(), "[MediaImporter][CaptureDeviceImportPlugin][FindEnoughSpaceDisk]");
                    if (driveInfo.TotalFreeSpace > lTotalSize
                        && driveInfo.DriveType == DriveType.Fixed)
                    {
                        string path = driveInfo.Name + "Users\\" + EnvironmentHelper.GetUserName() + "\\" + folderTypeString + "\\" + strFolderName;
                        System.Diagnostics.Trace.WriteLine("return " + driveInfo.Name, "[MediaImporter][CaptureDeviceImportPlugin][FindEnoughSpaceDisk]");
                        this.ImportDeviceDataModel.ImportFolder = path;
                        FindEnoughSpaceAction(bIsToNewEvent, strEventName);
                        return true;
                    }
                }
            }

            System.Diagnostics.Trace.WriteLine("return false", "[MediaImporter][CaptureDeviceImportPlugin][FindEnoughSpaceDisk]");
            // No drive qualifies, so the all-disks-full message is shown, reusing a message box
            // that is already open.
            ShowMessageBoxWithCheck(ResourceLoader.LoadString("IMPORTER_CAPTURE_ALLDISKFULL"), MessageBoxButton.OK);
            return false;
        }

        /// <summary>
        /// Applies only to chosen-folder imports. The folder's drive root must be ready and of
        /// fixed type, so removable or network drives are rejected with a message naming the root.
        /// </summary>
        private bool CheckDiskIsReadyForSpecificFolder(string strSpecificFolder)
        {
            if (!_SpecificFolderImport)
                return true;

            string rootDirectory = Directory.GetDirectoryRoot(strSpecificFolder);
            DriveInfo driveInfo = new DriveInfo(rootDirectory);
            if (!driveInfo.IsReady || driveInfo.DriveType != DriveType.Fixed)
            {
                DiskFullorInvalidForSpecificFolderAction();
                System.Diagnostics.Trace.WriteLine("Import disk is invalid", "[MediaImporter][DeviceImportPlugin][CheckDiskIsReadyForSpecificFolder]");
                string tempStr = ResourceLoader.LoadString("IMPORTER_ERROR_INVALID_DISK");
                tempStr = string.Format(tempStr, rootDirectory);
                _appService.MessageBox.Show(tempStr, MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        #endregion

        #region 具体插件函数

        /// <summary>
        /// Called last by InitializeCore, after the flags are reset; builds the view model through
        /// the CreateViewModel hook.
        /// </summary>
        public virtual void Initplugin()
        {
            this.CreateViewModel();
        }

        protected virtual void InitializeEachDeviceCategory()
        {
        }

        protected virtual void DeviceAdded(MediaDevice md)
        {
        }

        protected virtual void DeviceRemoved(MediaDevice md)
        {
        }

        /// <summary>
        /// Hook that PluginClearMemory calls first, so clearing starts only after a subclass has
        /// stopped its running work.
        /// </summary>
        protected virtual void WaitProgressingWork()
        {
        }

        protected virtual void PluginClearMediaItemList(double dbProgressValue)
        {
        }

        public virtual void ClearCurrentDeviceAndDeviceList()
        {
        }

        protected virtual void SelectAllBehavior()
        {
        }

        protected virtual void RefreshBehavior()
        {
        }

        /// <summary>
        /// With _ImmediatelyNotify set and an app service present, navigation returns to the import
        /// view with the tray hidden and the plugin stays open; otherwise the plugin is closed.
        /// </summary>
        protected virtual void ImportComplete()
        {
            if (this._ImmediatelyNotify && _appService != null)
            {
                this._appService.Navigate(this.ImportDeviceView, WorkflowTransitionEffect.FadeInOut,
                                          WorkspaceTrayState.Hide);
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// Same choice as ImportComplete, except that an import to a device aborts the plugin even
        /// when _ImmediatelyNotify is set.
        /// </summary>
        protected virtual void ImportAbort()
        {
            if (this._ImmediatelyNotify && _appService != null)
            {
                if (IsToDevice)
                {
                    Abort();
                    return;
                }
                this._appService.Navigate(this.ImportDeviceView, WorkflowTransitionEffect.FadeInOut,
                                          WorkspaceTrayState.Hide);
            }
            else
            {
                this.Abort();
            }
        }

        /// <summary>
        /// Example: "  Party.. " is trimmed to "Party.." and then to "Party", because trailing dots
        /// and spaces are dropped as well.
        /// </summary>
        protected virtual string GetImportEventName()
        {
            return (this._NewEventPanel.EventComboBox.Text.Trim().TrimEnd('.', ' '));
        }

        /// <summary>
        /// The default checks pass; subclasses override them to add device-specific conditions.
        /// </summary>
        protected virtual bool D2DImportCheck()
        {
            return true;
        }

        protected virtual bool CheckPowerStatusIsACLine()
        {
            return true;
        }

        /// <summary>
        /// For a blank name, EventNameIsBlankAction clears the box and sets its Tag before the
        /// message is shown.
        /// </summary>
        protected virtual bool CheckEventNameIsNotBlank(string strEventName)
        {
            if (!FolderHelper.CheckFolderNameIsNotBlank(strEventName))
            {
                EventNameIsBlankAction();
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_EVENTNAME_BLANK"), MessageBoxButton.OK);
                return false;
            }
            return true;
        }

        protected virtual void EventNameIsBlankAction()
        {
            _NewEventPanel.EventComboBox.Text = "";
            _NewEventPanel.EventComboBox.Tag = "error";
        }

        /// <summary>
        /// Without a chosen folder, a new event is made when no event is selected or its caption
        /// differs from the typed name, and the data model builds its folder; otherwise the
        /// selected event's folder is reused. With a chosen folder the result is always true; for
        /// D:\Imports and Party the folder is D:\Imports\Party.
        /// </summary>
        protected virtual bool SetImportFolder(string strEventName, FolderType folderType, string strSpecificFolder)
        {
            bool bIsToNewEvent;
            if (!_SpecificFolderImport)
            {
                bIsToNewEvent = false;
                if (null == this.ImportDeviceDataModel.SelectedEvent ||
                    this.ImportDeviceDataModel.SelectedEvent.Caption != strEventName)
                {
                    bIsToNewEvent = true;
                    this.ImportDeviceDataModel.SetNewImportFolder(_appService.MediaLibrary, strEventName, folderType);
                }
                else
                {
                    this.ImportDeviceDataModel.ImportFolder = this.ImportDeviceDataModel.SelectedEvent.Folder;
                }
                return bIsToNewEvent;
            }
            else
            {
                string strOriginalImportFolder = strSpecificFolder + "\\" + strEventName;
                this.ImportDeviceDataModel.ImportFolder = strOriginalImportFolder;
                return true;
            }
        }

        /// <summary>
        /// Only chosen-folder imports are tested against the recycle bin; the other case passes
        /// without a check.
        /// </summary>
        protected virtual bool CheckEventIsNotInRecycled()
        {
            if (!_SpecificFolderImport)
                return true;

            return FolderHelper.CheckFolderIsNotInRecycled(_appService, this.ImportDeviceDataModel.ImportFolder);
        }

        /// <summary>
        /// Device targets skip the space check. Chosen folders test only their own drive, while
        /// other imports may move to another drive through FindEnoughSpaceDisk.
        /// </summary>
        protected virtual bool CheckHasEnoughSpaceDisk(long lTotalSize, bool bIsToNewEvent, FolderType folderType)
        {
            //if import to device, no need to check
            if (IsToDevice)
                return true;

            if (!_SpecificFolderImport)
                return CheckDiskSpaceIsEnough(lTotalSize, bIsToNewEvent, folderType);
            else
                return CheckDiskSpaceIsEnoughForSpecificFolder(lTotalSize);
        }

        /// <summary>
        /// The name returned here is passed on to FindEnoughSpaceAction once a drive with room is
        /// found.
        /// </summary>
        protected virtual string OriginalDiskNotEnoughAction(bool bIsToNewEvent, FolderType folderType)
        {
            return string.Empty;
        }

        protected virtual void FindEnoughSpaceAction(bool bIsToNewEvent, string strEventName)
        {

        }

        protected virtual void DiskFullorInvalidForSpecificFolderAction()
        {

        }

        /// <summary>
        /// Each plugin type reads its own value, because the subkey ends with the runtime type
        /// name; a missing value falls back to _DefaultImportFolder.
        /// </summary>
        protected virtual void GetSpecificImportPathFromRegistry()
        {
            string strTypeName = this.GetType().ToString();
            string strSubKey = @"MediaImporter\" + strTypeName;
            string strKey = "DefaultFolder";
            object value = _appService.RegistryService.GetPrivateRegistryValue(strSubKey, strKey, null, GGRDomain.Local);
            this.ImportDeviceDataModel.SpecificImportFolder = (null == value ? _DefaultImportFolder : value.ToString());
        }

        /// <summary>
        /// Does nothing unless a chosen folder is used. Otherwise the panel's folder is stored both
        /// in the data model and in the registry, under the same subkey that
        /// GetSpecificImportPathFromRegistry reads.
        /// </summary>
        protected virtual void SetSpecificImportPathToRegistry()
        {
            string strSelectedFolder = _NewEventPanel.SpecificFolder;
            if (!_SpecificFolderImport)
                return;

            string strTypeName = this.GetType().ToString();
            string strSubKey = @"MediaImporter\" + strTypeName;
            string strKey = "DefaultFolder";
            string strValue = this.ImportDeviceDataModel.SpecificImportFolder = strSelectedFolder;
            _appService.RegistryService.SetPrivateRegistryValue(strSubKey, strKey, strValue, RegistryValueKind.String, GGRDomain.Local);
        }

        protected virtual void ReLayoutView()
        {
            // Without the feature-status service, the import folder settings are left as they are.
            if (null == _appService.PASMService)
                return;

            ePASM_FEATURE_STATUS status = ePASM_FEATURE_STATUS.FEATURE_DISABLED;
            _appService.PASMService.FindFeatureStatus("MD-CUSTOM-IMPORTLOCATION", out status);
            System.Diagnostics.Trace.WriteLine("MD-CUSTOM-IMPORTLOCATION feature status: " + status.ToString(), "[MediaImporter][DeviceImportPlugin][ReLayoutView]");
            _SpecificFolderImport = (ePASM_FEATURE_STATUS.FEATURE_ENABLED == status);
            _SpecificFolderImport = true;

            if (_SpecificFolderImport)
            {
                GetSpecificImportPathFromRegistry();
            }
            else
            {
                this.ImportDeviceDataModel.SpecificImportFolder = _DefaultImportFolder;
            }
        }

        /// <summary>
        /// Runs after BackToOriginalView; _ChooseFolderView is still set then, so its FolderPath
        /// can be read.
        /// </summary>
        protected virtual void ChooseFolderOKAction()
        {
            _NewEventPanel.ImportLocationButton.Content = _ChooseFolderView.FolderPath;
        }

        protected virtual void SetEventView()
        {
            if (_appService != null)
            {
                _appService.WorkspaceController.FilterMode = MediaFilterMode.Event;
            }
        }

        /// <summary>
        /// Looks in the target media for the first item whose MediaId is -1, takes its Uri as a
        /// file path and removes the item from the tray. It then reads the file's first line,
        /// deletes the file and returns the text after the five-character marker. Any exception is
        /// swallowed, and the current value of strDeviceName is returned.
        /// </summary>
        protected virtual string GetActiveDeviceName()
        {
            string strDeviceName = string.Empty;
            try
            {
                string strPath = string.Empty;
                foreach (IMediaBase item in TargetMediaBases)
                {
                    if ((item is IMediaItem) && (item as IMediaItem).MediaId == -1)
                    {
                        strPath = item.Uri;
                        _appService.WorkspaceController.MediaTrayItemCollection.Remove(item);
                        break;
                    }
                }

                // Without such an item no file is read or deleted, and the empty name is returned.
                if (string.IsNullOrEmpty(strPath))
                    return strDeviceName;

                using (StreamReader sr = new StreamReader(strPath))
                {
                    strDeviceName = sr.ReadLine();
                }

                File.Delete(strPath);
                int idx = strDeviceName.IndexOf("@@@@@") + 5;
                strDeviceName = strDeviceName.Substring(idx);
            }
            catch
            {

            }

            return strDeviceName;
        }

        protected virtual void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            this.Abort();
            System.Diagnostics.Trace.WriteLine("Plugin Exit------------------------------------------------------------", "DeviceIO Plugin");
        }

        protected virtual void CreateViewModel()
        {
        }

        protected virtual void DeleteViewModel()
        {
        }

        #endregion

        #region 父类方法重载

        /// <summary>
        /// Startup order: busy cursor, per-category hook, base initialization, then refresh
        /// enabled, flags reset and view model created. A failure to show the busy cursor is
        /// reported but does not stop startup, and the method returns true.
        /// </summary>
        protected override bool InitializeCore()
        {
            if (this._appService != null)
            {
                try
                {
                    _appService.BusyCursor.Show();
                }
                catch (Exception ex)
                {
                    ImportHelper.ShowExceptionMessage(ex, "InitializeCore Error", "[MediaImporter][DeviceImportPlugin][InitializeCore]");
                }
            }

            this.InitializeEachDeviceCategory();
            base.InitializeCore();
            this._CanRefresh = true;

            this.OEMInitializeCore();
            this.Initplugin();
            return true;
        }

        protected override void OnPreExecuteCore()
        {
            this._appService.HeaderController.MainTitle = this.Title;
        }

        /// <summary>
        /// Tears down the folder chooser, detaching its handlers, and resets the auto-date choice
        /// for the next run.
        /// </summary>
        protected override void OnCleanup()
        {
            base.OnCleanup();
            RemoveChooseFolderView();
            _IsAutoCreateImportDate = false;
        }

        /// <summary>
        /// The view model is deleted before the base close or abort steps run, in both this
        /// override and OnAbortCore.
        /// </summary>
        protected override void OnCloseCore()
        {
            //Clear Memory
            DeleteViewModel();
            base.OnCloseCore();
        }

        protected override void OnAbortCore()
        {
            //Clear Memory
            DeleteViewModel();
            base.OnAbortCore();
        }
        #endregion

        #region New ChooseFolderView
        /// <summary>
        /// Disables the import view while the chooser is shown. The chooser and its button handlers
        /// are built once and reused until RemoveChooseFolderView drops them.
        /// </summary>
        protected void ChooseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            this.ImportDeviceView.IsEnabled = false;
            if (null == _ChooseFolderView)
            {
                _ChooseFolderView = new ChooseFolderView();
                _ChooseFolderView.OKBt.Click += new RoutedEventHandler(OKBt_Click);
                _ChooseFolderView.CancelBt.Click += new RoutedEventHandler(CancelBt_Click);
            }
            _ChooseFolderView.IsEnabled = true;

            _appService.Navigate(_ChooseFolderView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Hide);
        }

        /// <summary>
        /// OK returns to the import view first and then copies the chosen path; Cancel only
        /// returns.
        /// </summary>
        private void OKBt_Click(object sender, RoutedEventArgs e)
        {
            BackToOriginalView();
            ChooseFolderOKAction();
        }

        private void CancelBt_Click(object sender, RoutedEventArgs e)
        {
            BackToOriginalView();
        }

        /// <summary>
        /// Disables the chooser and re-enables the import view before navigating back to it.
        /// </summary>
        private void BackToOriginalView()
        {
            _ChooseFolderView.IsEnabled = false;
            this.ImportDeviceView.IsEnabled = true;
            _appService.Navigate(this.ImportDeviceView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Hide);
        }

        /// <summary>
        /// Detaches the shell-change listener and both button handlers before dropping the view, so
        /// the next ChooseFolderButton_Click builds a fresh one.
        /// </summary>
        private void RemoveChooseFolderView()
        {
            if (null != _ChooseFolderView)
            {
                _ChooseFolderView.ExploreTreeView.RemoveShellChange();
                _ChooseFolderView.OKBt.Click -= new RoutedEventHandler(OKBt_Click);
                _ChooseFolderView.CancelBt.Click -= new RoutedEventHandler(CancelBt_Click);
            }
            _ChooseFolderView = null;
        }
        #endregion

        #region 多条任务导入辅助函数

        /// <summary>
        /// Hashtable form of MergeToMLE: keys are event folders and values are file lists. The
        /// worker path flattens the table and files each file under its own parent folder, while
        /// the synchronous path files each list under its key; the table is cleared only on the
        /// synchronous path.
        /// </summary>
        protected void MergeToMLE(Hashtable importItemsTable)
        {
            if (_ImmediatelyNotify)
                OEMMergeToMLE(importItemsTable);
            else
            {
                AddImportItemToMLE(importItemsTable);
                foreach (string p in _MultiImport_UnMonitorFolderList)
                {
                    if (!string.IsNullOrEmpty(p) && Directory.Exists(p))
                    {
                        _appService.MediaLibrary.MonitorFolder(p);
                    }
                }
                _MultiImport_UnMonitorFolderList.Clear();
                importItemsTable.Clear();
            }
            importItemsTable = null;
        }

        /// <summary>
        /// Adds each key's files to that key's event, creating and registering the event when it is
        /// missing; an event the library refuses is skipped together with its files. Hashtable
        /// enumeration order is unspecified, so events are not processed in insertion order.
        /// </summary>
        public void AddImportItemToMLE(Hashtable importItemsTable)
        {

            int i = 0;
            foreach (string event_folder in importItemsTable.Keys)
            {
                IMediaEvent eventFolderItem = _appService.MediaLibrary.GetMediaEvent(event_folder);
                if (null == eventFolderItem)
                {
                    eventFolderItem = _appService.MediaLibrary.CreateEvent(event_folder);
                    if (!_appService.MediaLibrary.AddEvent(eventFolderItem))
                        continue;
                }
                // i counts only events that were found or registered, so the open-event property
                // goes to the first usable event. Example: if the first key's event fails to
                // register, the second key's event is recorded.
                if (i == 0)
                {
                    _appService.AppProperties["MediaOrganizer.OpenMediaEventByFolder"] = eventFolderItem.Uri;
                }

                eventFolderItem.EventMode = EventMode.Editing;

                List<string> eventFileList = importItemsTable[event_folder] as List<string>;
                IList sources = new ArrayList();
                // As in the single-event overload, a rejected path ends collection for this event
                // only; later keys still run.
                try
                {
                    foreach (string key in eventFileList)
                    {
                        sources.Add(System.IO.Path.GetFullPath(key));
                    }
                }
                catch
                {
                }

                eventFileList = null;

                string tracemessage = ResourceLoader.LoadString("IMPORTER_ACTION_ADDDIRECTORY") + ":" + event_folder + " Count = " + sources.Count.ToString();
                TraceEx.WriteWarning(tracemessage);

                eventFolderItem.BeginElementUpdate();
                eventFolderItem.AddMediaItems(sources);
                eventFolderItem.EndElementUpdate();
                sources = null;
                eventFolderItem.EventMode = EventMode.Shared;
                eventFolderItem = null;
                i++;
            }
        }

        /// <summary>
        /// 多条任务导入相关函数
        /// </summary>
        /// <param name="importItem"></param>
        protected void AddImportItem(ImportItem importItem)
        {
            // Groups the item under a key: the typed event name, or the file creation time when
            // auto-date is on. MultiImport_ImportFolderList and MultiImport_SelectedItemList are
            // parallel lists, so a new key gets a new collection at the same index. Example: with
            // keys [Party], an item keyed Trip puts Trip at index 1 with a new collection.
            int folderIndex = 0;
            string strFileTime = GetImportItemFileTime(importItem as IIncrementalImport);
            folderIndex = this.ImportDeviceDataModel.MultiImport_ImportFolderList.IndexOf(strFileTime);
            //没找到
            if (folderIndex == -1)
            {
                folderIndex = this.ImportDeviceDataModel.MultiImport_ImportFolderList.Count;
                this.ImportDeviceDataModel.MultiImport_ImportFolderList.Add(strFileTime);
                this.ImportDeviceDataModel.MultiImport_SelectedItemList.Add(new MediaImportCollection<ImportItem>());
            }
            this.ImportDeviceDataModel.MultiImport_SelectedItemList[folderIndex].Add(importItem);
            // DVD items reported with size zero get their size from the DVD object, so the running
            // total includes them.
            if (importItem is ImportDVDItem &&
                importItem.ItemSize == 0)
            {
                ulong ulSize = 0;
                ulSize = (importItem as ImportDVDItem).DVDObject.GetObjectSize();
                importItem.ItemSize = (long)ulSize;
            }
            this.ImportDeviceDataModel.ImportTotalSize += importItem.ItemSize;
            importItem = null;
        }

        /// <summary>
        /// Device imports use an empty key, which puts every item in one group. Items that are not
        /// IIncrementalImport, or any item while auto-date is off, use the combo box text.
        /// </summary>
        protected string GetImportItemFileTime(IIncrementalImport incrementalImportItem)
        {
            if (IsToDevice)
                return string.Empty;

            string fileTime;
            if (null == incrementalImportItem || !_IsAutoCreateImportDate)
            {
                fileTime = _NewEventPanel.EventComboBox.Text;
            }
            else
            {
                fileTime = Win32API.GetSystemTimeString(incrementalImportItem.FileCreateTime);
            }

            return fileTime;
        }

        /// <summary>
        /// Validates the destination, builds the event folder from the chosen folder and the event
        /// name, and rejects folders in the recycle bin. It then unmonitors the related library
        /// folder for the import and saves the chosen folder to the registry.
        /// </summary>
        protected bool SingleImport_ImportToEventSetting(FolderType folderType)
        {
            ConfirmSelectedEvent();
            if (!ImportFolderChecking(folderType))
                return false;

            string strEventName = GetImportEventName();

            string tempStr = _NewEventPanel.SpecificFolder;
            // A separator is added only when the folder does not already end in one. Example:
            // D:\Pics with Party gives D:\Pics\Party, and D:\ gives D:\Party.
            if (tempStr.LastIndexOf('\\') != (tempStr.Length - 1))
            {
                strEventName = tempStr + "\\" + strEventName;
            }
            else
            {
                strEventName = tempStr + strEventName;
            }

            this.ImportDeviceDataModel.ImportFolder = strEventName;

            if (!FolderHelper.CheckFolderIsNotInRecycled(_appService, this.ImportDeviceDataModel.ImportFolder))
            {
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_IMPORT_EVENT_INVALID"), MessageBoxButton.OK);
                return false;
            }

            // The folder from FolderHelper is unmonitored during the import and queued so that the
            // merge monitors it again.
            string strUnMonitorFolder = FolderHelper.GetUnMonitorFolder(_appService, strEventName);
            if (!string.IsNullOrEmpty(strUnMonitorFolder))
            {
                _UnMonitorFolder = strUnMonitorFolder;
                _MultiImport_UnMonitorFolderList.Add(_UnMonitorFolder);
                _appService.MediaLibrary.UnMonitorFolder(strUnMonitorFolder);
            }

            SetSpecificImportPathToRegistry();
            return true;
        }

        /// <summary>
        /// Multi-folder version. Each key in the data model's folder list is rewritten in place to
        /// a full path under the chosen folder, so after this call the list holds paths rather than
        /// names, and each distinct related library folder is unmonitored once.
        /// </summary>
        protected bool MultiImport_ImportToEventSetting(FolderType folderType)
        {
            ConfirmSelectedEvent();

            if (!ImportFolderChecking(folderType))
                return false;

            int n = this.ImportDeviceDataModel.MultiImport_ImportFolderList.Count;
            for (int i = 0; i < n; i++)
            {
                string strEventName = this.ImportDeviceDataModel.MultiImport_ImportFolderList[i];
                string tempStr = _NewEventPanel.SpecificFolder;
                if (tempStr.LastIndexOf('\\') != (tempStr.Length - 1))
                {
                    strEventName = tempStr + "\\" + strEventName;
                }
                else
                {
                    strEventName = tempStr + strEventName;
                }
                this.ImportDeviceDataModel.MultiImport_ImportFolderList[i] = strEventName;
            }

            // The rewritten folders are checked as one list; a false result stops the import with
            // a message.
            if (!FolderHelper.CheckFolderIsNotInRecycled(_appService, this.ImportDeviceDataModel.MultiImport_ImportFolderList))
            {
                _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_IMPORT_EVENT_INVALID"), MessageBoxButton.OK);
                return false;
            }

            for (int i = 0; i < n; i++)
            {
                string strEventName = this.ImportDeviceDataModel.MultiImport_ImportFolderList[i];
                string strUnMonitorFolder = FolderHelper.GetUnMonitorFolder(_appService, strEventName);
                // Contains keeps the same folder from being unmonitored twice when several keys
                // map to it.
                if (!string.IsNullOrEmpty(strUnMonitorFolder) && !_MultiImport_UnMonitorFolderList.Contains(strUnMonitorFolder))
                {
                    _MultiImport_UnMonitorFolderList.Add(strUnMonitorFolder);
                    _appService.MediaLibrary.UnMonitorFolder(strUnMonitorFolder);
                }
            }

            SetSpecificImportPathToRegistry();
            return true;
        }

        /// <summary>
        /// Chosen folder: the drive must be ready, it must have room for the total plus
        /// _MinImportSize, and the name must not be blank unless auto-date is on and the combo box
        /// is disabled. Example: a 2,147,483,648-byte import needs 2,671,771,648 bytes free.
        /// </summary>
        private bool ImportFolderChecking(FolderType folderType)
        {
            if (_SpecificFolderImport)
            {
                if (!FolderHelper.CheckFolderDiskIsReady(_NewEventPanel.SpecificFolder))
                {
                    string tempStr = ResourceLoader.LoadString("IMPORTER_ERROR_INVALID_DISK");
                    tempStr = string.Format(tempStr, Directory.GetDirectoryRoot(_NewEventPanel.SpecificFolder));
                    _appService.MessageBox.Show(tempStr, MessageBoxButton.OK);
                    return false;
                }
                if (!FolderHelper.CheckFolderDiskSpaceIsEnough(this.ImportDeviceDataModel.ImportTotalSize + _MinImportSize, _NewEventPanel.SpecificFolder))
                {
                    _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_MEMORY_DISKSPACE"), MessageBoxButton.OK);
                    return false;
                }
                string strEventName = GetImportEventName();
                if ((!_IsAutoCreateImportDate || true == _NewEventPanel.EventComboBox.IsEnabled) && !FolderHelper.CheckFolderNameIsNotBlank(strEventName))
                {
                    _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_EVENTNAME_BLANK"), MessageBoxButton.OK);
                    EventNameIsBlankAction();
                    return false;
                }
            }
            else
            {
                string strEventName = GetImportEventName();
                if (!_IsAutoCreateImportDate || true == _NewEventPanel.EventComboBox.IsEnabled)
                {
                    if (!FolderHelper.CheckFolderNameIsNotBlank(strEventName))
                    {
                        _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_EVENTNAME_BLANK"), MessageBoxButton.OK);
                        EventNameIsBlankAction();
                        return false;
                    }
                }

                // Without a chosen folder, a lack of space is not fatal: FolderHelper may find
                // another drive, which is shown on the location button, and the check passes; it
                // fails only when no drive has room.
                if (!FolderHelper.CheckFolderDiskSpaceIsEnough(this.ImportDeviceDataModel.ImportTotalSize + _MinImportSize, _NewEventPanel.SpecificFolder))
                {
                    string strFolder = string.Empty;
                    if (FolderHelper.FindEnoughSpaceDisk(this.ImportDeviceDataModel.ImportTotalSize + _MinImportSize, folderType, out strFolder))
                    {
                        _NewEventPanel.ImportLocationButton.Content = strFolder;
                    }
                    else
                    {
                        ShowMessageBoxWithCheck(ResourceLoader.LoadString("IMPORTER_CAPTURE_ALLDISKFULL"), MessageBoxButton.OK);
                        return false;
                    }
                }
            }
            return true;
        }

        //多条任务导入相关函数
        protected void ImportCompletedEx(Hashtable importItemsTable, bool isAllItemsImported)
        {
            // Detaches itself first, so each subscription handles a single completion, then moves
            // the merge onto the UI thread at Input priority.
            GGDeviceIOManager.GetInstance().ImportCompletedEx -= new ImportCompletedEventHandler(ImportCompletedEx);
            System.Windows.Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ImportCompleted_MultiImport), importItemsTable);
        }

        /// <summary>
        /// Runs on the UI thread; an argument that is not a Hashtable becomes null before it
        /// reaches MergeToMLE.
        /// </summary>
        protected virtual void ImportCompleted_MultiImport(object o)
        {
            Hashtable importItemsTable = o as Hashtable;
            this.MergeToMLE(importItemsTable);
        }

        #endregion
    }
}
