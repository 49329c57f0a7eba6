/*
 * Chains up to two import plugins chosen by configuration properties. InitializeCore reads the
 * properties and resolves the "FirstImport" and "NextImport" names to plugins by device category,
 * searching the application's "Import" plugin list. OnExecuteCore launches the first plugin.
 * Whichever callback fires ends this plugin and then launches the next plugin, if one was set. The
 * "CustomizedForFJ" mode replaces the configured chain with a single preconfigured OtherDevice
 * import, brackets it with power management calls, and afterwards switches the media organizer
 * when the plugin with Guid_EzMO is registered.
 */
using System;
using System.Collections.Generic;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;
using System.Windows;
using WinShell;
namespace Cyrofen.FensaVik.MediaImporter
{
    [PluginInfo("Import", "323CDCF6-A0BE-45bf-B65C-A9D86D9D9D87")]
    public class ImportHelperPlugin : MediaPluginBase
    {
        protected IList<IMediaPlugin> _importPluginList;
        public ImportHelperPlugin() { }
        private IMediaPlugin _nextImportPlugin = null;
        private IMediaPlugin _firstImportPlugin = null;
        private bool _autoMode = false;
        private bool _customizedForFJ = false;
        /// <summary>
        /// Loaded from the application's "Import" category on the first read and then cached. A
        /// null result is not cached, so the lookup is tried again on the next read.
        /// </summary>
        public IList<IMediaPlugin> ImportPluginList
        {
            get {
                if (_importPluginList == null)
                {
                    _importPluginList = _appService.HeaderController.GetAppPluginsByCategory("Import");
                }
                return _importPluginList;
            }
        }
        
        protected override bool InitializeCore()
        {
            // bool.TryParse writes false when it fails, so an unparsable CustomizedForFJ value
            // leaves the mode off.
            if (_properties.ContainsKey("CustomizedForFJ"))
            {
                _customizedForFJ = false;
                bool.TryParse(_properties["CustomizedForFJ"].ToString(), out _customizedForFJ);
            }
            if (_properties.ContainsKey("ImportVisibility"))
            {
                // The true set here does not survive a failed parse, because TryParse overwrites
                // it with false. Only a parsable true value keeps visibility on.
                _importVisibility = true;
                bool.TryParse(_properties["ImportVisibility"].ToString(), out _importVisibility);
            }
            // DeviceHint must be read before the customized block below, which builds the default
            // folder path from it.
            if (_properties.ContainsKey("DeviceHint"))
            {
                _deviceHint = _properties["DeviceHint"].ToString();
            }
            // A missing or unparsable AutoMode value leaves the field at false.
            if (_properties.ContainsKey("AutoMode"))
            {
                bool.TryParse(_properties["AutoMode"].ToString(), out _autoMode);
            }
            // FirstImport and NextImport take only "OtherDevice" or "AVCHDCamcorder"; any other
            // name leaves the plugin null, and a null first plugin makes OnExecuteCore abort.
            if (_properties.ContainsKey("FirstImport"))
            {
                string firstImport = _properties["FirstImport"].ToString();
                _firstImportPlugin = FindCorrespondPlugin(firstImport);
            }
            if (_properties.ContainsKey("NextImport"))
            {
                string nextImport = _properties["NextImport"].ToString();
                _nextImportPlugin = FindCorrespondPlugin(nextImport);
            }
            // The customized mode discards whatever FirstImport and NextImport chose. It always
            // runs the OtherDevice importer alone, set to import automatically, stay open when
            // done and search recursively. It starts in the DCIM folder under the device hint; a
            // hint of "E:\" gives "E:\DCIM".
            if (_customizedForFJ)
            { 
                _firstImportPlugin = FindCorrespondPlugin("OtherDevice");
                if (_firstImportPlugin != null)
                {
                    (_firstImportPlugin as MediaItemImportPlugin)._customizedForFJ = true;
                    (_firstImportPlugin as MediaItemImportPlugin)._IsRecursiveSearch = 1;
                    (_firstImportPlugin as MediaItemImportPlugin).AutoImportMode = true;
                    (_firstImportPlugin as MediaItemImportPlugin).AutoExitMode = false;
                    (_firstImportPlugin as MediaItemImportPlugin)._importVisibility = true;
                    (_firstImportPlugin as MediaItemImportPlugin)._defaultImportFolderPath = _deviceHint + "DCIM";
                }
                // Clearing the next plugin means the chaining branches in both callbacks run only
                // outside the customized mode.
                _nextImportPlugin = null;
            }
           return true;
        }

        /// <summary>
        /// Maps a configured import name to a device category and returns the first import plugin
        /// for that category. It returns null when the name is unknown or no plugin matches.
        /// </summary>
        private IMediaPlugin FindCorrespondPlugin(string pluginName)
        {
            IMediaPlugin correspondPlugin = null;
            switch (pluginName)
            { 
                case "OtherDevice":
                    IMediaPlugin usbmsplugin = FindImportPluginByCategory(RtDevDetectorLib._EDeviceCategory.USBMassStorageDevice);
                    if (usbmsplugin != null)
                    {
                        correspondPlugin = usbmsplugin;
                    }
                    break;
                case "AVCHDCamcorder":
                    IMediaPlugin camcorderplugin = FindImportPluginByCategory(RtDevDetectorLib._EDeviceCategory.AVCHDCamcorder);
                    if (camcorderplugin != null)
                    {
                        correspondPlugin = camcorderplugin;
                    }
                    break;
                default:
                    correspondPlugin = null;
                    break;
            }
            return correspondPlugin;
        }

        protected override void OnExecuteCore()
        {
            // Power management is started before the import and stopped in both callbacks, so each
            // path out of the first import ends it. With no first import there is nothing to run,
            // and this plugin aborts at once.
            if (_customizedForFJ && _firstImportPlugin != null)
            {
                PowerManagement.StartPowerManagement(true,true ,true);
            }
            if (_firstImportPlugin != null)
            { 
                // Each callback ends this plugin before it launches the next import, so the chain
                // runs one plugin at a time.
                _appService.ExecuteExternalPlugin(_firstImportPlugin, ExecutePurpose.Edit, null,
                new ExternalPluginCallback(AbortCallback), new ExternalPluginCallback(CompleteCallback));
            }
            else
            {
                Abort();
            }
        }

        /// <summary>
        /// Linear scan in list order, so when several plugins share a category the first one wins.
        /// Returns null if the plugin list could not be loaded.
        /// </summary>
        private IMediaPlugin FindImportPluginByCategory(RtDevDetectorLib._EDeviceCategory category)
        {
            if (ImportPluginList == null) return null;
            foreach (IMediaPlugin plugin in ImportPluginList)
            {
                if (ImportPluginDetectorDelegate.GetCategoryFromImportType(plugin.GetType()) == category)
                {
                    return plugin;
                }
            }
            return null;
        }
        /// <summary>
        /// Runs when the first import is aborted. The next import is still launched, so a cancelled
        /// first step does not stop the chain. Only this path passes the device hint to the
        /// camcorder importer.
        /// </summary>
        private void AbortCallback(IMediaPlugin externalPlugin)
        {
            if (_customizedForFJ)
            {
                PowerManagement.StartPowerManagement(false, false, false);
            }
            Abort();
            if (_nextImportPlugin != null)
            {
                if (_nextImportPlugin is CamcorderImportPlugin)
                {
                    (_nextImportPlugin as CamcorderImportPlugin).AutoImportMode = true;
                    (_nextImportPlugin as CamcorderImportPlugin).AutoExitMode = false;
                    (_nextImportPlugin as CamcorderImportPlugin).DefaultDeviceHint = string.Format("{0}", _deviceHint);
                }
                _appService.ExecuteExternalPlugin(_nextImportPlugin,ExecutePurpose.Edit, null,
                new ExternalPluginCallback(NextPluginAbortCallback), new ExternalPluginCallback(NextPluginCompleteCallback));
            }

            // After handing on the chain, the customized mode switches the media organizer only
            // when the plugin with Guid_EzMO is registered.
            if (_customizedForFJ)
            {
                PowerManagement.StartPowerManagement(false, false, false);
                IMediaPlugin mediaPlugin = _appService.LookupPluginByGuid(Guid_EzMO);
                if (mediaPlugin != null)
                {
                    _appService.MediaOrganizer.SwitchToEZMO();
                }
            }
        }

        /// <summary>
        /// Mirrors AbortCallback for a finished first import, but it closes this plugin instead of
        /// aborting it and leaves the camcorder's DefaultDeviceHint unchanged.
        /// </summary>
        private void CompleteCallback(IMediaPlugin externalPlugin)
        {
            if (_customizedForFJ)
            {
                PowerManagement.StartPowerManagement(false, false, false);
            }
            Close();
            if (_nextImportPlugin != null)
            {
                if (_nextImportPlugin is CamcorderImportPlugin)
                {
                    (_nextImportPlugin as CamcorderImportPlugin).AutoImportMode = true;
                    (_nextImportPlugin as CamcorderImportPlugin).AutoExitMode = false;
                    
                }
                _appService.ExecuteExternalPlugin(_nextImportPlugin, ExecutePurpose.Edit, null,
                new ExternalPluginCallback(NextPluginAbortCallback), new ExternalPluginCallback(NextPluginCompleteCallback));
            }

            if (_customizedForFJ)
            {
                PowerManagement.StartPowerManagement(false, false, false);
                IMediaPlugin mediaPlugin = _appService.LookupPluginByGuid(Guid_EzMO);
                if (mediaPlugin != null)
                {
                    _appService.MediaOrganizer.SwitchToEZMO();
                }
            }
        }

        /// <summary>
        /// The next import reports back here, and this plugin is ended again with the same outcome
        /// as that import.
        /// </summary>
        private void NextPluginAbortCallback(IMediaPlugin externalPlugin)
        { 
            Abort(); 
        }
        private void NextPluginCompleteCallback(IMediaPlugin externalPlugin)
        {
            Close();
        }
        private bool _importVisibility = true;
        /// <summary>
        /// Looked up in both callbacks; the media organizer switch happens only when a plugin with
        /// this GUID is registered.
        /// </summary>
        private static Guid Guid_EzMO = new Guid("431C1318-93E6-4e94-8CF2-E1062825BE73");
        /// <summary>
        /// Stays empty unless DeviceHint is configured, in which case the customized default folder
        /// is just "DCIM".
        /// </summary>
        private string _deviceHint = "";
    }
}
