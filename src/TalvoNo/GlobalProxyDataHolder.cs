using System.Collections.Generic;
using UnityEngine;

namespace TalvoNo
{
    /// <summary>
    /// This data holder works on the Talent mod system and allows for ability to store persistent data during runtime.
    /// This data is visible across talent chains and you can set the lifetime of a certain variable by mod for example. 
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class GlobalProxyDataHolder<T>
    {
        private Dictionary<string, T> _data = new Dictionary<string, T>();

        /// <summary>
        /// Creates a new global pair, where key is the Name and T is the value.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="content"></param>
        public void Set(string key, T content)
        {
            // An existing key is overwritten, so the last write wins. A null key throws from the
            // dictionary.
            if (!_data.ContainsKey(key))
            {
                _data.Add(key, content);
            }
            else
            {
                _data[key] = content;
            }
        }

        /// <summary>
        /// Gets the value by Key or returns the default value for that given type.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public T Get(string key)
        {
            // A missing key and a stored default value both return default(T). Use HasKey to tell
            // them apart.
            if (_data.ContainsKey(key))
            {
                return _data[key];
            }

            return default(T);
        }

        public bool HasKey(string key)
        {
            return _data.ContainsKey(key);
        }

        public void Remove(string key)
        {
            // Removing a key that is not present does nothing.
            if (_data.ContainsKey(key))
            {
                _data.Remove(key);
            }
        }
    }
}
