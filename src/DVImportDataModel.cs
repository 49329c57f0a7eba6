/*
 * Models the DV capture settings. Two small classes each pair a display name with a scan-speed or
 * scan-position value. The data model fills fixed lists of these pairs for the UI to choose from,
 * and it also holds the chosen position, speed and tape control action.
 */
using Cyrofen.FensaVik.DeviceIOWrapper;
using ResourcesLibrary;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Pairs a display label with the scan speed it stands for.
    /// </summary>
    public class DVScanSpeedClass
    {
        public DVScanSpeedClass(string name, DVScanSpeed dvScanSpeed)
        {
            this.Name = name;
            this.DVScanSpeed = dvScanSpeed;
        }
        public string Name
        {
            get;
            set;
        }

        public DVScanSpeed DVScanSpeed { get; set; }
    }

    public class DVScanPosClass
    {
        public DVScanPosClass(string name, DVScanPos dvScanPos)
        {
            this.Name = name;
            this.DVScanPos = dvScanPos;
        }
        public string Name
        {
            get;
            set;
        }

        public DVScanPos DVScanPos { get; set; }
    }

    public class DVImportDataModel : CaptureDeviceDataModel
    {
        private MediaImportCollection<DVScanPosClass> _DVScanPosList = new MediaImportCollection<DVScanPosClass>();
        private MediaImportCollection<DVScanSpeedClass> _DVScanSpeedList = new MediaImportCollection<DVScanSpeedClass>();

        /// <summary>
        /// Sets the capture ratio to 4:3 and fills the lists in a fixed order: speeds 1X then 2X,
        /// positions from-beginning then from-current. The position labels come from localized
        /// string resources, while the speed labels are literal.
        /// </summary>
        public DVImportDataModel()
            : base()
        {
            this.CurrentCaptureRatio = CaptureRatio.Ratio_4X3;
            this._DVScanSpeedList.Add(new DVScanSpeedClass("1X", DVScanSpeed.Speed_1X));
            this._DVScanSpeedList.Add(new DVScanSpeedClass("2X", DVScanSpeed.Speed_2X));
            this._DVScanPosList.Add(new DVScanPosClass(ResourceLoader.LoadString("IMPORTER_ACTION_SCANFROMBEGIN"), DVScanPos.FromBegining));
            this._DVScanPosList.Add(new DVScanPosClass(ResourceLoader.LoadString("IMPORTER_ACTION_SCANFROMCURRENTPOSITION"), DVScanPos.FromCurrentPos));
        }

        /// <summary>
        /// Nothing ties CurrentScanPos or CurrentScanSpeed to entries of the lists; until they are
        /// set, each holds its enum type's default value.
        /// </summary>
        public DVScanPos CurrentScanPos
        {
            get;
            set;
        }

        public DVScanSpeed CurrentScanSpeed
        {
            get;
            set;
        }

        public UnifiedDeviceIOLib._ETapeDeviceControlMode CurrentAction
        {
            get;
            set;
        }

        public MediaImportCollection<DVScanPosClass> DVScanPosList
        {
            get { return _DVScanPosList; }
        }

        public MediaImportCollection<DVScanSpeedClass> DVScanSpeedList
        {
            get { return _DVScanSpeedList; }
        }
    }
}
