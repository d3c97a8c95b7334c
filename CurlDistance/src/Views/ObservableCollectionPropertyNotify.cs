/*
 * Extends ObservableCollection with a method that raises Reset change notifications, so that bound
 * views re-read the items without the collection being changed.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
namespace CurlDistance.Views
{
    public class ObservableCollectionPropertyNotify<T> : ObservableCollection<T>
    {
        public ObservableCollectionPropertyNotify()
        {

        }

        public void Refresh()
        {
            // If the collection is empty, the loop body never runs and no notification is raised.
            for (int i = 0; i < this.Count(); i++)
            {
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }
    }
}
