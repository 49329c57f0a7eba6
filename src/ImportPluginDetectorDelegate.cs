/*
 * Maps import plugins to device categories, keeps two-way registries between plugins and
 * categories, and turns categories on and off in the device detector proxy. Register looks up a
 * plugin's category by its exact type and records it in both dictionaries. It then enables that
 * category, ORs its bit into _CategorySet and refreshes highlights. UnRegister reverses this, and
 * it disables a category and clears its bit only when that category's last plugin leaves. Hardware
 * add and remove notifications are queued to the application dispatcher, where UpdateCategory
 * counts devices again and additions also raise DetectDeviceAdded.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.Core;
using RtDevDetectorLib;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class ImportPluginDetectorDelegate
    {
        public static ImportPluginDetectorDelegate Singleton
        {
            get
            {
                return SingletonProvider<ImportPluginDetectorDelegate>.Instance;
            }
        }
        public RtDeviceDetectorProxyClass _RtDeviceDetectorProxy;
        /// <summary>
        /// Matches the exact runtime type, not subclasses: DSCImportPlugin maps to DSC, but
        /// USBBaseDevicePlugin, its base, falls through to UNKONWN, which Register treats as a
        /// reason not to register.
        /// </summary>
        internal static _EDeviceCategory GetCategoryFromImportType(Type importPluginType)
        {
            if (importPluginType == typeof(TVImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_TV;
            }
            else if (importPluginType == typeof(DSCImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_DSC;
            }
            else if (importPluginType == typeof(DVImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_DV;
            }
            else if (importPluginType == typeof(CamcorderImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_CAM_CORDER;
            }
            else if (importPluginType == typeof(MediaItemImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_ROOT;
            }
            else if (importPluginType == typeof(DVDImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_DVD_DRIVE;
            }
            else if (importPluginType == typeof(WebcamImportPlugin))
            {
                return _EDeviceCategory.E_DEVICE_CATEGORY_CAPTURE;
            }
            return _EDeviceCategory.E_DEVICE_CATEGORY_UNKONWN;
        }

        /// <summary>
        /// Bit set of enabled categories. With TV and DSC plugins registered both bits are set, and
        /// removing the last TV plugin clears only the TV bit.
        /// </summary>
        public int _CategorySet { get; set; }
        /// <summary>
        /// Lets UnRegister find which category list a plugin must leave.
        /// </summary>
        protected Dictionary<IMediaPlugin, _EDeviceCategory> Plugin2Category = new Dictionary<IMediaPlugin, _EDeviceCategory>();
        /// <summary>
        /// Each category's plugins, without duplicates; an emptied list is what triggers disabling
        /// the category.
        /// </summary>
        protected Dictionary<_EDeviceCategory, List<IMediaPlugin>> Category2PluginList = new Dictionary<_EDeviceCategory, List<IMediaPlugin>>();

        public ImportPluginDetectorDelegate()
        {
            // Starts from the UNKONWN value rather than from zero; registrations OR category bits
            // onto it.
            _CategorySet = (int)_EDeviceCategory.E_DEVICE_CATEGORY_UNKONWN;
        }
        /// <summary>
        /// A plugin registered again keeps one list entry, but its category is enabled and
        /// refreshed again. If enabling throws, the plugin stays in both dictionaries, yet its bit
        /// is not set and no refresh runs; the error is only traced.
        /// </summary>
        internal void RegisteryPluginByCategory(IMediaPlugin plugin, _EDeviceCategory category)
        {
            System.Diagnostics.Trace.WriteLine("RegisteryPluginByCategory, Category is " + category, "DeviceDetector");
            Plugin2Category[plugin] = category;
            // Creates the list on a category's first use, so UnRegister can rely on a list for any
            // plugin found in Plugin2Category.
            List<IMediaPlugin> pluginList = GetPluginListByCategory(category, true);
            if (!pluginList.Contains(plugin))
            {
                pluginList.Add(plugin);
            }

            try
            {
                System.Diagnostics.Trace.WriteLine("EnableDeviceCategory Begin >>" + category, "DeviceDetector");
                RtDeviceDetectorProxy.EnableDeviceCategory(category);
                System.Diagnostics.Trace.WriteLine("EnableDeviceCategory Completed >>" + category, "DeviceDetector");
                _CategorySet |= (int)category;
                this.UpdateCategory(category);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError("RegisteryPluginByCategory Fails, Category is " + category);
                System.Diagnostics.Trace.TraceError(ex.Message);
            }
        }

        public void RegisterByList(IEnumerable<IMediaPlugin> pluginList)
        {
            foreach (var plugin in pluginList)
            {
                Register(plugin);
            }
        }

        public void UnRegisterByList(IEnumerable<IMediaPlugin> pluginList)
        {
            foreach (var plugin in pluginList)
            {
                UnRegister(plugin);
            }
        }

        /// <summary>
        /// Plugins whose type maps to no category are skipped silently; exceptions are traced
        /// rather than thrown, so RegisterByList carries on past a failing plugin.
        /// </summary>
        public void Register(IMediaPlugin plugin)
        {
            _EDeviceCategory category = GetCategoryFromImportType(plugin.GetType());
            if (category != _EDeviceCategory.E_DEVICE_CATEGORY_UNKONWN)
            {
                try
                {
                    this.RegisteryPluginByCategory(plugin, category);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.TraceError(ex.Message);
                }
            }
        }

        public void UnRegister(IMediaPlugin plugin)
        {
            if (this.Plugin2Category.ContainsKey(plugin))
            {
                var category = this.Plugin2Category[plugin];
                this.Plugin2Category.Remove(plugin);

                var pluginList = this.GetPluginListByCategory(category, false);
                pluginList.Remove(plugin);

                // Disabling waits for the last plugin of the category: with two DSC plugins
                // registered, the DSC category is disabled only by the second UnRegister.
                if (pluginList.Count == 0)
                {
                    try
                    {
                        RtDeviceDetectorProxy.DisableDeviceCategory(category);
                        this.UpdateCategory(category);
                    }
                    catch (Exception ex)
                    {
                        System.Diagnostics.Trace.TraceError(ex.Message);
                    }
                    finally
                    {
                        // Runs even when disabling or refreshing throws, so the bit is cleared
                        // whatever the proxy does.
                        this._CategorySet &= ~(int)category;
                    }
                }
            }
        }

        /// <summary>
        /// With createdIfNull false a missing category yields null, which UpdateCategory checks
        /// for.
        /// </summary>
        private List<IMediaPlugin> GetPluginListByCategory(_EDeviceCategory category, bool createdIfNull)
        {
            if (Category2PluginList.ContainsKey(category))
            {
                return Category2PluginList[category];
            }
            else if (createdIfNull)
            {
                List<IMediaPlugin> pluginList = new List<IMediaPlugin>();
                Category2PluginList[category] = pluginList;
                return Category2PluginList[category];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Takes a device snapshot for the category and sets each of its plugins highlighted when
        /// the count is non-zero, unhighlighted at zero. Each registered plugin has to be a
        /// MediaPluginBase for the cast to yield an object.
        /// </summary>
        private void UpdateCategory(_EDeviceCategory category)
        {
            uint totalDeviceCount = RtDeviceDetectorProxy.CreateDeviceListSnapshot(category);
            var pluginList = GetPluginListByCategory(category, false);
            if (pluginList != null)
            {
                foreach (var plugin in pluginList)
                {
                    var mediaPlugin = plugin as MediaPluginBase;
                    mediaPlugin.IsHighlight = (totalDeviceCount != 0);
                }
            }
        }

        private EventHandler<DetectorEventArgs> _DetectDeviceAddedHandler;

        /// <summary>
        /// Add and remove lock the instance so that concurrent subscriptions do not lose each
        /// other's handlers.
        /// </summary>
        public event EventHandler<DetectorEventArgs> DetectDeviceAdded
        {
            add
            {
                lock (this)
                {
                    _DetectDeviceAddedHandler += value;
                }
            }

            remove
            {
                lock (this)
                {
                    _DetectDeviceAddedHandler -= value;
                }
            }
        }

        /// <summary>
        /// Only hardware notifications are handled. BeginInvoke queues the work, so this returns
        /// before the refresh and the event run on the application's dispatcher. Enum values travel
        /// as their names, which ConvertToDeviceItem parses back.
        /// </summary>
        private void _RtDeviceDetectorProxy_OnDeviceAdded(_ENotifyEventType eventType, _EDeviceCategory deviceCategory, _EDeviceType deviceType, string deviceName, string pathHint)
        {
            if (eventType == _ENotifyEventType.E_NOTIFY_HARDWARE)
            {
                var dispatcher = Application.Current.Dispatcher;
                Action action = new Action(() =>
                {
                    this.UpdateCategory(deviceCategory);

                    if (_DetectDeviceAddedHandler != null)
                    {
                        _DetectDeviceAddedHandler(this, new DetectorEventArgs(deviceCategory.ToString(), deviceType.ToString(), deviceName, pathHint));
                    }
                });

                dispatcher.BeginInvoke(action, null);
            }
        }

        /// <summary>
        /// Same dispatch as for additions, but only the highlight refresh runs; no event is raised
        /// on removal.
        /// </summary>
        private void _RtDeviceDetectorProxy_OnDeviceRemoved(_ENotifyEventType eventType, _EDeviceCategory deviceCategory, _EDeviceType deviceType, string deviceName, string pathHint)
        {
            if (eventType == _ENotifyEventType.E_NOTIFY_HARDWARE)
            {
                var dispatcher = Application.Current.Dispatcher;
                Action action = new Action(() =>
                {
                    this.UpdateCategory(deviceCategory);
                });

                dispatcher.BeginInvoke(action, null);
            }
        }
    }

    public class DetectorEventArgs : EventArgs
    {
        public DetectorEventArgs(string category, string type, string devName, string pathHint)
        {
            this.DeviceCategory = category;
            this.DeviceType = type;
            this.DeviceName = devName;
            this.PathHint = pathHint;
        }

        public string DeviceCategory { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string PathHint { get; set; }

        /// <summary>
        /// Enum.Parse throws unless DeviceCategory and DeviceType are member names of their enums;
        /// names produced by ToString in the add handler round-trip. DeviceName is not set on the
        /// result.
        /// </summary>
        internal DeviceItem ConvertToDeviceItem()
        {
            var result = new RtDevDetectorLib.DeviceItem()
            {
                m_deviceCategory = (_EDeviceCategory)System.Enum.Parse(typeof(_EDeviceCategory), this.DeviceCategory),
                m_deviceType = (_EDeviceType)System.Enum.Parse(typeof(_EDeviceType), this.DeviceType),
                m_pPathHint = this.PathHint
            };

            return result;
        }
    }
}
