using System;
using System.Collections.Generic;
using System.Linq;
using Cyrofen.FensaVik.PluginCommon;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// The import page's entries: one instance of each importer of this assembly, that is of each
    /// DeviceImportPlugin class marked [PluginInfo("Import")].
    /// </summary>
    public class MediaImporterDataModel
    {
        public MediaImporterDataModel()
        {
            EntryPoints = typeof(MediaImporterDataModel).Assembly.GetTypes()
                .Where(t => typeof(DeviceImportPlugin).IsAssignableFrom(t) && !t.IsAbstract
                    && t.GetCustomAttributes(typeof(PluginInfoAttribute), false).Cast<PluginInfoAttribute>().Any(a => a.Category == "Import"))
                .Select(t => (DeviceImportPlugin)Activator.CreateInstance(t))
                .ToList();
        }

        public IList<DeviceImportPlugin> EntryPoints { get; private set; }
    }
}
