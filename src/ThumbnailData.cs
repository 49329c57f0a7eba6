/*
 * Holds one bitmap per thumbnail and an ObservableCollection of them, which notifies bound lists
 * whenever thumbnails are added or removed. SourceBitmap raises no change notice, so replacing a
 * bitmap on an item already in the list does not refresh bindings.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace Cyrofen.FensaVik.MediaImporter
{
    #region Thumbnail Data
    // feed-back data model
    public class ThumbnailData
    {
        // public properties
        public BitmapSource SourceBitmap
        {
            get
            {
                return _sourceBitmap;
            }
            set
            {
                _sourceBitmap = value;
            }
        }
    
        // properties
        private BitmapSource _sourceBitmap;
    }

    // Binding list of thumbnail data model
    public class ThumbnailDataCollection : ObservableCollection<ThumbnailData>
    {
    }
    #endregion
}
