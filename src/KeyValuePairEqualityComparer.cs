/*
 * Compares key-value pairs by key and by value, each with its own comparer, and falls back to the
 * type's default comparer when none is given.
 */
using System.Collections.Generic;

namespace Eltador.License;

internal class KeyValuePairEqualityComparer<TKey, TValue> : IEqualityComparer<KeyValuePair<TKey, TValue>>
{
    private readonly IEqualityComparer<TKey> _keyComparer;
    private readonly IEqualityComparer<TValue> _valueComparer;

    /// <summary>
    /// Creates a new instance with default comparers on every access.
    /// </summary>
    public static IEqualityComparer<KeyValuePair<TKey, TValue>> Default => new KeyValuePairEqualityComparer<TKey, TValue>();

    public KeyValuePairEqualityComparer(IEqualityComparer<TKey>? keyComparer = null, IEqualityComparer<TValue>? valueComparer = null)
    {
        _keyComparer = keyComparer ?? EqualityComparer<TKey>.Default;
        _valueComparer = valueComparer ?? EqualityComparer<TValue>.Default;
    }

    public bool Equals(KeyValuePair<TKey, TValue> x, KeyValuePair<TKey, TValue> y)
    {
        return _keyComparer.Equals(x.Key, y.Key) && _valueComparer.Equals(x.Value, y.Value);
    }

    public int GetHashCode(KeyValuePair<TKey, TValue> obj)
    {
        // Multiplication binds tighter than XOR, so the hash is (keyHash * 397) ^ valueHash, and
        // pairs with key and value swapped usually hash differently.
        return _keyComparer.GetHashCode(obj.Key) * 397 ^ _valueComparer.GetHashCode(obj.Value);
    }
}
