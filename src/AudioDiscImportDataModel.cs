/*
 * Holds the settings for an audio disc import: output format, quality level, naming rule, two
 * lookup flags and a channel number, on top of the item lists kept by ImportDeviceDataModel. The
 * constructor fills the quality list with three localized entries numbered 0 to 2. Quality starts
 * at -1, so no entry is picked until a caller sets it. Most members are plain read/write
 * properties with no checks. ClearMediaItemList frees each item's memory, then empties the item
 * and selection lists and removes the view filter.
 */
using System.Windows;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class AudioDiscImportDataModel : ImportDeviceDataModel
    {
        /// <summary>
        /// Stays null until a caller sets AudioFormat; the class never picks one from
        /// AudioFormatList itself.
        /// </summary>
        private AudioFormat _audioFormat;
        private NamingRule _namingType;

        /// <summary>
        /// Created empty; this class adds no formats, so whoever shows the list has to fill it.
        /// </summary>
        private MediaImportCollection<AudioFormat> _audioFormatList =
            new MediaImportCollection<AudioFormat>();

        private MediaImportCollection<QualityClass> _qualityList =
            new MediaImportCollection<QualityClass>();

        //quality type
        private int _quality = -1;

        //config varaible
        private bool _getCDInfo = true;
        private bool _getFreeDB = true;
        /// <summary>
        /// -1 until a caller sets CurrentChannel; the setter accepts any value.
        /// </summary>
        private int _CurrentChannel = -1;

        public AudioDiscImportDataModel()
        {
            //set default value
            SetDefaultQuality();
        }

        /// <summary>
        /// Appends without clearing first, and only the constructor calls it, so the list holds
        /// exactly three entries: best = 0, better = 1, good = 2.
        /// </summary>
        private void SetDefaultQuality()
        {
            _qualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_BEST"), 0));
            _qualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_BETTER"), 1));
            _qualityList.Add(new QualityClass(ResourceLoader.LoadString("IMPORTER_QUALITY_GOOD"), 2));
        }

        public int CurrentChannel
        {
            get
            {
                return _CurrentChannel;
            }

            set
            {
                _CurrentChannel = value;
            }

        }

        public MediaImportCollection<AudioFormat> AudioFormatList
        {
            get
            {
                return _audioFormatList;
            }
        }

        public MediaImportCollection<QualityClass> QualityList
        {
            get
            {
                return _qualityList;
            }
        }

        public AudioFormat AudioFormat
        {
            get
            {
                return _audioFormat;
            }
            set
            {
                _audioFormat = value;
            }
        }

        /// <summary>
        /// The setter does not check the value against the numbers in QualityList, so the default
        /// of -1 or any other int is kept as given.
        /// </summary>
        public int Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                _quality = value;
            }
        }

        public NamingRule NamingRule
        {
            get
            {
                return _namingType;
            }
            set
            {
                _namingType = value;
            }
        }

        public bool GetCDInfo
        {
            get
            {
                return _getCDInfo;
            }
            set
            {
                _getCDInfo = value;
            }
        }

        public bool GetFreeDB
        {
            get
            {
                return _getFreeDB;
            }
            set
            {
                _getFreeDB = value;
            }
        }

        /// <summary>
        /// item already clear memory after calling this function
        /// </summary>
        public void ClearMediaItemList()
        {
            // The count is taken once before the loop; slots are set to null, not removed, so the
            // list length and the indexes stay fixed while the loop runs.
            int count = _MediaItemList.Count;
            for (int i = 0; i < count; i++)
            {
                //clear ImportItem memory

                _MediaItemList[i].ItemClearMemory();

                // Each slot is set to null only after its item has freed its memory, so the list
                // stops pointing at a freed item before Clear runs.
                _MediaItemList[i] = null;
            }

            _MediaItemList.Clear();
            // The selection list is emptied too, so it cannot keep items whose memory was just
            // freed.
            _SelectedMediaItemList.Clear();

            //clear filter
            _MediaItemCollection.Filter = null;
        }
    }
}
