/*
 * A Dictionary subclass that Unity can round-trip, plus concrete non-generic subclasses for
 * string, Object and Color pairs that carry the Serializable mark. Before serialization, the
 * entries are copied into parallel key and value arrays. After deserialization, those arrays are
 * read back into the dictionary and then cleared.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Utilities.Inspector
{
    [System.Serializable]
    public class StringStringDictionary : SerializableDictionary<string, string>
    {
    }


    [System.Serializable]
    public class ObjectObjectDictionary : SerializableDictionary<Object, Object>
    {
    }


    [System.Serializable]
    public class ObjectColorDictionary : SerializableDictionary<Object, Color> { }
    
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>,ISerializationCallbackReceiver
    {
        [SerializeField]
        private TKey[] m_keys;

        [SerializeField]
        private TValue[] m_values;

        public SerializableDictionary()
        {

        }

        /// <summary>
        /// Presizes to the source count, then copies each pair through the indexer.
        /// </summary>
        public SerializableDictionary(IDictionary<TKey, TValue> dict) : base(dict.Count)
        {
            foreach (KeyValuePair<TKey, TValue> pair in dict)
            {
                this[pair.Key] = pair.Value;
            }
        }

        /// <summary>
        /// The existing entries are cleared first, so the result mirrors the source dictionary
        /// exactly.
        /// </summary>
        public void CopyFrom(IDictionary<TKey,TValue> dict)
        {
            this.Clear();

            foreach (KeyValuePair<TKey,TValue> pair in dict)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public void OnAfterDeserialize()
        {
            // The arrays are applied only when both exist and have equal length; otherwise the
            // current entries stay as they are. A repeated key keeps its last value, and a null
            // key makes the indexer throw.
            if (m_keys != null && m_values!=null && m_keys.Length == m_values.Length)
            {
                this.Clear();
                int n = m_keys.Length;

                for (int i = 0; i < n; i++)
                {
                    this[m_keys[i]] = m_values[i];
                }

                // Dropping the arrays leaves the dictionary as the only copy until the next
                // OnBeforeSerialize rebuilds them.
                m_keys = null;
                m_values = null;
            }
            
        }

        public void OnBeforeSerialize()
        {
            // The arrays are rebuilt at the current count each time; index i of m_keys pairs with
            // index i of m_values in enumeration order.
            int n = this.Count;
            m_keys = new TKey[n];
            m_values = new TValue[n];

            int i = 0;
            foreach (KeyValuePair<TKey,TValue> pair in this)
            {
                m_keys[i] = pair.Key;
                m_values[i] = pair.Value;
                i++;
            }
        }
    }
}
