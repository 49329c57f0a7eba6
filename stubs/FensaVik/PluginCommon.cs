// Stand-in for the host's PluginCommon library: the plug-in contract, the lifecycle base class and
// the service interfaces, with only the members that src/ calls. The host program itself is not
// rebuilt; HostAppService (HostAppService.cs) is its plain stand-in.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;

namespace Cyrofen.FensaVik.PluginCommon
{
    public enum ExecutePurpose { None, General, Import, Edit }

    public enum WorkflowTransitionEffect { None, FadeInOut }

    public enum WorkspaceTrayState
    {
        Visible, Hide, Collapsed, Expand, Maximized, Closed, AlwaysExpanded,
        Hidden = Hide,
        Minize = Collapsed,
        ExpandTrayPanel = Expand,
    }

    public enum MediaFilterMode { All, Event, Video }

    /// <summary>Licence-feature states; only the granted ones open a feature.</summary>
    public enum ePASM_FEATURE_STATUS
    {
        PASM_FEATURE_STATUS_NOT_EXIST = 0,
        ePASM_FEATURE_STATUS_UNAVAILABLE,
        ePASM_FEATURE_STATUS_UNAUTHORIZED,
        FEATURE_DISABLED,
        FEATURE_ENABLED,
        ePASM_FEATURE_STATUS_ENABLED = FEATURE_ENABLED,
        ePASM_FEATURE_STATUS_AUTHORIZED,
        ePASM_FEATURE_LICENSED,
        PASM_FEATURE_ON_STATUS,
    }

    public delegate void ExternalPluginCallback(IMediaPlugin externalPlugin);

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PluginInfoAttribute : Attribute
    {
        public PluginInfoAttribute(string category, string guid)
        {
            Category = category;
            Guid = new Guid(guid);
        }

        public string Category { get; private set; }
        public Guid Guid { get; private set; }
    }

    public interface IMediaPlugin
    {
        string Title { get; }
        ImageSource Thumbnail { get; }
        IDictionary<string, object> Properties { get; }
        bool Initialize(IAppService appService);
        void Execute();
        void Close();
        void Abort();
    }

    /// <summary>A plug-in the host runs in the background: StartService takes the host's services.</summary>
    public interface IMediaDaemon
    {
        bool IsRunning { get; }
        bool StartServiceInWorkerThread { get; set; }
        bool StartService(ServiceContainer serviceContainer);
        bool StopService();
    }

    public interface IAppBehavior
    {
        bool IsInPlugin { get; }
        void LaunchPlugin(IMediaPlugin plugin);
    }

    public interface IMediaBase
    {
        string Uri { get; }
    }

    public interface IMediaItem : IMediaBase
    {
        int MediaId { get; }
        long FileSize { get; set; }
        IMediaEvent OwnerEvent { get; }
        void SetItemInfo(string key, string value);
    }

    public interface IMediaEvent : IMediaBase
    {
        string Caption { get; }
        string EventName { get; }
        string Folder { get; }
        Cyrofen.FensaVik.Core.EventMode EventMode { get; set; }
        Cyrofen.FensaVik.Core.EventState EventState { get; }
        void AddMediaItem(string path);
        void AddMediaItems(IList paths);
        void RemoveMediaItem(IMediaItem item);
        void BeginElementUpdate();
        void EndElementUpdate();
    }

    public interface IImportItem
    {
        bool HasBeenImported { get; }
    }

    public interface IIncrementalImport
    {
        long FileSize { get; }
        Cyrofen.FensaVik.SharedUI.Win32API.FILETIME FileCreateTime { get; }
        Cyrofen.FensaVik.SharedUI.Win32API.FILETIME FileLastWriteTime { get; }
    }

    public static class IncrementalImportHelper
    {
        public static bool IsIncrementalImport { get; set; }
    }

    public static class GGRDomain
    {
        public const string Local = "Local";
        public const string FullName = "FullName";
        public const string PLUGINLOCALSETTING = "PluginLocalSetting";
    }

    public static class TraceEx
    {
        public static void WriteInfo(string category, string message) { Write("INFO", category, message); }
        public static void WriteError(string category, string message) { Write("ERROR", category, message); }
        public static void WriteLine(string category, string message) { Write("", category, message); }
        public static void WriteWarning(string message) { Write("WARNING", "", message); }

        private static void Write(string level, string category, string message)
        {
            System.Diagnostics.Trace.WriteLine(level + " " + category + ": " + message);
        }
    }

    public interface IBusyCursor
    {
        void Show();
        void Close();
    }

    public interface IHeaderController
    {
        bool AllowsExitApp { get; set; }
        string MainTitle { get; set; }
        IList<IMediaPlugin> GetAppPluginsByCategory(string category);
    }

    public interface IMessageBoxService
    {
        bool IsShowing { get; }
        MessageBoxResult Show(string message);
        MessageBoxResult Show(string message, MessageBoxButton button);
        MessageBoxResult ShowCustomizeYesNo(string yesText, string noText, string message, string caption);
        void SetMessage(string message);
        void SetButtonState(MessageBoxButton button);
        void Close();
    }

    public interface IMaskDialog
    {
        void ShowDialog(UIElement content, System.ComponentModel.CancelEventHandler closing, out int result);
        void Close(bool result, int returnValue);
    }

    public interface IMediaOrganizer
    {
        void SwitchToEZMO();
    }

    public interface IPASMService
    {
        void FindFeatureStatus(string feature, out ePASM_FEATURE_STATUS status);
    }

    public interface IRegistryService
    {
        object GetPrivateRegistryValue(string subKey, string key, object defaultValue, string domain);
        void SetPrivateRegistryValue(string subKey, string key, object value, RegistryValueKind kind, string domain);
        object GetLocalMachineRegistryValue(string subKey, string key, object defaultValue, string domain);
    }

    public interface IWorkspaceController
    {
        MediaFilterMode FilterMode { get; set; }
        IList MediaTrayItemCollection { get; }
    }

    public interface IEventList
    {
        IEnumerable DefaultView { get; }
        IEnumerable FilterView { get; }
    }

    public partial interface IMediaLibrary
    {
        IEventList AllEventsList { get; }
        IMediaEvent GetMediaEvent(string folder);
        IMediaEvent CreateEvent(string folder);
        bool AddEvent(IMediaEvent mediaEvent);
        IMediaItem GetMediaItem(string path);
        void MonitorFolder(string folder);
        void UnMonitorFolder(string folder);
    }

    public partial interface IAppService
    {
        string AppServiceName { get; }
        IDictionary<string, object> AppProperties { get; }
        IBusyCursor BusyCursor { get; }
        IHeaderController HeaderController { get; }
        IMessageBoxService MessageBox { get; }
        IMaskDialog MaskDialog { get; }
        IMediaLibrary MediaLibrary { get; }
        IMediaOrganizer MediaOrganizer { get; }
        IPASMService PASMService { get; }
        IRegistryService RegistryService { get; }
        IWorkspaceController WorkspaceController { get; }
        void Navigate(object view);
        void Navigate(object view, WorkflowTransitionEffect effect, WorkspaceTrayState trayState);
        void ExecuteExternalPlugin(IMediaPlugin plugin, ExecutePurpose purpose, object items, ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback);
        IMediaPlugin LookupPluginByGuid(Guid guid);
    }

    /// <summary>
    /// The host's plug-in base: Initialize gives the service and runs InitializeCore, Execute runs
    /// OnPreExecuteCore then OnExecuteCore, Close runs OnCleanup then OnCloseCore, Abort runs
    /// OnCleanup then OnAbortCore (the order the plug-ins' own Abort overrides keep). Closed and
    /// Aborted tell the caller (the host) the plug-in ended.
    /// </summary>
    public abstract partial class MediaPluginBase : IMediaPlugin
    {
        protected IAppService _appService;
        protected IDictionary<string, object> _properties = new Dictionary<string, object>();
        protected string _title;
        protected string _description;
        protected ImageSource _thumbnail;
        protected ServiceContainer _serviceContainer;

        public event EventHandler Closed;
        public event EventHandler Aborted;

        public string Title { get { return _title; } }
        public ImageSource Thumbnail { get { return _thumbnail; } }
        public IDictionary<string, object> Properties { get { return _properties; } }
        public bool CanAbort { get; set; }
        public bool IsHighlight { get; set; }
        public IList TargetMediaBases { get; set; }

        public bool Initialize(IAppService appService)
        {
            _appService = appService;
            return InitializeCore();
        }

        public void Execute()
        {
            OnPreExecuteCore();
            OnExecuteCore();
        }

        public void Close()
        {
            OnCleanup();
            OnCloseCore();
            Closed?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Abort()
        {
            OnCleanup();
            OnAbortCore();
            OnNotifyAborted();
        }

        protected void OnNotifyAborted()
        {
            Aborted?.Invoke(this, EventArgs.Empty);
        }

        protected void NavigateNullPage()
        {
            _appService?.Navigate(null);
        }

        protected virtual bool InitializeCore() { return true; }
        protected virtual void OnPreExecuteCore() { }
        protected virtual void OnExecuteCore() { }
        protected virtual void OnCloseCore() { }
        protected virtual void OnAbortCore() { }
        protected virtual void OnCleanup() { }
    }
}
