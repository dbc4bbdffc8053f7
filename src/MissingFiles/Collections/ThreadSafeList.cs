/*
 * Wraps a list so that adds and array snapshots from several threads are serialized by locking on
 * the inner list.
 */
using System.Collections.Generic;

namespace MissingFiles.Collections {
    public sealed class ThreadSafeList<T> {

        private readonly List<T> _items = new List<T>();

        public void Add(T item) {
            lock (_items) {
                _items.Add(item);
            }
        }

        public T[] ToArray() {
            lock (_items) {
                // The copy is made inside the lock, so a caller can iterate the returned array
                // while other threads keep adding.
                return _items.ToArray();
            }
        }
    }
}
