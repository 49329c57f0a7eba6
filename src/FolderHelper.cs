/*
 * Static helpers the importer uses to pick and validate a destination folder.
 * GetDefaultImportFolder builds a date-based name and uses ContainsEvent to add letter suffixes
 * until no library event has that name. Each Check method answers one yes/no question: whether a
 * name is non-blank or free of forbidden characters, whether a path is a recycled library event,
 * or whether a path sits on a ready fixed drive with room. The FindEnoughSpaceDisk overloads scan
 * the machine's drives and build a per-user path on the first fixed drive that fits. The last two
 * methods derive a folder's final name segment or the nearest folder the library holds as an
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Cyrofen.FensaVik.PluginCommon;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.Core;
using System.IO.Packaging;

namespace Cyrofen.FensaVik.MediaImporter
{ 
    public class FolderHelper
    {
        /// <summary>
        /// The base name is the current local date as year-month-day with zero-padded month and
        /// day, and the first candidate not used by any library event is returned.
        /// </summary>
        public static string GetDefaultImportFolder(IAppService appService)
        {
            string strFolder = DateTime.Now.Year.ToString() + "-" + DateTime.Now.Month.ToString().PadLeft(2, '0') + "-" + DateTime.Now.Day.ToString().PadLeft(2, '0');
            char ch = 'a';
            string strCandidateFolder = strFolder;
            // Trace: if the plain date is taken, the next try is date+"a" and ch moves to 'b',
            // then date+"b", and so on up to date+"z".
            while (ContainsEvent(appService, strCandidateFolder))
            {
                //to next loop
                strCandidateFolder = strFolder + ch.ToString();
                ch++;
                // Once ch passes 'z' the base itself grows by "a" and ch restarts, so the next
                // candidates are base+"aa", base+"ab" and so on, with suffixes growing longer
                // instead of repeating.
                if (ch > 'z')
                {
                    ch = 'a';
                    strFolder = strFolder + "a";
                }
            }

            return strCandidateFolder;
        }

        /// <summary>
        /// To check whether there is an event of strEventName existing
        /// </summary>
        /// <param name="strEventName">eventname</param>
        /// <returns>true:already exist events ; false:there has no events exist</returns>
        private static bool ContainsEvent(IAppService appService, string strEventName)
        {
            // Linear scan over the library's default event view; string == is ordinal and
            // case-sensitive, so a name that differs only in case counts as unused.
            foreach (IMediaEvent mediaEvent in appService.MediaLibrary.AllEventsList.DefaultView)
            {
                if (mediaEvent.EventName == strEventName)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool CheckFolderNameIsNotBlank(string strFolderName)
        {
            // Null and the empty string both count as blank; a name of only spaces passes.
            if (string.IsNullOrEmpty(strFolderName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The pattern accepts 1 to 255 characters, none of them \ / : * ? " &lt; &gt; |, and also
        /// rejects a dot as the first character; ".photos" and "a:b" fail while "trip.2" passes.
        /// </summary>
        public static bool CheckFolderNameHasNoBadChar(string strEventName)
        {
            //support dot 
            
            Regex reg = new Regex(@"^[^\\./:\*?""<>\|]{1}[^\\/:\*?""<>\|]{0,254}$");
            if(!reg.IsMatch(strEventName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A path the library does not know returns true; only a known event whose state is
        /// Recycled returns false.
        /// </summary>
        public static bool CheckFolderIsNotInRecycled(IAppService appService, string strFolderPath)
        {
            IMediaEvent curEvent = appService.MediaLibrary.GetMediaEvent(strFolderPath);
            if (curEvent != null && curEvent.EventState == EventState.Recycled)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns false at the first listed path that is a recycled event, and an empty list
        /// returns true. The foreach casts each element to string, so a non-string element throws
        /// InvalidCastException.
        /// </summary>
        public static bool CheckFolderIsNotInRecycled(IAppService appService, System.Collections.IList strFolderPathList)
        {
            foreach (string strFolderPath in strFolderPathList)
            {
                IMediaEvent curEvent = appService.MediaLibrary.GetMediaEvent(strFolderPath);
                if (curEvent != null && curEvent.EventState == EventState.Recycled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// To check whether the content could be imported in folder
        /// </summary>
        /// <param name="lTotalSize">need to imoprt content size.(Bytes)</param>
        /// <returns>true:enough,  false:not enough</returns>
        public static bool CheckFolderDiskSpaceIsEnough(long lTotalSize, string strFolderPath)
        {
            Trace.WriteLine("ItemTotalSize = " + lTotalSize.ToString(), "[MediaImporter][FolderHelper][CheckFolderDiskSpaceIsEnough]");
            
            // GetDirectoryRoot reduces the folder path to its root, so DriveInfo describes the
            // whole volume that holds the folder.
            DriveInfo drv = new DriveInfo(Directory.GetDirectoryRoot(strFolderPath));

            // Free space must be strictly greater than lTotalSize and the drive must be Fixed; an
            // exact fit, or a removable or network drive with room, returns false.
            long lDiskFreeSpace = drv.TotalFreeSpace;

            Trace.WriteLine("Disk free space : " + lDiskFreeSpace.ToString(), "[MediaImporter][FolderHelper][CheckFolderDiskSpaceIsEnough]");

            //Disk free space must bigger than the import content size
            if (lDiskFreeSpace > lTotalSize && drv.DriveType == DriveType.Fixed)
            {
                Trace.WriteLine("return " + drv.Name, "[MediaImporter][FolderHelper][CheckFolderDiskSpaceIsEnough]");
                return true;
            }

            return false;
        }

        public static bool FindEnoughSpaceDisk(long lTotalSize, FolderType folderType, out string strImportPath)
        {
            // Only RecordedTV is renamed, to "Recorded TV"; every other FolderType uses its enum
            // name as the folder name.
            string strFolderType = folderType == FolderType.RecordedTV ? "Recorded TV" : folderType.ToString();
            strImportPath = string.Empty;
            // Drives are tried in the order GetDrives returns them, and the first ready fixed
            // drive with strictly more free bytes than lTotalSize wins; later drives are not
            // compared.
            foreach (DriveInfo drv in DriveInfo.GetDrives())
            {
                // Reading TotalFreeSpace on a drive that is not ready throws IOException, so such
                // drives are skipped first.
                if (!drv.IsReady)
                {
                    continue;
                }

                Trace.WriteLine(drv.Name + " free space : " + drv.TotalFreeSpace.ToString(), "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");

                //Disk free space must bigger than the import content size
                if (drv.TotalFreeSpace > lTotalSize && drv.DriveType == DriveType.Fixed)
                {
                    // Builds root + "Users\\" + user name + "\\" + folder name; for example, drive
                    // D:\ with Music gives D:\Users\<user>\Music. The folder's existence is not
                    // checked here.
                    strImportPath = drv.Name + "Users\\" + EnvironmentHelper.GetUserName() + "\\" + strFolderType;
                    Trace.WriteLine("return " + drv.Name, "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");
                    return true;
                }
            }

            Trace.WriteLine("return false", "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");
            return false;
        }

        public static bool FindEnoughSpaceDisk(long lTotalSize, ImportContentType contentType, out string strImportPath)
        {
            // Content types not matched below fall back to "Videos"; File and Webcam map to
            // "Pictures", Audio to "Music" and TV to "Recorded TV".
            string strFolderType = "Videos";
            if (contentType == ImportContentType.File
                || contentType == ImportContentType.Webcam)
            {
                strFolderType = "Pictures";
            }
            else if (contentType == ImportContentType.Audio)
            {
                strFolderType = "Music";
            }
            else if (contentType == ImportContentType.TV)
            {
                strFolderType = "Recorded TV";
            }

            strImportPath = string.Empty;
            // Same drive scan and path rule as the FolderType overload; strImportPath stays empty
            // when no drive qualifies.
            foreach (DriveInfo drv in DriveInfo.GetDrives())
            {
                if (!drv.IsReady)
                {
                    continue;
                }

                Trace.WriteLine(drv.Name + " free space : " + drv.TotalFreeSpace.ToString(), "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");

                //Disk free space must bigger than the import content size
                if (drv.TotalFreeSpace > lTotalSize && drv.DriveType == DriveType.Fixed)
                {
                    strImportPath = drv.Name + "Users\\" + EnvironmentHelper.GetUserName() + "\\" + strFolderType;
                    Trace.WriteLine("return " + drv.Name, "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");
                    return true;
                }
            }

            Trace.WriteLine("return false", "[MediaImporter][FolderHelper][FindEnoughSpaceDisk]");
            return false;
        }

        public static bool CheckFolderDiskIsReady(string strFolderPath)
        {
            string rootPath = Directory.GetDirectoryRoot(strFolderPath);
            DriveInfo dirDrive = new DriveInfo(rootPath);
            // A drive that is not ready and a drive that is not Fixed are reported as the same
            // failure.
            if (!dirDrive.IsReady || dirDrive.DriveType != DriveType.Fixed)
            {
                Trace.WriteLine("Import disk is invalid", "[MediaImporter][FolderHelper][CheckFolderDiskIsReady]");
                return false;
            }

            return true;
        }

        public static string GetFolderName(string strFolderPath)
        {
            string strFolderName = string.Empty;
            try
            {  
                // Trimming one trailing backslash lets Path.GetFileName return the last segment,
                // so "C:\Photos\Trip\" yields "Trip"; a bare root such as "C:\" trims to "C:" and
                // yields an empty name.
                int nLength = strFolderPath.Length - 1;
                if (strFolderPath[nLength] == '\\')
                {
                    strFolderPath = strFolderPath.Substring(0, nLength);
                }
                strFolderName = Path.GetFileName(strFolderPath);
            }
            catch (Exception ex)
            {
                // An empty path makes the index -1 and a null path has no Length, so both land
                // here, report the exception and return empty.
                ImportHelper.ShowExceptionMessage(ex, "GetFolderName Error", "[MediaImporter][FolderHelper][GetFolderName]");
                return string.Empty;
            }
            return strFolderName;
        }

        /// <summary>
        /// Returns the path itself when it is a library event, otherwise its parent when that is
        /// one, otherwise empty. A root path has no parent, so only the path itself is looked up.
        /// </summary>
        public static string GetUnMonitorFolder(IAppService appService, string strFolderPath)
        {
            // Null or empty input returns empty without any library lookup.
            if (string.IsNullOrEmpty(strFolderPath))
            {
                return string.Empty;
            }

            IMediaEvent mediaEvent = appService.MediaLibrary.GetMediaEvent(strFolderPath);
            DirectoryInfo parentDirectory = Directory.GetParent(strFolderPath);
            IMediaEvent parentEvent = parentDirectory == null ? null : appService.MediaLibrary.GetMediaEvent(parentDirectory.FullName);
            string strUnMonitorFolder = string.Empty;
            if (mediaEvent != null)
            {
                strUnMonitorFolder = strFolderPath;
            }
            else if (parentEvent != null)
            {
                strUnMonitorFolder = parentDirectory.FullName;
            }
            mediaEvent = null;
            parentEvent = null;

            return strUnMonitorFolder;
        }
    }
}
