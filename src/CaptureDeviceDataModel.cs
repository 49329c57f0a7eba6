/*
 * Holds capture-device import settings on top of the shared device data model: time base, video
 * and still-image formats, image quality, the AC3 choice and an end time split into hours, minutes
 * and seconds. The constructor fills a fixed quality list. SetCaptureVideoFormats rebuilds the
 * selectable video formats from what a device reports. DataModelClearMediaItemList empties the
 * inherited media lists, the capture items and the format list, then calls a hook that subclasses
 * can override.
 */
using System.Collections.Generic;
using UnifiedDeviceIOLib;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class CaptureDeviceDataModel : ImportDeviceDataModel
    {
        private _ECapDevTimeBase _CapDevTimeBase = _ECapDevTimeBase._ECapDevTimeBase_input_clock;
        public _ECapDevTimeBase CapDevTimeBase
        {
            get { return _CapDevTimeBase; }
            set { _CapDevTimeBase = value; }
        }
        private _ECaptureFormat _CaptureVideoFormat = _ECaptureFormat._ECaptureFormat_MP4_VIDEO;
        public _ECaptureFormat CaptureVideoFormat
        {
            get { return _CaptureVideoFormat; }
            set { _CaptureVideoFormat = value; }
        }
        private _EStillImageCaptureFormat _CaptureImageFormat = _EStillImageCaptureFormat._EStillImageCaptureFormat_JPEG;
        public _EStillImageCaptureFormat CaptureImageFormat
        {
            get { return _CaptureImageFormat; }
            set { _CaptureImageFormat = value; }
        }
        /// <summary>
        /// Starts at 100, which matches the first QualityList entry.
        /// </summary>
        private int _CaptureImageQuality = 100;
        public int CaptureImageQuality
        {
            get { return _CaptureImageQuality; }
            set { _CaptureImageQuality = value; }
        }
        private MediaImportCollection<CaptureFormatClass> _VideoFormatList = new MediaImportCollection<CaptureFormatClass>();
        public MediaImportCollection<CaptureFormatClass> VideoFormatList
        {
            get { return _VideoFormatList; }
        }
        private MediaImportCollection<QualityClass> _QualityList = new MediaImportCollection<QualityClass>();
        public MediaImportCollection<QualityClass> QualityList
        {
            get { return _QualityList; }
        }
        private MediaImportCollection<ImportCaptureItem> _CaptureItems = new MediaImportCollection<ImportCaptureItem>();
        public MediaImportCollection<ImportCaptureItem> CaptureItems
        {
            get { return _CaptureItems; }
        }
        public int CurrentQuality { get; set; }
        public CaptureRatio CurrentCaptureRatio { get; set; }
        public bool UseAC3AudioCodec { get; set; }
        public uint HourEndTime { get; set; }
        public uint MinEndTime { get; set; }
        public uint SecEndTime { get; set; }
        public CaptureDeviceDataModel()
        {
            // Three fixed presets in descending order, 100, 85 and 70, each with a localized
            // label.
            _QualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_BEST"), 100));
            _QualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_BETTER"), 85));
            _QualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_GOOD"), 70));
        }
        /// <summary>
        /// The list is cleared first, so repeated calls replace the formats instead of appending.
        /// Example: {MPEG2Video, DVAVIVideo, MP4_VIDEO} with bIsDVBT false yields only the DV-AVI
        /// entry, because MPEG2Video needs DVB-T and MP4 has no mapping.
        /// </summary>
        public void SetCaptureVideoFormats(List<_ECaptureFormat> videoFormats, bool bIsDVBT)
        {
            _VideoFormatList.Clear();

            CaptureFormatClass cap;

            foreach (_ECaptureFormat format in videoFormats)
            {
                cap = GetVidoFormatClass(format, bIsDVBT);

                if (cap != null)
                    _VideoFormatList.Add(cap);
            }
        }

        public void DataModelClearMediaItemList()
        {
            DataModelClearMediaItemList(true, true);
        }

        /// <summary>
        /// Either list can be kept, but the video format list is cleared and the subclass hook runs
        /// on every call, whatever the flags.
        /// </summary>
        public void DataModelClearMediaItemList(bool bCleanMediaItemList, bool bCleanCaptureItems)
        {
            int count;
            if (bCleanMediaItemList)
            {
                count = _MediaItemList.Count;
                for (int i = 0; i < count; i++)
                {
                    // Each item releases its memory before its slot is nulled and the list is
                    // emptied; the selected list and the collection view filter are reset along
                    // with it.
                    _MediaItemList[i].ItemClearMemory();
                    _MediaItemList[i] = null;
                }
                _MediaItemList.Clear();
                _SelectedMediaItemList.Clear();

                _MediaItemCollection.Filter = null;

            }
            
            if (bCleanCaptureItems)
            {
                count = _CaptureItems.Count;
                for (int i = 0; i < count; i++)
                    _CaptureItems[i] = null;
                _CaptureItems.Clear();
            }

            _VideoFormatList.Clear();
            ClearCaptureDataModelMediaItemList();
        }

        /// <summary>
        /// Maps a device format to a localized entry, or returns null when the format has no entry
        /// here or is MPEG2Video outside DVB-T; SetCaptureVideoFormats skips the nulls.
        /// </summary>
        public CaptureFormatClass GetVidoFormatClass(_ECaptureFormat captureFormat, bool bIsDVBT)
        {
            if (captureFormat.Equals(_ECaptureFormat._ECaptureFormat_MPEG2Video))
            {
                if (!bIsDVBT)
                    return null;

                return new CaptureFormatClass(ResourceLoader.LoadString("IMPORTER_CAPTUREFORMAT_MPEG"), captureFormat);
            }
            else if (captureFormat.Equals(_ECaptureFormat._ECaptureFormat_Mpeg2P11V1))
            {
                return new CaptureFormatClass(ResourceLoader.LoadString("IMPORTER_CAPTUREFORMAT_MPEG2"), captureFormat);
            }
            else if (captureFormat.Equals(_ECaptureFormat._ECaptureFormat_DVAVIVideo))
            {
                return new CaptureFormatClass(ResourceLoader.LoadString("IMPORTER_CAPTUREFORMAT_DVAVI"), captureFormat);
            }
            return null;
        }

        /// <summary>
        /// Empty by default; it runs last in DataModelClearMediaItemList, so subclasses can clear
        /// their own state there.
        /// </summary>
        protected virtual void ClearCaptureDataModelMediaItemList() { }
    }
}
