/*
 * A check box that stands for one disc title and keeps the shared ImportDVDHelper2 informed of it.
 * Once loaded it registers itself with the helper, the helper reads and writes its checked state
 * through IsSelected, and Index finds the title number from the bound data.
 */
using System.Windows.Controls;
using System.Windows;
using Cyrofen.FensaVik.SharedUI;
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Collections.ObjectModel;
using System;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class TitleCheckBox : CheckBox, IDVDTitleInfo
    {
        public TitleCheckBox()
        {
            // AddTitleInfo copies the helper's stored selection into this box when Index lies
            // inside the helper's title list. Because of its Contains check, a repeated Loaded
            // does not add the box twice.
            this.Loaded += (a, b) =>
                {
                    ImportDVDHelper2.GetInstance().AddTitleInfo(this);
                };
        }

        #region IDVDTitleInfo Members

        public bool IsSelected
        {
            // Reading requires IsChecked to hold a value, because a null (indeterminate) state
            // makes Value throw.
            get { return this.IsChecked.Value; }
            set { this.IsChecked = value; }
        }

        /// <summary>
        /// The title index of the bound disc title
        /// </summary>
        public int Index
        {
            get
            {
                // The title number is the PresentIndex of the first item in the bound content's
                // list. Any other DataContext, a list that is not an ObservableCollection of
                // object, an empty list, or a first entry that is not an ImportDVDItem gives -1,
                // which the helper's range checks ignore.
                if (DataContext is GLBLabelContent)
                {   
                    ObservableCollection<object> list = (DataContext as GLBLabelContent).List as ObservableCollection<object>;
                    if (list != null && list.Count > 0)
                    {
                        ImportDVDItem item = list[0] as ImportDVDItem; //equal to the first Title Chapter index
                        if (item != null)
                        {
                            return (int)item.PresentIndex;
                        }
                    }                    
                }
                return -1;
            }
        }

        #endregion
    }
}
