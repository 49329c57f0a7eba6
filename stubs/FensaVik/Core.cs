// Stand-in for the host's Core library: folders of the user's media, event states and the
// Windows 7 taskbar helper, with only the members that src/ calls.
using System;
using System.IO;

namespace Cyrofen.FensaVik.Core
{
    public enum EventMode { Normal, Editing, Shared }

    public enum EventState { Normal, Recycled }

    public static partial class EnvironmentHelper
    {
        public static string GetMyPictures() { return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures); }
        public static string GetMyVideos() { return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos); }
        public static string GetMyMusic() { return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic); }
        public static string GetRecordTV() { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonVideos), "Recorded TV"); }
        public static string GetUserName() { return Environment.UserName; }

        public static string GetNewFolder(string parent, string name)
        {
            return Path.Combine(parent, name);
        }
    }
}

namespace Cyrofen.FensaVik.Core.Win7Helper
{
    /// <summary>Taskbar progress: there is no taskbar here, so it reports not running on Windows 7.</summary>
    public static class Windows7Taskbar
    {
        public enum ThumbnailProgressState { NoProgress, Indeterminate, Normal, Error, Paused }

        public static bool IsRuningOnWin7 { get { return false; } }
        public static void SetProgressState(IntPtr hwnd, ThumbnailProgressState state) { }
        public static void SetProgressValue(IntPtr hwnd, uint current, uint maximum) { }
    }
}

namespace WinShell
{
    /// <summary>Power management: keeps nothing awake here.</summary>
    public static class PowerManagement
    {
        public static void StartPowerManagement(bool keepSystem, bool keepDisplay, bool keepAway) { }
    }
}
