/*
 * Adds a burn-to-disc target to a file-based device import plugin, so imported media can be
 * written to an optical disc instead of merged into an event. InstallPluginMiscSetting creates a
 * Direct2DiscHelper, wires view events and data bindings, and UnInstallPluginMiscSetting undoes
 * them. With the device target chosen, the import button runs ImportToDeviceSetting first, which
 * checks power, working space and disc space, locks the burner and points the first import folder
 * at a working folder. When the import completes, the imported paths go to BurnToDisc, which lays
 * a progress panel over the view and starts the burn. D2dDataModel_Callback receives the data
 * model's status messages, moves them onto the UI dispatcher and updates disc state, exit
 * permission and taskbar progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Windows.Threading;
using System.Diagnostics;
using System.Threading;

using Microsoft.Win32;

using Cyrofen.FensaVik.Create.Authoring;             //for create disc
using Cyrofen.FensaVik.Create.AuthoringCore;
using Cyrofen.FensaVik.DeviceIOWrapper;                                       
using UnifiedDeviceIOLib;                     //for ramdisc

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Core.Win7Helper;
using Cyrofen.FensaVik.PluginCommon;



namespace Cyrofen.FensaVik.MediaImporter
{
   /// <summary>
   /// Most of the D2D behaviour is gated by _EnableD2D, which ReLayoutView reads right after
   /// calling the overridable CheckIsEnableD2D.
   /// </summary>
   public class FileD2DPlugin : FileBaseDevicePlugin, IDirect2DiscPlugin
   {
      #region -- Member Variables ----

      /// <summary>
      /// False by default. While false, UnReLayoutView and both the install and uninstall overrides
      /// return right after their base calls, and ReLayoutView does so after CheckIsEnableD2D.
      /// InstallPluginMiscSetting clears it again when no data model can be obtained.
      /// </summary>
      protected bool _EnableD2D = false;
      //for d2d import
      protected bool _NeedToBurn = false;
      /// <summary>
      /// Created in InstallPluginMiscSetting and set to null in UnInstallPluginMiscSetting; the
      /// properties below test it for null, so they read as null or false while it is absent.
      /// </summary>
      protected Direct2DiscHelper _D2DHelper;
      /// <summary>
      /// Created on the first burn and reused by later burns; UnReLayoutView removes it from the
      /// view and drops it.
      /// </summary>
      protected CreateVideoDiscPanel _CreateVideoDiscPanel;
      /// <summary>
      /// Taken from the main window when this plugin object is constructed, and used only to clear
      /// the Windows 7 taskbar progress state.
      /// </summary>
      IntPtr _MainWindowPtr = new WindowInteropHelper(Application.Current.MainWindow).Handle;
      #endregion

      #region -- Properties ----
      /// <summary>
      /// Null whenever no helper exists, so a null result means the disc target was never set up or
      /// has been torn down.
      /// </summary>
      protected D2DDataModel D2DDataModel
      {
         get
         {
            if (_D2DHelper != null)
               return _D2DHelper.D2DDataModel;
            return null;
         }
      }

      /// <summary>
      /// Wether a disc is inserted. Used for validation.
      /// </summary>
      protected bool DiscInserted
      {
         // The helper's flag is set and cleared by the INSERT_DISC and REMOVE_DISC callbacks.
         get
         {
            if (_D2DHelper == null)
               return false;
            return _D2DHelper.DiscInserted;
         }
      }


      /// <summary>
      /// Wether a disc is formatted. Used for validation.
      /// </summary>
      protected bool DiscFormated
      {
         // The helper's flag is set only by the DISC_FORMATED callback; nothing in this class
         // clears it.
         get
         {
            if (_D2DHelper == null)
               return false;
            return _D2DHelper.DiscFormated;
         }
      }
      #endregion

      #region -- Event Handlers ----

      #region new event radio button section
      /// <summary>
      /// The event target needs no disc, so the insert-disc prompt is hidden;
      /// ImportLocationTypeChanged re-evaluates the import button first.
      /// </summary>
      private void EventRadio_Checked(object sender, RoutedEventArgs e)
      {
         ImportLocationTypeChanged();
         _MediaItemImportView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Hidden;         
      }

      /// <summary>
      /// After the button state is refreshed, the data model is told the media type changed. If a
      /// disc was already formatted, the burner combo stays locked. The format hook and
      /// CalculateImportTotalSize then run, so capacity and capture duration match the current
      /// selection.
      /// </summary>
      private void DeviceRadio_Checked(object sender, RoutedEventArgs e)
      {
         ImportLocationTypeChanged();
         D2DDataModel.UpdateMediaType(true);
         
         if (DiscFormated)
         {
             _MediaItemImportView.NewEventPanel.OutPutDeviceComboBox.IsEnabled = false;
         }

         ProjectFmt_SelectionChanged();
         CalculateImportTotalSize();
      }

      /// <summary>
      /// The import view is disabled while the helper's settings view is shown.
      /// </summary>
      private void EditMenuButton_Click(object sender, RoutedEventArgs e)
      {
         _MediaItemImportView.IsEnabled = false;
         _appService.Navigate(_D2DHelper.D2DSettingView);
      }
      #endregion
     
      #region mlg section
      /// <summary>
      /// Any change in the grouped selection recomputes the size and duration totals.
      /// </summary>
      private void MediaListBox_GroupLBSelectionChanged(object sender, SelectionChangedEventArgs e)
      {
         CalculateImportTotalSize();
      }

      #endregion
      #region select item control section

      /// <summary>
      /// Sums ItemSize over every selected item, and Duration over ImportAVCHDItem entries only
      /// when the target is the device. Example: AVCHD items of 100 MB/60 s and 200 MB/90 s plus
      /// another 50 MB item give 350 MB and 150 s to the device, or 350 MB and 0 s to an event.
      /// </summary>
      private void CalculateImportTotalSize()
      {
         long totalImportSize = 0;
         uint totalDuration = 0;
         //GetTotalSizeForMultiSelect
         foreach (ImportItem item in _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems)
         {
            totalImportSize += item.ItemSize;
            if (this.IsToDevice && item is ImportAVCHDItem)
            {
               totalDuration += (item as ImportAVCHDItem).Duration;
            }
         }

         // The total size is stored before the import starts because D2DSetTempImportFolder uses
         // it to choose a working folder.
         ImportDeviceDataModel.ImportTotalSize = totalImportSize;
         Debugger.Log(0, "", "[sam debug]total duration: " + totalDuration.ToString());

         // With the event target selected the duration stays 0, so the model's capture duration is
         // reset rather than left at an earlier value.
         if (D2DDataModel != null)
         {
            D2DDataModel.changeCaptureDuration(totalDuration);  
         }
      }
      #endregion
      #region Burn Movie to Disc

      /// <summary>
      /// Acts only while the data model reports CONVERTING; a click in any other state does
      /// nothing.
      /// </summary>
      private void ExitButton_Click_For_CreateDisc(object sender, RoutedEventArgs e)
      {
         MessageBoxResult msgResult;

         if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.CONVERTING)
         {
            msgResult = _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_CONVERT_ABORT"), System.Windows.MessageBoxButton.YesNo);
            if (msgResult == MessageBoxResult.Yes)
            {
               // ConvertAbort is set first so that the CONVERT_COMPLETE callback skips the result
               // message, the eject and its own Abort call.
               _D2DHelper.ConvertAbort = true;
               // Exit is re-allowed before Abort below, so Abort skips its busy message and goes
               // straight to cleanup.
               Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new TDelegate0(delegate { _appService.HeaderController.AllowsExitApp = true; }));
               D2DDataModel.AbortConverting();
               Thread.Sleep(500);
               this.Abort();
            }
         }
      }

      /// <summary>
      /// Handles the single-list completion. An empty list, or a missing data model, clears
      /// _NeedToBurn and returns without showing the panel.
      /// </summary>
      void BurnToDisc(object o)
      {
         _NeedToBurn = true;


         List<string> importItemsPath = o as List<string>;

         if (importItemsPath.Count == 0 || D2DDataModel == null)
         {
            importItemsPath = null;
            _NeedToBurn = false;
            return;
         }

         if (_CreateVideoDiscPanel == null)
         {
            _CreateVideoDiscPanel = new CreateVideoDiscPanel();
         }

         // Bindings are set before the panel is shown, so status, remaining time and progress are
         // live from the start of the burn.
         SetD2DCreateVideoBinding();

         _CreateVideoDiscPanel.ExitButton.Click += new RoutedEventHandler(ExitButton_Click_For_CreateDisc);
         // The view is enabled but its LayoutRoot is disabled, so only the overlay panel added to
         // BaseGrid takes input during the burn.
         _MediaItemImportView.IsEnabled = true;
         _MediaItemImportView.LayoutRoot.IsEnabled = false;
         _MediaItemImportView.BaseGrid.Children.Add(_CreateVideoDiscPanel);

         System.Diagnostics.Debug.WriteLine("[MediaImporter][01] start BurnToDiscForDV");
         // The original object, not the local copy, is what gets passed to the data model.
         D2DDataModel.BurnToDiscForDV(o);

         importItemsPath = null;
      }

      /// <summary>
      /// Flattens the lists stored under every key into one list of full paths; relative paths are
      /// resolved against the current directory. Example: "A" with one file and "B" with two give
      /// three paths, in whatever order the Hashtable enumerates its keys.
      /// </summary>
      void BurnToDisc(Hashtable importItemsTable)
      {
          _NeedToBurn = true;
          List<string> importItemsPath = new List<string>();
          foreach (string key in importItemsTable.Keys)
          {
              List<string> itemsPath = importItemsTable[key] as List<string>;
              foreach (var path in itemsPath)
              {
                  importItemsPath.Add(System.IO.Path.GetFullPath(path));
              }      
          }

          // Same guard as the other overload: nothing to burn, or no data model, means no panel
          // and _NeedToBurn is cleared.
          if (importItemsPath.Count == 0 || D2DDataModel == null)
          {
              _NeedToBurn = false;
              return;
          }
          if (_CreateVideoDiscPanel == null)
          {
              _CreateVideoDiscPanel = new CreateVideoDiscPanel();
          }
          SetD2DCreateVideoBinding();

          _CreateVideoDiscPanel.ExitButton.Click += new RoutedEventHandler(ExitButton_Click_For_CreateDisc);
          _MediaItemImportView.IsEnabled = true;
          _MediaItemImportView.LayoutRoot.IsEnabled = false;
          _MediaItemImportView.BaseGrid.Children.Add(_CreateVideoDiscPanel);
          System.Diagnostics.Debug.WriteLine("[MediaImporter][01] start BurnToDiscForDV");
          D2DDataModel.BurnToDiscForDV(importItemsPath);
      }

      /// <summary>
      /// Binds the status text and progress bar to the burning info's mainMsg and mainProgress, and
      /// the remaining time to the D2D timer's TimerCountString. A new Binding is built for each
      /// target, and calling this again replaces the earlier bindings on the same properties.
      /// </summary>
      void SetD2DCreateVideoBinding()
      {
         Binding binding;

         binding = new Binding();
         binding.Source = D2DDataModel.coreController.DataModel.burningInfo;
         binding.Path = new PropertyPath("mainMsg");
         _CreateVideoDiscPanel.StatusTB.SetBinding(TextBlock.TextProperty, binding);

         binding = new Binding();
         binding.Source = D2DDataModel.D2DTimer;
         binding.Path = new PropertyPath("TimerCountString");
         _CreateVideoDiscPanel.RemainingTimeTB.SetBinding(TextBlock.TextProperty, binding);

         binding = new Binding();
         binding.Source = D2DDataModel.coreController.DataModel.burningInfo;
         binding.Path = new PropertyPath("mainProgress");
         _CreateVideoDiscPanel.CreateProgress.SetBinding(ProgressBar.ValueProperty, binding);
      }
      #endregion
      #endregion


      #region -- IPlugin method overrides ----

      #region -- Private MicSetting need to be override----

      /// <summary>
      /// DiscInserted decides whether the import button is enabled for the device target, so a disc
      /// change only needs that state refreshed.
      /// </summary>
      private void DiscChanged()
      {
         SetImportButtonStatus();
      }
      /// <summary>
      /// Bindings with an explicit Source read the D2D model or the disc info. The path-only
      /// bindings (isBurnerReady, burners, burners.ActiveIndex) resolve against the DataContext
      /// they inherit, which is set below to the core controller's data model.
      /// </summary>
      private void InstallDataBinding()
      {
         System.Diagnostics.Trace.WriteLine("D2DInstallDataBinding Begin------------------------------------------------------------", "D2DDevice");
         Binding binding;

         binding = new Binding();
         binding.Source = D2DDataModel;
         binding.Path = new PropertyPath("MaxCaptureDuration");
         binding.Converter = new RemainingTimeConverter();//<== use this converter to convert second
         _MediaItemImportView.NewEventPanel.MaxRecordTimeTB.SetBinding(TextBlock.TextProperty, binding);

         //set enable binding
         binding = new Binding("isBurnerReady");
         _MediaItemImportView.NewEventPanel.DeviceRadio.SetBinding(Button.IsEnabledProperty, binding);


         // Disc total space feeds two separate bindings, text here and the capacity bar below,
         // each with its own converter and the core data model as the converter parameter.
         binding = new Binding();
         binding.Source = CoreDataModel.discinfo;
         binding.Path = new PropertyPath("TotalSpace");
         binding.Converter = new DiscSizeConverter(); //<== use this converter to display it as MB or GB
         binding.ConverterParameter = D2DDataModel.coreController.DataModel;
         _MediaItemImportView.NewEventPanel.DiscSizeTB.SetBinding(TextBlock.TextProperty, binding);

         _MediaItemImportView.NewEventPanel.DataContext = D2DDataModel.coreController.DataModel;

         binding = new Binding("burners");
         _MediaItemImportView.NewEventPanel.OutPutDeviceComboBox.SetBinding(ItemsControl.ItemsSourceProperty, binding);

         binding = new Binding("burners.ActiveIndex");
         _MediaItemImportView.NewEventPanel.OutPutDeviceComboBox.SetBinding(Selector.SelectedIndexProperty, binding);

         binding = new Binding();
         binding.Source = CoreDataModel.discinfo;
         binding.Path = new PropertyPath("TotalSpace");
         binding.Converter = new DiscSizeConverter2();
         binding.ConverterParameter = D2DDataModel.coreController.DataModel;
         _MediaItemImportView.NewEventPanel.CapacityPbr.SetBinding(DiscCapacity.DiscSizeProperty, binding);

         //Binding of estimated project size
         binding = new Binding();
         binding.Source = D2DDataModel;
         binding.Path = new PropertyPath("EstimateProjectSize");
         // Project size and disc size are both bound to the capacity bar, so it shows the
         // estimated fill of the disc.
         _MediaItemImportView.NewEventPanel.CapacityPbr.SetBinding(DiscCapacity.CurrentSizeProperty, binding);

         System.Diagnostics.Trace.WriteLine("D2DInstallDataBinding End------------------------------------------------------------", "D2DDevice");

         // Autoplay is turned off only when setup reaches this point. UnInstallPluginMiscSetting
         // turns it back on only when _EnableD2D is still true, so both calls happen in the same
         // cases.
         AutoPlayHelper.Singleton.DisableAutoplay();
      }

      /// <summary>
      /// Returns true when there is no data model, so only a working D2D setup can fail this check;
      /// D2DImportCheck shows the working-space warning on false.
      /// </summary>
      private bool PreCheckingForD2D()
      {
         if (this.D2DDataModel != null)
         {
            // Only for a camcorder import does the time-code checkbox decide whether subtitles are
            // applied automatically; it counts only when it is checked, not when it is null or
            // unchecked.
            if (this is CamcorderImportPlugin)
            {
               bool isApplyAutoSubTitle = false;
               if (_MediaItemImportView.SelectItemPanel.ImportTimeCodeCheckBox.IsChecked == true &&
                   _MediaItemImportView.SelectItemPanel.ImportTimeCodeCheckBox.IsChecked != null)
               {
                  isApplyAutoSubTitle = true;
               }

               this.D2DDataModel.isApplyAutoSubTitle = isApplyAutoSubTitle;
            }

            return this.D2DDataModel.preCheckingForCapture();
         }

         return true;
      }
      #endregion

      /// <summary>
      /// Runs the base setup first, then, when D2D is enabled, builds the helper. Exceptions from
      /// the helper are shown to the user and not rethrown, so the null check below decides what
      /// happens next.
      /// </summary>
      protected override void InstallPluginMiscSetting()
      {
         base.InstallPluginMiscSetting();

         if (!_EnableD2D)
            return;

         System.Diagnostics.Trace.WriteLine("D2DInsatallPluginMisc Begin------------------------------------------------------------", "D2DDevice");
         try
         {
            System.Diagnostics.Trace.WriteLine("new D2DHelper", "D2DDevice");
            _D2DHelper = new Direct2DiscHelper(this);
            _D2DHelper.InstallD2DMiscSetting(21);
         }
         catch (Exception ex) 
         { 
            ImportHelper.ShowExceptionMessage(ex,"Install D2DHelper MiscSetting Error","[MediaImporter][FileD2DPlugin][InstallPluginMiscSetting]"); 
         }
         // If the helper or its data model could not be set up, the error was shown and the
         // plugin goes on without a disc target.
         if (D2DDataModel == null)
         {
            _EnableD2D = false;
            // Removes only the ToDevice flag that ReLayoutView added to the panel's mode, leaving
            // the other mode bits as they were.
            _MediaItemImportView.NewEventPanel.Mode &= ~NewEventPanelMode.ToDevice;
            return;
         }

         // Handlers are wired only after a data model exists, because DeviceRadio_Checked and the
         // callbacks dereference it.
         _MediaItemImportView.NewEventPanel.EventRadio.Checked += new RoutedEventHandler(EventRadio_Checked);
         _MediaItemImportView.NewEventPanel.DeviceRadio.Checked += new RoutedEventHandler(DeviceRadio_Checked);
         _MediaItemImportView.NewEventPanel.EditMenuButton.Click += new RoutedEventHandler(EditMenuButton_Click);
         _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged += new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);
         InstallDataBinding();

         //set active device
         if (this.ImportDeviceDataModel.CurrentMediaDevice != null)
            D2DDataModel.SetActiveDeviceForAVCHD(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);


         System.Diagnostics.Trace.WriteLine("D2DInsatallPluginMisc End------------------------------------------------------------", "D2DDevice");
      }

      /// <summary>
      /// Mirrors InstallPluginMiscSetting. Each -= works with a fresh delegate because delegates
      /// compare equal when their target and method match.
      /// </summary>
      protected override void UnInstallPluginMiscSetting()
      {
         base.UnInstallPluginMiscSetting();

         if (!_EnableD2D)
            return;

         System.Diagnostics.Trace.WriteLine("D2DUnInstallPluginMiscSetting Begin------------------------------------------------------------", "D2DDevice");
         try
         {           
            _D2DHelper.UnInstallD2DMiscSetting();
            _D2DHelper = null;
         }
         catch (Exception ex) 
         { 
            ImportHelper.ShowExceptionMessage(ex,"UnInstall D2DHelper MiscSetting Error","[MediaImporter][FileD2DPlugin][UnInstallPluginMiscSetting]"); 
         }

         _MediaItemImportView.NewEventPanel.EventRadio.Checked -= new RoutedEventHandler(EventRadio_Checked);
         _MediaItemImportView.NewEventPanel.DeviceRadio.Checked -= new RoutedEventHandler(DeviceRadio_Checked);
         _MediaItemImportView.NewEventPanel.EditMenuButton.Click -= new RoutedEventHandler(EditMenuButton_Click);
         _MediaItemImportView.SelectItemPanel.MediaListBox.GroupLBSelectionChanged -= new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);

         AutoPlayHelper.Singleton.EnableAutoplay();

         System.Diagnostics.Trace.WriteLine("D2DUnInstallPluginMiscSetting End------------------------------------------------------------", "D2DDevice");
      }

      /// <summary>
      /// For the device target, Import runs ImportToDeviceSetting before importing; the event
      /// target keeps the base behaviour.
      /// </summary>
      protected override void ImportButton_Click(object sender, RoutedEventArgs e)
      {
         if (this.IsToDevice)
         {
             Import(ImportToDeviceSetting);
         }
         else
         {
             base.ImportButton_Click(sender, e);
         }
      }

      /// <summary>
      /// Returning false stops the import, which happens when any of the D2D checks fails;
      /// otherwise the import folder is redirected first.
      /// </summary>
      private bool ImportToDeviceSetting(FolderType folderType)
      {
          if (!D2DImportCheck())
          {
              return false;
          }
          D2DSetTempImportFolder();
          return true;
      }

      /// <summary>
      /// Only the first folder entry is replaced, and the working folder is chosen from
      /// ImportTotalSize, so the totals must be current when the import starts.
      /// </summary>
      private void D2DSetTempImportFolder() 
      {
          if (this.IsToDevice)
          {
              this.ImportDeviceDataModel.MultiImport_ImportFolderList[0] = WorkingFolderHelper.GetWorkingFolder(ImportDeviceDataModel.ImportTotalSize,false);
          }
      }

      /// <summary>
      /// Burns only when the device target is set and the importing plugin was not interrupted; an
      /// interrupted device import neither burns nor merges.
      /// </summary>
      protected override void ImportCompleted_Action(object o)
      {
         if (IsToDevice && !_ImportingPlugin.IsInterrupt)
         {
            BurnToDisc(o);
         }
         else if(IsToEvent)
         {
            MergeToMLE(o);
         }
      }

      /// <summary>
      /// For multi-import, the importing plugin's memory is cleared and the plugin is closed before
      /// the burn starts with the path table.
      /// </summary>
      protected override void ImportCompleted_MultiImport(object o)
      {
          Hashtable importItemsHashTable = o as Hashtable;

          if (IsToDevice && !_ImportingPlugin.IsInterrupt)
          {
              _ImportingPlugin.PluginClearMemory();
              _ImportingPlugin.Close();
              BurnToDisc(importItemsHashTable);
          }
          else if (IsToEvent)
          {
              MergeToMLE(importItemsHashTable);
          }
      }

      /// <summary>
      /// While a burn is pending, the maximized import view, which holds the progress overlay, is
      /// shown again instead of running the base completion.
      /// </summary>
      protected override void ImportComplete()
      {
         //During "importing to device", plugin need to create progress bar for disc; 
         if (this.IsToDevice && _NeedToBurn && _appService != null)
         {
            _appService.Navigate(_MediaItemImportView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Maximized);
         }
         else
            base.ImportComplete();
      }

      /// <summary>
      /// CheckIsEnableD2D runs after the base layout and decides whether the wider panel and the
      /// ToDevice option are applied.
      /// </summary>
      protected override void ReLayoutView()
      {
         base.ReLayoutView();

         CheckIsEnableD2D();

         if (!_EnableD2D)
            return;

         Grid.SetColumnSpan(_MediaItemImportView.NewEventPanel, 2);
         _MediaItemImportView.NewEventPanel.D2DCapacityStackPanel.VerticalAlignment = VerticalAlignment.Bottom;
         _MediaItemImportView.NewEventPanel.Mode |= NewEventPanelMode.ToDevice;
         _MediaItemImportView.NewEventPanel.Margin = new Thickness(0);
      }

      /// <summary>
      /// Unhooks the exit handler and removes the overlay; dropping the panel means the next burn
      /// builds a fresh one.
      /// </summary>
      protected override void UnReLayoutView()
      {
         base.UnReLayoutView();
         if (!_EnableD2D)
            return;

         if (_CreateVideoDiscPanel != null)
         {
            _CreateVideoDiscPanel.ExitButton.Click -= new RoutedEventHandler(ExitButton_Click_For_CreateDisc);
            _MediaItemImportView.BaseGrid.Children.Remove(_CreateVideoDiscPanel);
         }
         _CreateVideoDiscPanel = null;
      }


      /// <summary>
      /// Order matters: the battery warning applies to every target, then the device target needs
      /// the working-space precheck and then the disc-space check. The burner is locked only after
      /// all of them pass.
      /// </summary>
      protected override bool D2DImportCheck()
      {
         if (!Cyrofen.FensaVik.Create.AuthoringCore.Helper.ShowWarningMessageForBatteryMode(_appService))
         {
            return false;
         }

         if (IsToDevice)
         {
            if (!PreCheckingForD2D())
            {               
               _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_WORKINGSPCE"));
               
               return false;
            }

            // Disc space must be strictly larger than the estimate: a total of 4700 against an
            // estimate of 4700 is refused.
            if (CoreDataModel.discinfo.TotalSpace <= D2DDataModel.EstimateProjectSize)
            {
               _appService.MessageBox.Show(Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("DISC_SPACE_NOT_ENOUGH"));
               return false;
            }

            //lock burner before import
            D2DDataModel.LockBurner(true);
         }

         return true;
      }



      /// <summary>
      /// Example: three items selected with no disc inserted keeps the button disabled for the
      /// device target but enables it for the event target.
      /// </summary>
      protected override void SetImportButtonStatus()
      {
          int itemCount = _MediaItemImportView.SelectItemPanel.MediaListBox.GLBSelectedItems.Count;
          if (IsToDevice)
          {
             _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = itemCount > 0 && DiscInserted;
          }
          else
          {
             _MediaItemImportView.ImportControlPanel.ImportButton.IsEnabled = itemCount > 0;
          }
      }


      #region aborted process
      /// <summary>
      /// While the app is busy, the user is told so, and an OK result cancels the abort; any other
      /// result carries on to cleanup.
      /// </summary>
      public override void Abort()
      {
         //if AllowsExitApp = false, means this is busy... 
         if (!_appService.HeaderController.AllowsExitApp)
         {
            if(ShowMessageBoxWithCheck(ResourceLoader.LoadString("IMPORTER_ACTION_CURRENT_BUSY"), System.Windows.MessageBoxButton.OK)==System.Windows.MessageBoxResult.OK)
               return;
         }

         // Cleanup, core abort and notification run in that order.
         OnCleanup();
         OnAbortCore();
         OnNotifyAborted();
      }
      #endregion

      /// <summary>
      /// Does nothing here, so _EnableD2D keeps its current value unless an override sets it.
      /// </summary>
      protected virtual void CheckIsEnableD2D()
      {
      }

      /// <summary>
      /// Overridable hook run by both radio handlers; the default only refreshes the import button.
      /// </summary>
      protected virtual void ImportLocationTypeChanged()
      {
         SetImportButtonStatus();
      }
      #endregion

      #region -- ISapphirePlugin Members ----

      public IAppService ApplicationService
      {
         get { return _appService; }
      }

      public object PluginView
      {
         get { return _MediaItemImportView; }
      }

      #region leave d2d menu setting page
      /// <summary>
      /// Empty: leaving the settings page has no effect in this class.
      /// </summary>
      public void LeaveD2DMenuSettingPage()
      {

      }
      #endregion
      #endregion


      /// <summary>
      /// Invoke is synchronous, so the data model's calling thread waits until the message is
      /// handled on the UI thread, including any message box shown. Every message is ignored unless
      /// the device target is selected.
      /// </summary>
      public void D2dDataModel_Callback(D2DDataModel.DTDMessage msg, object sender)
      {
          Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new TDelegate0(delegate
          {
              if (!IsToDevice) //if the import function is not set to devcie, then return;
                  return;

              switch (msg)
              {
                  case D2DDataModel.DTDMessage.CONVERT_COMPLETE:
                      {                          
                          _appService.HeaderController.AllowsExitApp = true;

                          // After a normal finish, sender carries the burn result as a bool. The
                          // result is shown, the disc ejected with any eject error swallowed, and
                          // Abort called, which now proceeds because exit was re-allowed above.
                          // After a user abort, only the taskbar progress is cleared.
                          if (!_D2DHelper.ConvertAbort)
                          {
                              bool burnResult = (bool)sender;
                              string burnResultString;
                              if (burnResult)
                              {
                                  burnResultString = Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("BURN_DISC_COMPLETE");
                              }
                              else
                              {
                                  burnResultString =  Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("BURN_FAIL");
                              }
                              _appService.MessageBox.Show(burnResultString);

                              try
                              {
                                  CoreDataModel.burners.EjectActiveBurner();
                              }
                              catch (Exception ex)
                              {
                                  string error = ex.Message;
                              }

                              if (Windows7Taskbar.IsRuningOnWin7)
                              {
                                  Windows7Taskbar.SetProgressState(_MainWindowPtr, Windows7Taskbar.ThumbnailProgressState.NoProgress);
                              }
                              Abort();
                          }
                          else
                          {
                              if (Windows7Taskbar.IsRuningOnWin7)
                              {
                                  Windows7Taskbar.SetProgressState(_MainWindowPtr, Windows7Taskbar.ThumbnailProgressState.NoProgress);
                              }
                          }      
                      }
                      break;
                  case D2DDataModel.DTDMessage.START_BURNING:
                      {
                          // Once burning starts, exit is blocked and the panel's exit button is
                          // disabled, so the burn can no longer be cancelled from it.
                          _appService.HeaderController.AllowsExitApp = false;//control the header, to user can not exit immediately
                          _CreateVideoDiscPanel.ExitButton.IsEnabled = false;

                      }
                      break;
                  case D2DDataModel.DTDMessage.INSERT_DISC:
                      {
                          // Marks the disc present, recomputes the profile duration for a
                          // 1920x1080 16:9 capture, then refreshes totals and the import button.
                          _MediaItemImportView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Hidden;
                          _D2DHelper.DiscInserted = true;              

                          //reCalculateProfileDuration2
                          CaptureResolution cr;
                          cr.Width = 1920;
                          cr.Height = 1080;
                          D2DDataModel.reCalculateProfileDuration2(15000,15000,15000,CaptureRatio.CAP_RATIO_16To9,cr,default(_ECapDevTimeBase));

                          CalculateImportTotalSize();

                          DiscChanged();
                      }
                      break;
                  case D2DDataModel.DTDMessage.REMOVE_DISC:
                      {
                          // Shows the insert-disc prompt again; DiscChanged then disables the
                          // device import.
                          _MediaItemImportView.NewEventPanel.InsertDiscTB.Visibility = Visibility.Visible;
                          _D2DHelper.DiscInserted = false;

                          DiscChanged();
                      }
                      break;
                  case D2DDataModel.DTDMessage.NODISC:
                      {
                          // Both this and the next case tell the user and eject the disc; neither
                          // changes the inserted flag.
                          _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_DISCUSED"));
                          CoreDataModel.burners.EjectActiveBurner();
                      }
                      break;
                  case D2DDataModel.DTDMessage.DISCUSED:
                      {
                          //unsupportdisc
                          _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_UNSUPPORTDISC"));
                          CoreDataModel.burners.EjectActiveBurner();
                      }
                      break;
                  case D2DDataModel.DTDMessage.NEED_PROMPT:
                      {
                          MessageBoxResult result = _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_ERASE"), MessageBoxButton.YesNo);
                          if (result == MessageBoxResult.No)
                          {
                              // Answering No ejects the disc. Answering Yes only sets
                              // EraseConfirmed, and the model carries on with the erase; a box
                              // closed without an answer does neither.
                              CoreDataModel.burners.EjectActiveBurner();
                          }
                          else if (result == MessageBoxResult.Yes)
                          {
                              D2DDataModel.EraseConfirmed = true;
                          }
                      }
                      break;
                  case D2DDataModel.DTDMessage.FORMAT_FAILED:
                      {
                          //format failed
                          _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_FORMAT_FAILED"));
                          CoreDataModel.burners.EjectActiveBurner();
                      }
                      break;
                  // The burner combo and device radio are locked, and the formatted flag makes
                  // DeviceRadio_Checked keep the combo locked later.
                  case D2DDataModel.DTDMessage.DISC_FORMATED:
                      {
                          _MediaItemImportView.NewEventPanel.OutPutDeviceComboBox.IsEnabled = false;
                          _MediaItemImportView.NewEventPanel.DeviceRadio.IsEnabled = false; //could not allow format second disc at new event mode

                          _D2DHelper.DiscFormated = true;
                      }
                      break;
                  case D2DDataModel.DTDMessage.NOT_DTD_SUPPORT_OUTPUT_FMT:
                      {
                          // Only informs the user; no state is changed.
                          _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_ERROR_UNSUPPORTFORMAT"));
                      }
                      break;
                  case D2DDataModel.DTDMessage.START:
                      {
                          // Unlike START_BURNING, the exit button stays enabled here so conversion
                          // can still be cancelled through ExitButton_Click_For_CreateDisc.
                          _appService.HeaderController.AllowsExitApp = false;//control the header, to user can not exit immediately
                          _CreateVideoDiscPanel.ExitButton.IsEnabled = true;
                      }
                      break;
              }
          }));
          return;
      }

      #region D2DSetProjectFmt
      /// <summary>
      /// Empty here; DeviceRadio_Checked calls it each time the device target is chosen.
      /// </summary>
      public void ProjectFmt_SelectionChanged()
      {
      }
      #endregion
   }
}
