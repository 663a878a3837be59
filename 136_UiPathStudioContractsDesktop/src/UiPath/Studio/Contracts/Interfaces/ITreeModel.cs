using System.Collections.Generic;

namespace UiPath.Studio.Contracts.Interfaces
{
    /// <summary>
    /// A node of a tree shown by the studio: its children, loaded on demand, and how it takes over
    /// the values of a newer copy of itself.
    /// </summary>
    public interface ITreeModel<T>
    {
        /// <summary>
        /// The children; with <paramref name="refresh"/> they are read again from their source.
        /// </summary>
        IReadOnlyCollection<T> GetChildren(bool refresh = false);

        void AddChild(T child);

        void RemoveChild(T child);

        void ClearChildren();

        void SyncItem(T otherItem);
    }
}
