/*
 * Keeps a "select all" check box in the list's template in step with the list's selection. The box
 * is looked up only once the control has loaded. Checking it selects every row, and a user click
 * that leaves it unchecked clears the selection. Any change in the selection sets the box to
 * checked only when every item is selected.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Cyrofen.FensaVik.SharedUI;

namespace Cyrofen.FensaVik.MediaImporter
{
    public partial class AudioDiscImportView : UserControl
    {
        #region Variables

        /// <summary>
        /// Null until the Loaded handler runs; the handlers below assume the lookup found the box.
        /// </summary>
        private CheckBox _mainCheckBox;

        #endregion

        public AudioDiscImportView()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(AudioDiscImportView_Loaded);
        }

        private void AudioDiscImportView_Loaded(object sender, RoutedEventArgs e)
        {
            // Searched after Loaded because template parts such as this box do not exist yet in
            // the constructor; "as" yields null if the element found is not a CheckBox.
            _mainCheckBox = CommonOperation.GetDescendantByName(AudioListView, "SelectionCheckBox") as CheckBox;
            _mainCheckBox.Checked += new RoutedEventHandler(_mainCheckBox_Checked);
            _mainCheckBox.Click += new RoutedEventHandler(_mainCheckBox_Click);
            AudioListView.SelectionChanged += new SelectionChangedEventHandler(AudioListView_SelectionChanged);
        }

        void AudioListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            System.Collections.IList mediaItemList = AudioListView.ItemsSource as System.Collections.IList;
            if (null != mediaItemList)
            {
                // With 5 items, 4 selected unchecks the box and 5 selected checks it; checking
                // raises Checked, which calls SelectAll again on a list that is already fully
                // selected.
                if (AudioListView.SelectedItems.Count != mediaItemList.Count)
                {
                    _mainCheckBox.IsChecked = false;
                }
                else
                {
                    _mainCheckBox.IsChecked = true;
                }
            }
        }

        private void _mainCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            AudioListView.SelectAll();
        }

        private void _mainCheckBox_Click(object sender, RoutedEventArgs e)
        {
            //to make the mainCheckBox cannot be check if the state is UnChecked
            if (false == _mainCheckBox.IsChecked)
            {
                // Handled on Click, not Unchecked, because the selection handler also sets
                // IsChecked to false; an Unchecked handler would clear the whole selection every
                // time the user deselected a single row.
                AudioListView.UnselectAll();
            }
        }
    }//end of AudioDiscImportView class
}//end of namespace
