// Stand-in for the platform's object library: an object that refers to a library entry by its
// reference id, the content kind it serializes as, and the entries that the host loaded from the
// project's library. No project library is loaded here unless the host (or a test) adds entries.
using System.Collections.Concurrent;

namespace UiPath.Platform.ObjectLibrary
{
    /// <summary>An object that stands for an entry of the object library.</summary>
    public interface IObjectReference
    {
        /// <summary>The library entry's reference id; null or empty when the object refers to none.</summary>
        string Reference { get; }

        ObjectSerializationInfo GetSerializationInfo();
    }

    /// <summary>How an object is kept in the library: the name of its content kind.</summary>
    public sealed class ObjectSerializationInfo
    {
        public ObjectSerializationInfo(string dataContentName)
        {
            DataContentName = dataContentName;
        }

        public string DataContentName { get; }
    }

    /// <summary>The library entries that the host loaded, by reference id.</summary>
    public static class ObjectLibrary
    {
        private static readonly ConcurrentDictionary<string, object> Entries = new ConcurrentDictionary<string, object>();

        public static void Add(string reference, object entry) => Entries[reference] = entry;

        public static bool Remove(string reference) => Entries.TryRemove(reference, out _);

        public static bool TryGet(string reference, out object entry)
        {
            entry = null;
            return reference != null && Entries.TryGetValue(reference, out entry);
        }
    }
}
