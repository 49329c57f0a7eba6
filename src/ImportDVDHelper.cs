using System;
using System.Collections.Generic;
using System.Collections;
using Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    /// <summary>
    /// Shared title selection state for DVD import: a bool per title plus the check boxes showing
    /// it, kept in step by index.
    /// </summary>
    public class ImportDVDHelper
    {
        private List<NotifyChekcBox> _TitleCheckBoxs = new List<NotifyChekcBox>();
        private bool[] _TitleCheckList;

        private static ImportDVDHelper _ImportDVDHelper;

        protected ImportDVDHelper() { }


        public static ImportDVDHelper GetInstance()
        {

            if (_ImportDVDHelper == null)
            {
                _ImportDVDHelper = new ImportDVDHelper();
            }
            return _ImportDVDHelper;
        }


        /// <summary>
        /// All titles start selected; zero or a negative count leaves no list, and then every title
        /// is treated as selected.
        /// </summary>
        public void SetupCheckList(int n)
        {
            
            if (n > 0)
            {
                _TitleCheckList = new bool[n];
                for (int i = 0; i < n; i++)
                {
                    _TitleCheckList[i] = true;
                }
            }
            else
            {
                _TitleCheckList = null;
            }
        }

        /// <summary>
        /// Select all of check boxes or deselect all
        /// </summary>
        /// <param name="bSelected">true: Select all of check boxes; 
        ///                         false: Deselect all of check boxes </param>
        public void SelectedAllTitles(bool bSelected)
        {
            if (_TitleCheckList != null)
            {
                int len = _TitleCheckList.Length;
                for (int i = 0; i < len; i++)
                {
                    _TitleCheckList[i] = bSelected;
                }
            }

            foreach (NotifyChekcBox cb in _TitleCheckBoxs)
            {
                cb.IsChecked = bSelected;
            }
        }

        public void SetTitleCheck(int nTitle, bool bSelected)
        {
            if (_TitleCheckList != null)
            {
                // Out-of-range title numbers are ignored rather than throwing.
                if (nTitle < _TitleCheckList.Length && nTitle >= 0)
                {
                    _TitleCheckList[nTitle] = bSelected;
                }
            }
        }

        public void SelectTitle(int nTitle, bool bSelected)
        {

            SetTitleCheck(nTitle, bSelected);

            foreach (NotifyChekcBox cb in this._TitleCheckBoxs)
            {
                if (cb.Index == nTitle)
                {
                    cb.IsChecked = bSelected;
                    break;
                }
            }
        }

        public void AddTitleCheckBox(NotifyChekcBox cb)
        {
            if (!this._TitleCheckBoxs.Contains(cb))
            {
                this._TitleCheckBoxs.Add(cb);
            }

            if (_TitleCheckList != null)
            {
                // The box index is used directly into the list, so it must be below the count
                // given to SetupCheckList.
                cb.IsChecked = _TitleCheckList[cb.Index];
            }
        }

        public void ClearTitleCheckBox()
        {
            this._TitleCheckBoxs.Clear();
            _TitleCheckList = null;
        }

        /// <summary>
        /// Judge whether all check boxes are selected
        /// </summary>
        /// <returns>true: all of the check boxes are selected
        ///            false: some of the check boxes are not selected
        /// </returns>
        public bool IsAllTitlesSelected()
        {
            if (_TitleCheckList != null)
            {
                foreach (bool b in _TitleCheckList)
                {
                    if (!b) return false;
                }
            }
            // With no check list set up this reports true, the same as all titles being selected.
            return true;
        }

        /// <summary>
        /// Filter the titles of DVD video in smart copy mode, it removes the titles which can't be resized or changed
        /// Then sorting the items in ascending order by the titleIndex and objectIndex of the item
        /// </summary>
        /// <param name="dvdType">DVD type</param>
        /// <param name="selectedItems">Items to be filtered</param>
        /// <param name="titleList">Titles which can't be changed or resized in the current project</param>       
        /// <returns>selectedItems</returns>
        public static List<ImportItem> FilterImportChapters(DVDType dvdType, IList selectedItems, List<uint> titleList)
        {
            List<ImportItem> importItemList = new List<ImportItem>();
            //content of video is empty, so need to remove titles that has been added yet.
            //for resize/content/swap case,no need to remove any item
            if (dvdType == DVDType.Empty)
            {
                foreach (Object obj in selectedItems)
                {
                    ImportDVDItem item = obj as ImportDVDItem;
                    if (!titleList.Contains(item.PresentIndex))
                    {
                        importItemList.Add(item);
                    }
                }
            }
            else
            {
                foreach (Object obj in selectedItems)
                {
                    importItemList.Add(obj as ImportDVDItem);
                }
            }
            //DDTS1031919 and DDTS1021221
            importItemList.Sort((ImportItem I1, ImportItem I2) =>
                {
                    ImportDVDItem item1 = I1 as ImportDVDItem;
                    ImportDVDItem item2 = I2 as ImportDVDItem;
                    int compareResult = item1.TitleIndex.CompareTo(item2.TitleIndex);
                    if (compareResult == 0)
                    {
                        compareResult = item1.ObjectIndex.CompareTo(item2.ObjectIndex);
                    }
                    return compareResult;
                });
            return importItemList;
        }

    }
}
