/*
 * Caches values produced by a creator function, one per key, for use from several threads. Reads
 * go through the dictionary without taking the lock. Once the dictionary exists, each addition
 * takes the lock, copies the dictionary, adds the new entry to the copy and swaps it in, rather
 * than changing a dictionary that readers may hold.
 */
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    internal class ThreadSafeStore<TKey, TValue>
    {
        private Dictionary<TKey, TValue> _store;
        private readonly Func<TKey, TValue> _creator;
        private readonly object _lock = new object();

        public ThreadSafeStore(Func<TKey, TValue> creator)
        {
            if (creator == null)
                throw new ArgumentNullException("creator");

            this._creator = creator;
        }

        public TValue Get(TKey key)
        {
            if (this._store == null)
                return this.AddValue(key);

            TValue value;
            if (!this._store.TryGetValue(key, out value))
                return this.AddValue(key);

            return value;
        }

        private TValue AddValue(TKey key)
        {
            // The creator runs outside the lock, so concurrent callers may each build a value for
            // the same key; the entry stored first is the one later callers receive.
            TValue value = this._creator(key);

            lock (this._lock)
            {
                if (this._store == null)
                {
                    this._store = new Dictionary<TKey, TValue>();
                    this._store[key] = value;
                }
                else
                {
                    TValue checkValue;
                    if (this._store.TryGetValue(key, out checkValue))
                        return checkValue;

                    Dictionary<TKey, TValue> newStore = new Dictionary<TKey, TValue>(this._store);
                    newStore[key] = value;
                    this._store = newStore;
                }

                return value;
            }
        }
    }
}
