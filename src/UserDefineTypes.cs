/*
 * Shared delegate signatures, enums and one interface for the importer.
 * FullScreenWindowCloseEventHandler is the type of FullScreenWindow.WindowClose, which is raised
 * after that window closes. Every enum member has an explicit value starting at zero and rising by
 * one in listed order, so stored integers map back to these members.
 */
using System;
using System.Windows;

namespace Cyrofen.FensaVik.MediaImporter
{
    #region delegates
    public delegate void ButtonClickEventHandler(object sender, RoutedEventArgs e, bool bScan, bool bCable, int nSelectCountry);
    public delegate void ChannelChangedEventHandler(int nChannel);
    public delegate void CheckBoxCheckEventHandler(NotifyChekcBox notifyCheckBox, bool IsChecked);
    public delegate void DeleteButtonEventHandler(DeleteButton deleteButton);
    public delegate void FullScreenWindowCloseEventHandler();
    #endregion

    #region enums
    public enum CaptureOperationMode
    {
        Capture = 0,
        Preview = 1,
    }

    public enum DVDType
    {
        DVD = 0,
        BD = 1,
        DVD_VR = 2,
        Empty = 3,
    }

    public enum DVOperationMode
    {
        Manual = 0,
        Auto = 1,
    }

    public enum DVScanPos
    {
        FromCurrentPos = 0,
        FromBegining = 1,
    }

    public enum DVScanSpeed
    {
        Speed_1X = 0,
        Speed_2X = 1,
        MaxSpeed = 2,
    }

    public enum DeviceMode
    {
        File = 0,
        DVD = 1,
    }

    public enum FolderType
    {
        Pictures = 0,
        Videos = 1,
        Music = 2,
        RecordedTV = 3,
        BlankFolder = 4,
        Image = 5,
        BDVideo = 6,
    }
    #endregion

    #region interfaces
    /// <summary>
    /// A selectable entry with a settable selection flag and a read-only index.
    /// </summary>
    public interface IDVDTitleInfo
    {
        bool IsSelected { get; set; }
        int Index { get; }
    }
    #endregion
}
