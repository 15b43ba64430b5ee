/*
 * Dictionary-like store kept as two parallel lists, which Unity can serialize; the key at each
 * position maps to the value at the same position.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<T, V>
{
    [SerializeField] private List<T> _keys = new List<T>();
    [SerializeField] private List<V> _values = new List<V>();

    public List<T> Keys => _keys;

    /// <summary>
    /// A missing key gives IndexOf -1 and the list access throws.
    /// </summary>
    public V this[T k] => _values[_keys.IndexOf(k)];


    public bool Add(T key, V value)
    {
        if (_keys.Contains(key))
        {
            return false;
        }

        _keys.Add(key);
        _values.Add(value);
        return true;
    }

    public bool Remove(T key)
    {
        if (!_keys.Contains(key))
        {
            return false;
        }

        _values.RemoveAt(_keys.IndexOf(key));
        _keys.Remove(key);

        return true;
    }
}
