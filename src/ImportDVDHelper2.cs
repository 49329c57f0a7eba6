using System.Collections;
using System.Collections.Generic;
using Cyrofen.FensaVik.DeviceIOWrapper;
using Cyrofen.FensaVik.PluginCommon;
using Cyrofen.FensaVik.SharedUI;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Process-wide singleton that keeps the per-title selection flags and the check boxes showing
    /// them in step.
    /// </summary>
    public class ImportDVDHelper2
    {
        private static ImportDVDHelper2 _Instance;

        private bool[] _TitleList;

        /// <summary>
        /// Get the instance of helper
        /// </summary>
        /// <returns></returns>
        public static ImportDVDHelper2 GetInstance()
        {
            // Not thread-safe; creation is expected on the UI thread only.
            if (_Instance == null)
            {
                _Instance = new ImportDVDHelper2();
            }
            return _Instance;
        }

        List<IDVDTitleInfo> _TitleInfos = new List<IDVDTitleInfo>();

        protected ImportDVDHelper2()
        {
        }

        /// <summary>
        /// Return whether all titles are selected or not
        /// </summary>
        public bool IsAllTitlesSelected
        {
            get
            {
                // Null means no titles were set up, which counts as "not all selected" rather than
                // vacuously true.
                if (_TitleList != null)
                {
                    foreach (bool status in _TitleList)
                    {
                        if (!status)
                        {
                            return false;
                        }
                    }
                }
                return _TitleList != null;
            }
        }

        /// <summary>
        /// Setup the information to select titles
        /// </summary>
        /// <param name="n">Title count</param>
        public void SetupTitleList(int n)
        {
            // Every title starts selected; a count of zero or less clears the list instead of
            // making an empty array.
            if (n > 0)
            {
                _TitleList = new bool[n];
                for (int i = 0; i < n; i++)
                {
                    _TitleList[i] = true;
                }
                return;
            }
            _TitleList = null;
        }

        /// <summary>
        /// Select all or cancel all
        /// </summary>
        /// <param name="bSelected"></param>
        public void SelectedAllTitles(bool bSelected)
        {
            if (_TitleList != null)
            {
                int Count = _TitleList.Length;
                for (int i = 0; i < Count; i++)
                {
                    _TitleList[i] = bSelected;
                }
            }
            // Check boxes are updated even when no flag array exists, so the UI can show a
            // selection the flags do not hold.
            foreach (IDVDTitleInfo info in _TitleInfos)
            {
                info.IsSelected = bSelected;
            }
        }

        /// <summary>
        /// Set the status of a title
        /// </summary>
        /// <param name="nTitle">Title index, begin from 0</param>
        /// <param name="bSelected">Whether it is selected</param>
        public void SetTitleStatus(int nTitle, bool bSelected)
        {
            // Out-of-range or negative indexes are ignored silently.
            if (_TitleList != null && nTitle < _TitleList.Length && nTitle > -1)
            {
                _TitleList[nTitle] = bSelected;
            }
        }

        /// <summary>
        /// Select a title
        /// </summary>
        /// <param name="nTitle">Title index, begin from 0</param>
        /// <param name="bSelected">Whether it is selected</param>
        public void SelectTitle(int nTitle, bool bSelected)
        {
            SetTitleStatus(nTitle, bSelected);
            foreach (IDVDTitleInfo info in _TitleInfos)
            {
                // Only the first check box with a matching index is updated.
                if (info.Index == nTitle)
                {
                    info.IsSelected = bSelected;
                    break;
                }
            }
        }

        /// <summary>
        /// Add the title information 
        /// </summary>
        /// <param name="titleInfo">Information of a title</param>
        public void AddTitleInfo(IDVDTitleInfo titleInfo)
        {
            if (!_TitleInfos.Contains(titleInfo))
            {
                _TitleInfos.Add(titleInfo);
            }
            // A newly loaded check box takes its state from the stored flag, so selection survives
            // the view recreating its controls.
            if (_TitleList != null && titleInfo.Index > -1 && titleInfo.Index < _TitleList.Length)
            {
                titleInfo.IsSelected = _TitleList[titleInfo.Index];
            }
        }

        /// <summary>
        /// Clear the title information
        /// </summary>
        public void ClearTitleInfos()
        {
            // Both lists are dropped together; SetupTitleList must run again before title flags
            // mean anything.
            _TitleInfos.Clear();
            _TitleList = null;
        }

        public List<ImportItem> FilterImportChapters(ImportContentType importContentType, IList dvdTitleList, IList selectedItems)
        {
            List<ImportItem> itowSelectedItems = new List<ImportItem>();
            // Requires SetupTitleList to have run and every PresentIndex to be within _TitleList,
            // or this indexing throws.
            if (importContentType == ImportContentType.DVD_DVDPLUSVR) //if import content is from itow disc which structure maybe like DVD. So The opposite of _TitleList[i] equals True means this chapter was chosen
            {
                foreach (object obj in selectedItems)
                {
                    ImportDVDItem dvdItem = obj as ImportDVDItem;
                    if (dvdItem != null)
                    {
                        // A chapter is kept only when its whole title is not selected, because a
                        // selected title is added as a whole further down and its chapters would
                        // otherwise be imported twice.
                        if (!_TitleList[dvdItem.PresentIndex])
                        {
                            itowSelectedItems.Add(dvdItem);
                        }
                    }
                    dvdItem = null;
                }
            }
            else
            {
                foreach (object obj in selectedItems) //if import content is from disc which structure maybe like VCD. So the value the same as UI list selected items
                {
                    // Non-ImportDVDItem entries become nulls here, and the sort below would then
                    // throw on them.
                    itowSelectedItems.Add(obj as ImportDVDItem);
                }
            }

            //Sort by title index and object index for them are not in order because location problem
            itowSelectedItems.Sort((I1, I2) =>       
            {
                ImportDVDItem dvdItem1 = I1 as ImportDVDItem, dvdItem2 = I2 as ImportDVDItem;
                // Orders by title, then by object within a title; e.g. (2,1),(1,3),(1,0) becomes
                // (1,0),(1,3),(2,1).
                int index = dvdItem1.TitleIndex.CompareTo(dvdItem2.TitleIndex);
                if (index == 0)
                {
                    index = dvdItem1.ObjectIndex.CompareTo(dvdItem2.ObjectIndex);
                }
                dvdItem1 = null;
                dvdItem2 = null;
                return index;
            });

            const int BaseIndex_ITOW = 0;
            if (importContentType == ImportContentType.DVD_DVDPLUSVR)
            {
                int len = _TitleList.Length;
                // Walking from the last title down while inserting at the front leaves whole
                // titles in ascending order ahead of the loose chapters; dvdTitleList must be
                // indexed the same way as _TitleList.
                for (int i = len - 1; i > BaseIndex_ITOW - 1; i--)
                {
                    if (_TitleList[i])
                    {
                        itowSelectedItems.Insert(BaseIndex_ITOW, dvdTitleList[i] as ImportDVDItem);
                    }
                }
            }
            dvdTitleList = null;
            selectedItems = null;
            return itowSelectedItems;
        }
    }
}
