/*
 * Re-raises any property change of an item as a Reset notification on the collection, so whatever
 * listens to CollectionChanged also sees edits inside items. The collection hooks its own
 * CollectionChanged event to attach and detach a handler on each item as items come and go. The
 * MonitoringSuspended flag both detaches those handlers from all current items and is checked
 * again inside the handler. Sorting reorders items in place through Move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace HivModellingTool.Models
{
    public class ObservableCollectionEx<T> : ObservableCollection<T> where T : INotifyPropertyChanged
    {
        #region Private members

        private bool _monitoringSuspended;

        #endregion

        #region Construction

        public ObservableCollectionEx()
        {
            // Subscribing to its own event is what makes items added after construction get their
            // PropertyChanged handler attached.
            this.CollectionChanged += new NotifyCollectionChangedEventHandler(ObservableCollectionEx_CollectionChanged);
            _monitoringSuspended = false;
        }

        #endregion

        #region Event handlers

        void ObservableCollectionEx_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Add, Remove and Replace adjust item subscriptions; Move leaves them as they are, and
            // ClearItems drops them before a Reset.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (T viewModel in e.NewItems)
                        viewModel.PropertyChanged += new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (T viewModel in e.OldItems)
                        viewModel.PropertyChanged -= new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    break;
                case NotifyCollectionChangedAction.Replace:
                    foreach (T viewModel in e.OldItems)
                        viewModel.PropertyChanged -= new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    foreach (T viewModel in e.NewItems)
                        viewModel.PropertyChanged += new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    break;
            }
        }

        /// <summary>
        /// The Reset event raised by clearing carries no OldItems, so handlers must be detached
        /// here, before the base call empties Items.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T viewModel in this.Items)
                viewModel.PropertyChanged -= new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
            base.ClearItems();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Temporarily suspends all monitoring of items in the collection that causes notification of this collection
        /// to be fired (needed when doing large multiple updates where the control reaction will otherwise be too slow)
        /// </summary>
        public bool MonitoringSuspended
        {
            get
            {
                return _monitoringSuspended;
            }
            set
            {
                // While suspended, newly added items are still subscribed by the CollectionChanged
                // handler, so the flag check in EntityViewModelPropertyChanged is what keeps them
                // quiet.
                _monitoringSuspended = value;

                // remove the relevant collection change events (if necessary)
                if (_monitoringSuspended)
                {
                    foreach (T viewModel in this.Items)
                    {
                        viewModel.PropertyChanged -= new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    }
                }
                // reintroduce the relevant collection change events
                else
                {
                    foreach (T viewModel in this.Items)
                    {
                        viewModel.PropertyChanged += new PropertyChangedEventHandler(EntityViewModelPropertyChanged);
                    }
                }
            }
        }
        #endregion

        #region Public interface

        public void EntityViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_monitoringSuspended)
            {
                // Reset tells listeners to re-read the whole collection, because no add, remove,
                // replace or move action describes a change inside one item.
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        public void Sort<TKey>(Func<T, TKey> keySelector, ListSortDirection direction)
        {
            switch (direction)
            {
                case ListSortDirection.Ascending:
                    // OrderBy is stable, so items with equal keys keep their current relative
                    // order.
                    ApplySort(Items.OrderBy(keySelector));
                    break;
                case ListSortDirection.Descending:
                    ApplySort(Items.OrderByDescending(keySelector));
                    break;
            }
        }

        /// <summary>
        /// This overload always sorts ascending; direction is controlled only through the comparer.
        /// </summary>
        public void Sort<TKey>(Func<T, TKey> keySelector, IComparer<TKey> comparer)
        {
            ApplySort(Items.OrderBy(keySelector, comparer));
        }

        private void ApplySort(IEnumerable<T> sortedItems)
        {
            // Taking a snapshot is needed because OrderBy is lazy and Move changes Items while the
            // loop runs. For example, [C,A,B] sorted ascending gives [A,B,C]: A moves from 1 to 0
            // giving [A,C,B], B moves from 2 to 1 giving [A,B,C], and C already sits at 2.
            var sortedItemsList = sortedItems.ToList();

            foreach (var item in sortedItemsList)
            {
                // Each Move raises a Move notification, which the CollectionChanged handler
                // ignores, so item subscriptions are left as they are.
                Move(IndexOf(item), sortedItemsList.IndexOf(item));
            }
        }

        #endregion
    }
}
