// Stand-in for the host's Win32 helper (SharedUI namespace, kept in this lower assembly because
// PluginCommon's IIncrementalImport uses its FILETIME): only the members that src/ calls.
using System;
using System.IO;

namespace Cyrofen.FensaVik.SharedUI
{
    public static partial class Win32API
    {
        public struct FILETIME
        {
            public uint dwLowDateTime;
            public uint dwHighDateTime;
        }

        public const int SPI_SETSCREENSAVEACTIVE = 0x0011;

        /// <summary>The screen saver switch: nothing to switch here.</summary>
        public static bool SystemParametersInfoSet(int action, int param, int pvParam, int winIni) { return true; }

        public static bool CreateDirectory(string path, IntPtr securityAttributes)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (IOException) { return false; }
            catch (UnauthorizedAccessException) { return false; }
        }

        /// <summary>The local date of a file time, as the name of a date event (yyyy-MM-dd).</summary>
        public static string GetSystemTimeString(FILETIME fileTime)
        {
            long ticks = ((long)fileTime.dwHighDateTime << 32) | fileTime.dwLowDateTime;
            return DateTime.FromFileTime(ticks).ToString("yyyy-MM-dd");
        }
    }
}
