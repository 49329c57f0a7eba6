// Stand-in for the host's DeviceIOWrapper library: the delegates of its events, as the plug-in's
// handlers take them.
using System.Collections;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public delegate void VoidDelegate();
    public delegate void VoidOneDelegate(object o);
    public delegate object MoreParameterDelegate(object[] parameters);
    public delegate void DeviceChangedEventHandler(MediaDevice device);
    public delegate void ImportNotifyEventHandler(string strFilePath, short nCurrentFileProgress, short nProgress, string strImportPath);
    public delegate void ImportDVDNotifyEventHandler(uint nTitleIndex, string strShowName, short nCurrentFileProgress, short nProgress, string strImportPath);
    public delegate void ImportScannerEventHandler(int index, int total, ImportScannerItem item, short nProgress);
    public delegate void ImportRipCDNotifyEventHandler(uint titleIndex, string fileName, short nCurrentFileProgress, short nProgress);
    public delegate void ImportTapeNotifyEventHandler(uint nCurrentIndex, short nCurrentFileProgress, short nProgress, string strImportPath);
    public delegate void ImportCompletedEventHandler(Hashtable importItemsTable, bool isAllItemsImported);
}
