using System.Collections.Generic;

namespace Framework
{
    /// <summary>
    /// Framework dictionary class. Allows us to use other libraries without really depending on them, just by
    /// changing the implementation of ths class.
    /// </summary>
    public class CDictionary<K, V>
    {
        /// <summary>
        /// Underlying XNA dictionary.
        /// </summary>
        private Dictionary<K, V> mDict;

        /// <summary>
        /// Dictionary enumerator. I know it looks ugly, but I don't have other option.
        /// </summary>
        private Dictionary<K, V>.Enumerator mEnumerator;

        /// <summary>
        /// Default dictionary constructor.
        /// </summary>
        public CDictionary()
        {
            mDict = new Dictionary<K, V>();
        }

        /// <summary>
        /// Returns the dictionary size.
        /// </summary>
        /// <returns></returns>
        public int Size()
        {
            return mDict.Count;
        }

        /// <summary>
        /// Clears the dictionary.
        /// </summary>
        public void Clear()
        {
            mDict.Clear();
        }

        /// <summary>
        /// Adds an entry to the dictionary.
        /// </summary>
        /// <param name="key">Entry key.</param>
        /// <param name="item">Entry value.</param>
        public void Add(K key, V item)
        {
            // The indexer assignment replaces the value of an existing key instead of throwing on
            // a duplicate.
            mDict[key] = item;
        }

        /// <summary>
        /// Gets an entry from the dictionary.
        /// </summary>
        /// <param name="key">Entry key.</param>
        /// <param name="item">Found value.</param>
        /// <returns>True if the entry was found.</returns>
        public bool Get(K key, out V item)
        {
            // When the key is absent, item gets the default value of V and the method returns
            // false.
            return mDict.TryGetValue(key, out item);
        }

        /// <summary>
        /// Removes an entry from the dictionary.
        /// </summary>
        /// <param name="key">Entry key.</param>
        public void Remove(K key)
        {
            mDict.Remove(key);
        }

        /// <summary>
        /// Prepares the dictionary for enumeration, by means of Enumerate.
        /// </summary>
        public void BeginEnumeration()
        {
            // Only one enumerator is shared, so calling this again restarts the walk and nested
            // walks are not possible. Enumerate must not be called before this.
            mEnumerator = mDict.GetEnumerator();
        }

        /// <summary>
        /// Returns one por one all the items in the dictionary. When all items were returned, it will return false
        /// and no value will be set. Usage:
        ///
        /// mDict.BeginEnumeration();
        /// CComplexType item = null;
        /// while ( mDict.Enumerate ( ref item ) )
        /// {
        ///
        /// }
        /// </summary>
        /// <param name="item">Next value in dictionary.</param>
        /// <returns>True if the item was returned. False if there is no more item in the dictionary.</returns>
        public bool Enumerate(ref V item)
        {
            // Changing the dictionary after BeginEnumeration makes MoveNext throw
            // InvalidOperationException.
            bool result = mEnumerator.MoveNext();
            if (result)
            {
                // item is left unchanged when the end is reached.
                item = mEnumerator.Current.Value;
            }
            return result;
        }
        /// <summary>
        /// Returns the dictionary keys in an array.
        /// </summary>
        /// <returns></returns>
        public CArray<K> GetKeys()
        {
            // Key order follows the dictionary's internal order, which is not guaranteed.
            CArray<K> result = new CArray<K>();
            foreach (KeyValuePair<K,V> kp in mDict)
            {
                result.Add(kp.Key);
            }
            return result;
        }
    }
}
