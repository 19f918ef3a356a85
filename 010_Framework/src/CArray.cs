/*
 * Wraps one private generic List behind methods for size, indexed access, removal, sorting,
 * in-place shuffling, reversal and copying out to an array. Index-based calls throw the same way
 * the list indexer does when the index is out of range.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Framework
{
    public class CArray<T>
    {
        private List<T> mItems;

        public CArray()
        {
            mItems = new List<T>();
        }

        public CArray(int capacity)
        {
            mItems = new List<T>(capacity);
        }

        /// <summary>
        /// Copies the array's elements in order, and a null array throws when its Length is read.
        /// </summary>
        public CArray(T[] items)
        {
            mItems = new List<T>();
            AddMultiple(items);
        }

        public int Size()
        {
            return mItems.Count;
        }

        public int Capacity()
        {
            return mItems.Capacity;
        }

        public void Clear()
        {
            mItems.Clear();
        }

        public void Add(T item)
        {
            mItems.Add(item);
        }

        public void AddMultiple(T[] items)
        {
            for (int i = 0; i < items.Length; i++)
            {
                mItems.Add(items[i]);
            }
        }

        public T Get(int index)
        {
            return mItems[index];
        }

        /// <summary>
        /// On an empty array the index is -1, so the list indexer throws.
        /// </summary>
        public T GetLast()
        {
            return mItems[mItems.Count - 1];
        }

        /// <summary>
        /// Uses the list's default equality and returns -1 when the item is absent.
        /// </summary>
        public int GetIndex(T item)
        {
            return mItems.IndexOf(item);
        }

        public void Set(int index, T item)
        {
            mItems[index] = item;
        }

        /// <summary>
        /// Removes only the first matching item and does nothing when none matches.
        /// </summary>
        public void Remove(T item)
        {
            mItems.Remove(item);
        }

        public void RemoveAt(int index)
        {
            mItems.RemoveAt(index);
        }

        public void Sort(Comparison<T> comparison)
        {
            mItems.Sort(comparison);
        }

        /// <summary>
        /// Visits each position once and swaps it with a position drawn from the whole list by the
        /// given generator, so the same seed gives the same order.
        /// </summary>
        public void Shuffle(Random randGen)
        {
            for (int i = 0; i < mItems.Count; i++)
            {
                int randIndex = randGen.Next(mItems.Count);
                if (i != randIndex)
                {
                    T aux = mItems[randIndex];
                    mItems[randIndex] = mItems[i];
                    mItems[i] = aux;
                }
            }
        }

        /// <summary>
        /// Builds a reversed copy and replaces the list with it, while a list of 0 or 1 items is
        /// left as is.
        /// </summary>
        public void Reverse()
        {
            if (mItems.Count > 1)
            {
                List<T> oldItems = new List<T>();
                for (int i = mItems.Count - 1; i >= 0; i--)
                {
                    oldItems.Add(mItems[i]);
                }
                mItems = oldItems;
            }
        }

        public T[] ToArray()
        {
            T[] tmp = new T[mItems.Count];
            for (int i = 0; i < mItems.Count; i++)
            {
                tmp[i] = mItems[i];
            }

            return tmp;
        }
    }
}
