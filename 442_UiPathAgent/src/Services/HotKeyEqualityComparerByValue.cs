/*
 * Compares hotkeys only by key and modifiers, ignoring Name, so two differently named bindings to
 * Ctrl+A count as equal.
 */
using System.Collections.Generic;

namespace UiPath.Agent.Services
{
    public class HotKeyEqualityComparerByValue : IEqualityComparer<GlobalHotKey>
    {
        public bool Equals(GlobalHotKey firstHotKey, GlobalHotKey secondHotKey)
        {
            return 
                firstHotKey.Key == secondHotKey.Key && 
                firstHotKey.ModifierKeys == secondHotKey.ModifierKeys;
        }

        public int GetHashCode(GlobalHotKey hotKey)
        {
            // Hashes the same two fields that Equals compares, so equal hotkeys always get equal
            // hash codes.
            return (hotKey.Key, hotKey.ModifierKeys).GetHashCode();
        }
    }
}
