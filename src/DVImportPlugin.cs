/*
 * Imports footage from DV and HDV tape camcorders, either into an event or straight to a disc, by
 * building capture panels into the shared capture view and driving the tape deck through the
 * device I/O manager singleton. Manual mode offers transport buttons and runs a background monitor
 * thread that polls the deck's mode and time code. Auto mode runs a quick scan that reports tape
 * items through EnumTapeItemNotify; the user picks items and Import hands them to the device
 * layer. When the import completes, the result goes to BurnToDisc or MergeToMLE. Device callbacks
 * and worker threads post their UI work to the dispatcher, and state such as the operation mode,
 * scan state, current play handle and the _ImportStart flag is shared across these paths.
 * ReLayoutView/UnReLayoutView and InstallPluginMiscSetting/UnInstallPluginMiscSetting are paired
 * setup and teardown steps and must stay symmetric.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.Create.Authoring;
using Cyrofen.FensaVik.Create.AuthoringCore;

using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
  /// <summary>
  /// Capture plugin for tape camcorders, registered under the "Import" category with a fixed
  /// identifier. Most members override hooks of CaptureD2DPlugin and add tape transport, scanning
  /// and full-tape handling on top of the base capture and disc-burning flow.
  /// </summary>
  [PluginInfo("Import", "C4E1144E-62C4-4bb9-BF97-5C818D3804C5")]
  public class DVImportPlugin : CaptureD2DPlugin
  {
    #region EventHandle
    /// <summary>
    /// Progress panel shown while imported clips are burned. BurnToDisc creates it on first use and
    /// reuses it, and RemoveCreateVideoDiscPanel detaches it.
    /// </summary>
    private CreateVideoDiscPanel _CreateVideoDiscPanel = null;
    /// <summary>
    /// Dialog content for the full-tape capture choice. It is created once and then reused, so its
    /// button handlers are attached only once.
    /// </summary>
    private FullTapeSettingPanel _FullTapeSettingPanel = null;
    /// <summary>
    /// Result of the full-tape dialog. The Capture and Cancel buttons write it through
    /// CloseFullTapeSettingPanel, OnFullTapeSettingPanelClosed clears it, and
    /// ShowFullTapeSettingPanel reads it after the modal dialog returns.
    /// </summary>
    private bool _ApplyFullTapeSetting = false;

    /// <summary>
    /// After the base creates the add-to-library panel, the panel is laid over the settings root
    /// across three rows. The layout root and settings panel are disabled and hidden so that only
    /// the overlay takes input, while the outer view stays enabled so the overlay itself still
    /// works.
    /// </summary>
    protected override void CreateAddImportItemToMLEPanel()
    {
      base.CreateAddImportItemToMLEPanel();

      _AddImportItemToMLEPanel.OKButton.Click += new RoutedEventHandler(OKButton_Click);
      _AddImportItemToMLEPanel.Margin = new Thickness(-30, 0, -30, 0);

      _CaptureBaseView.IsEnabled = true;
      _CaptureBaseView.LayoutRoot.IsEnabled = _CaptureBaseView.SettingsPanel.IsEnabled = false;
      _CaptureBaseView.SettingsPanel.Visibility = Visibility.Hidden;

      Grid.SetRowSpan(_AddImportItemToMLEPanel, 3);
      _CaptureBaseView.SettingsPanelRoot.Children.Add(_AddImportItemToMLEPanel);
    }

    /// <summary>
    /// Unhooks OK before removing the panel so the handler does not keep the panel alive. The field
    /// is nulled in every case, so a second call finds nothing to remove.
    /// </summary>
    private void RemoveAddImportItemToMLEPanel()
    {
      if (_AddImportItemToMLEPanel != null)
      {
        _AddImportItemToMLEPanel.OKButton.Click -= OKButton_Click;
        _CaptureBaseView.SettingsPanelRoot.Children.Remove(_AddImportItemToMLEPanel);
      }
      _AddImportItemToMLEPanel = null;
    }

    private void OEMUnRelayoutView()
    {
      RemoveAddImportItemToMLEPanel();
    }

    /// <summary>
    /// Predicate that Import uses when the target is the disc; the folder type is not read. The
    /// disc and space checks run first, then the AC-power check, and only then is the temporary
    /// import folder set, so a failed check leaves the folder untouched and makes Import mark the
    /// pre-work as failed.
    /// </summary>
    private bool ImportToDeviceSetting(FolderType folderType)
    {
      if (!D2DImportCheck())
      {
        return false;
      }

      if (!CheckPowerStatusIsACLine())
      {
        return false;
      }

      D2DSetTempImportFolder();
      return true;
    }

    /// <summary>
    /// Binds the burn panel's status text, remaining-time text and progress bar by property name to
    /// the burning info and the D2D timer. A misspelled path does not throw; WPF leaves the target
    /// at its default value.
    /// </summary>
    private void SetD2DCreateVideoBinding()
    {
      Binding binding;

      //Status
      binding = new Binding();
      binding.Source = D2DDataModel.coreController.DataModel.burningInfo;
      binding.Path = new PropertyPath("mainMsg");
      _CreateVideoDiscPanel.StatusTB.SetBinding(TextBlock.TextProperty, binding);

      //Remaining time
      binding = new Binding();
      binding.Source = D2DDataModel.D2DTimer;
      binding.Path = new PropertyPath("TimerCountString");
      _CreateVideoDiscPanel.RemainingTimeTB.SetBinding(TextBlock.TextProperty, binding);

      //progress
      binding = new Binding();
      binding.Source = D2DDataModel.coreController.DataModel.burningInfo;
      binding.Path = new PropertyPath("mainProgress");
      _CreateVideoDiscPanel.CreateProgress.SetBinding(RangeBase.ValueProperty, binding);
    }

    /// <summary>
    /// Acts only while the disc job is converting; in any other status the click does nothing here.
    /// Answering No leaves the conversion running.
    /// </summary>
    private void ExitButton_Click_For_CreateDisc(object sender, RoutedEventArgs e)
    {
      if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Converting)
      {
        MessageBoxResult msgResult = _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_CONVERT_ABORT"), MessageBoxButton.YesNo);
        if (msgResult == MessageBoxResult.Yes)
        {
          _D2DHelper.ConvertAbort = true;
          // Invoke is synchronous, so app exit is allowed again before the conversion is aborted.
          Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new TDelegate0(() =>
                       {
                         _appService.HeaderController.AllowsExitApp = true;
                       }));
          D2DDataModel.AbortConverting();
          // Leaves half a second between aborting the conversion and the plugin-level Abort that
          // follows.
          Thread.Sleep(500);
          Abort();
        }
        else if (msgResult == MessageBoxResult.No)
        {
          return;
        }
      }
    }
    #endregion

    /// <summary>
    /// Shared by the hour, minute and second selectors. It ignores the value passed in and rereads
    /// all three, so the record time always reflects the full selection. The null guard covers
    /// events raised while panels are being built or torn down.
    /// </summary>
    private void Select_ValueChanged(int Value)
    {
      if (_DVCaptureOptionPanel == null || _CaptureBaseView == null)
        return;

      RecordTimeChanged(_DVCaptureOptionPanel.HourSelect.Value, _DVCaptureOptionPanel.MinSelect.Value, _DVCaptureOptionPanel.SecSelect.Value);
    }

    /// <summary>
    /// Handles both Checked and Unchecked, and ExtraWorkWhenSwitchToDevice calls it with null
    /// arguments. Full tape asks for the maximum duration; otherwise the selectors are turned into
    /// seconds, e.g. 1 h 2 min 5 s gives 3600 + 120 + 5 = 3725. Auto mode skips this because
    /// durations come from the selected scanned items instead.
    /// </summary>
    private void FullTapeRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      if (_DVOperationMode == DVOperationMode.Auto)
        return;

      if (_DVCaptureOptionPanel.FullTapeRadioButton.IsChecked == true)
      {
        D2DDataModel.changeCaptureDuration(D2DDataModel.MaxCaptureDuration);
      }
      else
      {
        D2DDataModel.changeCaptureDuration(_DVCaptureOptionPanel.HourSelect.Value * 3600 + _DVCaptureOptionPanel.MinSelect.Value * 60 + _DVCaptureOptionPanel.SecSelect.Value);
      }
    }
    
    /// <summary>
    /// Only ever sets the flag to true, so the caller must start it at false. A missing data model
    /// leaves the flag unchanged.
    /// </summary>
    private void D2DStatusNotCompleteNotNone(ref bool bNotCompleteNotNone)
    {
      if(D2DDataModel!=null)
      {
        if(D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.Completed 
          && D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.None)
        {
          bNotCompleteNotNone = true;
        }
      }
    }

    #region For FullTape Setting

    /// <summary>
    /// Chooses the product name shown in the dialog by comparing the app service name without
    /// regard to case. Unknown names keep the video product name. Each call re-selects standard
    /// play, so the dialog opens with that default even when the panel is reused.
    /// </summary>
    private void AddFullTapeSettingPanel()
    {
      if (_FullTapeSettingPanel == null)
      {
        string pluginName = CommonResourceLoader.LoadString("GLOBAL_VIDEO_PRODUCT_NAME");
        if (string.Compare(AppService.AppServiceName, "PSP", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          pluginName = CommonResourceLoader.LoadString("GLOBAL_IMAGE_PRODUCT_NAME");
        }
        else if (string.Compare(AppService.AppServiceName, "BurningApp", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          pluginName = CommonResourceLoader.LoadString("GLOBAL_BURNING_PRODUCT_NAME");
        }
        else if (string.Compare(AppService.AppServiceName, "CDLabelApp", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          pluginName = CommonResourceLoader.LoadString("GLOBAL_CDLABEL_PRODUCT_NAME");
        }
        else if (string.Compare(AppService.AppServiceName, "MediaDownloader", StringComparison.CurrentCultureIgnoreCase) == 0)
        {
          pluginName = CommonResourceLoader.LoadString("GLOBAL_MEDIADOWNLOADER_PRODUCT_NAME");
        }

        _FullTapeSettingPanel = new FullTapeSettingPanel(pluginName);

        _FullTapeSettingPanel.CaptureBt.Click += new RoutedEventHandler(FullTapeSettingPanel_CaptureBt_Click);
        _FullTapeSettingPanel.CancelBt.Click += new RoutedEventHandler(FullTapeSettingPanel_CancelBt_Click);
      }

      _FullTapeSettingPanel.StandardPlayBt.IsChecked = true;
    }

    /// <summary>
    /// Cancel records false, so the capture that asked for the dialog does not start.
    /// </summary>
    void FullTapeSettingPanel_CancelBt_Click(object sender, RoutedEventArgs e)
    {
      CloseFullTapeSettingPanel(false);
    }

    /// <summary>
    /// Capture records true and applies the chosen play mode before the waiting ShowDialog call
    /// returns.
    /// </summary>
    void FullTapeSettingPanel_CaptureBt_Click(object sender, RoutedEventArgs e)
    {
      CloseFullTapeSettingPanel(true);
    }

    /// <summary>
    /// Records the choice before closing the mask dialog, because ShowFullTapeSettingPanel reads it
    /// after ShowDialog returns. Standard play keeps quality index 0. The other option uses index 1
    /// and sets the capture duration to 90 minutes.
    /// </summary>
    private void CloseFullTapeSettingPanel(bool bCapture)
    {
      _ApplyFullTapeSetting = bCapture;
      _appService.MaskDialog.Close(true, 1);

      if (bCapture)
      {
        if (_FullTapeSettingPanel.StandardPlayBt.IsChecked == true)
        {
          _DVSettingPanel.QuailtyComboBox.SelectedIndex = 0;
        }
        else
        {
          _DVSettingPanel.QuailtyComboBox.SelectedIndex = 1;
          // The duration is in seconds: long play gives 90 minutes.
          D2DDataModel.changeCaptureDuration(90 * 60);
        }
      }
    }
    #endregion

    #region Override Function

    /// <summary>
    /// The checks apply only when the target is the device (disc). Event imports pass straight
    /// through.
    /// </summary>
    protected override bool D2DImportCheck()
    {
      if (_CaptureBaseView.NewEventPanel.DeviceRadio.IsChecked == true)
      {
        if (!PreCheckingForD2D())
        {
          // The precheck has already shown the working-space warning.
          return false;
        }

        var discInfo = CoreDataModel.discinfo;
        // A disc whose total space equals the estimated project size is also rejected. Only the
        // total space is compared, not the free space.
        if (discInfo.TotalSpace <= D2DDataModel.EstimateProjectSize)
        {
          _appService.MessageBox.Show(Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("DISC_SPACE_NOT_ENOUGH"));
          return false;
        }

        // The burner is locked only after both checks pass, so a rejected import never leaves it
        // locked.
        D2DDataModel.LockBurner(true);
      }

      return true;
    }

    /// <summary>
    /// Sends the time-code subtitle choice to the device and to the data model before the
    /// working-space precheck, so the device keeps this setting even when the precheck fails. With
    /// no D2D data model it returns true without touching the device.
    /// </summary>
    protected override bool PreCheckingForD2D()
    {
      if (D2DDataModel != null)
      {
        // A null IsChecked counts as false, so the device receives 0.
        bool bIsApplyAutoSubTitle = _DVCaptureOptionPanel.ImportTimeCodeCheckBox.IsChecked.GetValueOrDefault() && _DVCaptureOptionPanel.ImportTimeCodeCheckBox.IsChecked.HasValue;
        GGDeviceIOManager.GetInstance().IncludeTapeDeviceTimeCode(ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, bIsApplyAutoSubTitle ? 1 : 0);

        D2DDataModel.isApplyAutoSubTitle = bIsApplyAutoSubTitle;

        if (D2DDataModel.preCheckingForCapture() == false)
        {
          _appService.MessageBox.Show(ResourceLoader.LoadString("IMPORTER_WARNING_WORKINGSPCE"));
          return false;
        }
        return true;
      }
      return true;
    }

    protected override void optionPanelUIChange()
    {
      base.optionPanelUIChange();

      if (_AutoModePanel != null && _DVCaptureOptionPanel != null)
      {
        // Starts as unauthorized, so the checkbox stays hidden unless the PASM lookup reports the
        // feature as authorized.
        ePASM_FEATURE_STATUS status = ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_UNAUTHORIZED;
        PASMHelper.FindFeatureStatus(_appService.PASMService, "IC-D2D-AUTO_SUBTITLE", ref status);

        // The checkboxes in both panels are shown and enabled together, and only for disc targets.
        bool bShowAutoSubtitle = IsToDevice && (status == ePASM_FEATURE_STATUS.ePASM_FEATURE_STATUS_AUTHORIZED);
        _AutoModePanel.ImportTimeCodeCheckBox.Visibility = _DVCaptureOptionPanel.ImportTimeCodeCheckBox.Visibility = bShowAutoSubtitle ? Visibility.Visible : Visibility.Hidden;
        _AutoModePanel.ImportTimeCodeCheckBox.IsEnabled = _DVCaptureOptionPanel.ImportTimeCodeCheckBox.IsEnabled = bShowAutoSubtitle;
      }

      // For disc targets, manual mode is forced when the disc is already formatted or the project
      // cannot take the auto flow, and the mode switch is locked. For event targets the switch and
      // quality are re-enabled.
      if (IsToDevice)
      {
        if (this.ImportDeviceDataModel.CurrentMediaDevice != null &&
            ImportDeviceDataModel.CurrentMediaDevice.DeviceType == _EDeviceType.DEVICE_TYPE_DVHDV)
        {
          // HDV devices force manual mode only when the disc is formatted or on-the-fly burning is
          // active, and their quality is fixed to the first entry in every case.
          if (DiscFormated || D2DDataModel.isOnTheFly())
          {
            ChangeDVOperationMode(DVOperationMode.Manual);
            _CaptureBaseView.A_MModeChangePanel.IsEnabled = false;
          }

          _DVSettingPanel.QuailtyComboBox.SelectedIndex = 0;
          _DVSettingPanel.QuailtyComboBox.IsEnabled = false;
        }
        else
        {

          string sDVFormatName = Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("FRIENDLY_NAME_DVDVR");
          // Non-HDV devices are forced to manual when the disc is formatted or the active project
          // format matches the localized DVD-VR friendly name.
          if (DiscFormated || D2DDataModel.coreController.DataModel.projectFormats.ActiveItem.Format == sDVFormatName)
          {
            ChangeDVOperationMode(DVOperationMode.Manual);
            _CaptureBaseView.A_MModeChangePanel.IsEnabled = false;
          }

        }
      }
      else
      {
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = true;
        _DVSettingPanel.QuailtyComboBox.IsEnabled = true;
        // Event imports show the VCD format list with a 16:9 ratio when the capture format is HDV
        // and 4:3 otherwise.
        ShowVideoFormat(true, BurnFormat.VCD, (GetDVDataModel().CaptureVideoFormat == (_ECaptureFormat.CAPTUREFORMAT_HDV)) ? CaptureRatio.CAP_RATIO_16_9 : CaptureRatio.CAP_RATIO_4_3);
      }
    }

    /// <summary>
    /// Repeats the formatted or DVD-VR test from optionPanelUIChange after the menu page closes,
    /// and releases the mode switch when neither holds. The time-code option is disabled for
    /// on-the-fly burning.
    /// </summary>
    protected override void LeaveMenuSettingPage()
    {
      base.LeaveMenuSettingPage();

      string sDVFormatName = Cyrofen.FensaVik.Create.AuthoringCore.ResourceLoader.LoadString("FRIENDLY_NAME_DVDVR");
      if (DiscFormated || D2DDataModel.coreController.DataModel.projectFormats.ActiveItem.Format == sDVFormatName)
      {
        ChangeDVOperationMode(DVOperationMode.Manual);
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = false;
      }
      else
      {
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = true;
      }

      _DVCaptureOptionPanel.ImportTimeCodeCheckBox.IsEnabled = !D2DDataModel.isOnTheFly();
    }

    /// <summary>
    /// For disc targets, an empty or too-long record time is replaced by the maximum capture
    /// duration split into hours, minutes and seconds. For example, a maximum of 7265 s gives hours
    /// 7265/3600 = 2 (remainder 65), minutes 65/60 = 1 and seconds 5. Event targets keep the
    /// selectors as they are, including zero. The end-time fields are written in both cases.
    /// </summary>
    protected override void SetCaptureEndTime()
    {
      if (IsToDevice)
      {
        long maxDuration = D2DDataModel.MaxCaptureDuration;
        long currentDuration = _DVCaptureOptionPanel.HourSelect.Value * 3600 + _DVCaptureOptionPanel.MinSelect.Value * 60 + _DVCaptureOptionPanel.SecSelect.Value;
        if (currentDuration == 0 || currentDuration > maxDuration)
        {
          int hours = (int)(maxDuration / 3600);
          maxDuration -= hours * 3600;
          int minutes = (int)(maxDuration / 60);
          maxDuration -= minutes * 60;
          _DVCaptureOptionPanel.HourSelect.SetValue(hours);
          _DVCaptureOptionPanel.MinSelect.SetValue(minutes);
          _DVCaptureOptionPanel.SecSelect.SetValue((int)maxDuration);
        }
      }
      this.CaptureDeviceDataModel.HourEndTime = (uint)_DVCaptureOptionPanel.HourSelect.Value;
      this.CaptureDeviceDataModel.MinEndTime = (uint)_DVCaptureOptionPanel.MinSelect.Value;
      this.CaptureDeviceDataModel.SecEndTime = (uint)_DVCaptureOptionPanel.SecSelect.Value;
    }

    /// <summary>
    /// Capture needs at least one selected scanned item, and disc targets also need an inserted
    /// disc. Without the auto-mode panel the button is left unchanged.
    /// </summary>
    protected override void SetImportButtonStatus()
    {
      if (_AutoModePanel != null)
      {
        int count = _AutoModePanel.MediaListBox.GLBSelectedItems.Count;
        if (IsToDevice)
        {
          _CaptureBaseView.CaptureButton.IsEnabled = (count > 0) && DiscInserted;
        }
        else
        {
          _CaptureBaseView.CaptureButton.IsEnabled = (count > 0);
        }
      }
    }

    protected override void ShowVideoFormat(bool bIsToEvent, BurnFormat burnFormat, CaptureRatio captureRatio)
    {
      _DVSettingPanel.ShowVideoFormat(bIsToEvent, burnFormat, captureRatio);
    }

    /// <summary>
    /// Re-applies the capture duration for the current full-tape choice once the target switches to
    /// the device.
    /// </summary>
    protected override void ExtraWorkWhenSwitchToDevice()
    {
      base.ExtraWorkWhenSwitchToDevice();
      FullTapeRadioButton_Checked(null, null);
    }

    /// <summary>
    /// Uses a synchronous Invoke so that callers on worker threads can update the exit button.
    /// Nothing happens before the burn panel exists.
    /// </summary>
    protected override void ChangeCreateDeiscPanelUIEnabled(bool bEnable)
    {
      if (_CreateVideoDiscPanel != null)
      {
        Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new TDelegate0(() =>
        {
          _CreateVideoDiscPanel.ExitButton.IsEnabled = bEnable;
        }));
      }
    }

    #region Private Method

    /// <summary>
    /// When a disc burn is pending, the user goes back to the capture view with the tray minimized
    /// instead of running the base completion.
    /// </summary>
    protected override void ImportComplete()
    {
      if (IsToDevice && _NeedToBurn && _appService != null)
      {
        _appService.Navigate(_CaptureBaseView, WorkflowTransitionEffect.FadeInOut, WorkspaceTrayState.Minize);
      }
      else
      {
        base.ImportComplete();
      }
    }

    /// <summary>
    /// Must be paired with RemoveValueChangedNotify, because AddDVCaptureOptionPanel calls this on
    /// every layout and repeated subscriptions would run the handlers more than once.
    /// </summary>
    private void AddValueChangedNotify()
    {
      //DVCaptureSetting
      _DVCaptureOptionPanel.HourSelect.ValueChanged += new ValueChangedEventHandler(Select_ValueChanged);
      _DVCaptureOptionPanel.MinSelect.ValueChanged += new ValueChangedEventHandler(Select_ValueChanged);
      _DVCaptureOptionPanel.SecSelect.ValueChanged += new ValueChangedEventHandler(Select_ValueChanged);
      _DVCaptureOptionPanel.FullTapeRadioButton.Checked += new RoutedEventHandler(FullTapeRadioButton_Checked);
      _DVCaptureOptionPanel.FullTapeRadioButton.Unchecked += new RoutedEventHandler(FullTapeRadioButton_Checked);
    }

    private void RemoveValueChangedNotify()
    {
      //DVCaptureSetting
      _DVCaptureOptionPanel.HourSelect.ValueChanged -= Select_ValueChanged;
      _DVCaptureOptionPanel.MinSelect.ValueChanged -= Select_ValueChanged;
      _DVCaptureOptionPanel.SecSelect.ValueChanged -= Select_ValueChanged;
      _DVCaptureOptionPanel.FullTapeRadioButton.Checked -= FullTapeRadioButton_Checked;
      _DVCaptureOptionPanel.FullTapeRadioButton.Unchecked -= FullTapeRadioButton_Checked;
    }

    /// <summary>
    /// Unhooks the exit handler and detaches the panel. The field is nulled so the next burn builds
    /// a new panel.
    /// </summary>
    private void RemoveCreateVideoDiscPanel()
    {
      if (_CreateVideoDiscPanel != null)
      {
        _CreateVideoDiscPanel.ExitButton.Click -= ExitButton_Click_For_CreateDisc;
        _CaptureBaseView.SettingsPanelRoot.Children.Remove(_CreateVideoDiscPanel);
      }
      _CreateVideoDiscPanel = null;
    }

    private void D2DSetAspectRatio()
    {
      ChangeD2DAspectRatio();
    }

    /// <summary>
    /// Passes the device's I/O object to the base only when a device is given. If that object is
    /// not an IDeviceIOCaptureDevice, the base receives null.
    /// </summary>
    private void D2DSetActiveDevice(MediaCaptureDevice captureDevice)
    {

      if (captureDevice != null)
      {
        base.D2DSetActiveDevice(captureDevice.DeviceIODevice as IDeviceIOCaptureDevice);
      }
    }

    /// <summary>
    /// Writes the flag only for disc targets. Callers start it at true, so event imports count as
    /// having a disc.
    /// </summary>
    private void D2DDiscInserted(ref bool bDiscInserted)
    {
      if (IsToDevice)
      {
        bDiscInserted = DiscInserted;
      }
    }

    /// <summary>
    /// Passes the summed duration of the selected scanned items, computed by
    /// CalculateTotalDuration, to the D2D model.
    /// </summary>
    private void D2DChangeCaptureDuration()
    {
      if (D2DDataModel != null)
      {
        D2DDataModel.changeCaptureDuration(_TotalDuration);
      }
    }

    /// <summary>
    /// The argument is the list of imported file paths sent with the import-completed notification.
    /// _NeedToBurn is set first and cleared again when there is nothing to burn, so ImportComplete
    /// only navigates for a real burn. The burn panel reuses the same overlay layout as the
    /// add-to-library panel, and the original object is passed on to BurnToDiscForDV.
    /// </summary>
    private void BurnToDisc(object o)
    {
      _NeedToBurn = true;
      List<string> mediaList = o as List<string>;
      if (mediaList.Count == 0 || D2DDataModel == null)
      {
        mediaList = null;
        _NeedToBurn = false;
        return;
      }

      if (_CreateVideoDiscPanel == null)
      {
        _CreateVideoDiscPanel = new CreateVideoDiscPanel();
      }

      _CreateVideoDiscPanel.Margin = new Thickness(-30, 0, -30, 0);
      SetD2DCreateVideoBinding();
      _CreateVideoDiscPanel.ExitButton.Click += new RoutedEventHandler(ExitButton_Click_For_CreateDisc);

      _CaptureBaseView.IsEnabled = true;
      _CaptureBaseView.LayoutRoot.IsEnabled = _CaptureBaseView.SettingsPanel.IsEnabled = false;
      _CaptureBaseView.SettingsPanel.Visibility = Visibility.Hidden;
      
      //Add to MediaTray
      Grid.SetRowSpan(_CreateVideoDiscPanel, 3);
      _CaptureBaseView.SettingsPanelRoot.Children.Add(_CreateVideoDiscPanel);

      D2DDataModel.BurnToDiscForDV(o);
      mediaList = null;
    }

    /// <summary>
    /// A status other than None or Completed means a disc job is running. It locks the capture
    /// options, the settings panel and the mode switch. During on-the-fly burning it also blocks
    /// the manual exit and app exit. When idle, the exit controls follow bIsEnabled, and settings
    /// open only when enabled on a non-HDV device. The DV settings panel then copies the settings
    /// panel's enabled state.
    /// </summary>
    private void D2DEnableUIForCaptureVideo(bool bIsEnabled, bool bIsHDV)
    {
      bool NotCompleteNotNone = false;
      D2DStatusNotCompleteNotNone(ref NotCompleteNotNone);
      if(_DVCaptureOptionPanel != null)
      {
        if(NotCompleteNotNone)
        {
          _DVCaptureOptionPanel.IsEnabled = false;
        }
      }

      if (D2DDataModel.isOnTheFly())
      {
        if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.None ||
            D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Completed)
        {
          _CaptureBaseView.ManulModeExitButton.IsEnabled = _CaptureBaseView.AutoModeExitButton.IsEnabled =_appService.HeaderController.AllowsExitApp = bIsEnabled;
        }
        else
        {
          _CaptureBaseView.ManulModeExitButton.IsEnabled = false;
          _appService.HeaderController.AllowsExitApp = false;
        }
      }
      else
      {
        if (D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.None ||
            D2DDataModel.dtdStatus == D2DDataModel.DTDStatus.Completed)
        {
          _CaptureBaseView.ManulModeExitButton.IsEnabled = _CaptureBaseView.AutoModeExitButton.IsEnabled = _appService.HeaderController.AllowsExitApp = bIsEnabled;
        }
      }

      if (D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.None &&
          D2DDataModel.dtdStatus != D2DDataModel.DTDStatus.Completed)
      {
        _CaptureBaseView.SettingsPanel.IsEnabled = _CaptureBaseView.A_MModeChangePanel.IsEnabled = false;
      }
      else
      {
        _CaptureBaseView.SettingsPanel.IsEnabled = _CaptureBaseView.A_MModeChangePanel.IsEnabled = (bIsEnabled && (!bIsHDV));
      }

      if (_DVSettingPanel != null)
      {
        _DVSettingPanel.IsEnabled = _CaptureBaseView.SettingsPanel.IsEnabled;
      }
    }

    /// <summary>
    /// HDV devices skip the dialog and report true. Otherwise the modal mask dialog blocks until a
    /// button closes it, and the stored choice becomes the result, so Cancel yields false.
    /// </summary>
    private void ShowFullTapeSettingPanel(ref bool bRet)
    {
      bRet = true;
      if (_DVImportViewModel.IsHDV)
      {
        return;
      }

      AddFullTapeSettingPanel();
      int retVal = 0;
      _appService.MaskDialog.ShowDialog(_FullTapeSettingPanel, new CancelEventHandler(OnFullTapeSettingPanelClosed), out retVal);
      bRet = _ApplyFullTapeSetting;
    }

    /// <summary>
    /// When the mask dialog raises its closing callback, the stored choice is cleared to false.
    /// </summary>
    public void OnFullTapeSettingPanelClosed(Object sender, System.ComponentModel.CancelEventArgs e)
    {
      _ApplyFullTapeSetting = false;
    }

    /// <summary>
    /// Unhooks both buttons and drops the panel so the next layout builds a new one.
    /// </summary>
    private void RemoveFullTapeSettingPanel()
    {
      if (_FullTapeSettingPanel != null)
      {
        _FullTapeSettingPanel.CaptureBt.Click -= FullTapeSettingPanel_CaptureBt_Click;
        _FullTapeSettingPanel.CancelBt.Click -= FullTapeSettingPanel_CancelBt_Click;
      }
      _FullTapeSettingPanel = null;
    }
    #endregion
    #endregion

    #region Members

    /// <summary>
    /// Set by BurnToDisc and read by ImportComplete to choose between going back to the capture
    /// view and normal completion.
    /// </summary>
    bool _NeedToBurn = true;

    #endregion

    #region .ctor

    /// <summary>
    /// Imports go to the user's video folder by default. Title, description and thumbnail come from
    /// the plugin's resources.
    /// </summary>
    public DVImportPlugin()
    {
      _DefaultImportFolder = EnvironmentHelper.GetMyVideos();
      _description = ResourceLoader.LoadString("IMPORTER_DESCRIPTION_CAMCORDER");
      _title = ResourceLoader.LoadString("IMPORTER_DEVICETYPE_CAMCORDER");

      _thumbnail = new BitmapImage(new System.Uri("/MediaImporter;component/Resources/Images/ImportFromDV.png", System.UriKind.RelativeOrAbsolute));
    }

    /// <summary>
    /// Appends the device without checking for duplicates.
    /// </summary>
    public void AddDevice(MediaDVDevice dvDevice)
    {
      ImportDeviceDataModel.DeviceList.Add(dvDevice);
    }

    #endregion

    #region Members

    /// <summary>
    /// Created by CreateViewModel and nulled by DeleteViewModel. The data model properties below
    /// read through it, so they throw while it is null.
    /// </summary>
    private DVImportViewModel _DVImportViewModel = null;
    public DVImportViewModel DVImportViewModel
    {
      get { return _DVImportViewModel; }
    }

    private DVSettingPanel _DVSettingPanel = null;
    private DVControlPanel _DVControlPanel = null;
    private SelectItemPanel _AutoModePanel = null;
    private DVCaptureOptionPanel _DVCaptureOptionPanel = null;
    private ImportingPlugin _ImportingPlugin = null;

    /// <summary>
    /// ImportDeviceDataModel and CaptureDeviceDataModel return the same DVImportDataModel object,
    /// so a value set through either is visible through the other.
    /// </summary>
    protected override ImportDeviceDataModel ImportDeviceDataModel
    {
      get { return _DVImportViewModel.DVImportDataModel; }
    }
    protected override CaptureDeviceViewModel CaptureDeviceViewModel
    {
      get { return _DVImportViewModel; }
    }
    protected override CaptureDeviceDataModel CaptureDeviceDataModel
    {
      get { return _DVImportViewModel.DVImportDataModel; }
    }
    private DVImportDataModel GetDVDataModel()
    {
      return _DVImportViewModel.DVImportDataModel;
    }
    #endregion

    #region Create Panel
    /// <summary>
    /// Each handler is attached before its control's initial selection is set, so the defaults
    /// reach the data model at once: format entry 0, quality entry 0, a 4:3 ratio, scan start entry
    /// 0 and scan speed entry 1. The subscriptions are added on every layout and removed in
    /// UnReLayoutView.
    /// </summary>
    private void AddDVSettingPanel()
    {
      if (_DVSettingPanel == null)
      {
        _DVSettingPanel = new DVSettingPanel();
      }

      _DVSettingPanel.VideoFormatComboBox.ItemsSource = this.CaptureDeviceDataModel.VideoFormatList;
      _DVSettingPanel.VideoFormatComboBox.SelectionChanged += new SelectionChangedEventHandler(VideoFormatComboBox_SelectionChanged);
      _DVSettingPanel.VideoFormatComboBox.SelectedIndex = 0;

      _DVSettingPanel.QuailtyComboBox.ItemsSource = this.CaptureDeviceDataModel.QualityList;
      _DVSettingPanel.QuailtyComboBox.SelectionChanged += new SelectionChangedEventHandler(QuailtyComboBox_SelectionChanged);
      _DVSettingPanel.QuailtyComboBox.SelectedIndex = 0;

      _DVSettingPanel.Ratio4_3RadioButton.Checked += new RoutedEventHandler(RatioRadioButton_Checked);
      _DVSettingPanel.Ratio4_3RadioButton.Unchecked += new RoutedEventHandler(RatioRadioButton_Checked);
      _DVSettingPanel.Ratio16_9RadioButton.Checked += new RoutedEventHandler(RatioRadioButton_Checked);
      _DVSettingPanel.Ratio16_9RadioButton.Unchecked += new RoutedEventHandler(RatioRadioButton_Checked);
      _DVSettingPanel.Ratio4_3RadioButton.IsChecked = true;

      _DVSettingPanel.ScanStartPosComboBox.ItemsSource = GetDVDataModel().DVScanPosList;
      _DVSettingPanel.ScanStartPosComboBox.SelectionChanged += new SelectionChangedEventHandler(ScanStartPosComboBox_SelectionChanged);
      _DVSettingPanel.ScanStartPosComboBox.SelectedIndex = 0;


      _DVSettingPanel.ScanSpeedComboBox.ItemsSource = GetDVDataModel().DVScanSpeedList;
      _DVSettingPanel.ScanSpeedComboBox.SelectionChanged += new SelectionChangedEventHandler(ScanSpeedComboBox_SelectionChanged);
      _DVSettingPanel.ScanSpeedComboBox.SelectedIndex = 1;

      _CaptureBaseView.SettingsPanel.SetContent(_DVSettingPanel);
    }

    /// <summary>
    /// The transport panel starts disabled and is enabled by EnableCaptureControls once a device
    /// opens. It sits at the bottom of grid column 1.
    /// </summary>
    private void AddDVControlPanel()
    {
      if (_DVControlPanel == null)
      {
        _DVControlPanel = new DVControlPanel();
      }
      _DVControlPanel.IsEnabled = false;

      _DVControlPanel.VerticalAlignment = VerticalAlignment.Bottom;
      _DVControlPanel.HorizontalAlignment = HorizontalAlignment.Stretch;
      Grid.SetColumn(_DVControlPanel, 1);
      Grid.SetRowSpan(_DVControlPanel, 1);

      _DVControlPanel.PlayButton.Click += new RoutedEventHandler(PlayButton_Click);
      _DVControlPanel.ForwardButton.Click += new RoutedEventHandler(ForwardButton_Click);
      _DVControlPanel.RewindButton.Click += new RoutedEventHandler(RewindButton_Click);
      _DVControlPanel.StopButton.Click += new RoutedEventHandler(StopButton_Click);

      _CaptureBaseView.CaptureGrid.Children.Add(_DVControlPanel);
    }

    /// <summary>
    /// The scan list shows scanned tape items without grouping, uses the view's
    /// ImportTapeItemTemplate and reads MediaItemCollection. Inserting at index 0 places the panel
    /// beneath the grid's other children, because WPF draws later children on top.
    /// </summary>
    private void AddAutoModePanel()
    {
      if (_AutoModePanel == null)
      {
        _AutoModePanel = new SelectItemPanel();
      }
      _AutoModePanel.ResizeSlider.Value = 150;
      _AutoModePanel.SelectAllCheckBox.Visibility = Visibility.Collapsed;
      _AutoModePanel.ScanButton.Visibility = Visibility.Visible;

      _AutoModePanel.Margin = new Thickness(40, 0, 40, 0);
      _AutoModePanel.VerticalAlignment = VerticalAlignment.Stretch;
      _AutoModePanel.HorizontalAlignment = HorizontalAlignment.Stretch;

      _AutoModePanel.MediaListBox.GroupLableTemplate = null;
      _AutoModePanel.MediaListBox.GroupProperty = "";
      _AutoModePanel.MediaListBox.GroupConverter = null;
      _AutoModePanel.MediaListBox.ItemTemplate = _CaptureBaseView.Resources["ImportTapeItemTemplate"] as DataTemplate;
      _AutoModePanel.MediaListBox.ItemsSource = this.ImportDeviceDataModel.MediaItemCollection;

      _AutoModePanel.ScanButton.Click += new RoutedEventHandler(ScanButton_Click);

      _AutoModePanel.MediaListBox.GroupLBSelectionChanged += new SelectionChangedEventHandler(MediaListBox_GroupLBSelectionChanged);

      _CaptureBaseView.AutoModeGrid.Children.Insert(0, _AutoModePanel);
    }

    /// <summary>
    /// Reuses the panel across layouts but subscribes its value handlers again each time, matching
    /// the unsubscription in UnReLayoutView.
    /// </summary>
    private void AddDVCaptureOptionPanel()
    {
      if (_DVCaptureOptionPanel == null)
      {
        _DVCaptureOptionPanel = new DVCaptureOptionPanel();
      }

      AddValueChangedNotify();

      Grid.SetRowSpan(_DVCaptureOptionPanel, 1);
      _CaptureBaseView.CaptureGrid.Children.Add(_DVCaptureOptionPanel);
    }

    /// <summary>
    /// Only the Checked events are used, because checking one radio unchecks the other.
    /// </summary>
    private void AddModeChangeButton()
    {
      _CaptureBaseView.A_MModeChangePanel.Visibility = Visibility.Visible;
      _CaptureBaseView.AutoModeRadio.Checked += new RoutedEventHandler(AutoModeRadio_Checked);
      _CaptureBaseView.ManualModeRadio.Checked += new RoutedEventHandler(ManualModeRadio_Checked);
    }

    void AutoModeRadio_Checked(object sender, RoutedEventArgs e)
    {
      ChangeDVOperationMode(DVOperationMode.Auto);
    }

    void ManualModeRadio_Checked(object sender, RoutedEventArgs e)
    {
      ChangeDVOperationMode(DVOperationMode.Manual);
    }


    /// <summary>
    /// The mode starts as Manual and is reset to Manual by UnInstallPluginMiscSetting.
    /// </summary>
    private DVOperationMode _DVOperationMode = DVOperationMode.Manual;

    /// <summary>
    /// Does nothing when the mode is unchanged, which is why SetCurrentDevice stops the monitor
    /// itself afterwards. A real switch stops playback and the monitor, stores the new mode, and
    /// restarts the monitor only for Manual. The mode is stored before the radio is checked, so the
    /// radio's Checked handler calls back here and returns early.
    /// </summary>
    private void ChangeDVOperationMode(DVOperationMode dvOperationMode)
    {
      if (dvOperationMode == _DVOperationMode)
        return;

      if (this.ImportDeviceDataModel.CurrentMediaDevice != null)
      {
        StopPlay();
      }
      DVStopMonitor();

      _DVOperationMode = dvOperationMode;

      if (_DVOperationMode == DVOperationMode.Manual)
      {
        DVStartMonitor();
      }

      //change view
      if (_DVOperationMode == DVOperationMode.Auto)
      {
        _CaptureBaseView.ManualModeGrid.Visibility = Visibility.Collapsed;
        _CaptureBaseView.AutoModeGrid.Visibility = Visibility.Visible;
        _CaptureBaseView.AutoModeRadio.IsChecked = true;
      }
      else
      {
        _CaptureBaseView.AutoModeGrid.Visibility = Visibility.Collapsed;
        _CaptureBaseView.ManualModeGrid.Visibility = Visibility.Visible;
        _CaptureBaseView.ManualModeRadio.IsChecked = true;
      }

      if (_DVSettingPanel != null)
      {
        _DVSettingPanel.ChangeMode(_DVOperationMode == DVOperationMode.Auto);
      }
    }

    #endregion

    /// <summary>
    /// Last scan event seen; together with the previous value it decides when a quick scan has
    /// finished.
    /// </summary>
    private ScanSceneState _ScanSceneState = ScanSceneState.Begin;


    /// <summary>
    /// Device-layer callback. It packs the arguments and queues them on the dispatcher at Input
    /// priority, so the item list is changed only on the UI thread.
    /// </summary>
    private void DVImportPlugin_EnumTapeItemNotify(ImportTapeItem tapeItem, _ETapeDeviceScanEventType lEventType, uint nMarkOut, string strDuration, int nDuration)
    {
      object[] objectArray = new object[5] { tapeItem, lEventType, nMarkOut, strDuration, nDuration };
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(DVImportPlugin_EnumTapeItemNotify2), objectArray);
      tapeItem = null;
      objectArray = null;
    }

    /// <summary>
    /// Runs on the UI thread. If the view has already been torn down, the item's memory is released
    /// and it is dropped. BEGIN appends a new item; END fills in the mark-out and duration of the
    /// last item in the list, which is the one added by the preceding BEGIN.
    /// </summary>
    private object DVImportPlugin_EnumTapeItemNotify2(object[] objectArray)
    {
      ImportTapeItem tapeItem = objectArray[0] as ImportTapeItem;
      if (_CaptureBaseView == null)
      {
        tapeItem.ItemClearMemory();
        tapeItem = null;
        return null;
      }

      _ETapeDeviceScanEventType lEventType = (_ETapeDeviceScanEventType)objectArray[1];

      Trace.WriteLine(lEventType.ToString(), "[MediaImporter][DVImporter][AutoScanNotify]");
      if (lEventType == _ETapeDeviceScanEventType.ePLUGIN_TAPEDEVICE_SCAN_EVENT_BEGIN)
      {
        _ScanSceneState = ScanSceneState.Begin;
        this.ImportDeviceDataModel.MediaItemList.Add(tapeItem);
      }
      else if (lEventType == _ETapeDeviceScanEventType.ePLUGIN_TAPEDEVICE_SCAN_EVENT_END)
      {
        ScanSceneState prevSceneState = _ScanSceneState;
        _ScanSceneState = ScanSceneState.End;
        int n = this.ImportDeviceDataModel.MediaItemList.Count;
        ImportTapeItem importItem = this.ImportDeviceDataModel.MediaItemList[n - 1] as ImportTapeItem;
        importItem.MarkOut = (uint)objectArray[2];
        importItem.DurationString = (string)objectArray[3];
        importItem.Duration = (int)objectArray[4];
        importItem = null;

        _ETapeDeviceControlMode controlMode = GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode();
        Trace.WriteLine("mode = " + controlMode.ToString(), "[MediaImporter][DVImporter][AutoScanNotify]");

        // Finish case one: an END that arrives after FINISH while the deck is stopped and
        // enumeration still runs ends the scan through the scan button handler, which stops the
        // scan and restores the UI.
        if (controlMode == _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_STOP &&
            GGDeviceIOManager.GetInstance().IsEnuming == true && prevSceneState == ScanSceneState.Finished)
        {
          Trace.WriteLine("Stop Case 1", "[MediaImporter][DVImporter][AutoScanNotify]");
          ScanButton_Click(null, null);
        }
      }
      else if (lEventType == _ETapeDeviceScanEventType.ePLUGIN_TAPEDEVICE_SCAN_EVENT_FINISH)
      {
        ScanSceneState prevSceneState = _ScanSceneState;
        _ScanSceneState = ScanSceneState.Finished;
        // Finish case two: a FINISH that directly follows an END runs the scan button handler as
        // if it were clicked.
        if (prevSceneState == ScanSceneState.End)
        {
          Trace.WriteLine("Stop Case 2", "[MediaImporter][DVImporter][AutoScanNotify]");
          ScanButton_Click(null, null);
        }
      }

      tapeItem = null;
      return null;
    }


    #region Control Panel

    /// <summary>
    /// Polling thread for manual mode. The flag is read only at the top of each loop pass, so
    /// stopping can take up to one 400 ms sleep plus the device calls.
    /// </summary>
    Thread _MonitorThread = null;
    bool _StopMonitorFlag = false;

    /// <summary>
    /// Last decoded time code, updated by SetTimeCode.
    /// </summary>
    private uint _H;
    private uint _M;
    private uint _S;

    /// <summary>
    /// StopFunction blocks the calling thread for one to five seconds. In auto mode an active item
    /// playback is ended by simulating a click on its handle, which runs PlayHandle_ButtonClick.
    /// </summary>
    private void StopPlay()
    {
      if (_DVOperationMode == DVOperationMode.Manual)
      {
        if (_DVControlPanel != null)
        {
          _DVControlPanel.PlayButton.IsChecked = false;
          _DVControlPanel.PlayButton.ToolTip = ResourceLoader.LoadString("IMPORTER_TOOLTIP_PLAY");
        }
      }
      StopFunction();
      if (_DVOperationMode == DVOperationMode.Auto && _CurrentPlayHandle != null)
      {
        _CurrentPlayHandle.RaiseButtonClick();
      }
    }

    private void WaitStopPreScan()
    {
      if (GetDVDataModel().CurrentMediaDevice != null)
      {
        GGDeviceIOManager.GetInstance().StopTapeDeviceQuickScan(GetDVDataModel().CurrentMediaDevice.DeviceIODevice);
      }
    }

    /// <summary>
    /// Posts the play state and the current time code every 400 ms without waiting for them to be
    /// handled, so a few updates can arrive after the mode changes. UpdateDVControlPanel drops them
    /// in auto mode.
    /// </summary>
    private void MonitorThreadFunction()
    {
      while (true)
      {
        if (_StopMonitorFlag == true)
        {
          return;
        }
        _ETapeDeviceControlMode eMode = GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode();
        uint nTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
        object[] objectArray = new object[2];
        objectArray[0] = eMode == _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_PLAY;
        objectArray[1] = nTime;
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new MoreParameterDelegate(UpdateDVControlPanel), objectArray);

        Thread.Sleep(400);
      }
    }

    /// <summary>
    /// Formats the decoded time code as zero-padded HH:MM:SS; for example, hours 1, minutes 2 and
    /// seconds 3 give "01:02:03". The fields are updated even when no view exists.
    /// </summary>
    private void SetTimeCode(uint nTime)
    {
      GetTimeCode(nTime, out _H, out _M, out _S);
      string sTimeCode = _H.ToString().PadLeft(2, '0') + ":" + _M.ToString().PadLeft(2, '0') + ":" + _S.ToString().PadLeft(2, '0');
      if (_CaptureBaseView != null)
      {
        _CaptureBaseView.DVTimeCode.Text = sTimeCode;
      }
    }

    /// <summary>
    /// Runs on the UI thread with the monitor's data. Auto mode ignores it because the transport
    /// panel is not shown there.
    /// </summary>
    private object UpdateDVControlPanel(object[] objectArray)
    {
      if (_DVOperationMode == DVOperationMode.Auto)
      {
        //Auto
        return null;
      }

      bool bIsPlay = (bool)objectArray[0];
      if (_DVControlPanel != null)
      {
        _DVControlPanel.PlayButton.IsChecked = bIsPlay;
        _DVControlPanel.PlayButton.ToolTip = bIsPlay ? ResourceLoader.LoadString("IMPORTER_TOOLTIP_PAUSE") : ResourceLoader.LoadString("IMPORTER_TOOLTIP_PLAY");
      }
      uint nTime = (uint)objectArray[1];
      SetTimeCode(nTime);
      return null;
    }

    #endregion

    #region Manual Mode

    /// <summary>
    /// False means a scan is running. It locks target, device, mode and exit controls and turns the
    /// scan button into Stop. It also reapplies the selection-based capture rule, so a caller that
    /// wants capture disabled during a scan must do that afterwards.
    /// </summary>
    private void EnableUIForPreScan(bool bIsEnabled)
    {
      _CaptureBaseView.NewEventPanel.IsEnabled = _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.IsEnabled =
          _CaptureBaseView.A_MModeChangePanel.IsEnabled = _CaptureBaseView.AutoModeExitButton.IsEnabled = bIsEnabled;

      _CaptureBaseView.SettingsPanel.IsEnabled = bIsEnabled;

      _AutoModePanel.MediaListBox.EnableSelect(bIsEnabled);

      EnableUIWhenAutoModeSelectionChanged();

      if (bIsEnabled)
      {
        //is enabled, it is not scanning
        _AutoModePanel.ScanButton.Content = ResourceLoader.LoadString("IMPORTER_ACTION_SCAN");
        _AutoModePanel.ScanButton.ToolTip = ResourceLoader.LoadString("IMPORTER_TOOLTIP_STARTAUTOSCAN");
      }
      else
      {
        //is disabled, it is scanning
        _AutoModePanel.ScanButton.Content = ResourceLoader.LoadString("IMPORTER_ACTION_STOP");
        _AutoModePanel.ScanButton.ToolTip = ResourceLoader.LoadString("IMPORTER_TOOLTIP_STOPSCAN");
      }

    }

    /// <summary>
    /// Capture is enabled when at least one item is selected and, for disc targets, a disc is
    /// inserted. The total duration is recomputed on every selection change.
    /// </summary>
    private void EnableUIWhenAutoModeSelectionChanged()
    {
      if (_AutoModePanel != null)
      {
        int count = _AutoModePanel.MediaListBox.GLBSelectedItems.Count;
        bool canCapture = (count > 0);
        bool discInserted = true;
        D2DDiscInserted(ref discInserted);
        canCapture = canCapture && (discInserted);
        _CaptureBaseView.CaptureButton.IsEnabled = canCapture;
        CalculateTotalDuration();
      }
    }

    /// <summary>
    /// Sum of the Duration values of the selected scanned items, in the unit the device reported.
    /// It feeds the D2D capture duration and the import size.
    /// </summary>
    private uint _TotalDuration = 0;
    private void CalculateTotalDuration()
    {
      _TotalDuration = 0;
      foreach (object o in _AutoModePanel.MediaListBox.GLBSelectedItems)
      {
        int nDuration = (o as ImportTapeItem).Duration;
        _TotalDuration += (uint)nDuration;
      }
      Trace.WriteLine("Total Duration is " + _TotalDuration.ToString(), "[MediaImporter][DVD2DImportPlugin][D2DCalculateTotalDuration]");
    }

    #endregion

    #region Auto Mode

    /// <summary>
    /// The same button starts and stops the scan, depending on whether the device is still
    /// enumerating.
    /// </summary>
    void ScanButton_Click(object sender, RoutedEventArgs e)
    {
      _CaptureBaseView.ScanTB.Visibility = Visibility.Hidden;
      if (GGDeviceIOManager.GetInstance().IsEnuming == true)
      {
        //Command Stop
        WaitStopPreScan();
        EnableUIForPreScan(true);
        _appService.HeaderController.AllowsExitApp = true;

      }
      else
      {
        //Command Start
        StopPlay();

        EnableUIForPreScan(false);
        _AutoModePanel.EnableControl(false);
        _AutoModePanel.MediaListBox.SetScrollOffset(0);
        // Must come after EnableUIForPreScan(false), which would otherwise enable capture again
        // from the current selection.
        _CaptureBaseView.CaptureButton.IsEnabled = false;
        _appService.HeaderController.AllowsExitApp = false;

        // The scan uses the speed and start position chosen in the settings panel.
        GGDeviceIOManager.GetInstance().StartTapeDeviceQuickScan
            (this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, (int)GetDVDataModel().CurrentScanSpeed, (int)GetDVDataModel().CurrentScanPos);
      }
    }
    #endregion

    /// <summary>
    /// Picks the pre-import check that fits the chosen target and runs the shared import sequence.
    /// </summary>
    void CaptureButton_Click(object sender, RoutedEventArgs e)
    {
      if (IsToEvent)
      {
        Import(new Predicate<FolderType>(SingleImport_ImportToEventSetting));
      }
      else
      {
        Import(new Predicate<FolderType>(ImportToDeviceSetting));
      }
    }

    /// <summary>
    /// Blocks a second import while one is running. It is cleared here when the pre-work fails and
    /// in UnInstallPluginMiscSetting.
    /// </summary>
    bool _ImportStart = false;
    /// <summary>
    /// Stops playback and any scan before the selection is gathered, runs the target check for the
    /// videos folder, then disables the view, subscribes to completion, shows the progress plugin
    /// and starts the tape import. The completion handler is attached before ImportTapeItems
    /// starts, so a fast completion cannot be missed.
    /// </summary>
    private void Import(Predicate<FolderType> ImportSetting)
    {
      if (_ImportStart || _CaptureBaseView == null)
      {
        return;
      }

      _ImportStart = true;

      StopPlay();

      //PreScan
      WaitStopPreScan();

      // Sort MediaItemList by selectedItems List
      SortAndSetImportItems();

      // Setting before import
      if (ImportSetting(FolderType.Videos) == true)
      {
        SetCaptureTimeBase();

        this.ImportDeviceDataModel.ImportPreWorkFailed = false;

        _CaptureBaseView.IsEnabled = false;
        GGDeviceIOManager.GetInstance().ImportCompleted += new MoreParameterDelegate(DVImportPlugin_ImportCompleted);
        _CanRefresh = false;

        if (_ImportingPlugin == null)
          _ImportingPlugin = new ImportingPlugin(Title);
        _ImportingPlugin.ShowEndMessage = IsToEvent;
        // In immediate-notify mode the end message is suppressed even for event imports.
        if (_ImmediatelyNotify)
          _ImportingPlugin.ShowEndMessage = false;
        _ImportingPlugin.SetImportDatas(this.ImportDeviceDataModel.SelectedMediaItemList);

        _appService.ExecuteExternalPlugin(_ImportingPlugin, ExecutePurpose.Import, null, AbortCallback, CompleteCallback);

        GGDeviceIOManager.GetInstance().ImportTapeItems(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice,
            this.ImportDeviceDataModel.SelectedMediaItemList, this.ImportDeviceDataModel.ImportFolder);
      }
      else
      {
        //set import pre work  failed.
        this.ImportDeviceDataModel.ImportPreWorkFailed = true;
        _ImportStart = false;
      }
    }

    /// <summary>
    /// The import order follows the scan list, which is tape order, and not the order in which
    /// items were selected, because the list is walked and each item is tested against the
    /// selection. Folder, selection, unmonitored folders and size are reset first, so nothing
    /// carries over from a previous import.
    /// </summary>
    private void SortAndSetImportItems()
    {
      this.ImportDeviceDataModel.ImportFolder = string.Empty;
      this.ImportDeviceDataModel.SelectedMediaItemList.Clear();

      // Monitor
      _UnMonitorFolder = string.Empty;
      _MultiImport_UnMonitorFolderList.Clear();

      // Size
      this.ImportDeviceDataModel.ImportTotalSize = 0;

      // Sort MediaItemList by selectedItems List
      foreach (ImportItem importItem in this.ImportDeviceDataModel.MediaItemList)
      {
        if (_AutoModePanel.MediaListBox.GLBSelectedItems.Contains(importItem))
        {
          this.ImportDeviceDataModel.AddImportItem(importItem);
        }
      }
      CalculateImportSize();
    }

    /// <summary>
    /// Picks a per-unit size by format and quality and multiplies it by the total duration. HDV
    /// uses the DV AVI size; DVDT uses the better size for Medium, the good size for Low and the
    /// best size otherwise; every other format uses the best size. For example, selected durations
    /// of 60, 120 and 30 give 210 × the chosen unit.
    /// </summary>
    private void CalculateImportSize()
    {
      uint unitBitRate = _BestSize;

      if (this.CaptureDeviceDataModel.CaptureVideoFormat == _ECaptureFormat.CAPTUREFORMAT_HDV)
      {
        unitBitRate = _DVAVISize;
      }
      else if (this.CaptureDeviceDataModel.CaptureVideoFormat == _ECaptureFormat.CAPTUREFORMAT_DVDT)
      {
        if (this.CaptureDeviceDataModel.CurrentQuality == (int)CaptureQuality.Medium)
        {
          unitBitRate = _BetterSize;
        }
        else if (this.CaptureDeviceDataModel.CurrentQuality == (int)CaptureQuality.Low)
        {
          unitBitRate = _GoodSize;
        }
      }

      this.ImportDeviceDataModel.ImportTotalSize = _TotalDuration * unitBitRate;

      Trace.WriteLine("Total Import Size is " + this.ImportDeviceDataModel.ImportTotalSize.ToString(), "[MediaImporter][DVImportPlugin][CalculateImportSize]");
    }

    /// <summary>
    /// Switches the capture options between event and device layouts, then reapplies the
    /// capture-button rule, which depends on the target.
    /// </summary>
    private void EventDeviceRadio_Checked(object sender, RoutedEventArgs e)
    {
      if (_DVCaptureOptionPanel != null)
      {
        _DVCaptureOptionPanel.ChangeEventDeviceMode(IsToEvent);
      }

      EnableUIWhenAutoModeSelectionChanged();
    }

    /// <summary>
    /// Unsubscribes itself; a new delegate for the same method and target compares equal, so this
    /// removes the one added by Import. The first element, the imported file list, is posted to the
    /// UI thread.
    /// </summary>
    private object DVImportPlugin_ImportCompleted(object[] objectArray)
    {
      GGDeviceIOManager.GetInstance().ImportCompleted -= new MoreParameterDelegate(DVImportPlugin_ImportCompleted);
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(ImportCompleted_Action), objectArray[0]);

      objectArray = null;
      return null;
    }

    /// <summary>
    /// A disc import that the progress plugin reports as interrupted does neither burning nor
    /// merging.
    /// </summary>
    private void ImportCompleted_Action(object o)
    {
      if (this.IsToDevice && !_ImportingPlugin.IsInterrupt)
      {
        BurnToDisc(o);
      }
      else if (IsToEvent)
      {
        MergeToMLE(o);
      }
    }

    void MediaListBox_GroupLBSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      EnableUIWhenAutoModeSelectionChanged();
      
      D2DChangeCaptureDuration();
    }

    /// <summary>
    /// An index of -1, seen while the source is cleared, is ignored. HDV fixes quality to the first
    /// entry, hides the aspect choice and unchecks both ratios, which makes
    /// RatioRadioButton_Checked store the AUTO ratio. Other formats restore 4:3 when neither ratio
    /// is checked.
    /// </summary>
    void VideoFormatComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_DVSettingPanel.VideoFormatComboBox.SelectedIndex == -1)
      {
        return;
      }

      this.CaptureDeviceDataModel.CaptureVideoFormat = (_DVSettingPanel.VideoFormatComboBox.SelectedItem as CaptureFormatClass).Format;

      if (_DVSettingPanel == null)
      {
        return;
      }

      if (this.CaptureDeviceDataModel.CaptureVideoFormat == _ECaptureFormat.CAPTUREFORMAT_HDV)
      {
        _DVSettingPanel.QuailtyComboBox.SelectedIndex = 0;
        _DVSettingPanel.AspectRadioStackPanel.Visibility = Visibility.Collapsed;
        _DVSettingPanel.Ratio4_3RadioButton.IsChecked = _DVSettingPanel.Ratio16_9RadioButton.IsChecked = false;
        _DVSettingPanel.QuailtyComboBox.IsEnabled = _DVSettingPanel.AspectRadioStackPanel.IsEnabled = false;
      }
      else
      {
        if (_DVSettingPanel.Ratio4_3RadioButton.IsChecked == false && _DVSettingPanel.Ratio16_9RadioButton.IsChecked == false)
        {
          _DVSettingPanel.Ratio4_3RadioButton.IsChecked = true;
        }

        _DVSettingPanel.AspectRadioStackPanel.Visibility = Visibility.Visible;
        _DVSettingPanel.QuailtyComboBox.IsEnabled = _DVSettingPanel.AspectRadioStackPanel.IsEnabled = true;
      }
    }

    /// <summary>
    /// The quality index is stored before the -1 check, so clearing the list stores -1, while the
    /// image quality keeps its last value.
    /// </summary>
    void QuailtyComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      this.CaptureDeviceDataModel.CurrentQuality = _DVSettingPanel.QuailtyComboBox.SelectedIndex;


      if (_DVSettingPanel.QuailtyComboBox.SelectedIndex == -1)
      {
        return;
      }

      this.CaptureDeviceDataModel.CaptureImageQuality = (_DVSettingPanel.QuailtyComboBox.SelectedItem as QualityClass).Quality;
    }

    /// <summary>
    /// Handles Checked and Unchecked of both radios. With neither checked the ratio becomes AUTO
    /// and the D2D aspect ratio is left alone; otherwise the checked radio decides.
    /// </summary>
    void RatioRadioButton_Checked(object sender, RoutedEventArgs e)
    {
      if (_DVSettingPanel.Ratio4_3RadioButton.IsChecked == false && _DVSettingPanel.Ratio16_9RadioButton.IsChecked == false)
      {
        this.CaptureDeviceDataModel.CurrentCaptureRatio = CaptureRatio.CAP_RATIO_AUTO;
        return;
      }
      else
      {
        this.CaptureDeviceDataModel.CurrentCaptureRatio = (_DVSettingPanel.Ratio4_3RadioButton.IsChecked == true) ? CaptureRatio.CAP_RATIO_4_3 : CaptureRatio.CAP_RATIO_16_9;
      }

      D2DSetAspectRatio();
    }

    /// <summary>
    /// The start position is stored only for a real selection.
    /// </summary>
    void ScanStartPosComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_DVSettingPanel.ScanStartPosComboBox.SelectedIndex == -1)
      {
        return;
      }

      GetDVDataModel().CurrentScanPos = (_DVSettingPanel.ScanStartPosComboBox.SelectedItem as DVScanPosClass).DVScanPos;
    }

    /// <summary>
    /// The scan speed is stored only for a real selection.
    /// </summary>
    void ScanSpeedComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      if (_DVSettingPanel.ScanSpeedComboBox.SelectedIndex == -1)
      {
        return;
      }

      GetDVDataModel().CurrentScanSpeed = (_DVSettingPanel.ScanSpeedComboBox.SelectedItem as DVScanSpeedClass).DVScanSpeed;
    }

    /// <summary>
    /// Devices whose name contains a certain vendor string are stopped before play, which can block
    /// for up to five seconds.
    /// </summary>
    void PlayFunction()
    {
      if (this.ImportDeviceDataModel.CurrentMediaDevice != null)
      {
        if (this.ImportDeviceDataModel.CurrentMediaDevice.DeviceName.IndexOf("sony", StringComparison.InvariantCultureIgnoreCase) != -1)
        {
          StopFunction();
        }
      }

      GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_PLAY, 0, 0);
    }

    /// <summary>
    /// The toggle state after the click decides the command: checked plays, unchecked pauses.
    /// </summary>
    void PlayButton_Click(object sender, RoutedEventArgs e)
    {

      //Play
      if (_DVControlPanel.PlayButton.IsChecked == true)
      {
        PlayFunction();
      }
      else
      {
        GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_PAUSE, 0, 0);
      }
    }

    void ForwardButton_Click(object sender, RoutedEventArgs e)
    {
      //Forward
      GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_FF, 0, 0);
    }

    void RewindButton_Click(object sender, RoutedEventArgs e)
    {
      //Rewind
      GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_RW, 0, 0);
    }

    /// <summary>
    /// Sends STOP up to five times, waiting a second after each, and returns as soon as the deck
    /// reports STOP. After five tries it gives up without reporting anything. The wait blocks
    /// whatever thread calls it, including the UI thread.
    /// </summary>
    void StopFunction()
    {
      for (int i = 0; i < 5; i++)
      {
        GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_STOP, 0, 0);
        Thread.Sleep(1000);

        if (GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode() == _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_STOP)
        {
          return;
        }
      }
    }

    void StopButton_Click(object sender, RoutedEventArgs e)
    {
      StopFunction();
    }

    /// <summary>
    /// Play button of the list item now playing in auto mode, or null when nothing plays.
    /// </summary>
    private PlayHandle _CurrentPlayHandle = null;
    /// <summary>
    /// Raised through the static PlayHandle event. An active playback is always stopped first, and
    /// the worker thread is joined and dropped, because a Thread object cannot be started twice.
    /// Clicking the same handle only stops it; clicking another handle then starts playback of that
    /// handle's tape item on a new thread.
    /// </summary>
    private void PlayHandle_ButtonClick(PlayHandle playHandle)
    {
      if (_CurrentPlayHandle != null)
      {
        // Stop Play
        bool bSamePlayHandle = playHandle == _CurrentPlayHandle;

        StopFunction();
        _CurrentPlayHandle.RemovePlayHandle();
        _CurrentPlayHandle = null;
        if (_PlayTapeItemThread != null)
        {
          _PlayTapeItemThread.Join();
        }
        _PlayTapeItemThread = null;

        if (bSamePlayHandle)
        {
          return;
        }
      }

      // Get importTapeItem by click on the Play Button
      ImportTapeItem importTapeItem = GetImportTapeItem(playHandle);
      if (importTapeItem == null)
      {
        return;
      }


      // Begin Play
      _CurrentPlayHandle = playHandle;
      if (_PlayTapeItemThread == null)
      {
        _PlayTapeItemThread = new Thread(PlayTapeItemThreadFunction);
      }
      _PlayTapeItemThread.Name = "TapeDevice Thread";
      _PlayTapeItemThread.Start(importTapeItem);
    }

    /// <summary>
    /// Finds the tape item by walking up from the button to its ListBoxItem and reading that item's
    /// DataContext. It returns null when either step fails.
    /// </summary>
    private ImportTapeItem GetImportTapeItem(PlayHandle playHandle)
    {
      if (playHandle == null)
      {
        return null;
      }

      ListBoxItem item = CommonOperation.FindAncestor(typeof(ListBoxItem), playHandle) as ListBoxItem;
      if (item == null)
      {
        return null;
      }
      return item.DataContext as ImportTapeItem;
    }

    private Thread _PlayTapeItemThread = null;
    /// <summary>
    /// Runs on its own thread. It stops the deck, seeks to the item's mark-in and waits for the
    /// seek to end in PAUSE. Two STOP readings during the seek, each at least 1.5 s apart, count as
    /// an interrupted seek.
    /// </summary>
    private void PlayTapeItemThreadFunction(object o)
    {

      // Get the  selected import item
      ImportTapeItem importTapeItem = o as ImportTapeItem;
      if (importTapeItem == null)
      {
        return;
      }

      // Stop Play Progress Flag
      bool bStopPlayFlag = false;

      // First Stop
      StopFunction();
      Thread.Sleep(1000);

      // Second Step : go to the item's mark in
      uint rewindMarkIn = importTapeItem.MarkIn;
      GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_GOTOSPOINT, rewindMarkIn, 0);

      Thread.Sleep(5000);

      // re-check every one second
      int nCount = 0;
      int nInterval = 1000;
      while (true)
      {
        _ETapeDeviceControlMode eMode = GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode();
        if (eMode == _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_PAUSE)
        {
          // Rewinding Finish Complete
          Trace.WriteLine("Rewind Complete", "[DVImportPlugin][PlayTapeItem]");
          uint nTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
          break;
        }
        else if (eMode == _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_STOP)
        {
          nCount++;
          nInterval = 500;
          Thread.Sleep(1000);
          if (nCount == 2)
          {
            Trace.WriteLine("Rewind Stop", "[DVImportPlugin][PlayTapeItem]");
            bStopPlayFlag = true;
            break;
          }
        }
        Thread.Sleep(nInterval);
      }

      // Break the Rewind Progress
      if (bStopPlayFlag == true)
      {
        if (_CurrentPlayHandle == null)
        {
          return;
        }
      }
      else
      {
        // re-check every one second, when it reaches MarkOut
        nCount = 0;
        // Before PLAY is first seen, two non-PLAY readings 2 s apart end the loop. Once PLAY has
        // been seen, the count is left at 1, so a single non-PLAY reading ends it.
        nInterval = 2000;

        // Posted at Send priority so the item's preview surface is set up before playback starts.
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(SetD3DBackground));

        PlayFunction();
        Thread.Sleep(System.TimeSpan.FromSeconds(2));

        while (true)
        {
          _ETapeDeviceControlMode eMode = GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode();
          if (eMode != _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_PLAY)
          {
            nCount++;
            Thread.Sleep(nInterval);
            if (nCount == 2)
            {
              Trace.WriteLine("Play Stop", "[DVImportPlugin][PlayTapeItem]");
              bStopPlayFlag = true;
              break;
            }
          }
          else
          {
            nCount = 1;
            nInterval = 0;
          }

          // Retrieve the import item's markout
          uint nTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
          // Reaching the mark-out stops the deck; the next pass then sees a non-PLAY mode and
          // leaves the loop.
          if (nTime >= importTapeItem.MarkOut)
          {
            StopFunction();
          }
          Thread.Sleep(1000);
        }

        // Break the Player Progress
        if (bStopPlayFlag == true)
        {
          if (_CurrentPlayHandle == null)
          {
            return;
          }
        }
      }

      // The handle is read when the post is made, so PlayEnd can tell whether it still matches the
      // current one.
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(PlayEnd), _CurrentPlayHandle);
    }


    private void SetD3DBackground()
    {
      if (_CurrentPlayHandle != null)
      {
        _CurrentPlayHandle.SetD3DImageBrush(_CaptureBaseView.CaptureD3DImage);
      }
    }

    /// <summary>
    /// Ignores a handle that is no longer current, so the end of a replaced playback cannot stop
    /// the next one.
    /// </summary>
    private void PlayEnd(object o)
    {
      if (_CurrentPlayHandle != null && _CurrentPlayHandle == o)
      {
        _CurrentPlayHandle.RaiseButtonClick();
      }
    }

    protected override void InitializeEachDeviceCategory()
    {
      GGDeviceIOManager.GetInstance().InitPluginsByDeviceCategory(_EDeviceCategory.eDEVICECATEGORY_IMPORT_CAPTURE_DEVICE);
    }

    /// <summary>
    /// Auto mode stops a running scan and closes the drive; manual mode uses the base wait.
    /// </summary>
    protected override void WaitProgressingWork()
    {
      if (_DVOperationMode == DVOperationMode.Auto)
      {
        WaitStopPreScan();
        CloseDrive();
      }
      else
      {
        base.WaitProgressingWork();
      }
    }

    /// <summary>
    /// Only DV devices from the manager's list are added.
    /// </summary>
    protected override void GetDevice()
    {
      foreach (MediaDevice mediaDevice in GGDeviceIOManager.GetInstance().DeviceList)
      {
        if (mediaDevice is MediaDVDevice)
        {
          AddDevice(mediaDevice as MediaDVDevice);
        }
      }
    }

    /// <summary>
    /// Does nothing if a thread already exists. The flag is cleared before the new thread starts so
    /// that it does not exit at once.
    /// </summary>
    private void StartMonitorThread()
    {
      if (_MonitorThread != null)
      {
        return;
      }
      _StopMonitorFlag = false;
      _MonitorThread = new Thread(MonitorThreadFunction);
      _MonitorThread.Priority = ThreadPriority.Lowest;
      _MonitorThread.Name = "Monitor DV Thread";
      _MonitorThread.Start();
    }


    /// <summary>
    /// Blocks until the thread exits, then drops it so the next start creates a new one. It works
    /// whether or not a thread is running.
    /// </summary>
    private void WaitMonitorThreadStop()
    {
      _StopMonitorFlag = true;
      if (_MonitorThread != null)
      {
        _MonitorThread.Join();
      }
      _MonitorThread = null;
    }

    /// <summary>
    /// PlayHandle.ButtonClick is static, so this plugin stays reachable from it until
    /// UnInstallPluginMiscSetting removes the handler.
    /// </summary>
    protected override void InstallPluginMiscSetting()
    {
      base.InstallPluginMiscSetting();

      _CaptureBaseView.CaptureButton.Click += new RoutedEventHandler(CaptureButton_Click);

      _CaptureBaseView.NewEventPanel.EventRadio.Checked += EventDeviceRadio_Checked;
      _CaptureBaseView.NewEventPanel.DeviceRadio.Checked += EventDeviceRadio_Checked;

      // EnumTapeItemNotify
      GGDeviceIOManager.GetInstance().EnumTapeItemNotify += new EnumTapeItemEventHandler(DVImportPlugin_EnumTapeItemNotify);

      PlayHandle.ButtonClick += PlayHandle_ButtonClick;
    }

    /// <summary>
    /// Stops the monitor before unhooking, then resets the mode, import guard and scan state so a
    /// later install starts fresh.
    /// </summary>
    protected override void UnInstallPluginMiscSetting()
    {
      base.UnInstallPluginMiscSetting();

      DVStopMonitor();

      _CaptureBaseView.CaptureButton.Click -= CaptureButton_Click;
      _CaptureBaseView.NewEventPanel.EventRadio.Checked -= EventDeviceRadio_Checked;
      _CaptureBaseView.NewEventPanel.DeviceRadio.Checked -= EventDeviceRadio_Checked;

      GGDeviceIOManager.GetInstance().EnumTapeItemNotify -= new EnumTapeItemEventHandler(DVImportPlugin_EnumTapeItemNotify);

      PlayHandle.ButtonClick -= PlayHandle_ButtonClick;

      _ImportingPlugin = null;

      _DVOperationMode = DVOperationMode.Manual;
      _ImportStart = false;
      _ScanSceneState = ScanSceneState.Begin;
    }

    /// <summary>
    /// Switching devices first resets the preview, stops playback, closes settings, waits for
    /// pending work and clears the data model, then resets the HDV, 16:9 and split flags. A new
    /// device gets the preview window, opens its driver and starts preview; on success its tape
    /// traits set the ratio, split option, time code and formats. If a device with no I/O object
    /// fails to open, it is removed from the list and the method returns early.
    /// </summary>
    protected override void SetCurrentDevice(MediaCaptureDevice captureDevice)
    {
      _CaptureBaseView.PreviewPanel.Open(null);
      _CaptureBaseView.MediaTray.SelectedItem = null;

      ChangeCaptureOrPreviewMode(true, true);

      DVStartMonitor();

      if (captureDevice != null)
      {
        //Stop Player to avoid error action.
        StopPlay();
      }

      // Close Settings Panel
      CloseSettingsPanel();

      // Wait Work Complete.
      WaitProgressingWork();

      // Clear data model
      CapturePluginClearDataModel(true, false);

      this.ImportDeviceDataModel.CurrentMediaDevice = captureDevice;
      _DVImportViewModel.IsHDV = false;
      _DVImportViewModel.Is16_9DVTape = false;
      _DVImportViewModel.CanSplitByScene = false;

      if (captureDevice != null)
      {
        _DVImportViewModel.IsHDV = (captureDevice.DeviceType == _EDeviceType.DEVICE_TYPE_DVHDV);

        // Set Window Handle and Open Capture
        GGDeviceIOManager.GetInstance().SetCapturePreviewWindow(captureDevice.DeviceIODevice, _CaptureBaseView.CaptureSceneHandle.Handle.ToInt32());
        captureDevice.OpenDeviceSuccess = GGDeviceIOManager.GetInstance().OpenCaptureDriver(captureDevice.DeviceIODevice, 1);
        captureDevice.OpenDeviceSuccess = captureDevice.OpenDeviceSuccess && GGDeviceIOManager.GetInstance().CaptureDoPreview(captureDevice.DeviceIODevice, 1);

        if (captureDevice.OpenDeviceSuccess)
        {
          uint nMarkInTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
          _DVImportViewModel.Is16_9DVTape = GGDeviceIOManager.GetInstance().Is16_9_DVTape(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
          if (!_DVImportViewModel.IsHDV)
          {
            if (_DVImportViewModel.Is16_9DVTape)
              _DVSettingPanel.Ratio16_9RadioButton.IsChecked = true;
            else
              _DVSettingPanel.Ratio4_3RadioButton.IsChecked = true;
          }
          _DVImportViewModel.CanSplitByScene = GGDeviceIOManager.GetInstance().CanSplitByScene(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice);

          // Set current marker time codec
          SetTimeCode(nMarkInTime);
          if (_DVImportViewModel.IsHDV)
          {
            // HDV decks are stopped after opening.
            StopFunction();
          }

          // Set Quality & Format
          SetCaptureFormats(false);

          // Set DeviceTapeMode Before DVStartMonitor
          bool isToEvent = IsToEvent;
          // Clearing both radios first means setting the current one raises Checked again, which
          // runs EventDeviceRadio_Checked even when the target has not changed.
          _CaptureBaseView.NewEventPanel.EventRadio.IsChecked = _CaptureBaseView.NewEventPanel.DeviceRadio.IsChecked = false;
          if (isToEvent)
            _CaptureBaseView.NewEventPanel.EventRadio.IsChecked = true;
          else
            _CaptureBaseView.NewEventPanel.DeviceRadio.IsChecked = true;
          _CaptureBaseView.ChangeEventDeviceMode(isToEvent);
        }
        else
        {
          if (captureDevice.DeviceIODevice == null)
          {
            this.ImportDeviceDataModel.DeviceList.Remove(captureDevice);
            return;
          }
        }
      }

      EnableCaptureControls(captureDevice != null && captureDevice.OpenDeviceSuccess );

      // HDV devices stay in manual mode; DV devices switch to auto.
      ChangeDVOperationMode(_DVImportViewModel.IsHDV ? DVOperationMode.Manual : DVOperationMode.Auto);
      // The monitor runs in Manual mode only; a mode that was already Auto left it running.
      if (_DVOperationMode == DVOperationMode.Auto)
      {
        DVStopMonitor();
      }
      D2DSetActiveDevice(captureDevice);

      captureDevice = null;
    }

    /// <summary>
    /// Returns true in every case; an active capture is stopped, and for disc targets the capture
    /// button is disabled.
    /// </summary>
    protected override bool CaptureAbortFunction()
    {
      if (GGDeviceIOManager.GetInstance().IsCapturing == false)
      {
        return true;
      }

      ExecuteCaptureVideoBT(false);

      if (IsToDevice)
      {
        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
      }

      return true;
    }

    /// <summary>
    /// Takes seconds from bits 8–15, minutes from bits 16–23 and hours from bits 24–31, ignoring
    /// the low byte. For example, 0x01020300 gives 1 h 2 min 3 s.
    /// </summary>
    private void GetTimeCode(uint nTime, out uint h, out uint m, out uint s)
    {
      uint ss = (nTime >> 8) & 0xFF;
      uint mm = (nTime >> 16) & 0xFF;
      uint hh = (nTime >> 24) & 0xFF;

      s = ss;
      m = mm;
      h = hh;
    }

    /// <summary>
    /// Tape position in seconds at capture start; elapsed capture time is measured from it.
    /// </summary>
    private double _BaseTime;

    private void GetBaseTime(uint nTime)
    {
      uint H, M, S;
      GetTimeCode(nTime, out H, out M, out S);
      TimeSpan t = new TimeSpan((int)H, (int)M, (int)S);
      _BaseTime = t.TotalSeconds;
    }

    /// <summary>
    /// The h, m and s passed in are not used; the time code is read from the deck. On the first
    /// call after a start, the base time is recorded, or set to zero for full-tape capture. Elapsed
    /// time is the current time minus the base, or zero if the tape is behind the base; for
    /// example, base 00:10:00 and now 00:12:30 give 150 s, which is 0 h 2 min 30 s.
    /// </summary>
    protected override void CheckCaptureEndTime(uint h, uint m, uint s)
    {

      if (_CaptureBaseView == null || GGDeviceIOManager.GetInstance().IsCapturing == false)
      {
        return;
      }

      uint nTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
      if (_StartCaptureFlag)
      {
        GetBaseTime(nTime);
        if ((IsToEvent && _DVCaptureOptionPanel.FullTapeCheckBox.IsChecked == true) ||
            (IsToDevice && _DVCaptureOptionPanel != null && _DVCaptureOptionPanel.FullTapeRadioButton.IsChecked == true))
        {
          _BaseTime = 0;
        }

        _StartCaptureFlag = false;
      }

      GetTimeCode(nTime, out h, out m, out s);

      TimeSpan timeSpan = new TimeSpan((int)h, (int)m, (int)s);

      double dblCaptureSeconds = timeSpan.TotalSeconds;
      if (_BaseTime > dblCaptureSeconds)
      {
        dblCaptureSeconds = 0;
      }
      else
      {
        dblCaptureSeconds -= _BaseTime;
      }
      TimeSpan captureSeconds = TimeSpan.FromSeconds(dblCaptureSeconds);
      h = (uint)captureSeconds.Hours;
      m = (uint)captureSeconds.Minutes;
      s = (uint)captureSeconds.Seconds;

      // Calls the base directly because this class's own SetCaptureTimeCode override is empty.
      base.SetCaptureTimeCode(h, m, s);

      SetTimeCode(nTime); // For Play Control Panel

      if (IsToEvent)
      {
        // Event imports check free space on the import folder's drive and call ContinueCapture
        // when it drops below the minimum. They then return, so the record end time below applies
        // only to disc targets.
        DriveInfo importDrive = new DriveInfo(Directory.GetDirectoryRoot(this.ImportDeviceDataModel.ImportFolder));
        if (importDrive.TotalFreeSpace < _MinCaptureFreeSpace)
          ContinueCapture(h, m, s);
        return;
      }

      if (h == 0 && m == 0 && s == 0)
      {
        return;
      }
      uint nRecordSeconds = h * 3600 + m * 60 + s;
      uint nRecordEndSeconds = this.CaptureDeviceDataModel.HourEndTime * 3600 + this.CaptureDeviceDataModel.MinEndTime * 60 + this.CaptureDeviceDataModel.SecEndTime;

      Trace.WriteLine("nRecordSeconds is" + nRecordSeconds.ToString(), "[MediaImporter][CaptureDeviceImportPlugin]");
      Trace.WriteLine("nRecordEndSeconds is" + nRecordEndSeconds.ToString(), "[MediaImporter][CaptureDeviceImportPlugin]");

      // An end time of zero means no limit. Otherwise capture stops once elapsed time passes it;
      // for example, an end time of 00:30:00 (1800 s) stops at 1801 s.
      if ((nRecordSeconds > nRecordEndSeconds) && (nRecordEndSeconds != 0))
      {
        Trace.WriteLine("Capture Abort by Record Time", "[MediaImporter][CaptureDeviceImportPlugin]");
        ExecuteCaptureVideoBT(false);
        _CaptureBaseView.CapturePanel.CaptureVideoBT.IsEnabled = false;
      }
    }

    /// <summary>
    /// Left empty so that callers going through the virtual method do not overwrite the display;
    /// CheckCaptureEndTime updates it through the base.
    /// </summary>
    protected override void SetCaptureTimeCode(uint h, uint m, uint s)
    {
    }

    /// <summary>
    /// HDV devices get no scan, no mode switch and no visible settings, and are switched to manual
    /// mode. Split-by-scene is unchecked on every call and enabled only when the device supports
    /// it.
    /// </summary>
    protected override void EnableCaptureControls(bool bIsEnabled)
    {
      base.EnableCaptureControls(bIsEnabled);

      bool bIsHDV = _DVImportViewModel.IsHDV;

      if (_DVControlPanel != null)
      {
        _DVControlPanel.IsEnabled = bIsEnabled;
      }

      if (_AutoModePanel != null)
      {
        _AutoModePanel.ScanButton.IsEnabled = bIsEnabled && (!bIsHDV);
      }

      if (_DVCaptureOptionPanel != null)
      {
        _DVCaptureOptionPanel.SplitBySceneCheckBox.IsChecked = false;
        _DVCaptureOptionPanel.SplitBySceneCheckBox.IsEnabled = bIsEnabled && _DVImportViewModel.CanSplitByScene;
      }

      if (_CaptureBaseView != null)
      {
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = bIsEnabled && (!bIsHDV);
        _CaptureBaseView.SettingsPanel.Visibility = _CaptureBaseView.A_MModeChangePanel.Visibility = bIsHDV ? Visibility.Hidden : Visibility.Visible;

        if (bIsHDV)
        {
          _CaptureBaseView.ManualModeRadio.IsChecked = true;
        }
      }
    }

    /// <summary>
    /// The transport, options and mode switch follow capture state. Disc targets also apply the D2D
    /// status rules.
    /// </summary>
    protected override void EnableUIForCaptureVideo(bool bIsEnabled)
    {
      base.EnableUIForCaptureVideo(bIsEnabled);

      if (_DVControlPanel != null)
      {
        _DVControlPanel.IsEnabled = bIsEnabled;
      }

      if (_DVCaptureOptionPanel != null)
      {
        _DVCaptureOptionPanel.IsEnabled = bIsEnabled;
      }

      bool bIsHDV = _DVImportViewModel.IsHDV;

      if (_CaptureBaseView != null)
      {
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = bIsEnabled && (!bIsHDV);
      }

      if(IsToDevice)
      {
        D2DEnableUIForCaptureVideo(bIsEnabled, bIsHDV);
      }
    }

    /// <summary>
    /// Leaving capture mode stops playback. The mode switch and settings are shown only in capture
    /// mode with a non-HDV device.
    /// </summary>
    protected override void CapturePluginChangeModeExtraWork(bool bIsCaptureMode)
    {
      if (bIsCaptureMode == false && this.CaptureDeviceDataModel.CurrentMediaDevice != null)
      {
        StopPlay();
      }

      if (_CaptureBaseView != null)
      {
        _CaptureBaseView.A_MModeChangePanel.Visibility = _CaptureBaseView.SettingsPanel.Visibility = bIsCaptureMode ? Visibility.Visible : Visibility.Collapsed;
        _CaptureBaseView.A_MModeChangePanel.IsEnabled = bIsCaptureMode;

        if (GetDVDataModel().CurrentMediaDevice == null || _DVImportViewModel.IsHDV)
        {
          _CaptureBaseView.A_MModeChangePanel.Visibility = _CaptureBaseView.SettingsPanel.Visibility = Visibility.Collapsed;
          _CaptureBaseView.A_MModeChangePanel.IsEnabled = false;
        }
      }
    }

    /// <summary>
    /// Setting the format combo's index raises its selection handler, which applies the HDV or DV
    /// settings rules.
    /// </summary>
    protected override int SetCaptureFormats(bool bIsDVBT)
    {
      int i = base.SetCaptureFormats(bIsDVBT);

      if (_DVSettingPanel != null)
      {
        _DVSettingPanel.VideoFormatComboBox.SelectedIndex = i;
      }

      return i;
    }

    /// <summary>
    /// Returns true at once when full tape is not chosen for the current target. Disc targets first
    /// ask through the dialog and return false on Cancel. Event targets rewind without asking. A
    /// true result after rewinding starts means the capture begins later, from
    /// EndCaptureFullTapeRewindingFunction.
    /// </summary>
    protected override bool StartCapturePreWork()
    {
      if ((_DVCaptureOptionPanel.FullTapeCheckBox.IsChecked == false && IsToEvent) ||
          (_DVCaptureOptionPanel.FullTapeRadioButton.IsChecked == false && IsToDevice))
      {
        return true;
      }

      bool bRet = true;

      if (IsToDevice)
      {
        ShowFullTapeSettingPanel(ref bRet);
      }

      if (bRet)
      {
        StartCaptureFullTapeRewind();
      }

      return bRet;
    }

    /// <summary>
    /// True while the full-tape rewind thread runs; StopCaptureFullTapeRewind checks it.
    /// </summary>
    bool _IsDVCatpureFullTapeRewinding = false;

    /// <summary>
    /// Marks the pre-work as failed until the rewind ends, so the import is not treated as started
    /// while the tape is still rewinding.
    /// </summary>
    private void StartCaptureFullTapeRewind()
    {
      //Make UI Import Start. Could not process other UI enable.
      // Setting before import
      this.ImportDeviceDataModel.ImportPreWorkFailed = true;
      _IsDVCatpureFullTapeRewinding = true;
      new Thread(new ParameterizedThreadStart(CaptureFullTapeRewindingFunction))
      {
        Name = "CaptureFullTapeRewindingThread Thread"
      }.Start(null);
    }

    /// <summary>
    /// Stops the deck, starts rewinding and re-enables the manual grid, then polls each second and
    /// posts the time code until the mode is no longer RW. The loop ends either when rewinding
    /// reaches the tape start or when StopCaptureFullTapeRewind stops the deck.
    /// </summary>
    private void CaptureFullTapeRewindingFunction(object o)
    {
      bool bIsAbort = false;
      StopFunction();
      Thread.Sleep(1000);
      GGDeviceIOManager.GetInstance().ExeCuteTapeDeviceControl(_ETapeDeviceExeAction.ePLUGIN_TAPEDEVICE_EXEACTION_RW, 0, 0);
      // Enable Capture Now
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidDelegate(() =>
      {
        _CaptureBaseView.ManualModeGrid.IsEnabled = true;
      }));
      Thread.Sleep(System.TimeSpan.FromSeconds(5));

      while (true)
      {
        _ETapeDeviceControlMode eMode = GGDeviceIOManager.GetInstance().GetTapeDeviceControlMode();
        if (eMode != _ETapeDeviceControlMode.ePLUGIN_TAPEDEVICE_CONTROLMODE_RW)
        {
          Trace.WriteLine("Rewind Abort", "[MediaImporter][DVImporter][FullTapeCapture]");
          bIsAbort = true;
          break;
        }
        uint nTime = GGDeviceIOManager.GetInstance().GetTapeDeviceControlStatus(_ETapeDeviceControlStatus.ePLUGIN_TAPEDEVICE_CONTROLSTATUS_MARKIN);
        Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Input, new VoidOneDelegate(CaptureFullTapeRewindUpdateTimeCode), nTime);
        Thread.Sleep(1000);
      }

      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(EndCaptureFullTapeRewindingFunction), bIsAbort);
    }

    private void CaptureFullTapeRewindUpdateTimeCode(object o)
    {
      uint nTime = (uint)o;
      SetTimeCode(nTime);
    }

    /// <summary>
    /// Runs on the UI thread. If the capture button is still checked or indeterminate, the capture
    /// command starts; otherwise the manual grid is re-enabled. The rewinding flag is cleared last.
    /// </summary>
    private void EndCaptureFullTapeRewindingFunction(object o)
    {
      this.ImportDeviceDataModel.ImportPreWorkFailed = false;

      if (_CaptureBaseView != null)
      {
        if (_CaptureBaseView.CapturePanel.CaptureVideoBT.IsChecked == true || _CaptureBaseView.CapturePanel.CaptureVideoBT.IsChecked == null)
        {
          this.CaptureDeviceViewModel.CaptureVideoCommandModel.OnExecute(null, null);
        }
        else
        {
          _CaptureBaseView.ManualModeGrid.IsEnabled = true;
        }
      }
      _IsDVCatpureFullTapeRewinding = false;
    }

    protected override bool StopCatpurePreWork()
    {
      return StopCaptureFullTapeRewind();
    }

    /// <summary>
    /// Stopping the deck during a rewind makes the rewind thread leave its loop. Returning true
    /// tells the caller the stop was handled as part of pre-work.
    /// </summary>
    private bool StopCaptureFullTapeRewind()
    {
      if (_IsDVCatpureFullTapeRewinding)
      {
        // Stop Rewind;
        StopFunction();
        this.ImportDeviceDataModel.ImportPreWorkFailed = true;
        return true;
      }
      return false;
    }

    #region Exit

    /// <summary>
    /// Stops any item playback by toggling its handle before the base exit runs.
    /// </summary>
    protected override void ExitButton_Click_for_Capture(object sender, RoutedEventArgs e)
    {
      if (_CurrentPlayHandle != null)
      {
        PlayHandle_ButtonClick(_CurrentPlayHandle);
      }

      base.ExitButton_Click_for_Capture(sender, e);
    }

    #endregion

    #region Device Add/Remove

    /// <summary>
    /// Device events are posted to the UI thread at Send priority.
    /// </summary>
    protected override void DeviceAdded(MediaDevice md)
    {
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceAdded2), md);
    }

    private void DeviceAdded2(object o)
    {
      MediaDVDevice mediaDVDevice = o as MediaDVDevice;
      if (mediaDVDevice != null)
      {
        AddDevice(mediaDVDevice);
      }

      // When exactly one device is listed, it is selected, which triggers the device setup.
      if (this.ImportDeviceDataModel.DeviceList.Count == 1)
      {
        _CaptureBaseView.ChooseDevicePanel.DeviceComboBox.SelectedIndex = 0;
      }
      mediaDVDevice = null;
    }

    protected override void DeviceRemoved(MediaDevice md)
    {
      Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Send, new VoidOneDelegate(DeviceRemoved2), md);
    }

    /// <summary>
    /// Non-DV devices are ignored; DV devices go through the base removal steps.
    /// </summary>
    private void DeviceRemoved2(object o)
    {
      MediaDVDevice mediaDVDevice = o as MediaDVDevice;
      if (mediaDVDevice == null)
      {
        return;
      }

      DeviceRemoveBehavior(mediaDVDevice);
      mediaDVDevice = null;
    }
    #endregion

    /// <summary>
    /// Builds the settings, transport, auto, mode and option panels in order, then switches to auto
    /// mode. The two-way binding makes the auto panel's time-code checkbox mirror the option
    /// panel's checkbox.
    /// </summary>
    protected override void ReLayoutView()
    {
      //Change Views
      base.ReLayoutView();

      //Preview panel
      _CaptureBaseView.PluginTB.Text = ResourceLoader.LoadString("IMPORTER_CAPTURE_CAMCODER");
      _CaptureBaseView.DVTimeCode.Visibility = Visibility.Visible;
      
      //Settings panel
      AddDVSettingPanel();

      //Capture panel
      AddDVControlPanel();
      
      AddAutoModePanel();
      AddModeChangeButton();
      AddDVCaptureOptionPanel();

      ChangeDVOperationMode(DVOperationMode.Auto);

      if(_AutoModePanel != null && _DVCaptureOptionPanel != null)
      {
        System.Windows.Data.Binding binding = new System.Windows.Data.Binding("IsChecked");
        binding.Source = _DVCaptureOptionPanel.ImportTimeCodeCheckBox;
        binding.Mode = System.Windows.Data.BindingMode.TwoWay;
        _AutoModePanel.ImportTimeCodeCheckBox.SetBinding(CheckBox.IsCheckedProperty, binding);
      }
      
    }

    /// <summary>
    /// Undoes ReLayoutView: the binding is cleared on both checkboxes, and each panel's handlers
    /// and item sources are removed before it is detached and nulled. The full-tape, burn and
    /// add-to-library panels are dropped as well.
    /// </summary>
    protected override void UnReLayoutView()
    {
      if (_AutoModePanel != null && _DVCaptureOptionPanel != null)
      {
        System.Windows.Data.BindingOperations.ClearBinding(_DVCaptureOptionPanel.ImportTimeCodeCheckBox, CheckBox.IsCheckedProperty);
        System.Windows.Data.BindingOperations.ClearBinding(_AutoModePanel.ImportTimeCodeCheckBox, CheckBox.IsCheckedProperty);
      }

      if (_DVSettingPanel != null)
      {
        _DVSettingPanel.VideoFormatComboBox.ItemsSource = null;
        _DVSettingPanel.VideoFormatComboBox.SelectionChanged -= VideoFormatComboBox_SelectionChanged;

        _DVSettingPanel.QuailtyComboBox.ItemsSource = null;
        _DVSettingPanel.QuailtyComboBox.SelectionChanged -= QuailtyComboBox_SelectionChanged;

        _DVSettingPanel.Ratio4_3RadioButton.Checked -= RatioRadioButton_Checked;
        _DVSettingPanel.Ratio4_3RadioButton.Unchecked -= RatioRadioButton_Checked;
        _DVSettingPanel.Ratio16_9RadioButton.Checked -= RatioRadioButton_Checked;
        _DVSettingPanel.Ratio16_9RadioButton.Unchecked -= RatioRadioButton_Checked;

        _DVSettingPanel.ScanStartPosComboBox.ItemsSource = null;
        _DVSettingPanel.ScanStartPosComboBox.SelectionChanged -= ScanStartPosComboBox_SelectionChanged;

        _DVSettingPanel.ScanSpeedComboBox.ItemsSource = null;
        _DVSettingPanel.ScanSpeedComboBox.SelectionChanged -= ScanSpeedComboBox_SelectionChanged;
        _CaptureBaseView.SettingsPanel.RemoveContent(_DVSettingPanel);
      }
      _DVSettingPanel = null;

      if (_DVControlPanel != null)
      {
        _DVControlPanel.PlayButton.Click -= PlayButton_Click;
        _DVControlPanel.ForwardButton.Click -= ForwardButton_Click;
        _DVControlPanel.RewindButton.Click -= RewindButton_Click;
        _DVControlPanel.StopButton.Click -= StopButton_Click;
        _CaptureBaseView.CaptureGrid.Children.Remove(_DVControlPanel);
      }
      _DVControlPanel = null;

      _CaptureBaseView.AutoModeRadio.Checked -= AutoModeRadio_Checked;
      _CaptureBaseView.ManualModeRadio.Checked -= ManualModeRadio_Checked;
      if (_AutoModePanel != null)
      {
        _AutoModePanel.ScanButton.Click -= ScanButton_Click;
        _AutoModePanel.MediaListBox.ItemsSource = null;
        _AutoModePanel.MediaListBox.GroupLBSelectionChanged -= MediaListBox_GroupLBSelectionChanged;
        _CaptureBaseView.AutoModeGrid.Children.Remove(_AutoModePanel);
      }
      _AutoModePanel = null;

      if (_DVCaptureOptionPanel != null)
      {
        RemoveValueChangedNotify();

        _CaptureBaseView.CaptureGrid.Children.Remove(_DVCaptureOptionPanel);
      }
      _DVCaptureOptionPanel = null;

      RemoveFullTapeSettingPanel();
      RemoveCreateVideoDiscPanel();
      OEMUnRelayoutView();
    }

    /// <summary>
    /// Sends the split-by-scene choice to the device as 1 or 0 before an event capture.
    /// </summary>
    protected override void PreCheckingForToEvent()
    {
      int bIsSplitByScene = (_DVCaptureOptionPanel.SplitBySceneCheckBox.IsChecked == true) ? 1 : 0;
      GGDeviceIOManager.GetInstance().EnableTapeDeviceSplitByScene(this.ImportDeviceDataModel.CurrentMediaDevice.DeviceIODevice, bIsSplitByScene);
    }

    protected override void DVStartMonitor()
    {
      StartMonitorThread();
    }

    protected override void DVStopMonitor()
    {
      WaitMonitorThreadStop();
    }

    /// <summary>
    /// HDV uses -1 as its quality; DV uses the combo index.
    /// </summary>
    protected override void SetCaptureQuality()
    {
      if (_DVImportViewModel.IsHDV)
      {
        this.CaptureDeviceDataModel.CurrentQuality = -1;
      }
      else
      {
        this.CaptureDeviceDataModel.CurrentQuality = _DVSettingPanel.QuailtyComboBox.SelectedIndex;
      }
    }

    /// <summary>
    /// Must run before any member that reads the data model properties.
    /// </summary>
    protected override void CreateViewModel()
    {
      _DVImportViewModel = new DVImportViewModel();
    }

    protected override void DeleteViewModel()
    {
      _DVImportViewModel = null;
    }
    #region Capture对象
    public override _ECapDevTimeBase GetCaptureDeviceTimeBase()
    {
      return GGDeviceIOManager.GetInstance().GetDVHDVTimeBase();
    }

    /// <summary>
    /// HDV reports 1440×1080; DV uses the base resolution.
    /// </summary>
    public override CaptureResolution GetCaptureDeviceResolution()
    {
      if (_DVImportViewModel.IsHDV)
        return new CaptureResolution(1440, 1080);
      return base.GetCaptureDeviceResolution();
    }

    /// <summary>
    /// HDV is always 16:9. The AUTO ratio takes 16:9 or 4:3 from the tape detection in
    /// SetCurrentDevice; a chosen ratio comes from the base.
    /// </summary>
    public override CaptureRatio GetCaptureDeviceRatio()
    {
      if (_DVImportViewModel.IsHDV)
        return CaptureRatio.CAP_RATIO_16_9;

      if (CaptureDeviceDataModel.CurrentCaptureRatio == CaptureRatio.CAP_RATIO_AUTO)
      {
        if (!_DVImportViewModel.Is16_9DVTape)
        {
          return CaptureRatio.CAP_RATIO_4_3;
        }
        else
          return CaptureRatio.CAP_RATIO_16_9;
      }
      else
        return base.GetCaptureDeviceRatio();
    }

    /// <summary>
    /// HDV returns a fixed 25000; DV uses the base rate.
    /// </summary>
    public override uint GetCaptureDeviceBitRate()
    {
      if (_DVImportViewModel.IsHDV)
      {
        return 25000;
      }
      return base.GetCaptureDeviceBitRate();
    }

    /// <summary>
    /// The MPEG-2-ready quality returns the same fixed 25000 as HDV; other qualities use the base
    /// rate.
    /// </summary>
    public override uint GetCaptureDeviceBitRate(CaptureQuality captureQuality)
    {
      if (captureQuality == CaptureQuality.E_CAPTURE_QUALITY_MPEG2READY)
      {
        return 25000;
      }

      return base.GetCaptureDeviceBitRate(captureQuality);
    }
    #endregion
  }
}
