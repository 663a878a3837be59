/*
 * Object-keyed cache with add, a TryGetValue-pattern lookup, and clear operations.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface ISessionCacheService
    {
        void Add(object key, object value);

        bool TryGetValue(object key, out object value);

        void Clear();
    }
}
