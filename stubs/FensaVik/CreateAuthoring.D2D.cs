// Stand-in for the host's Create.Authoring library (the direct-to-disc engine): only the members that
// src/ calls. The disc engine and burner are not here: no burner is present and no disc is
// inserted, so the engine never converts, burns or reports a disc; its checks answer "not ready".
// CoreController and CoreDataModel (namespace Create.AuthoringCore) sit in this lower assembly
// because the data model holds them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.Create.AuthoringCore;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.Create.Authoring
{
    public enum AspectRatio { AspectRatio_4_3, AspectRatio_16_9 }

    public partial class D2DDataModel
    {
        public delegate void D2DCallBack(DTDMessage msg, object sender);

        /// <summary>The engine's messages, in the spellings of both direct-to-disc plug-ins.</summary>
        public enum DTDMessage
        {
            START, START_BURNING, Burned, CONVERT_COMPLETE,
            INSERT_DISC, DiscInserted, REMOVE_DISC, DiscRemoved,
            NODISC, StatusNoDisc = NODISC, StatusReady, StatusDVDFormat,
            DISCUSED, DiscProtected, DiscNotSupported, NEED_PROMPT, DiscNeedErase,
            DISC_FORMATED, DiscFormatted = DISC_FORMATED, DiscFormattingPassed,
            FORMAT_FAILED, FormatDiscFailed = FORMAT_FAILED,
            NOT_DTD_SUPPORT_OUTPUT_FMT, ExitDisabled, ExitEnabled, FirstPlayCapturedVideo, PlayVideoFailed,
        }

        public enum DTDStatus
        {
            None, Ready, Waiting, NoDisc,
            CONVERTING, Converting = CONVERTING, COMPOSING, Capturing, Formating, Burning, Completed,
        }

        public class DiscType
        {
            public ObservableCollectionWithSelector<ProjectFormat> supportedProjectFormats { get; } = new ObservableCollectionWithSelector<ProjectFormat>();
        }

        public event D2DCallBack _callback;

        public D2DDataModel(IAppService appService, int supportFormat)
        {
            coreController = new CoreController();
            D2DTimer = new D2DTimer();
        }

        public CoreController coreController { get; private set; }
        public D2DTimer D2DTimer { get; private set; }
        public DTDStatus dtdStatus { get; private set; }
        public ObservableCollectionWithSelector<DiscType> discTypes { get; } = new ObservableCollectionWithSelector<DiscType>();
        public long MaxCaptureDuration { get; private set; }
        public long EstimateProjectSize { get; private set; }
        public bool EraseConfirmed { get; set; }
        public bool isApplyAutoSubTitle { get; set; }

        public void AbortConverting() { }
        public void Uninit() { }
        public void UpdateMediaType(bool isVideo) { }
        public void ChangeAspectRatio(AspectRatio ratio) { }
        public void LockBurner(bool isLocked) { }
        public void FormatDiscForDVDVR() { }
        public void SetActiveDeviceForAVCHD(IDeviceIODevice device) { }
        public void BurnToDiscForDV(object items) { }
        public void changeCaptureDuration() { }
        public void changeCaptureDuration(long seconds) { }
        public void reCalculateProfileDuration2(uint maxBitrate, uint normalBitrate, uint minBitrate, CaptureRatio ratio, CaptureResolution resolution, _ECapDevTimeBase timeBase) { }
        public void reCalculateProfileDuration3() { }

        /// <summary>No burner and no disc: nothing can be burned on the fly, and the checks fail.</summary>
        public bool isOnTheFly() { return false; }
        public bool preCheckingForCapture() { return false; }
        public bool preCheckingTVSystem() { return false; }
    }

    /// <summary>The remaining-time counter of a burn.</summary>
    public class D2DTimer
    {
        public string TimerCountString { get { return string.Empty; } }
    }

    public class ProjectFormat
    {
        public string Format { get; set; }
    }

    /// <summary>The disc name and format page.</summary>
    public class D2DSettingView : UserControl
    {
        public Button nextBtn { get; } = new Button();
        public ComboBox projectFmt { get; } = new ComboBox();

        public D2DSettingView()
        {
            StackPanel panel = new StackPanel();
            panel.Children.Add(projectFmt);
            panel.Children.Add(nextBtn);
            Content = panel;
        }
    }

    public class D2DSettingViewModel
    {
        public D2DSettingViewModel(D2DSettingView view, D2DDataModel dataModel) { }
        public void LeaveSettingPage() { }
        public void Uninitialize() { }
    }

    public static class Helper
    {
        public static void ShowBurningInterruptMessageInExternalProcess() { }
    }

    /// <summary>The disc engine's own strings.</summary>
    public static class ResourceLoader
    {
        private static readonly Dictionary<string, string> _strings = new Dictionary<string, string>
        {
            { "MIN_CHARS_OF_DISC_NAME", "Enter a disc name." },
            { "MAX_CHARS_OF_DISC_NAME", "The disc name can have at most {0} characters." },
            { "INVALID_CHARS", "The disc name contains characters that are not allowed." },
        };

        public static string LoadString(string id)
        {
            string text;
            return _strings.TryGetValue(id, out text) ? text : null;
        }
    }
}

namespace Cyrofen.FensaVik.Create.AuthoringCore
{
    public class CoreController
    {
        public enum BurningStatus { IDLE, BURNING }

        public BurningStatus burningStatus { get; private set; }
        public CoreProjectData DataModel { get; } = new CoreProjectData();
        public void CloseProject() { }
    }

    /// <summary>The open disc project.</summary>
    public class CoreProjectData
    {
        public string projectName { get; set; } = string.Empty;
        public bool isBurnerReady { get { return false; } }
        public Burners burners { get { return CoreDataModel.burners; } }
        public BurningInfo burningInfo { get; } = new BurningInfo();
        public ObservableCollectionWithSelector<Cyrofen.FensaVik.Create.Authoring.ProjectFormat> projectFormats { get; } = new ObservableCollectionWithSelector<Cyrofen.FensaVik.Create.Authoring.ProjectFormat>();
    }

    public class BurningInfo
    {
        public bool cancelBurn { get; set; }
    }

    /// <summary>The burners and the inserted disc: none here.</summary>
    public static class CoreDataModel
    {
        public static Burners burners { get; } = new Burners();
        public static DiscInfo discinfo { get; } = new DiscInfo();
    }

    public class Burners : ObservableCollectionWithSelector<Burner>
    {
        public int ActiveIndex { get { return IndexOf(ActiveItem); } }
        public void EjectActiveBurner() { }
        public void UnlockActiveBurner() { }
    }

    public class DiscInfo
    {
        public long TotalSpace { get { return 0; } }
    }

    public class Burner
    {
        public string FriendlyName { get; set; }
        public override string ToString() { return FriendlyName; }
    }
}

namespace Cyrofen.FensaVik.Core
{
    /// <summary>A list with one active item.</summary>
    public class ObservableCollectionWithSelector<T> : ObservableCollection<T>
    {
        public T ActiveItem { get; set; }
    }

    /// <summary>The shell's autoplay, switched off while a disc is burned: nothing to switch here.</summary>
    public class AutoPlayHelper
    {
        public static AutoPlayHelper Singleton { get; } = new AutoPlayHelper();
        public void DisableAutoplay() { }
        public void EnableAutoplay() { }
    }

    /// <summary>The folder the chosen clips are copied to before a burn.</summary>
    public static class WorkingFolderHelper
    {
        public static string GetWorkingFolder(long size, bool isCapture)
        {
            return System.IO.Path.Combine(System.IO.Path.GetTempPath(), "D2DWorkingFolder");
        }
    }
}
