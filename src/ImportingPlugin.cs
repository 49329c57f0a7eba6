/*
 * Shows the progress view for a media import and follows the import through to its end. The
 * GGDeviceIOManager singleton raises per-item notifications; each one is packed into an object
 * array, queued on the WPF dispatcher, and applied to the matching item's progress, the
 * current-item counter and the Windows 7 taskbar bar. InitializeCore builds the view, runs the
 * load handler and subscribes to those events. OnExecuteCore navigates to the view, and OnCleanup
 * undoes all of this so the plugin can be reused. The flags _Loaded, _StopImportFlag,
 * _IsMessageBoxShow, _IsImportCompleted and _IsInterrupt are shared by Abort's confirmation prompt
 * and the completion path, so whichever finishes last runs the end action.
 */
namespace Cyrofen.FensaVik.MediaImporter
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Threading;
	using System.Windows.Interop;
	using System.ComponentModel;
	using System.Threading;
    using System.Diagnostics;
	
	using Cyrofen.FensaVik.PluginCommon;
	using Cyrofen.FensaVik.DeviceIOWrapper;
	using Cyrofen.FensaVik.Core.Win7Helper;
    using Cyrofen.FensaVik.SharedUI;
    using UnifiedDeviceIOLib;

	/// <summary>
	/// ImportingPlugin
	/// Description   :  This is a Media Import Plugin class,
	///				     it's to handle media item list, that will be imported, show UI and import progress.
	/// </summary>
	[PluginInfo("Import", "14CE565B-78E1-4a9f-ABA0-FD8985AC2351")]
	public class ImportingPlugin : MediaPluginBase
	{
        public delegate void ExitImportViewEventHandler();
        /// <summary>
        /// Raised only by DoneBt_Click, after Close returns; when no listener is attached the call
        /// is skipped.
        /// </summary>
        public event ExitImportViewEventHandler ExitImportViewEvent;


        /// <summary>
        /// Identifies the customized OEM layout.
        /// That layout displays a completed message and a done button when importing is finished.
        /// </summary>

        public bool _CustomizedForFJ = false;

        /// <summary>
        /// OEMFinishedAction uses this to decide whether the back-button panel is shown: visible
        /// for OEM_VideoPlugin, hidden for OEM_VideoPluginWithoutBackBtn and OEM_MediaItemPlugin,
        /// and left unchanged for any other value.
        /// </summary>
        public OEMImportingViewType _importingViewType = OEMImportingViewType.OEM_MediaItemPlugin;
        #region OEM Method

        /// <summary>
        /// Wired only in the non-_CustomizedForFJ layout. It stops any running import and empties
        /// the item list before closing, so the device manager is no longer importing when the view
        /// goes away.
        /// </summary>
        private void MyVideoButton_Click(object sender, RoutedEventArgs e)
        {
            PluginClearMemory();
            this.Close();
            return;
        }

        /// <summary>
        /// Calls MediaPluginBase's Abort directly rather than this class's override, so no cancel
        /// prompt is shown and none of the stop flags are set here.
        /// </summary>
        private void BackButton_Click(object sender, RoutedEventArgs e)
        {
            base.Abort();
            return;
        }

        /// <summary>
        /// Completion hook called by ImportCompletedAction; it sets bOEM to true on every path,
        /// which makes its caller return before ShowCompletedMessageBox.
        /// </summary>
        private void OEMCompleteAction(ref bool bOEM)
        {
            bOEM = true;
            // Any message box the app service still shows is closed before the end layout is
            // applied.
            if (true == this._appService.MessageBox.IsShowing)
            {
                this._appService.MessageBox.Close();
            }

            // While Abort's Yes/No prompt is pending, the end action is deferred; Abort's No
            // branch runs ImportFinishedEndAction itself once it sees _IsImportCompleted.
            if (_IsMessageBoxShow == true)
            {
                return; // Import Interrupted Cancelation.
            }
 
            ImportFinishedEndAction();
        }

        /// <summary>
        /// when finished importing  ,navigate to  custom page.
        /// Need modify the UI according the actual value of _importingViewType member.
        /// Because OEM has three ways to invoke  importing plugin,the plugin UI is different for
        /// every invocation  way.Other disignations can be added here apropriately.
        /// </summary>

        private void OEMFinishedAction(ref bool bOEM)
        {
            // bOEM is set on every path, so ImportFinishedEndAction returns right after the layout
            // chosen here is applied.
            bOEM = true;
           
            // With _CustomizedForFJ the normal end panel stays and only Done is meant to be
            // usable: Exit is shown but disabled and Stop is collapsed. Done was disabled in
            // OEMInstallPluginMiscSetting and is enabled by EnableDoneButton.
            if (this._CustomizedForFJ)
            {
                this.ImportingView.NormalEndStackPanel.Visibility = System.Windows.Visibility.Visible;
                this.ImportingView.FJOEMEndStackPanel.Visibility = System.Windows.Visibility.Hidden;
                this.ImportingView.ExitBt.Visibility = System.Windows.Visibility.Visible;
                this.ImportingView.ExitBt.IsEnabled = false; // Only enable the Done button, for further importing requirment.
                this.ImportingView.StopBt.Visibility = System.Windows.Visibility.Collapsed;
                this.ImportingView.DoneBt.Visibility = System.Windows.Visibility.Visible;
                return;
            }

            // Other layouts swap to the OEM end panel, whose MyVideo and Back buttons were wired
            // in OEMInstallPluginMiscSetting.
            this.ImportingView.NormalEndStackPanel.Visibility = System.Windows.Visibility.Hidden;
            this.ImportingView.FJOEMEndStackPanel.Visibility = System.Windows.Visibility.Visible;

            if (OEMImportingViewType.OEM_VideoPlugin == _importingViewType)
            {
                this.ImportingView.BackButtonStackPanel.Visibility = System.Windows.Visibility.Visible;
            }
            else if (OEMImportingViewType.OEM_VideoPluginWithoutBackBtn == _importingViewType || OEMImportingViewType.OEM_MediaItemPlugin == _importingViewType)
            {
                this.ImportingView.BackButtonStackPanel.Visibility = System.Windows.Visibility.Hidden;
            }

            return;
        }

        /// <summary>
        /// Closes the plugin first, so ExitImportViewEvent listeners are notified only after Close
        /// has returned.
        /// </summary>
        private void DoneBt_Click(object sender, RoutedEventArgs e)
        {
            this.Close();

            if (null != ExitImportViewEvent)
            {
                ExitImportViewEvent();
            }

            return;
        }

        //when standby,after exit the importing plugin,the UI need rebuild through EnableDoneButton. 
        public void EnableDoneButton()
        {
            // Calls WinShell power management with all three flags false, then makes Done
            // clickable again after it was disabled for the _CustomizedForFJ layout.
            WinShell.PowerManagement.StartPowerManagement(false, false, false);
            this.ImportingView.DoneBt.IsEnabled = true;
        }

        /// <summary>
        /// Set all OEM miscellaneous setting done after plugin is installed.
        /// </summary>
        private void OEMInstallPluginMiscSetting()
        {
            // _CustomizedForFJ must hold the same value here and at cleanup, because
            // OEMUnInstallPluginMiscSetting removes handlers using the same branch.
            if (this._CustomizedForFJ)
            {
                // Done starts disabled; EnableDoneButton is what turns it on.
                this._ImportingView.DoneBt.Click += new RoutedEventHandler(DoneBt_Click);
                this.ImportingView.ExitBt.Visibility = System.Windows.Visibility.Visible;
                this.ImportingView.StopBt.Visibility = System.Windows.Visibility.Collapsed;
                this.ImportingView.DoneBt.Visibility = System.Windows.Visibility.Visible;
                this.ImportingView.DoneBt.IsEnabled = false;
                return;
            }


            // Non-_CustomizedForFJ layouts use the MyVideo and Back buttons shown by
            // OEMFinishedAction instead of Done.
            this._ImportingView.MyVideoButton.Click += new RoutedEventHandler(MyVideoButton_Click);
            this._ImportingView.BackButton.Click += new RoutedEventHandler(BackButton_Click);
        }

        /// <summary>
        /// Sets all OEM miscellaneous setting done after plugin is uninstalled.
        /// </summary>
        private void OEMUnInstallPluginMiscSetting()
        {
            // Removing with a new delegate instance works because delegates for the same method on
            // the same target compare equal.
            if (this._CustomizedForFJ)
            {
                this._ImportingView.DoneBt.Click -= new RoutedEventHandler(DoneBt_Click);
                return;
            }
            this._ImportingView.MyVideoButton.Click -= new RoutedEventHandler(MyVideoButton_Click);
            this._ImportingView.BackButton.Click -= new RoutedEventHandler(BackButton_Click);
        }
#endregion
        #region Variable
        /// <summary>
        /// Created in InitializeCore and set back to null in OnCleanup, which is why
        /// SetImportItemStatus and UpdateCurrentItem test it first.
        /// </summary>
        ImportingView _ImportingView;
        /// <summary>
        /// Holds the item list that the view binds to; SetImportDatas fills it and OnCleanup
        /// replaces it with a fresh, empty model.
        /// </summary>
        ImportingViewModel _ImportingViewModel = new ImportingViewModel();

		/// <summary>
		/// Stops _ImportingView_Loaded from running twice; once OnCleanup sets it false,
		/// ImportCompletedAction ignores any late completions.
		/// </summary>
		bool _Loaded = false;
        /// <summary>
        /// Once true, the dispatcher-side progress handlers drop their queued updates.
        /// PluginClearMemory and Abort's Yes branch set it, and the load handler clears it.
        /// </summary>
        bool _StopImportFlag = false;
        bool _ShowEndMessage = true;
        /// <summary>
        /// True only while Abort's Yes/No prompt is open; both completion paths check it to defer
        /// the end action.
        /// </summary>
        bool _IsMessageBoxShow = false;
        /// <summary>
        /// Set by ImportCompletedAction so that Abort's No branch knows the import finished while
        /// the prompt was open.
        /// </summary>
        bool _IsImportCompleted = false;
        /// <summary>
        /// Set when the user confirms cancel; it suppresses the result message and makes
        /// ImportFinishedEndAction call base.Abort instead of Close.
        /// </summary>
        bool _IsInterrupt = false;
        /// <summary>
        /// Upper bound for the taskbar value; SetProgressBar clamps anything larger, so 150 is
        /// shown as 100 of 100.
        /// </summary>
        uint _Maximum = 100;
        /// <summary>
        /// Main window handle, fetched the first time SetProgressBar needs it and reset in
        /// OnCleanup.
        /// </summary>
        IntPtr _MainWindowPtr = IntPtr.Zero;
        #endregion

        #region Properties

        public ImportingView ImportingView
        {
            get
            {
                return this._ImportingView;
            }
        }

        #endregion //Properties
        /// <summary>
        /// ShowEndMessage
        /// </summary>
        public bool ShowEndMessage
        {
            // When false, ShowCompletedMessageBox closes any open box instead of showing the
            // success or failure text.
            set
            {
                this._ShowEndMessage = value;
            }
            get
            {
                return this._ShowEndMessage;
            }
        }

        /// <summary>
        /// if user click stop, this value is ture.
        /// </summary>
        public bool IsInterrupt
        {
            // Set only in Abort's Yes branch and cleared when the view loads.
            get
            {
                return this._IsInterrupt;
            }
        }

        /// <summary>
        /// ExtraMessageForImportFinish
        /// </summary>
        public string ExtraMessageForImportFinish
        {
            // Appended on a new line after the success or failure text; OnCleanup resets it to
            // empty.
            get;
            set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strTitle"></param>
        public ImportingPlugin(string strTitle)
        {
            // Only stores the title; the view and the event subscriptions are created later in
            // InitializeCore.
            this._title = strTitle;
        }
        #region Own Members
        /// <summary>
        /// The stop flag is raised before waiting so that progress updates still queued on the
        /// dispatcher are dropped; the list is cleared only after the manager stops importing.
        /// </summary>
        public void PluginClearMemory()
        {
            this._StopImportFlag = true;
            WaitStopImportingObject();
            ClearMediaItemList();
            GC.Collect();
        }

        /// <summary>
        /// This method only use for device plugin
        /// </summary>
        /// <param name="ImportList"> Media item list import </param>
        public void SetImportDatas(List<ImportItem> ImportList)
        {
            // Returns without change when the view model or its data model is missing.
            if (null == this._ImportingViewModel || null == _ImportingViewModel.ImportingDataModel)
            {
                return;
            }

            // Replaces rather than appends, so calling this twice leaves only the second list.
            _ImportingViewModel.ImportingDataModel.MediaItemList.Clear();

            foreach (ImportItem item in ImportList)
            {
                this._ImportingViewModel.ImportingDataModel.MediaItemList.Add(item);
            }
        }

        /// <summary>
        /// This will be called before transition between edit mode and device mode
        /// when importer plugin run full scan between the two transition 
        /// </summary>
        /// <param name="importItemsList">Media items</param>
        public void SetImportDatas(MediaImportCollection<MediaImportCollection<ImportItem>> importItemsList)
        {
            if (null == this._ImportingViewModel || null == this._ImportingViewModel.ImportingDataModel)
            {
                return;
            }

            _ImportingViewModel.ImportingDataModel.MediaItemList.Clear();

            // Flattens the nested collections in enumeration order, so the items of the first
            // inner collection come first.
            foreach (MediaImportCollection<ImportItem> items in importItemsList)
            {
                foreach (ImportItem item in items)
                {
                    this._ImportingViewModel.ImportingDataModel.MediaItemList.Add(item);
                }
            }
        }



        /// <summary>
        /// Clear Media item list
        /// </summary>
        private void ClearMediaItemList()
        {
            if (null != this._ImportingViewModel)
            {
                this._ImportingViewModel.ImportingDataModel.MediaItemList.Clear();
            }
        }

        /// <summary>
        /// Wait for _ImportNotify delegate return from ImportCompleted function
        /// </summary> 
        private void WaitStopImportingObject()
        {
            // Asks the manager to stop only if it is importing, then polls IsImporting every 10 ms
            // until it reports false. This blocks the calling thread, so on the UI thread any
            // queued dispatcher work runs only after it returns.
            if (GGDeviceIOManager.GetInstance().IsImporting)
            {
                GGDeviceIOManager.GetInstance().SetStopImportFlag();
            }

            while (true)
            {
                if (false == GGDeviceIOManager.GetInstance().IsImporting)
                {
                    break;
                }
                Thread.Sleep(10);
            }
            // Image creation is stopped once importing has ended, whether or not a stop was
            // requested.
            GGDeviceIOManager.GetInstance().StopCreateImage();
        }

        #endregion
        #region event Handlers

        /// <summary>
        /// Load Media item import UI
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ImportingView_Loaded(object sender, RoutedEventArgs e)
		{
			// InitializeCore calls this directly with null arguments; _Loaded makes every later
			// call return, including one from a real Loaded event.
			if (this._Loaded || null == this._ImportingView)
			{
				return;
			}
			this._Loaded = true;

			// Removing the handler from Loaded keeps a later Loaded event from reaching it.
			this._ImportingView.Loaded -= new RoutedEventHandler(_ImportingView_Loaded);

            // Clears per-run flags left over from a previous run of a reused plugin.
            this._StopImportFlag = false;
            this._IsMessageBoxShow = false;
            this._IsImportCompleted = false;
            this._IsInterrupt = false;

            // Shows the item count at load time; a SetImportDatas call after this does not update
            // it.
            this._ImportingView.TotalItemTB.Text = _ImportingViewModel.ImportingDataModel.MediaItemList.Count.ToString();

            // The Escape hook goes on the main window, so it works wherever focus is; OnCleanup
            // removes it.
            Application.Current.MainWindow.PreviewKeyDown += new KeyEventHandler(MainWindow_PreviewKeyDown);

            this._ImportingView.ImportingMediaItemsList.GroupProperty = "";
            this._ImportingView.ImportingMediaItemsList.ItemsSource = _ImportingViewModel.ImportingDataModel.MediaItemList;
           
            this._ImportingView.ExitBt.Click += new RoutedEventHandler(ExitBt_Click);

            // set screen save off
            Win32API.SystemParametersInfoSet(Win32API.SPI_SETSCREENSAVEACTIVE, 0, 0, 0);

            // OEM buttons are wired last, after the list source and the Exit handler are set.
            OEMInstallPluginMiscSetting();
        }


        /// <summary>
        /// Queues completion on the UI dispatcher at Input priority. Only objectArray[1] is used,
        /// and it must be a boxed bool because ImportCompletedAction casts it.
        /// </summary>
        private object ImportingPlugin_ImportCompleted(object[] objectArray)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ImportCompletedAction), objectArray[1]);
            objectArray = null;
            return null;
        }

        /// <summary>
        /// Same as the array form, but the bool is passed directly and the hashtable of items is
        /// not used.
        /// </summary>
        private void ImportingPlugin_ImportCompletedEx(Hashtable importItemsTable, bool isAllItemsImported)
        {
            //need to check the import is interupted by the user. DDTS1015713 and 1018603
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ImportCompletedAction), isAllItemsImported);
        }

        /// <summary>
        /// ImportCompletedAction process when ImportCompleted is fired.
        /// </summary>
        /// <param name="o"></param>
        private void ImportCompletedAction(object o)
        {
            // Completions that arrive after OnCleanup has cleared _Loaded are ignored.
            if (!this._Loaded)
            {
                return;
            }

            // Exit and Stop are hidden before any end layout is applied; OEMFinishedAction may
            // show Exit again in a disabled state.
            this._ImportingView.ExitBt.Visibility = System.Windows.Visibility.Hidden;
            this._ImportingView.StopBt.Visibility = System.Windows.Visibility.Hidden;
            this._IsImportCompleted = true;

            // Throws if the payload is not a bool.
            bool bCompleted = (bool)o;

           
            string strStatus = bCompleted ? ResourceLoader.LoadString("IMPORTER_STATUS_SUCCESS_TITLE") : ResourceLoader.LoadString("IMPORTER_STATUS_FAILED_TITLE");
            
            this._ImportingView.ImportStatusText.Text = strStatus;

            // OEMCompleteAction sets bOEM to true on every path, so this method returns right
            // after it and does not call ShowCompletedMessageBox.
            bool bOEM = false;
            OEMCompleteAction(ref bOEM);

            if (bOEM)
            {
                return;
            }

            ShowCompletedMessageBox(bCompleted);
        }

        private void ShowCompletedMessageBox(bool bIsCompleted)
        {
            // When the end message is turned off or the user cancelled, any open box is closed and
            // no result is shown.
            if (!this._ShowEndMessage || this._IsInterrupt)
            {
                if (this._appService.MessageBox.IsShowing)
                {
                    this._appService.MessageBox.Close();
                }
            }
            else
            {
                string strStatus;
                if (bIsCompleted)
                {
                    strStatus = ResourceLoader.LoadString("IMPORTER_STATUS_SUCCESS");
                }
                else
                {
                    strStatus = ResourceLoader.LoadString("IMPORTER_STATUS_FAILED");
                }

                // For example, success text S and extra text E appear in the box as S, a line
                // break, then E.
                if (!string.IsNullOrEmpty(this.ExtraMessageForImportFinish))
                {
                    strStatus = strStatus + "\r\n" + this.ExtraMessageForImportFinish;
                }

                // An open box is reused by changing its text and buttons, so no second box opens
                // on top of it.
                if (this._appService.MessageBox.IsShowing)
                {
                    this._appService.MessageBox.SetMessage(strStatus);
                    this._appService.MessageBox.SetButtonState(MessageBoxButton.OK);
                }
                else
                {
                    this._appService.MessageBox.Show(strStatus, MessageBoxButton.OK);
                }
            }

            // Same deferral rule as OEMCompleteAction: while Abort's prompt is open, Abort takes
            // over the end action.
            if (_IsMessageBoxShow == true)
            {
                return; // Import Interrupted Cancelation.
            }

            ImportFinishedEndAction();
        }

        /// <summary>
        /// Reached from OEMCompleteAction, ShowCompletedMessageBox and Abort's No branch.
        /// </summary>
        private void ImportFinishedEndAction()
        {
            // OEMFinishedAction sets bOEM on every path, so the method returns right after the OEM
            // layout is applied.
            bool bOEM = false;
            OEMFinishedAction(ref bOEM);
            if (bOEM)
            {
                return;
            }

            // Without the FJ layout, memory is cleared first; a cancelled import then leaves
            // through base.Abort and a finished one through Close.
            if (!_CustomizedForFJ)
            {
                PluginClearMemory();

                if (this._IsInterrupt)
                {
                    base.Abort();
                    return;
                }

                this.Close();
            }


        }

		private void SetImportItemStatus(ImportItem item, short nCurrentProgress, string strImportPath)
		{
            // Read before the new progress is stored. Only an update whose item was still at 0
            // scrolls it into view; for example, 0 to 5 scrolls, but 5 to 40 only refreshes the
            // counter.
            bool bAlreadyBeginThisItemImport = item.ImportProgress != 0;
			item.ImportProgress = nCurrentProgress;

            // IndexOf is zero-based and returns -1 when the item is absent, so the counter shows 1
            // for the first item and 0 for an item not in the list.
            int nIndex = this._ImportingViewModel.ImportingDataModel.MediaItemList.IndexOf(item) + 1;
 
            UpdateCurrentItem(nIndex);

			// Progress of 100 or more marks the item completed, and the notify handlers skip
			// completed items when they search the list.
			if (nCurrentProgress >= 100)
			{
				item.IsImportCompleted = true;
			}

            if (bAlreadyBeginThisItemImport)
            {
                return;
            }
            if (null == this._ImportingView)
            {
                return;
            }

            // ContainerFromItem returns null when no container has been generated for the item; in
            // that case nothing is scrolled.
            ListBoxItem lvi = this._ImportingView.ImportingMediaItemsList.ContainerFromItem(item) as ListBoxItem;
            if (null != lvi)
            {
                lvi.BringIntoView();
            }
            lvi= null;

		}

		private void UpdateCurrentItem(int nIndex)
		{
			if (null != this._ImportingView)
			{ 
				this._ImportingView.CurrentItemTB.Text = nIndex.ToString();
			}
		}

        /// <summary>
        /// Device callbacks pack their arguments into an object array and queue the work on the UI
        /// dispatcher at Input priority. Each ...2 method unpacks by position, so the order here
        /// must match the casts there.
        /// </summary>
        private void ImportingPlugin_ImportMediaItem(string strFilePath, short nCurrentFileProgress, short nProgress, string strImportPath)
		{
            object[] notifyArgs = new object[] { strFilePath, nCurrentFileProgress, nProgress, strImportPath };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(ImportMediaItem2), notifyArgs);

        }

        private object ImportMediaItem2(object[] objectArray)
        {
              string strFilePath = objectArray[0] as string;
              // The boxed values must be exactly short; unboxing them to any other type throws.
              short nCurrentFileProgress = (short)objectArray[1];
              short nProgress = (short)objectArray[2];
              string strImportPath = objectArray[3] as string;

            // After a stop, queued updates do nothing, not even to the taskbar bar.
            if (this._StopImportFlag)
            {
                return null;
            }

            // nProgress drives the taskbar bar, while nCurrentFileProgress becomes the matched
            // item's own progress.
            SetProgressBar(Convert.ToUInt32(nProgress));

            // Updates the first not-yet-completed item whose path equals the reported one, so
            // duplicate paths are advanced in list order.
            foreach (ImportItem item in this._ImportingViewModel.ImportingDataModel.MediaItemList)
            {

                if (item.IsImportCompleted == false)
                {
                    if ((item as ImportFileItem).FilePath == strFilePath)
                    {
                        this.SetImportItemStatus(item, nCurrentFileProgress, strImportPath);
                        break;
                    }
                }
            }
            return null; 
        }

        private void ImportingPlugin_ImportDVDItemNotify(uint nTitleIndex, string strShowName, short nCurrentFileProgress, short nProgress, string strImportPath)
		{
            object[] notifyArgs = new object[] { nTitleIndex, strShowName, nCurrentFileProgress, nProgress, strImportPath };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(ImportDVDItem2), notifyArgs);
        }

        private object ImportDVDItem2(object[] objectArray)
        {
             uint nTitleIndex = (uint)objectArray[0];
             string strShowName = objectArray[1] as string;
             short nCurrentFileProgress = (short)objectArray[2];
             short nProgress = (short)objectArray[3];
             string strImportPath = objectArray[4] as string;

            if (this._StopImportFlag)
            {
                return null;
            }

            uint progress = 0;
            // A negative value fails the parse and is only traced; for example, -1 produces no
            // taskbar update.
            if (uint.TryParse(nProgress.ToString(), out progress))
            {
                this.SetProgressBar(progress);
            }
            else
            {
                Trace.WriteLine(string.Format("Uint32 try prase fail, nprogress is {0}", nProgress));  
            }

            foreach (ImportItem item in this._ImportingViewModel.ImportingDataModel.MediaItemList)
            {
                if (item.IsImportCompleted)
                {
                    continue;
                }
                ImportDVDItem dvdItem = item as ImportDVDItem;
                _EDVDDevObjType dvdType = dvdItem.DVDObjectType;
                bool bMatched;
                // CD object types match on show name alone; every other type also needs the title
                // index, so two titles with the same name are told apart by index.
                switch (dvdType)
                {
                    case _EDVDDevObjType.EDVDDevObjType_VideoCD:
                    case _EDVDDevObjType.EDVDDevObjType_AudioCD:
                    case _EDVDDevObjType.EDVDDevObjType_AllCD:
                        bMatched = dvdItem.ShowName == strShowName;
                        break;
                    default:
                        bMatched = (dvdItem.TitleIndex == nTitleIndex) && (dvdItem.ShowName == strShowName);
                        break;
                }
                if (bMatched)
                {
                    this.SetImportItemStatus(item, nCurrentFileProgress, strImportPath);
                    break;
                }
            }
            return null; 
		}

        private void ImportingPlugin_ImportScannerItemNotify(int index, int total, ImportScannerItem item, short nProgress)
		{
            // index and total are not passed on; ImportScannerItemNotify2 recomputes overall
            // progress from the item's list position.
            object[] notifyArgs = new object[] { item, nProgress };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(ImportScannerItemNotify2), notifyArgs);


        }

        private object ImportScannerItemNotify2(object[] objectArray)
        {
             ImportScannerItem item = objectArray[0] as ImportScannerItem;
            if (this._StopImportFlag)
            {
                return null;
            }
             if (null != item)
            {
				int nIndex = this._ImportingViewModel.ImportingDataModel.MediaItemList.IndexOf(item) + 1;
                // Overall progress is the item's one-based position times 100 over the count. For
                // example, item 3 of 8 gives 300/8 = 37 by integer division, and an item not in
                // the list gives 0.
                int nTotalProgress = (nIndex * 100) / this._ImportingViewModel.ImportingDataModel.MediaItemList.Count;
				this.SetProgressBar(Convert.ToUInt32(nTotalProgress));

                // The notify's nProgress becomes the item's own progress; scanner items pass no
                // import path.
                this.SetImportItemStatus(item, (short)objectArray[1], string.Empty);
			}
            return null; 
		}

        private void ImportingPlugin_ImportRipCDItemNofity(uint titleIndex, string fileName, short nCurrentFileProgress, short nProgress)
		{
            object[] notifyArgs = new object[] { titleIndex, fileName, nCurrentFileProgress, nProgress };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(ImportRipCDItem2), notifyArgs);
        }

        private object ImportRipCDItem2(object[] objectArray)
        {
             uint titleIndex = (uint)objectArray[0];
             string fileName = objectArray[1] as string;
             short nCurrentFileProgress = (short)objectArray[2];
             short nProgress = (short)objectArray[3];

            if (this._StopImportFlag)
            {
                return null;
            }

             SetProgressBar(Convert.ToUInt32(nProgress));

            foreach (ImportItem item in this._ImportingViewModel.ImportingDataModel.MediaItemList)
            {
                if (item.IsImportCompleted == false)
                {
                    // Rip CD items must match both the title index and the file path of the first
                    // incomplete item.
                    if ((item as ImportAudioItem).TitleIndex == titleIndex &&
                        (item as ImportAudioItem).FilePath == fileName)
                    {
                        this.SetImportItemStatus(item, nCurrentFileProgress, string.Empty);
                        break;
                    }
                }
            }
            return null;
		}

        private void ImportingPlugin_ImportTapeItemNotify(uint nCurrentIndex, short nCurrentFileProgress, short nProgress, string strImportPath)
		{
            object[] notifyArgs = new object[] { nCurrentIndex, nCurrentFileProgress, nProgress, strImportPath };
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(ImportTapeItemNotify2), notifyArgs);
        }

        private object ImportTapeItemNotify2(object[] objectArray)
        {
             uint nCurrentIndex = (uint)objectArray[0];
             short nCurrentFileProgress = (short)objectArray[1];
             short nProgress = (short)objectArray[2];
             string strImportPath = objectArray[3] as string;

            if (this._StopImportFlag)
            {
                return null;
            }

            SetProgressBar(Convert.ToUInt32(nProgress));

            // Tape notifies address the item by list index instead of searching; the index must
            // lie within the list or the indexer throws.
            this.SetImportItemStatus(this._ImportingViewModel.ImportingDataModel.MediaItemList[(int)nCurrentIndex], nCurrentFileProgress, strImportPath);
            return null;
		}

		private void ExitBt_Click(object sender, RoutedEventArgs e)
		{
			// Goes through the override, so the user is asked to confirm.
			this.Abort();
		}

		/// <summary>
		/// MainWindow_PreviewKeyDown
		/// When user presses Escape, stop the import process and navigate user to previous page.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainWindow_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Escape cancels only while the manager reports an import in progress; marking it
			// handled stops the key from going further.
			if (Key.Escape == e.Key && GGDeviceIOManager.GetInstance().IsImporting)
			{
				this.ExitBt_Click(null, null);
				e.Handled = true;
			}
		}
		#endregion

        #region AET Operation
        #region AET API helper function
        /// <summary>
        /// set value for progress bar in taskbar.
        /// </summary>
        /// <param name="nProgress"></param>
        private void SetProgressBar(UInt32 nProgress)
        {
            // Does nothing unless Windows7Taskbar.IsRuningOnWin7 is true.
            if (Windows7Taskbar.IsRuningOnWin7)
            {
                if (this._MainWindowPtr == IntPtr.Zero)
                {
                    _MainWindowPtr = new WindowInteropHelper(Application.Current.MainWindow).Handle;
                }

                if (nProgress > this._Maximum)
                {
                    nProgress = this._Maximum;
                }

                Windows7Taskbar.SetProgressValue(_MainWindowPtr, nProgress, this._Maximum);

                // A value of 0, which OnCleanup sends, also clears the taskbar progress state.
                if (nProgress == 0)
                {
                    Windows7Taskbar.SetProgressState(_MainWindowPtr, Windows7Taskbar.ThumbnailProgressState.NoProgress);
                }
            }
        }
        #endregion
        
        /// <summary>
        /// The view must exist before _ImportingView_Loaded runs. Each subscription below has a
        /// matching removal in OnCleanup, so adding one here means adding its removal there.
        /// </summary>
        protected override bool InitializeCore()
		{
            base.InitializeCore();

            this._ImportingView = new ImportingView();
            this._ImportingView_Loaded(null, null);

            GGDeviceIOManager.GetInstance().ImportMediaItemNotify += new ImportNotifyEventHandler(this.ImportingPlugin_ImportMediaItem);
            GGDeviceIOManager.GetInstance().ImportDVDItemNotify += new ImportDVDNotifyEventHandler(this.ImportingPlugin_ImportDVDItemNotify);
            GGDeviceIOManager.GetInstance().ImportScannerItemNotify += new ImportScannerEventHandler(this.ImportingPlugin_ImportScannerItemNotify);
            GGDeviceIOManager.GetInstance().ImportRipCDItemNofity += new ImportRipCDNotifyEventHandler(this.ImportingPlugin_ImportRipCDItemNofity);
            GGDeviceIOManager.GetInstance().ImportTapeItemNotify += new ImportTapeNotifyEventHandler(this.ImportingPlugin_ImportTapeItemNotify);
            GGDeviceIOManager.GetInstance().ImportCompleted += new MoreParameterDelegate(ImportingPlugin_ImportCompleted);
            GGDeviceIOManager.GetInstance().ImportCompletedEx += new ImportCompletedEventHandler(ImportingPlugin_ImportCompletedEx);
            
			return true;
		}

		public override void Abort()
		{
            // Raised before the prompt so that a completion arriving while it is open defers its
            // end action.
            this._IsMessageBoxShow = true;

            MessageBoxResult mr = this._appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ACTION_CANCELIMPORT"), MessageBoxButton.YesNo);

            // Yes marks the run as interrupted and waits for the manager to stop, so the
            // completion that follows skips the result message.
            if (mr == MessageBoxResult.Yes)
			{
                this._IsMessageBoxShow = false;
                this._IsInterrupt = true;
                _StopImportFlag = true;
                WaitStopImportingObject();
            }
			else
			{
			    this._IsMessageBoxShow = false;
			    // No: if the import finished while the prompt was open, the deferred end action
			    // runs now.
			    if (this._IsImportCompleted)
			    {
			    	ImportFinishedEndAction();
			    }
			}
		}

		protected override void OnCleanup()
		{
			// Reverses InitializeCore and _ImportingView_Loaded: it resets the taskbar, stops the
			// import, clears the list, detaches handlers, restores the screen saver and resets
			// state for reuse.
			base.OnCleanup();

            SetProgressBar(0);
            // Clearing _Loaded early makes completions still queued on the dispatcher return
            // without acting.
            this._Loaded = false;
            this.PluginClearMemory();

            Application.Current.MainWindow.PreviewKeyDown -= new KeyEventHandler(MainWindow_PreviewKeyDown);

            if (null != this._ImportingView)
			{
				this._ImportingView.ImportingMediaItemsList.ItemsSource = null;
                this._ImportingView.ExitBt.Click -= new RoutedEventHandler(ExitBt_Click);
            }

            // set screen save on
            Win32API.SystemParametersInfoSet(Win32API.SPI_SETSCREENSAVEACTIVE, 1, 0, 0);


            // Must run before _ImportingView is set to null below, because it touches the view's
            // buttons.
            OEMUnInstallPluginMiscSetting();

			GGDeviceIOManager.GetInstance().ImportMediaItemNotify -= new ImportNotifyEventHandler(this.ImportingPlugin_ImportMediaItem);
			GGDeviceIOManager.GetInstance().ImportDVDItemNotify -= new ImportDVDNotifyEventHandler(this.ImportingPlugin_ImportDVDItemNotify);
            GGDeviceIOManager.GetInstance().ImportScannerItemNotify -= new ImportScannerEventHandler(this.ImportingPlugin_ImportScannerItemNotify);
            GGDeviceIOManager.GetInstance().ImportRipCDItemNofity -= new ImportRipCDNotifyEventHandler(this.ImportingPlugin_ImportRipCDItemNofity);
            GGDeviceIOManager.GetInstance().ImportTapeItemNotify -= new ImportTapeNotifyEventHandler(this.ImportingPlugin_ImportTapeItemNotify);
			GGDeviceIOManager.GetInstance().ImportCompleted -= new MoreParameterDelegate(ImportingPlugin_ImportCompleted);
            GGDeviceIOManager.GetInstance().ImportCompletedEx -= new ImportCompletedEventHandler(ImportingPlugin_ImportCompletedEx);

            // The view is dropped, so the plugin needs InitializeCore again before it is reused;
            // the view model starts empty so the next SetImportDatas has a list to fill.
            this._ImportingView = null;
            this._ImportingViewModel = new ImportingViewModel();

            // The handle and the extra message are reset so the next run fetches and sets them
            // again.
            this._MainWindowPtr = IntPtr.Zero;
            this.ExtraMessageForImportFinish = string.Empty;

            GC.Collect();
        }

		protected override void OnExecuteCore()
		{
			// Shows the view created in InitializeCore; without an app service nothing happens.
			if (null != this._appService)
			{
				this._appService.Navigate(this._ImportingView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Hidden);
			}
		}
		#endregion
	}
}
