using System;

namespace UiPath.Studio.ObjectBrowser.Models
{
    /// <summary>
    /// A source of the object library: the project's own objects, the machine's shared objects, or a package's
    /// objects. It crosses the app domains with the calls that name it, and goes with dragged objects.
    /// </summary>
    [Serializable]
    public class LibrarySourceModel
    {
        public string Id { get; set; }

        /// <summary>The folder that holds the source's object descriptors.</summary>
        public string FolderPath { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        /// <summary>True for a package's objects, which can't be edited.</summary>
        public bool ReadOnly { get; set; }

        /// <summary>Whether the object browser's tree shows the source.</summary>
        public bool IsVisible { get; set; }

        /// <summary>True for the machine's source, whose objects are referred to relative to it.</summary>
        public bool RelativeReferenceBehaviour { get; set; }

        public override string ToString() => DisplayName ?? Name;
    }
}
