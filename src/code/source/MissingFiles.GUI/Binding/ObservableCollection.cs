namespace MissingFiles.Binding
{
    /// <summary>
    /// Adds a batch insert and single-step moves to the framework collection.
    /// </summary>
    internal class ObservableCollection<T> : System.Collections.ObjectModel.ObservableCollection<T>
    {
        #region Constructors

        /// <summary>
        /// Creates a new instance of <see cref="T:ObservableCollection"/>.
        /// </summary>
        public ObservableCollection()
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="T:ObservableCollection"/> with a source data.
        /// </summary>
        /// <param name="collection">Collection to set as source data.</param>
        public ObservableCollection(System.Collections.Generic.IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="T:ObservableCollection"/> with a source data.
        /// </summary>
        /// <param name="list">List to set as source data.</param>
        public ObservableCollection(System.Collections.Generic.List<T> list) : base(list)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Add a range of items at the <see cref="T:ObservableCollection"/> (triggers only once the OnCollectionChanged event).
        /// </summary>
        /// <param name="items">Items to add to range.</param>
        public void AddRange(System.Collections.Generic.IEnumerable<T> items)
        {
            // Check for reentrancy.
            CheckReentrancy();

            // Writing to Items bypasses the per-item notifications. A single Reset is raised
            // afterwards, even when items is empty.
            foreach (var item in items)
            {
                Items.Add(item);
            }

            // Notify that Items property was changed.
            OnPropertyChanged(CountPropertyName);
            // "Item[]" is the indexer name that bindings watch for content changes.
            OnPropertyChanged(ItemsPropertyName);

            // Notify that collection was reseted.
            OnCollectionReset();
        }

        /// <summary>
        /// With duplicates, IndexOf and Remove both act on the first occurrence.
        /// </summary>
        public bool MoveItemUp(T item)
        {
            int index = IndexOf(item);
            // IndexOf gives -1 when the item is absent, and index 0 is already at the top.
            if (index < 1 || index >= Count)
            {
                return false;
            }

            int newIndex = index - 1;

            // This raises a Remove and an Add notification rather than a Move.
            Remove(item);
            Insert(newIndex, item);

            return true;
        }

        public bool MoveItemDown(T item)
        {
            int index = IndexOf(item);
            // The last item cannot move further down.
            if (index < 0 || index >= Count - 1)
            {
                return false;
            }

            int newIndex = index + 1;

            Remove(item);
            // After Remove, Count is one smaller. With 5 items and index 3, newIndex is 4 and
            // Count is 4, so the item is appended.
            if (newIndex < Count)
            {
                Insert(newIndex, item);
            }
            else
            {
                Add(item);
            }

            return true;
        }

        #endregion

        #region Notification Handlers

        void OnPropertyChanged(string propertyName)
        {
            var eventArgs = new System.ComponentModel.PropertyChangedEventArgs(propertyName);
            OnPropertyChanged(eventArgs);
        }

        void OnCollectionReset()
        {
            var eventArgs = new System.Collections.Specialized.NotifyCollectionChangedEventArgs(System.Collections.Specialized.NotifyCollectionChangedAction.Reset);
            OnCollectionChanged(eventArgs);
        }

        #endregion

        /// <summary>
        /// Name of the Count property. This field is read-only.
        /// </summary>
        private static readonly string CountPropertyName = "Count";

        /// <summary>
        /// Name of the Items property. This field is read-only.
        /// </summary>
        private static readonly string ItemsPropertyName = "Item[]";

    }
}
