/*
 * Sets up and tears down the disc settings stage for a plugin. InstallD2DMiscSetting builds the
 * data model, settings view and view model, then hooks the next button, the project format list
 * and the model callback. UnInstallD2DMiscSetting waits out a cancelled burn, aborts any
 * conversion, releases the model and unhooks the same handlers. Between the two calls, the next
 * button checks the project name and, if it passes, leaves the settings page and returns to the
 * plugin view. The other two handlers forward events to the plugin.
 */
#region using namespace
using System;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using Cyrofen.FensaVik.Create.Authoring;
using Cyrofen.FensaVik.Create.AuthoringCore;
using Cyrofen.FensaVik.DeviceIOWrapper;
using UnifiedDeviceIOLib;
#endregion

namespace Cyrofen.FensaVik.MediaImporter
{
    public class Direct2DiscHelper
    {
        /// <summary>
        /// Set by the constructor and cleared at the end of uninstall; after that the helper has no
        /// plugin to build from.
        /// </summary>
        private IDirect2DiscPlugin _D2DPlugin = null;
        private D2DDataModel _d2dDataModel = null;
        private D2DSettingView _d2dSettingView = null;
        private D2DSettingViewModel _d2dSettingViewModel = null;
        /// <summary>
        /// Set true when uninstall interrupts a conversion or composition, and reset to false by
        /// each install.
        /// </summary>
        private bool _convertAbort = false;
        private bool _discInserted = false;
        /// <summary>
        /// Only uninstall sets this field (to false); callers set it true through DiscFormated.
        /// </summary>
        private bool _discFormated = false;
        public Direct2DiscHelper(IDirect2DiscPlugin d2dPlugin)
        {
            _D2DPlugin = d2dPlugin;
        }
        public D2DDataModel D2DDataModel
        {
            get
            {
                return _d2dDataModel;
            }
        }
        public D2DSettingView D2DSettingView
        {
            get
            {
                return _d2dSettingView;
            }
        }
        public D2DSettingViewModel D2DSettingViewModel
        {
            get
            {
                return _d2dSettingViewModel;
            }
        }

        public bool DiscInserted
        {
            get
            {
                return _discInserted;
            }
            set
            {
                _discInserted = value;
            }
        }

        public bool DiscFormated
        {
            get
            {
                return _discFormated;
            }
            set
            {
                _discFormated = value;
            }
        }

        public bool ConvertAbort
        {
            get
            {
                return _convertAbort;
            }
            set
            {
                _convertAbort = value;
            }
        }
        #region MISC RUNTIME

        /// <summary>
        /// The project name must be 1 to 16 characters long and contain no character from
        /// Path.GetInvalidFileNameChars. For example, 17 characters gets the too-long message, and
        /// "My*Trip" fails on '*'. Navigation happens only if every test passes.
        /// </summary>
        private void D2DHelper_NextBtn_Click(object sender, RoutedEventArgs e)
        {
            //check

            #region begin check project name

            //Need check the project name valided!!
            string project_name = _d2dDataModel.coreController.DataModel.projectName;
            bool check = true;
            int maxChar = 16;
            if (project_name.Length <= 0)//	chars too few
            {
                // Dispatcher.Invoke runs the message box on the application's UI thread and waits
                // for it; the invalid-character box further down is shown directly, without the
                // dispatcher.
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (TDelegate0)delegate()
                    {
                        _D2DPlugin.ApplicationService.MessageBox.Show(String.Format(Cyrofen.FensaVik.Create.Authoring.ResourceLoader.LoadString("MIN_CHARS_OF_DISC_NAME")), MessageBoxButton.OK);
                    }
                );
                check = false;
            }
            else if (project_name.Length > maxChar)// chars too many
            {
                Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                    (TDelegate0)delegate()
                    {
                        // maxChar is passed as the format argument, so the message can show the
                        // 16-character limit.
                        _D2DPlugin.ApplicationService.MessageBox.Show(String.Format(Cyrofen.FensaVik.Create.Authoring.ResourceLoader.LoadString("MAX_CHARS_OF_DISC_NAME"), maxChar), MessageBoxButton.OK);
                    }
                );
                check = false;
            }
            else//	check valid
            {
                char[] invalidFileNameChar = Path.GetInvalidFileNameChars();
                // The "&& check" in the loop condition stops the outer scan after the first bad
                // character, and break ends the inner scan, so only one message is shown however
                // many bad characters there are.
                for (int i = 0; i < project_name.Length && check; i++)
                {
                    char c = project_name[i];
                    for (int n = 0; n < invalidFileNameChar.Length; n++)
                    {
                        if (invalidFileNameChar[n] == c)
                        {
                            check = false;
                            _D2DPlugin.ApplicationService.MessageBox.Show(Cyrofen.FensaVik.Create.Authoring.ResourceLoader.LoadString("INVALID_CHARS"), MessageBoxButton.OK);
                            break;
                        }
                    }
                }
            }

            #endregion

            //if pass name check, go setting main page
            if (check)
            {
                //leave d2d setting page
                _d2dSettingViewModel.LeaveSettingPage();
                // Both settings pages are left before the plugin view is enabled and navigated to.
                _D2DPlugin.LeaveD2DMenuSettingPage();

                //d2dPlugin->wb MAIN >>

                (_D2DPlugin.PluginView as UIElement).IsEnabled = true;
                // The view is enabled on the line above first, so it accepts input as soon as it
                // is shown.
                _D2DPlugin.ApplicationService.Navigate(_D2DPlugin.PluginView);
            }

        }

        /// <summary>
        /// Passes data model messages to the plugin unchanged; hooked during install and unhooked
        /// during uninstall.
        /// </summary>
        private void D2DHelper_D2dDataModel_callback(D2DDataModel.DTDMessage msg, object sender)
        {
            _D2DPlugin.D2dDataModel_Callback(msg, sender);
        }

        /// <summary>
        /// Tells the plugin the project format changed; the selection arguments are not passed on.
        /// </summary>
        private void D2DHelper_ProjectFmt_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            _D2DPlugin.ProjectFmt_SelectionChanged();
        }

        #endregion  //end of runtime


        /// <summary>
        /// If the data model cannot be built, the error is shown and nothing more is set up, so
        /// D2DDataModel stays null.
        /// </summary>
        public void InstallD2DMiscSetting(int supportFormat)
        {
            System.Diagnostics.Trace.WriteLine("InstallD2DMiscSetting Begin------------------------------------------------------------", "D2DDevice");

            #region runtime

            // Only the data model's construction is guarded; supportFormat goes straight to it,
            // and the view and view model built after it are not inside this try.
            try
            {
                System.Diagnostics.Trace.WriteLine("new D2DDataModel", "D2DDevice");
                _d2dDataModel = new D2DDataModel(_D2DPlugin.ApplicationService, supportFormat);   //install d2d core
            }
            catch (Exception e)
            {
                ImportHelper.ShowExceptionMessage(e, "Install D2DMiscSetting Error",
                    "[MediaImporter][Direct2DiscHelper][InstallD2DMiscSetting]");
                return;
            }

            System.Diagnostics.Trace.WriteLine("new D2DSettingView", "D2DDevice");
            _d2dSettingView = new D2DSettingView();

            System.Diagnostics.Trace.WriteLine("new D2DSettingViewModel", "D2DDevice");
            // Needs both the view and the data model, so it has to be built after them.
            _d2dSettingViewModel = new D2DSettingViewModel(_d2dSettingView, _d2dDataModel);


            // Each handler is a new delegate instance; uninstall removes it with a new, equal
            // delegate, which works because delegate equality compares target and method.
            _d2dSettingView.nextBtn.Click += new System.Windows.RoutedEventHandler(D2DHelper_NextBtn_Click);
            _d2dSettingView.projectFmt.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(D2DHelper_ProjectFmt_SelectionChanged);

            _d2dDataModel._callback += new D2DDataModel.D2DCallBack(D2DHelper_D2dDataModel_callback);

            // Clears an abort left from an earlier uninstall so a fresh setup does not start out
            // marked as aborted.
            _convertAbort = false;

            #endregion

            System.Diagnostics.Trace.WriteLine("InstallD2DMiscSetting End------------------------------------------------------------", "D2DDevice");

        }

        /// <summary>
        /// Needs a successful install first: the wait loop reads _d2dDataModel before the try
        /// block. Order matters: wait for the burn, abort conversion, Uninit, unlock the burner,
        /// unhook handlers, close the project, then drop references.
        /// </summary>
        public void UnInstallD2DMiscSetting()
        {
            /* added for burning cancel issue, wait burn thread completed before UI thread delete op */
            while (_d2dDataModel.coreController.burningStatus == CoreController.BurningStatus.BURNING &&
                _d2dDataModel.coreController.DataModel.burningInfo.cancelBurn == true)
            {
                // Checks once a second while the core is still BURNING with cancel requested, and
                // blocks the calling thread until the burn thread changes state; a burn without a
                // cancel request is not waited for.
                System.Diagnostics.Debugger.Log(0, "", "[dev debug]Wait Burn Thread terminate");
                System.Threading.Thread.Sleep(1000);
            }

            System.Diagnostics.Trace.WriteLine("UnInstallD2DMiscSetting Begin------------------------------------------------------------", "D2DDevice");
            try
            {
                // Abort only applies while converting or composing. The flag is set before
                // AbortConverting so readers of ConvertAbort see the abort, and the 500 ms sleep
                // gives it time to take effect before Uninit.
                if (_d2dDataModel.dtdStatus == D2DDataModel.DTDStatus.CONVERTING ||
                    _d2dDataModel.dtdStatus == D2DDataModel.DTDStatus.COMPOSING)
                {
                    _convertAbort = true;
                    _d2dDataModel.AbortConverting();
                    System.Threading.Thread.Sleep(500);
                }
                _d2dDataModel.Uninit();
                _discFormated = false;

                //restore burner active state
                CoreDataModel.burners.UnlockActiveBurner();

                #region runtime

                // Unhooked before the model is dropped, so the model no longer holds this helper
                // through the callback.
                _d2dDataModel._callback -= new D2DDataModel.D2DCallBack(D2DHelper_D2dDataModel_callback);

                _d2dSettingView.nextBtn.Click -= new System.Windows.RoutedEventHandler(D2DHelper_NextBtn_Click);
                _d2dSettingView.projectFmt.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(D2DHelper_ProjectFmt_SelectionChanged);

                // Closed while the model is still referenced here; it is set to null a few steps
                // below.
                _d2dDataModel.coreController.CloseProject();

                if (_d2dSettingViewModel != null)
                {
                    _d2dSettingViewModel.Uninitialize();
                }
                // All references are dropped, the plugin too; a later install then fails at its
                // first plugin access and reports the error through its catch.
                _d2dSettingViewModel = null;
                _d2dSettingView = null;
                _d2dDataModel = null;
                _D2DPlugin = null;
                #endregion
            }
            catch (Exception e)
            {
                // An exception stops the remaining steps, so handlers and references after the
                // failing step may stay set.
                ImportHelper.ShowExceptionMessage(e, "UnInstall D2DMiscSetting Error",
                    "[MediaImporter][Direct2DiscHelper][UnInstallPluginMiscSetting]");
            }

            System.Diagnostics.Trace.WriteLine("UnInstallD2DMiscSetting End------------------------------------------------------------", "D2DDevice");

        }
    }
}
