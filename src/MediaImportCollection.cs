/*
 * Observable collection whose change events can be muted: while DisableNotify is true every change
 * is applied with no event, and Refresh unmutes it and raises one Reset so listeners rebuild from
 * the current contents.
 */
using Cyrofen.FensaVik.DeviceIOWrapper;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using DIOWrapper = Cyrofen.FensaVik.DeviceIOWrapper;

namespace Cyrofen.FensaVik.MediaImporter
{
    public class MediaImportCollection<T> : ObservableCollection<T>
    {
        public bool DisableNotify { get; set; }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (DisableNotify)
            {
                return;
            }
            base.OnCollectionChanged(e);
        }

        public void Refresh()
        {
            // Must come before the raise, or the override would swallow the Reset.
            DisableNotify = false;
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }
}
