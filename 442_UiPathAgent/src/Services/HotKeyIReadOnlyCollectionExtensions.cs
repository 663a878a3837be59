/*
 * Checks that no two assigned hotkeys share the same key combination.
 */
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Agent.Services
{
    public static class HotKeyIReadOnlyCollectionExtensions
    {
        public static bool VerifyHotKeysAreUnique(this IReadOnlyCollection<GlobalHotKey> hotKeys)
        {
            // Empty bindings are left out so that several unassigned hotkeys are not taken as
            // duplicates.
            var nonEmptyHotKeys = hotKeys.Where(key => !key.IsEmpty()).ToList();
            // Example: Ctrl+A, Ctrl+A, None gives two non-empty entries but one distinct, so the
            // result is false.
            return nonEmptyHotKeys.Distinct(new HotKeyEqualityComparerByValue()).Count() == nonEmptyHotKeys.Count;
        }
    }
}
