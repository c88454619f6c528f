/*
 * An IDictionary whose entries expire once SlidingExpiration (30 minutes by default) passes
 * without a TryGetValue hit. No timer removes them; expired entries are purged on each Add, and
 * the scan runs only when the clock has passed nextExpiration. One lock guards every member.
 * Contains, ContainsKey, Count, Keys, Values and enumeration ignore expiry, so they can still see
 * stale entries until the next Add.
 */
namespace Fenrario.Trinity.Common.Utilities
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;

	/// <summary/>
	public class GenericCache<TKey, TValue> : IDictionary<TKey, TValue>
	{
		/// <summary>
		/// Pairs a value with its absolute expiry time. TryGetValue moves that time forward on each
		/// hit.
		/// </summary>
		private class CacheItem
		{
			public CacheItem(KeyValuePair<TKey, TValue> item, DateTimeOffset absoluteExpiration)
			{
				Key = item.Key;
				Value = item.Value;
				AbsoluteExpiration = absoluteExpiration;
			}

			public TKey Key { get; private set; }

			public TValue Value { get; private set; }

			public DateTimeOffset AbsoluteExpiration { get; set; }
		}

		public TimeSpan SlidingExpiration { get; set; }

		private readonly Dictionary<TKey, CacheItem> dataCache = new Dictionary<TKey, CacheItem>();

		/// <summary>
		/// Set to the construction time, so the first purge check after that scans all items.
		/// </summary>
		private DateTimeOffset nextExpiration = DateTimeOffset.UtcNow;

		private readonly object syncLock = new object();

		public GenericCache()
		{
			SlidingExpiration = TimeSpan.FromMinutes(30);
		}

		private void RemoveExpiredItems()
		{
			// Called while Add already holds syncLock. C# locks are re-entrant on the same thread,
			// so the nested locks in this method and in Remove do not block.
			var expiredKeys = GetExpiredDataKeys();
			Console.WriteLine("Removing {0} expired items. NextExpiration check: {1}", expiredKeys.Count, nextExpiration);
			foreach (var expiredKey in expiredKeys)
			{
				Remove(expiredKey);
			}
		}

		private List<TKey> GetExpiredDataKeys()
		{
			lock (syncLock)
			{
				var expiredKeys = new List<TKey>();

				if (dataCache.Count > 0)
				{
					var now = DateTimeOffset.UtcNow;

					// check if there is any data waiting to expires to reduce numbers of iteration.
					if (now.Ticks > nextExpiration.Ticks)
					{
						nextExpiration = DateTimeOffset.UtcNow;
						foreach (var item in dataCache.Values)
						{
							if (now.Ticks > item.AbsoluteExpiration.Ticks)
							{
								expiredKeys.Add(item.Key);
							}
							// for those that is not expired. check the one that suppose to expire
							// (So we dont need to enumerate this dictionary twice.
							else if (item.AbsoluteExpiration.Ticks < nextExpiration.Ticks)
							{
								nextExpiration = item.AbsoluteExpiration;
							}
						}
					}
				}

				return expiredKeys;
			}
		}

		#region IDictionary<TKey,TValue> Members

		#region IEnumerable<KeyValuePair<TKey,TValue>> Members

		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			lock (syncLock)
			{
				// Copies the entries into a new dictionary under the lock. The caller then
				// enumerates that snapshot, and changes to the cache made meanwhile do not affect
				// it.
				return dataCache.ToDictionary(p => p.Key, p => p.Value.Value).GetEnumerator();
			}
		}
		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region ICollection<KeyValuePair<TKey,TValue>> Members

		public void Add(KeyValuePair<TKey, TValue> item)
		{
			lock (syncLock)
			{
				RemoveExpiredItems();
				// Removing first makes Add an upsert: an existing key gets the new value and a
				// fresh expiry, instead of Dictionary.Add throwing.
				Remove(item.Key);
				// With the default 30 minutes, an item added at 10:00 expires at 10:30 unless a
				// TryGetValue hit pushes the time forward.
				var absoluteExpiration = DateTimeOffset.UtcNow.Add(this.SlidingExpiration);
				var cacheItem = new CacheItem(item, absoluteExpiration);
				dataCache.Add(cacheItem.Key, cacheItem);
			}
		}

		public void Clear()
		{
			lock (syncLock)
			{
				dataCache.Clear();
			}
		}

		public bool Contains(KeyValuePair<TKey, TValue> item)
		{
			lock (syncLock)
			{
				// Only the key is compared; the value in item is ignored, and Remove(item) below
				// does the same.
				return dataCache.ContainsKey(item.Key);
			}
		}

		public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
		{
			lock (syncLock)
			{
				foreach (var cacheItem in dataCache.Values)
				{
					array[arrayIndex++] = new KeyValuePair<TKey, TValue>(cacheItem.Key, cacheItem.Value);
				}
			}
		}

		public bool Remove(KeyValuePair<TKey, TValue> item)
		{
			return Remove(item.Key);
		}

		public int Count
		{
			get
			{
				lock (syncLock)
				{
					return dataCache.Count;
				}
			}
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		#endregion

		public bool ContainsKey(TKey key)
		{
			lock (syncLock)
			{
				return dataCache.ContainsKey(key);
			}
		}

		public void Add(TKey key, TValue value)
		{
			var item = new KeyValuePair<TKey, TValue>(key, value);
			Add(item);
		}

		public bool Remove(TKey key)
		{
			lock (syncLock)
			{
				CacheItem valueToBeRemove;
				if (dataCache.TryGetValue(key, out valueToBeRemove))
				{
					dataCache.Remove(key);
					return true;
				}
				return false;
			}
		}

		public bool TryGetValue(TKey key, out TValue value)
		{
			lock (syncLock)
			{
				CacheItem valueToGet;
				if (dataCache.TryGetValue(key, out valueToGet))
				{
					// Each hit resets expiry to now plus SlidingExpiration. An entry that has
					// expired but not yet been purged is still returned and refreshed.
					valueToGet.AbsoluteExpiration = DateTimeOffset.UtcNow.Add(this.SlidingExpiration);
					value = valueToGet.Value;
					return true;
				}
				value = default(TValue);
				return false;
			}
		}

		public TValue this[TKey key]
		{
			get
			{
				TValue value;
				if (TryGetValue(key, out value))
				{
					return value;
				}
				throw new KeyNotFoundException();
			}
			set
			{
				// Setting through the indexer goes via Add, so it also purges expired entries and
				// gives the key a fresh expiry.
				Add(key, value);
			}
		}

		public ICollection<TKey> Keys
		{
			get
			{
				lock (syncLock)
				{
					// Returns a copy made under the lock, so later changes to the cache are not
					// reflected in it.
					return dataCache.Keys.ToList();
				}
			}
		}

		public ICollection<TValue> Values
		{
			get
			{
				lock (syncLock)
				{
					ICollection<TValue> returnList = new Collection<TValue>();
					foreach (var cacheItem in dataCache.Values)
					{
						returnList.Add(cacheItem.Value);
					}
					return returnList;
				}
			}
		}

		#endregion
	}
}
