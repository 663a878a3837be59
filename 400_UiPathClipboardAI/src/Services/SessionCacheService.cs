/*
 * Keeps one in-memory dictionary of arbitrary keys and values; Add overwrites any existing entry
 * for the same key instead of throwing, and Clear empties it.
 */
using System.Collections.Generic;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services;

internal class SessionCacheService : ISessionCacheService
{
    private readonly Dictionary<object, object> _sessionCache = new();

    public void Add(object key, object value)
    {
        _sessionCache[key] = value;
    }

    public bool TryGetValue(object key, out object value)
    {
        return _sessionCache.TryGetValue(key, out value);
    }

    public void Clear()
    {
        _sessionCache.Clear();
    }
}
