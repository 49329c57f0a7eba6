// Stand-in for the host program's application service. The host itself is not rebuilt: this plain
// stand-in runs a plug-in's lifecycle, navigates by handing the view to whoever shows it (the
// Navigated event), runs ExecuteExternalPlugin (hands the items on as the plug-in's TargetMediaBases,
// initializes, executes, then calls back when the plug-in closes or aborts), and keeps an in-memory
// media library, which takes changes from any thread, and registry values.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Cyrofen.FensaVik.Core;
using Microsoft.Win32;

namespace Cyrofen.FensaVik.PluginCommon
{
    public partial class HostAppService : IAppService
    {
        /// <summary>
        /// Builds one instance of each service in the constructor and hands the header controller
        /// the same _plugins list, so a plug-in registered later can be found both by GUID and by
        /// category through its PluginInfo attribute. Navigation only records CurrentView and
        /// raises Navigated. The mask dialog builds on navigation: it shows its content, runs a
        /// nested dispatcher frame until Close ends it, then navigates back to the earlier view.
        /// The in-memory library refuses a second event for a folder it already holds, comparing
        /// paths case-insensitively and ignoring trailing slashes; each event skips paths it
        /// already holds and takes item ids from the library's counter. Registry values share one
        /// dictionary keyed by domain, sub-key and key, and machine-wide reads look under the HKLM
        /// domain of that dictionary.
        /// </summary>
        private readonly List<IMediaPlugin> _plugins = new List<IMediaPlugin>();

        public HostAppService()
        {
            AppServiceName = "MediaImporter host";
            AppProperties = new Dictionary<string, object>();
            BusyCursor = new HostBusyCursor();
            HeaderController = new HostHeaderController(_plugins);
            MessageBox = new HostMessageBox();
            MaskDialog = new HostMaskDialog(this);
            MediaLibrary = new HostMediaLibrary();
            MediaOrganizer = new HostMediaOrganizer();
            PASMService = new HostPASMService();
            RegistryService = new HostRegistryService();
            WorkspaceController = new HostWorkspaceController();
        }

        /// <summary>Raised with each view that a plug-in navigates to (null for the empty page).</summary>
        public event Action<object> Navigated;

        public object CurrentView { get; private set; }
        public string AppServiceName { get; private set; }
        public IDictionary<string, object> AppProperties { get; private set; }
        public IBusyCursor BusyCursor { get; private set; }
        public IHeaderController HeaderController { get; private set; }
        public IMessageBoxService MessageBox { get; set; }
        public IMaskDialog MaskDialog { get; private set; }
        public IMediaLibrary MediaLibrary { get; private set; }
        public IMediaOrganizer MediaOrganizer { get; private set; }
        public IPASMService PASMService { get; private set; }
        public IRegistryService RegistryService { get; private set; }
        public IWorkspaceController WorkspaceController { get; private set; }

        /// <summary>The plug-ins the host has loaded (found by their PluginInfo attribute).</summary>
        public void RegisterPlugin(IMediaPlugin plugin)
        {
            _plugins.Add(plugin);
        }

        public IMediaPlugin LookupPluginByGuid(Guid guid)
        {
            return _plugins.FirstOrDefault(p =>
            {
                PluginInfoAttribute info = (PluginInfoAttribute)Attribute.GetCustomAttribute(p.GetType(), typeof(PluginInfoAttribute));
                return info != null && info.Guid == guid;
            });
        }

        public void Navigate(object view)
        {
            CurrentView = view;
            Navigated?.Invoke(view);
        }

        public void Navigate(object view, WorkflowTransitionEffect effect, WorkspaceTrayState trayState)
        {
            Navigate(view);
        }

        public void ExecuteExternalPlugin(IMediaPlugin plugin, ExecutePurpose purpose, object items, ExternalPluginCallback abortCallback, ExternalPluginCallback completeCallback)
        {
            MediaPluginBase basePlugin = plugin as MediaPluginBase;
            if (basePlugin != null)
            {
                EventHandler closed = null, aborted = null;
                closed = (s, e) => { basePlugin.Closed -= closed; basePlugin.Aborted -= aborted; completeCallback?.Invoke(plugin); };
                aborted = (s, e) => { basePlugin.Closed -= closed; basePlugin.Aborted -= aborted; abortCallback?.Invoke(plugin); };
                basePlugin.Closed += closed;
                basePlugin.Aborted += aborted;
                basePlugin.TargetMediaBases = items as IList;
            }
            if (plugin.Initialize(this))
            {
                plugin.Execute();
            }
        }
    }

    public class HostBusyCursor : IBusyCursor
    {
        public void Show() { }
        public void Close() { }
    }

    public class HostHeaderController : IHeaderController
    {
        private readonly IList<IMediaPlugin> _plugins;

        public HostHeaderController(IList<IMediaPlugin> plugins) { _plugins = plugins; }

        public bool AllowsExitApp { get; set; } = true;
        public string MainTitle { get; set; }

        public IList<IMediaPlugin> GetAppPluginsByCategory(string category)
        {
            return _plugins.Where(p =>
            {
                PluginInfoAttribute info = (PluginInfoAttribute)Attribute.GetCustomAttribute(p.GetType(), typeof(PluginInfoAttribute));
                return info != null && info.Category == category;
            }).ToList();
        }
    }

    /// <summary>The host's message box: the system message box, one at a time.</summary>
    public class HostMessageBox : IMessageBoxService
    {
        private string _message;
        private object _button; // boxed: a WPF enum field would make the host unloadable without the WPF runtime

        public bool IsShowing { get; private set; }

        public MessageBoxResult Show(string message) { return Show(message, MessageBoxButton.OK); }

        public MessageBoxResult Show(string message, MessageBoxButton button)
        {
            _message = message;
            _button = button;
            IsShowing = true;
            try { return System.Windows.MessageBox.Show(_message, "", (MessageBoxButton)_button); }
            finally { IsShowing = false; }
        }

        public MessageBoxResult ShowCustomizeYesNo(string yesText, string noText, string message, string caption)
        {
            return Show(message, MessageBoxButton.YesNo);
        }

        public void SetMessage(string message) { _message = message; }
        public void SetButtonState(MessageBoxButton button) { _button = button; }
        public void Close() { IsShowing = false; }
    }

    /// <summary>
    /// The host's modal mask: it shows the content as the current view and returns when Close is
    /// called, with the value given to Close. The closing handler is for a dismiss by the user,
    /// which this stand-in does not offer.
    /// </summary>
    public class HostMaskDialog : IMaskDialog
    {
        private readonly HostAppService _host;
        private System.Windows.Threading.DispatcherFrame _frame;
        private int _result;

        public HostMaskDialog(HostAppService host) { _host = host; }

        public void ShowDialog(UIElement content, System.ComponentModel.CancelEventHandler closing, out int result)
        {
            object previous = _host.CurrentView;
            _result = 0;
            _host.Navigate(content);
            _frame = new System.Windows.Threading.DispatcherFrame();
            System.Windows.Threading.Dispatcher.PushFrame(_frame);
            _frame = null;
            _host.Navigate(previous);
            result = _result;
        }

        public void Close(bool result, int returnValue)
        {
            if (_frame != null)
            {
                _result = returnValue;
                _frame.Continue = false;
            }
        }
    }

    public class HostMediaOrganizer : IMediaOrganizer
    {
        public void SwitchToEZMO() { }
    }

    /// <summary>The licence-feature service: it grants no feature.</summary>
    public class HostPASMService : IPASMService
    {
        public void FindFeatureStatus(string feature, out ePASM_FEATURE_STATUS status)
        {
            status = ePASM_FEATURE_STATUS.PASM_FEATURE_STATUS_NOT_EXIST;
        }
    }

    /// <summary>Registry values kept in memory, by domain, sub-key and key.</summary>
    public class HostRegistryService : IRegistryService
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public object GetPrivateRegistryValue(string subKey, string key, object defaultValue, string domain)
        {
            object value;
            return _values.TryGetValue(domain + "\\" + subKey + "\\" + key, out value) ? value : defaultValue;
        }

        public void SetPrivateRegistryValue(string subKey, string key, object value, RegistryValueKind kind, string domain)
        {
            _values[domain + "\\" + subKey + "\\" + key] = value;
        }

        public object GetLocalMachineRegistryValue(string subKey, string key, object defaultValue, string domain)
        {
            return GetPrivateRegistryValue(subKey, key, defaultValue, "HKLM");
        }
    }

    public class HostWorkspaceController : IWorkspaceController
    {
        public MediaFilterMode FilterMode { get; set; }
        public IList MediaTrayItemCollection { get; } = new ObservableCollection<object>();
    }

    /// <summary>The media library: events are folders, media items are files in them.</summary>
    public partial class HostMediaLibrary : IMediaLibrary, IEventList
    {
        private readonly ObservableCollection<HostMediaEvent> _events = new ObservableCollection<HostMediaEvent>();
        private readonly HashSet<string> _monitored = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private int _nextId = 1;

        private SynchronizationContext _viewContext;

        public IEventList AllEventsList { get { return this; } }
        public IEnumerable DefaultView { get { return _events; } }

        /// <summary>The list a view binds: the thread that reads it is the one that shows it.</summary>
        public IEnumerable FilterView
        {
            get
            {
                _viewContext = SynchronizationContext.Current ?? _viewContext;
                return _events;
            }
        }

        public IMediaEvent GetMediaEvent(string folder)
        {
            return _events.FirstOrDefault(e => SamePath(e.Folder, folder));
        }

        public IMediaEvent CreateEvent(string folder)
        {
            return new HostMediaEvent(this, folder);
        }

        public bool AddEvent(IMediaEvent mediaEvent)
        {
            HostMediaEvent e = mediaEvent as HostMediaEvent;
            if (e == null || GetMediaEvent(e.Folder) != null)
            {
                return false;
            }
            // The library takes events from any thread; a bound list changes on its view's thread.
            if (_viewContext != null)
            {
                _viewContext.Send(_ => _events.Add(e), null);
            }
            else
            {
                _events.Add(e);
            }
            return true;
        }

        public IMediaItem GetMediaItem(string path)
        {
            return _events.SelectMany(e => e.Items).FirstOrDefault(i => SamePath(i.Uri, path));
        }

        public void MonitorFolder(string folder) { _monitored.Add(folder); }
        public void UnMonitorFolder(string folder) { _monitored.Remove(folder); }

        internal int NextId() { return _nextId++; }

        internal static bool SamePath(string a, string b)
        {
            if (a == null || b == null)
            {
                return false;
            }
            return string.Equals(a.TrimEnd('\\', '/'), b.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class HostMediaEvent : IMediaEvent
    {
        private readonly HostMediaLibrary _library;
        private readonly List<HostMediaItem> _items = new List<HostMediaItem>();

        public HostMediaEvent(HostMediaLibrary library, string folder)
        {
            _library = library;
            Folder = folder;
        }

        public string Uri { get { return Folder; } }
        public string Folder { get; private set; }
        public string EventName { get { return Path.GetFileName(Folder.TrimEnd('\\', '/')); } }
        public string Caption { get { return EventName; } }
        public EventMode EventMode { get; set; }
        public EventState EventState { get; set; }
        public IEnumerable<HostMediaItem> Items { get { return _items; } }

        internal HostMediaItem Add(string path)
        {
            HostMediaItem item = new HostMediaItem(_library.NextId(), path, this);
            _items.Add(item);
            return item;
        }

        public void AddMediaItem(string path)
        {
            if (_items.All(i => !HostMediaLibrary.SamePath(i.Uri, path)))
            {
                Add(path);
            }
        }

        public void AddMediaItems(IList paths)
        {
            foreach (object path in paths)
            {
                AddMediaItem(path.ToString());
            }
        }

        public void RemoveMediaItem(IMediaItem item) { _items.Remove(item as HostMediaItem); }
        /// <summary>The in-memory event sends no change notices, so there is nothing to batch.</summary>
        public void BeginElementUpdate() { }
        public void EndElementUpdate() { }
        public override string ToString() { return EventName; }
    }

    public partial class HostMediaItem : IMediaItem
    {
        private readonly Dictionary<string, string> _info = new Dictionary<string, string>();

        public HostMediaItem(int id, string path, IMediaEvent owner)
        {
            MediaId = id;
            Uri = path;
            OwnerEvent = owner;
            if (File.Exists(path))
            {
                FileSize = new FileInfo(path).Length;
            }
        }

        public int MediaId { get; private set; }
        public string Uri { get; private set; }
        public long FileSize { get; set; }
        public IMediaEvent OwnerEvent { get; private set; }
        public void SetItemInfo(string key, string value) { _info[key] = value; }
    }
}
