/*
 * Checks the importer's shared helpers. MediaImportCollection can hold back change notices and
 * then send one Reset. FolderHelper picks the default date folder, checks folder names, refuses
 * recycled event folders and finds the event that owns a folder, all against a HostAppService
 * filled with events under a temp-path library. Another check covers dropping scanner progress
 * after cleanup. The last matches the string ids the sources load against Strings.resx.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Cyrofen.FensaVik.Core;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter;
using Cyrofen.FensaVik.PluginCommon;
using Xunit;

namespace MediaImporter.Tests
{
    public class MediaImportCollectionTests
    {
        [Fact]
        public void DisabledNotifyDropsNoticesAndRefreshSendsOneReset()
        {
            var list = new MediaImportCollection<string>();
            var actions = new System.Collections.Generic.List<NotifyCollectionChangedAction>();
            list.CollectionChanged += (s, e) => actions.Add(e.Action);

            // While DisableNotify is set, each Add changes the list but raises no
            // CollectionChanged.
            list.DisableNotify = true;
            list.Add("a");
            list.Add("b");
            Assert.Empty(actions);

            // Refresh sends a single Reset for all the held-back changes and turns DisableNotify
            // off. The next Add is then reported as an Add again.
            list.Refresh();
            Assert.Equal(new[] { NotifyCollectionChangedAction.Reset }, actions);
            Assert.False(list.DisableNotify);

            list.Add("c");
            Assert.Equal(NotifyCollectionChangedAction.Add, actions[1]);
        }
    }

    public class FolderHelperTests
    {
        private static readonly string Lib = Path.Combine(Path.GetTempPath(), "lib");

        /// <summary>
        /// Registers an event whose folder is Lib/name. The cast means the library must hand back a
        /// HostMediaEvent. AddEvent must accept the event, or the test fails right here.
        /// </summary>
        private static IMediaEvent AddEvent(IAppService app, string name, EventState state = EventState.Normal)
        {
            IMediaEvent e = app.MediaLibrary.CreateEvent(Path.Combine(Lib, name));
            ((HostMediaEvent)e).EventState = state;
            Assert.True(app.MediaLibrary.AddEvent(e));
            return e;
        }

        [Fact]
        public void DefaultImportFolderIsTodayThenFirstFreeSuffixWrappingAfterZ()
        {
            // A fresh HostAppService per test keeps the events added here out of the other tests.
            var app = new HostAppService();
            string today = DateTime.Now.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
            Assert.Equal(today, FolderHelper.GetDefaultImportFolder(app));

            // The pattern: once today's name is taken, suffixes go a, b, … z. When all 26 single
            // letters are taken (a and b here, then b to z in the loop), the next free name is
            // "aa", then "ab".
            AddEvent(app, today);
            Assert.Equal(today + "a", FolderHelper.GetDefaultImportFolder(app));
            AddEvent(app, today + "a");
            Assert.Equal(today + "b", FolderHelper.GetDefaultImportFolder(app));

            for (char c = 'b'; c <= 'z'; c++)
            {
                AddEvent(app, today + c);
            }
            Assert.Equal(today + "aa", FolderHelper.GetDefaultImportFolder(app));
            AddEvent(app, today + "aa");
            Assert.Equal(today + "ab", FolderHelper.GetDefaultImportFolder(app));
        }

        [Fact]
        public void FolderNameChecks()
        {
            // The blank check only refuses null and empty, so a lone space passes.
            Assert.False(FolderHelper.CheckFolderNameIsNotBlank(null));
            Assert.False(FolderHelper.CheckFolderNameIsNotBlank(""));
            Assert.True(FolderHelper.CheckFolderNameIsNotBlank(" "));

            // A dot inside the name is fine, but a leading dot is refused. 255 characters pass and
            // 256 fail. Each of the nine characters in the loop below fails when it follows "a".
            Assert.True(FolderHelper.CheckFolderNameHasNoBadChar("a.b"));
            Assert.True(FolderHelper.CheckFolderNameHasNoBadChar(new string('a', 255)));
            Assert.False(FolderHelper.CheckFolderNameHasNoBadChar(new string('a', 256)));
            Assert.False(FolderHelper.CheckFolderNameHasNoBadChar(""));
            Assert.False(FolderHelper.CheckFolderNameHasNoBadChar(".a"));
            foreach (char bad in "\\/:*?\"<>|")
            {
                Assert.False(FolderHelper.CheckFolderNameHasNoBadChar("a" + bad));
            }
        }

        [Fact]
        public void RecycledEventFoldersAreRefused()
        {
            var app = new HostAppService();
            string live = AddEvent(app, "Live").Folder, old = AddEvent(app, "Old", EventState.Recycled).Folder;
            string none = Path.Combine(Lib, "None");

            // A folder with no event passes; only one whose event is Recycled is refused.
            Assert.True(FolderHelper.CheckFolderIsNotInRecycled(app, live));
            Assert.True(FolderHelper.CheckFolderIsNotInRecycled(app, none));
            Assert.False(FolderHelper.CheckFolderIsNotInRecycled(app, old));

            // In the array form, every folder must pass, so one recycled folder refuses the set,
            // and an empty array passes.
            Assert.True(FolderHelper.CheckFolderIsNotInRecycled(app, new[] { live, none }));
            Assert.False(FolderHelper.CheckFolderIsNotInRecycled(app, new[] { live, old }));
            Assert.True(FolderHelper.CheckFolderIsNotInRecycled(app, new string[0]));
        }

        [Fact]
        public void UnMonitorFolderIsTheEventOrItsParentEvent()
        {
            var app = new HostAppService();
            string ev = AddEvent(app, "Ev").Folder;

            // The event's own folder and a folder below it both give the event folder. A folder
            // with no event above it in the library, and an empty path, give "".
            Assert.Equal(ev, FolderHelper.GetUnMonitorFolder(app, ev));
            Assert.Equal(ev, FolderHelper.GetUnMonitorFolder(app, Path.Combine(ev, "Sub")));
            Assert.Equal("", FolderHelper.GetUnMonitorFolder(app, Path.Combine(Lib, "Other")));
            Assert.Equal("", FolderHelper.GetUnMonitorFolder(app, ""));

            // The drive root gives "" until an event is registered at the root itself, and then
            // gives the root.
            string root = Path.GetPathRoot(Lib);
            Assert.Equal("", FolderHelper.GetUnMonitorFolder(app, root));
            Assert.True(app.MediaLibrary.AddEvent(app.MediaLibrary.CreateEvent(root)));
            Assert.Equal(root, FolderHelper.GetUnMonitorFolder(app, root));
        }
    }

    public class ImportingPluginTests
    {
        [Fact]
        public void ScannerProgressStillQueuedAtCleanupIsDropped()
        {
            var plugin = new ImportingPlugin("Import");
            // A scanned page holds a WPF image, so it is made without its constructor.
            var item = (ImportScannerItem)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(typeof(ImportScannerItem));
            plugin.SetImportDatas(new System.Collections.Generic.List<ImportItem> { item });
            plugin.PluginClearMemory();

            // The outer array is Invoke's argument list; the inner array is the single object the
            // method takes: the item and a short progress value of 50. Null means the notice for
            // an item left over from cleanup is dropped.
            MethodInfo queued = typeof(ImportingPlugin).GetMethod("ImportScannerItemNotify2", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.Null(queued.Invoke(plugin, new object[] { new object[] { item, (short)50 } }));
        }
    }

    public class ResourceLoaderTests
    {
        [Fact]
        public void EveryIdThatSrcLoadsResolvesAndTheFormatTextsFormat()
        {
            DirectoryInfo root = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test output folder until it reaches the folder whose src holds
            // MediaImporter.csproj.
            while (!File.Exists(Path.Combine(root.FullName, "src", "MediaImporter.csproj")))
            {
                root = root.Parent;
            }
            string src = Path.Combine(root.FullName, "src");
            // Only literal ids passed straight to LoadString are found. The look-behind skips
            // calls whose ResourceLoader is preceded by a letter, digit, underscore or dot. Ids
            // are made distinct and sorted in ordinal order so the list can be compared with the
            // resx names.
            var ids = Directory.GetFiles(src, "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"(?<![\w.])ResourceLoader\.LoadString\(\s*""([^""]+)""\s*\)"))
                .Select(m => m.Groups[1].Value).Distinct().OrderBy(x => x, StringComparer.Ordinal).ToList();
            // The resx names are not made distinct, so a duplicated data name would make the two
            // lists differ.
            var resx = Regex.Matches(File.ReadAllText(Path.Combine(src, "Resources", "Strings.resx")), @"<data name=""([^""]+)""")
                .Select(m => m.Groups[1].Value).OrderBy(x => x, StringComparer.Ordinal).ToList();

            // The lists must match both ways: every loaded id is in the resx, and every resx entry
            // is loaded somewhere.
            Assert.Equal(resx, ids);
            Assert.All(ids, id => Assert.False(string.IsNullOrWhiteSpace(ResourceLoader.LoadString(id)), id));

            foreach (string id in new[] { "IMPORTER_ERROR_INVALID_DISK", "IMPORTER_CAPTURE_EVENTSPACE_NOTENOUGH" })
            {
                // Both texts must hold a placeholder that string.Format fills with the drive. A
                // text without one lacks "X:"; a malformed brace throws FormatException.
                Assert.Contains("X:", string.Format(ResourceLoader.LoadString(id), "X:"));
            }

            // The OEM loader's ids are not compared with Strings.resx. NotEmpty guards against the
            // pattern finding no calls, which would make the following All pass on nothing.
            var oemIds = Directory.GetFiles(src, "*.cs")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), @"ResourceLoaderFJ\.LoadString\(\s*""([^""]+)""\s*\)"))
                .Select(m => m.Groups[1].Value).Distinct().ToList();
            Assert.NotEmpty(oemIds);
            Assert.All(oemIds, id => Assert.False(string.IsNullOrWhiteSpace(ResourceLoaderFJ.LoadString(id)), id));
        }
    }
}
