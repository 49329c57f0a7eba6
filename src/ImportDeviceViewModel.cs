/*
 * Holds the state of a media import: discovered devices, the items a device offers, the items
 * picked for import with their running size total, and the destination folder.
 * ImportDeviceDataModel keeps the shared lists and folder logic. DVDImportDataModel adds title,
 * subtitle and language lists, MediaItemImportDataModel reuses it unchanged, and
 * ScannerImportDataModel adds its own clearing. Items are added to SelectedMediaItemList through
 * AddImportItem. The Clear methods free each item's memory before emptying the lists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter.Properties; 
using Cyrofen.FensaVik.PluginCommon;


using UnifiedDeviceIOLib;
namespace Cyrofen.FensaVik.MediaImporter
{
    #region ImportDeviceDataModel

    public class ImportDeviceDataModel
    {
        #region Constructors

        public ImportDeviceDataModel()
        {
            // Field initializers run before this body, so _MediaItemList already exists. The view
            // wraps that same list, so filtering the view changes what is shown but not the list.
            _MediaItemCollection = new ListCollectionView(_MediaItemList);
        }

        #endregion

        #region Properties

        public MediaImportCollection<MediaImportCollection<ImportItem>> MultiImport_SelectedItemList
        {
            get { return _MultiImport_SelectedItemList; }
        }

        public MediaImportCollection<string> MultiImport_ImportFolderList
        {
            get { return _MultiImport_ImportFolderList; }
        }

        public MediaImportCollection<ImportItem> MediaItemList
        {
            get { return _MediaItemList; }
        }

        public CollectionView MediaItemCollection
        {
            get { return _MediaItemCollection; }
        }

        public MediaImportCollection<MediaDevice> DeviceList
        {
            get { return _DeviceList; }
        }

        public List<ImportItem> SelectedMediaItemList
        {
            get { return _SelectedMediaItemList; }
        }

        public IMediaEvent SelectedEvent
        {
            get { return _SelectedEvent; }
            set { _SelectedEvent = value; }
        }
        #endregion

        #region Variables

        protected IMediaEvent _SelectedEvent = null;

        protected MediaImportCollection<MediaImportCollection<ImportItem>> _MultiImport_SelectedItemList = new MediaImportCollection<MediaImportCollection<ImportItem>>();
        protected MediaImportCollection<string> _MultiImport_ImportFolderList = new MediaImportCollection<string>();

        protected MediaImportCollection<ImportItem> _MediaItemList = new MediaImportCollection<ImportItem>();
        protected ListCollectionView _MediaItemCollection = null;
        protected MediaImportCollection<MediaDevice> _DeviceList = new MediaImportCollection<MediaDevice>();
        protected List<ImportItem> _SelectedMediaItemList = new List<ImportItem>();

        #endregion

        #region Methods

        /// <summary>
        /// Clears SelectedEvent and picks a base folder by type: Videos, Music and RecordedTV map
        /// to their own base folders, and any other type falls back to the pictures folder.
        /// EnvironmentHelper.GetNewFolder then returns the folder used, from that base and the
        /// event name.
        /// </summary>
        public void SetNewImportFolder(IMediaLibrary mediaLibrary, string strEventName, FolderType folderType)
        {
            _SelectedEvent = null;

            switch(folderType)
            {
                case FolderType.Videos:
                    ImportFolder = EnvironmentHelper.GetNewFolder(EnvironmentHelper.GetMyVideos(), strEventName);
                    break;

                case FolderType.Music:
                    ImportFolder = EnvironmentHelper.GetNewFolder(EnvironmentHelper.GetMyMusic(), strEventName);
                    break;

                case FolderType.RecordedTV:
                    ImportFolder = EnvironmentHelper.GetNewFolder(EnvironmentHelper.GetRecordTV(), strEventName);
                    break;

                default:
                    ImportFolder = EnvironmentHelper.GetNewFolder(EnvironmentHelper.GetMyPictures(), strEventName);
                    break;
            }
        }

        /// <summary>
        /// Appends to the selection and adds the item's size to ImportTotalSize, e.g. a total of
        /// 700 plus an item of 300 gives 1000. Adding the same item twice lists it twice and counts
        /// its size twice.
        /// </summary>
        public void AddImportItem(ImportItem importItem)
        {
            _SelectedMediaItemList.Add(importItem);
            // A DVD item with no size yet gets it from its DVD object once; the stored size is
            // reused on later adds.
            if (importItem is ImportDVDItem && importItem.ItemSize == 0)
            {
                UInt64 dvdsize = 0;
                //Get the DVD item size
                dvdsize = ((ImportDVDItem)importItem).DVDObject.GetObjectSize();
                importItem.ItemSize = (long)dvdsize;
            }

            ImportTotalSize += importItem.ItemSize;
            
            importItem = null;
        }

        public MediaDevice CurrentMediaDevice { get; set; }

        public string ImportFolder { get; set; }

        public long ImportTotalSize { get; set; }

        public bool ImportPreWorkFailed { get; set; }

        public string SpecificImportFolder { get; set; }

        /// <summary>
        /// Clears the current device first, then uninitializes every listed device through
        /// GGDeviceIOManager before emptying the list, since after Clear the devices can no longer
        /// be reached from here.
        /// </summary>
        public void ClearCurrentDeviceAndDeviceList()
        {
            CurrentMediaDevice = null;

            foreach (MediaDevice device in _DeviceList)
            {
                GGDeviceIOManager.GetInstance().UnInitSpecificDevice(device);
            }

            _DeviceList.Clear();
        }
        #endregion
    }

    public class DVDImportDataModel : ImportDeviceDataModel
    {
        #region Constructors

        public DVDImportDataModel()
        { 
        }
		
		#endregion

		#region Properties

        public MediaImportCollection<string> SubTitleList
        {
            get { return _SubTitleList; }
        }

        public MediaImportCollection<string> LanguageList
        {
            get { return _LanguageList; }
        }

        public List<ImportDVDItem> TitleList
        {
            get { return _TitleList; }
        }

		#endregion

		#region Variables


		protected MediaImportCollection<string> _SubTitleList = new MediaImportCollection<string>();
        protected MediaImportCollection<string> _LanguageList = new MediaImportCollection<string>();
        protected List<ImportDVDItem> _TitleList = new List<ImportDVDItem>();

        #endregion

        #region Methods

        /// <summary>
        /// Frees titles first, then media items: each releases its memory and its slot is set to
        /// null before the list is cleared. The count is read once because nulling entries does not
        /// change it. The method then empties the selection, subtitle and language lists and
        /// removes the view filter, so the view shows everything again.
        /// </summary>
        public void ClearMediaItemList()
        {
            int nCount = _TitleList.Count;
            for (int i = 0; i < nCount; i++)
            {
                _TitleList[i].ItemClearMemory();
                _TitleList[i] = null;
            }
            _TitleList.Clear();

            nCount = _MediaItemList.Count;
            for (int i = 0; i < nCount; i++)
            {
                _MediaItemList[i].ItemClearMemory();
                _MediaItemList[i] = null;
            }
            _MediaItemList.Clear();
            _SelectedMediaItemList.Clear();

            _SubTitleList.Clear();
            _LanguageList.Clear();
            _MediaItemCollection.Filter = null;
        }

  		#endregion
    }

    /// <summary>
    /// Adds nothing to DVDImportDataModel; it exists as its own type with the same lists and
    /// clearing.
    /// </summary>
    public class MediaItemImportDataModel : DVDImportDataModel
    {
        #region Constructors
        
        public MediaItemImportDataModel()
        { }

        #endregion
    }

    public class ScannerImportDataModel : ImportDeviceDataModel
    {
        /// <summary>
        /// Frees the scanned pages' memory, then empties the list, the selection and its total and
        /// removes the view filter.
        /// </summary>
        public void ClearMediaItemList()
        {
            // Count is taken once; setting entries to null leaves it unchanged, and Clear
            // afterwards removes the null slots.
            int nCount = _MediaItemList.Count;
            for (int i = 0; i < nCount; i++)
            {
                _MediaItemList[i].ItemClearMemory();
                _MediaItemList[i] = null;
            }
            _MediaItemList.Clear();
            _SelectedMediaItemList.Clear();
            ImportTotalSize = 0;

            _MediaItemCollection.Filter = null;
        }
    }
    #endregion
}
