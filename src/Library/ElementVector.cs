/*
 * Wraps the generic list in Java-style vector methods, and each of these methods locks the list
 * itself so that calls made through them do not interleave. The inherited List members are still
 * reachable, and they take no lock.
 */
using System;

namespace Library
{
	public sealed class ElementVector<E>: System.Collections.Generic.List<E>
	{
		public int size()
		{
            lock (this)
            {
                return this.Count;
            }
		}
		public void  addElement(E element)
		{
            lock (this)
            {
                this.Add(element);
            }
		}
		/// <summary>
		/// On an empty list this returns default(E), which is null for reference types and zero for
		/// numbers, so callers cannot tell an empty list from a stored default.
		/// </summary>
		public E firstElement()
		{
			lock (this)
			{
				if (this.Count == 0)
				{
                    return default(E);
				}
				return this[0];
			}
		}
		public E lastElement()
		{
			lock (this)
			{
				if (this.Count == 0)
				{
					return default(E);
				}
                return this[this.Count - 1];
			}
		}
		/// <summary>
		/// Checks the bounds itself, so index 5 on a three-element list throws
		/// IndexOutOfRangeException with the text "5/3" instead of the list's own exception.
		/// </summary>
		public E elementAt(int index)
		{
			lock (this)
			{
				if (index < 0 || index >= this.Count)
				{
                    throw new IndexOutOfRangeException("Out Range Vector: " + index + "/" + this.Count);
				}
                return this[index];
			}
		}

		public void  removeAllElements()
		{
			lock (this)
			{
				this.Clear();
			}
		}
		public bool removeElement(E val)
		{
			lock (this)
			{
                return this.Remove(val);
			}
		}
		
		public void insertElementAt(E element, int index)
		{
			lock (this)
			{
				this.Insert(index, element);
			}
		}
		public void  removeElementAt(int index)
		{
			lock (this)
			{
				this.RemoveAt(index);
			}
		}
		public int indexOf(E val)
		{
			lock (this)
			{
                return this.IndexOf(val);
			}
		}
		public bool contains(E val)
		{
			lock (this)
			{
                return this.Contains(val);
			}
		}
		public void  setElementAt(E val, int index)
		{
			lock (this)
			{
				if (index < 0 || index >= this.Count)
				{
                    throw new IndexOutOfRangeException("Out Range Vector: " + index + "/" + this.Count);
				}
                this[index] = val;
			}
		}

	}

}
