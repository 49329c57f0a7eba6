/*
 * Tests the media item importer's sorted insert position, its search for the device holding a
 * path, and its extension cutting, plus the DVD helper's chapter filter. Each plug-in is built by
 * hand as a chain: a data model made without its constructor holds the list, a constructed view
 * model holds the data model, and a plug-in made without its constructor holds the view model.
 * SortMediaItem only returns an index; the test inserts at that index, as the enumeration does.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.MediaImporter;
using Xunit;

namespace MediaImporter.Tests
{
    /// <summary>
    /// The file importers. Their plug-ins, views and data models are WPF objects (the plug-in's
    /// constructor makes its thumbnail, a data model makes a ListCollectionView), so the sorted
    /// insert and the device search run on a plug-in made without its constructor, holding only
    /// the item and device lists.
    /// ImportDVDHelper's title state (its check box list is of WPF type) and the property parsing
    /// of VideoImportPlugin (InitializeCore goes on to make the view) can't run here.
    /// </summary>
    public class MediaItemSortTests
    {
        private const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;

        private static MediaItemImportPlugin PluginOver(MediaImportCollection<ImportItem> list)
        {
            var dataModel = (MediaItemImportDataModel)RuntimeHelpers.GetUninitializedObject(typeof(MediaItemImportDataModel));
            typeof(ImportDeviceDataModel).GetField("_MediaItemList", Any).SetValue(dataModel, list);
            // Unlike the data model and the plug-in, the view model is made with its constructor.
            var viewModel = new MediaItemImportViewModel();
            typeof(MediaItemImportViewModel).GetField("_MediaItemImportDataModel", Any).SetValue(viewModel, dataModel);
            var plugin = (MediaItemImportPlugin)RuntimeHelpers.GetUninitializedObject(typeof(MediaItemImportPlugin));
            typeof(MediaItemImportPlugin).GetField("_MediaItemImportViewModel", Any).SetValue(plugin, viewModel);
            return plugin;
        }

        /// <summary>
        /// Private members are reached by name; a property is read through its getter, such as
        /// "get_ImportDeviceDataModel".
        /// </summary>
        private static object Call(MediaItemImportPlugin plugin, string method, params object[] args)
        {
            return typeof(MediaItemImportPlugin).GetMethod(method, Any).Invoke(plugin, args);
        }

        /// <summary>Inserts as the enumeration does: each item where SortMediaItem says.</summary>
        private static string[] Insert(params string[] paths)
        {
            var list = new MediaImportCollection<ImportItem>();
            MediaItemImportPlugin plugin = PluginOver(list);
            foreach (string path in paths)
            {
                var item = new ImportFileItem(path);
                // SortMediaItem gives the index that keeps the list in order, so the list has to
                // be sorted before each call.
                list.Insert((int)Call(plugin, "SortMediaItem", item), item);
            }
            return list.Select(i => ((ImportFileItem)i).FilePath).ToArray();
        }

        [Fact]
        public void ListedItemsStaySortedByPathWithoutExtensionIgnoringCase()
        {
            // Because 7 and 40 share no factor, i*7%40 gives each number from 0 to 39 once in a
            // scrambled order: i=1 gives img07.avi and i=2 gives img14.JPG. Every key is unique,
            // so no ties arise.
            string[] names = Enumerable.Range(0, 40).Select(i => Path.Combine("Pics", "img" + (i * 7 % 40).ToString("00") + (i % 2 == 0 ? ".JPG" : ".avi"))).ToArray();
            // The expected order compares the path without its extension, ignoring case.
            string[] expected = names.OrderBy(n => Path.ChangeExtension(n, null), StringComparer.OrdinalIgnoreCase).ToArray();
            Assert.Equal(expected, Insert(names));

            // B.jpg and b.mp4 have the same key ignoring case, and the later-inserted B.jpg ends
            // up first.
            Assert.Equal(new[] { "a.png", "B.jpg", "b.mp4", "c.wav" }, Insert("c.wav", "b.mp4", "a.png", "B.jpg"));
            // Each tie goes in front: b.png goes in at 0 before b.avi, then b.jpg goes in at 0
            // before both.
            Assert.Equal(new[] { "b.jpg", "b.png", "b.avi" }, Insert("b.avi", "b.png", "b.jpg"));
        }

        [Fact]
        public void AFolderIsListedOnTheFileDeviceOfItsDriveEvenInTheFirstSlot()
        {
            MediaItemImportPlugin plugin = PluginOver(new MediaImportCollection<ImportItem>());
            var devices = new MediaImportCollection<MediaDevice>();
            typeof(ImportDeviceDataModel).GetField("_DeviceList", Any).SetValue(Call(plugin, "get_ImportDeviceDataModel"), devices);
            string root = Path.GetPathRoot(Path.GetTempPath());
            // The drive root is at index 0, which the search has to return as a real match rather
            // than as "not found".
            devices.Add(new MediaFileDevice("Local", root, UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_STORAGE));
            devices.Add(new MediaFileDevice("Other", Path.Combine(root, "other"), UnifiedDeviceIOLib._EDeviceType.eDEVICE_TYPE_STORAGE));

            Assert.Equal(0, Call(plugin, "SearchDeviceFromPath", Path.GetTempPath()));
        }

        [Fact]
        public void RemoveExtensionCutsAtTheLastPeriodOnly()
        {
            MediaItemImportPlugin plugin = PluginOver(new MediaImportCollection<ImportItem>());
            Assert.Equal("a.b", Call(plugin, "RemoveExtension", "a.b.jpg"));
            Assert.Equal("noext", Call(plugin, "RemoveExtension", "noext"));
            // The null is wrapped in an array so that it is passed as one argument rather than as
            // a null argument list.
            Assert.Null(Call(plugin, "RemoveExtension", new object[] { null }));
        }
    }

    public class DVDChapterTests
    {
        private static ImportDVDItem Chapter(uint title, uint chapter)
        {
            // PresentIndex is set equal to the title, so the filter gives the same result
            // whichever of the two it reads.
            return new ImportDVDItem { TitleIndex = title, ObjectIndex = chapter, PresentIndex = title };
        }

        [Fact]
        public void ChaptersAreSortedByTitleThenChapterAndAnEmptyDiscDropsTheChosenTitles()
        {
            ImportDVDItem a = Chapter(2, 1), b = Chapter(1, 3), c = Chapter(1, 0), d = Chapter(0, 5);
            var selected = new[] { a, b, c, d };

            // A DVD keeps every chapter and sorts by title, then chapter: d(0,5), c(1,0), b(1,3),
            // a(2,1).
            Assert.Equal(new[] { d, c, b, a }, ImportDVDHelper.FilterImportChapters(DVDType.DVD, selected, new System.Collections.Generic.List<uint> { 1 }));
            // On an empty disc the chapters of chosen title 1 (b and c) are dropped, and the rest
            // stay sorted.
            Assert.Equal(new[] { d, a }, ImportDVDHelper.FilterImportChapters(DVDType.Empty, selected, new System.Collections.Generic.List<uint> { 1 }));
        }
    }
}
