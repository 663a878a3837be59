using System;

namespace UiPath.Studio.Contracts.Recents
{
    /// <summary>
    /// A recent document: where it is, what it is called, when it was last opened and whether it is
    /// pinned; Tag holds what its kind adds (an IDocumentInfoTag).
    /// </summary>
    public interface IDocumentReferenceData
    {
        string Name { get; set; }

        string Description { get; set; }

        Uri Location { get; set; }

        DateTime LastOpenedDateTime { get; set; }

        bool IsPinnedRecentDocument { get; set; }

        string ImageKey { get; set; }

        object Tag { get; set; }
    }
}
