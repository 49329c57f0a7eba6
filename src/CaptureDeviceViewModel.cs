/*
 * Provides capture commands for a view model: a video command that toggles recording and an image
 * command that grabs a still. Both read their settings from one shared data model given to
 * CreateCommand. Derived view models must call CreateCommand, or the two command properties return
 * null. Video starts go through the GGDeviceIOManager singleton, or through a D2DDataModel once
 * SetD2DDataModel has supplied one. Whether an execution starts or stops recording is decided by
 * the manager's IsCapturing flag.
 */
using System;
using System.ComponentModel;
using System.Windows.Input;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Create.Authoring;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;

using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class CaptureDeviceViewModel : INotifyPropertyChanged
    {
        #region Command

        /// <summary>
        /// Both command fields stay null until CreateCommand runs. The public properties expose
        /// them typed as CommandModel, so callers cast to CaptureVideoCommand to reach
        /// SetD2DDataModel or CaptureVideoFailedNotify.
        /// </summary>
        private CommandModel _CaptureVideoCommand;
        private CommandModel _CaptureImageCommand;

        public class CaptureCommandModel : CommandModel
        {
            /// <summary>
            /// Set by each derived constructor. Commands read its values at execute time, so
            /// changes made to the model after construction take effect on the next execution.
            /// </summary>
            protected CaptureDeviceDataModel _CaptureDeviceDataModel;

            public CaptureCommandModel()
                : base()
            {}

            /// <summary>
            /// Does nothing; derived commands replace it with the actual capture work.
            /// </summary>
            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                
            }
        }

        public class CaptureVideoCommand : CaptureCommandModel
        {
            /// <summary>
            /// Raised only when GGDeviceIOManager.StartCaptureVideo returns false on the manager
            /// path.
            /// </summary>
            public event VoidDelegate CaptureVideoFailedNotify;

            /// <summary>
            /// When non-null, new recordings start through this model with an end time instead of
            /// through the manager.
            /// </summary>
            private D2DDataModel _d2dDataModel;

            public CaptureVideoCommand(CaptureDeviceDataModel captureDeviceDataModel)
            { 
                _CaptureDeviceDataModel = captureDeviceDataModel; 
            }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                // The command acts as a toggle: while the manager reports a capture in progress,
                // executing it stops recording instead of starting another.
                if (GGDeviceIOManager.GetInstance().IsCapturing)
                {
                    GGDeviceIOManager.GetInstance().StopCaptureVideo(_CaptureDeviceDataModel.CurrentMediaDevice.DeviceIODevice);
                    if (null != _d2dDataModel)
                    {
                        _d2dDataModel.StopD2DCaptureVideo();
                    }
                }
                else
                {
                    // Starting is skipped entirely when the import preparation failed, with no
                    // failure notification.
                    if (_CaptureDeviceDataModel.ImportPreWorkFailed)
                    {
                        return;
                    }

                    if (null == _d2dDataModel)
                    {
                        if (false == GGDeviceIOManager.GetInstance().StartCaptureVideo(_CaptureDeviceDataModel.CurrentMediaDevice.DeviceIODevice,
                                                                                   _CaptureDeviceDataModel.ImportFolder,
                                                                                   _CaptureDeviceDataModel.CapDevTimeBase,
                                                                                   _CaptureDeviceDataModel.CaptureVideoFormat,
                                                                                   _CaptureDeviceDataModel.CurrentQuality,
                                                                                   _CaptureDeviceDataModel.CurrentCaptureRatio,
                                                                                   _CaptureDeviceDataModel.UseAC3AudioCodec))
                        {
                            if (null != CaptureVideoFailedNotify)
                            {
                                CaptureVideoFailedNotify();
                            }
                        }
                    }
                    else
                    {
                        UInt32 sec = 0;

                        // Converts the configured end time to seconds, e.g. 1 h, 2 min, 5 s gives
                        // 3600 + 120 + 5 = 3725.
                        sec = _CaptureDeviceDataModel.HourEndTime * 3600
                            + _CaptureDeviceDataModel.MinEndTime * 60
                            + _CaptureDeviceDataModel.SecEndTime;

                        _d2dDataModel.CaptureVideo(_CaptureDeviceDataModel.CapDevTimeBase,
                                                   _CaptureDeviceDataModel.ImportFolder,
                                                   _CaptureDeviceDataModel.CaptureVideoFormat,
                                                   sec,
                                                   _CaptureDeviceDataModel.CurrentQuality,
                                                   _CaptureDeviceDataModel.CurrentCaptureRatio,
                                                   _CaptureDeviceDataModel.UseAC3AudioCodec);
                    }
                }
            }

            /// <summary>
            /// Chooses the capture path. A non-null model makes later starts use it and is bound to
            /// the current device cast as IDeviceIOCaptureDevice, which is null if the device does
            /// not implement that interface. Passing null returns starts to the manager.
            /// CurrentMediaDevice must be set when the argument is non-null.
            /// </summary>
            public void SetD2DDataModel(D2DDataModel d2dDataModel)
            {
                _d2dDataModel = d2dDataModel;
                if (null != _d2dDataModel)
                {
                    _d2dDataModel.SetActiveDevice(this._CaptureDeviceDataModel.CurrentMediaDevice.DeviceIODevice as IDeviceIOCaptureDevice);
                }
            }
        }

        public class CaptureImageCommand : CaptureCommandModel
        {
            public CaptureImageCommand(CaptureDeviceDataModel captureDeviceDataModel)
            { _CaptureDeviceDataModel = captureDeviceDataModel; }

            public override void OnExecute(object sender, ExecutedRoutedEventArgs e)
            {
                if (_CaptureDeviceDataModel.ImportPreWorkFailed)
                {
                    return;
                }

                // Captures a still into ImportFolder on the current device, using the model's
                // image format and quality; unlike video, this is not a toggle.
                GGDeviceIOManager.GetInstance().CaptureImage(_CaptureDeviceDataModel.CurrentMediaDevice.DeviceIODevice, 
                                                             _CaptureDeviceDataModel.ImportFolder,
                                                             _CaptureDeviceDataModel.CaptureImageFormat, 
                                                             1,
                                                             _CaptureDeviceDataModel.CaptureImageQuality);
            }
        }

        #endregion

        #region Constructors

        public CaptureDeviceViewModel()
        { 
        }

        #endregion

        #region Functions implements

        /// <summary>
        /// Important Fucntion to add command into View Model, also it is one part of Command Pattern.
        /// </summary>
        protected void CreateCommand(CaptureDeviceDataModel captureDeviceDataModel)
        {
            // Both commands receive the same data model instance, so one change to its folder,
            // device or formats affects both.
            _CaptureVideoCommand = new CaptureVideoCommand(captureDeviceDataModel);
            _CaptureImageCommand = new CaptureImageCommand(captureDeviceDataModel);
        }

        #endregion

        #region Properties 

        public CommandModel CaptureVideoCommandModel
        {
            get { return _CaptureVideoCommand; }
        }

        public CommandModel CaptureImageCommandModel
        {
            get { return _CaptureImageCommand; }
        }

        #endregion

        #region Can't delete it,it can handles the change of data.

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; nothing happens when no handler is attached.
        /// </summary>
        protected void OnPropertyChanged(String strProperty)
        {
            if(null != PropertyChanged)
            {
                PropertyChanged(this,new PropertyChangedEventArgs(strProperty));
            }
        }       

        #endregion

    }
}
