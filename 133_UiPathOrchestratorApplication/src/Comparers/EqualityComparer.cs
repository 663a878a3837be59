/*
 * Adapts delegates to IEqualityComparer<T>. Equals always calls the supplied equality function.
 * GetHashCode uses the hash function when one was given and otherwise falls back to the object's
 * own GetHashCode.
 */
using System;
using System.Collections.Generic;

namespace UiPath.Orchestrator.Application.Comparers;

public class EqualityComparer<T> : IEqualityComparer<T>
{
    private readonly Func<T, T, bool> _equalsFunction;

    private readonly Func<T, int> _getHashCodeFunction;

    public EqualityComparer(Func<T, T, bool> equalsFunction)
    {
        _equalsFunction = equalsFunction;
    }

    public EqualityComparer(Func<T, T, bool> equalsFunction, Func<T, int> getHashCodeFunction)
        : this(equalsFunction)
    {
        _getHashCodeFunction = getHashCodeFunction;
    }

    public bool Equals(T a, T b)
    {
        return _equalsFunction.Invoke(a, b);
    }

    public int GetHashCode(T obj)
    {
        // The one-argument constructor leaves this null. Items the delegate calls equal must still
        // share default hash codes, or hash-based collections won't match them.
        if (_getHashCodeFunction == null)
        {
            return obj.GetHashCode();
        }

        return _getHashCodeFunction.Invoke(obj);
    }
}
