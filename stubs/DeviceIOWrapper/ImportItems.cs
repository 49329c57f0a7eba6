// Stand-in for the host's DeviceIOWrapper library: the items that a device lists and imports,
// with only the members that src/ calls.
using System;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Cyrofen.FensaVik.PluginCommon;
using UnifiedDeviceIOLib;

namespace Cyrofen.FensaVik.DeviceIOWrapper
{
    public partial class ImportItem : IImportItem, INotifyPropertyChanged
    {
        public delegate void GetThumbnailCompletedEvent(ImportItem item, bool isSuccess);

        private short _importProgress;
        private bool _isImportCompleted;
        private bool _hasBeenImported;
        private double _importOpacity = 1.0;
        private ImageSource _thumbnail;

        public event PropertyChangedEventHandler PropertyChanged;
        public event GetThumbnailCompletedEvent GetThumbnailCompletedEventHandler;

        public long ItemSize { get; set; }

        public short ImportProgress
        {
            get { return _importProgress; }
            set { _importProgress = value; OnPropertyChanged("ImportProgress"); }
        }

        public bool IsImportCompleted
        {
            get { return _isImportCompleted; }
            set { _isImportCompleted = value; OnPropertyChanged("IsImportCompleted"); }
        }

        public bool HasBeenImported
        {
            get { return _hasBeenImported; }
            set { _hasBeenImported = value; OnPropertyChanged("HasBeenImported"); }
        }

        public double ImportOpacity
        {
            get { return _importOpacity; }
            set { _importOpacity = value; OnPropertyChanged("ImportOpacity"); }
        }

        public ImageSource Thumbnail
        {
            get { return _thumbnail; }
            set { _thumbnail = value; OnPropertyChanged("Thumbnail"); }
        }

        public virtual void ItemClearMemory()
        {
            _thumbnail = null;
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        protected void OnThumbnailCompleted(bool isSuccess)
        {
            GetThumbnailCompletedEventHandler?.Invoke(this, isSuccess);
        }
    }

    public partial class ImportFileItem : ImportItem, IIncrementalImport
    {
        public ImportFileItem(string filePath)
        {
            FilePath = filePath;
        }

        public string FilePath { get; private set; }
        public string FileName { get { return System.IO.Path.GetFileName(FilePath); } }
        public _EFileMediaType MediaType { get; set; }
        public long FileSize { get { return ItemSize; } }
        public Cyrofen.FensaVik.SharedUI.Win32API.FILETIME FileCreateTime { get; set; }
        public Cyrofen.FensaVik.SharedUI.Win32API.FILETIME FileLastWriteTime { get; set; }
    }

    public partial class ImportAudioItem : ImportItem
    {
        public uint TitleIndex { get; set; }
        public string FilePath { get; set; }
    }

    public partial class ImportDVDItem : ImportItem
    {
        public DVDObject DVDObject { get; set; }
        public _EDVDDevObjType DVDObjectType { get; set; }
        public uint TitleIndex { get; set; }
        public uint ObjectIndex { get; set; }
        public uint PresentIndex { get; set; }
        public string ShowName { get; set; }
    }

    public class ImportScannerItem : ImportItem
    {
        public ImportScannerItem(BitmapSource image, string filePath)
        {
            FilePath = filePath;
            Thumbnail = image;
        }

        public string FilePath { get; private set; }
    }
}
