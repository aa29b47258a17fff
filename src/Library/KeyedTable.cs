/*
 * Adds Java-style, lock-guarded accessors to a dictionary; these accessors tolerate missing keys
 * instead of throwing.
 */
namespace Library
{
	public sealed class KeyedTable<K,E>: System.Collections.Generic.Dictionary<K,E>
	{
		public void  put(K key, E val)
		{
			lock (this)
			{
				if (base.ContainsKey(key))
					this[key] = val;
				else
					this.Add(key, val);
			}
		}
		public void  clear()
		{
			lock (this)
			{
                base.Clear();
			}
		}
		public void  remove(K val)
		{
			lock (this)
			{
				if (base.ContainsKey(val))
					base.Remove(val);
			}
		}
		public E get(K key)
		{
			lock (this)
			{
				if (!base.ContainsKey(key))
					return default(E);
				return this[key];
			}
		}
		/// <summary>
		/// The lock covers only the creation of the enumerator, not the later iteration, and the
		/// enumerator yields key/value pairs rather than bare keys.
		/// </summary>
		public System.Collections.Generic.Dictionary<K, E>.Enumerator keys()
		{
			lock (this)
			{
				return base.GetEnumerator();
			}
		}
		public int size()
		{
			lock (this)
			{
				return this.Count;
			}
		}
	}
}
