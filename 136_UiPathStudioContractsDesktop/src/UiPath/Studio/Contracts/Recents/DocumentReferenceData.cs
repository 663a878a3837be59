using System;

namespace UiPath.Studio.Contracts.Recents
{
    /// <summary>A recent document's entry, as the recents serializers read and write it.</summary>
    public class DocumentReferenceData : IDocumentReferenceData
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public Uri Location { get; set; }

        public DateTime LastOpenedDateTime { get; set; }

        public bool IsPinnedRecentDocument { get; set; }

        public string ImageKey { get; set; }

        public object Tag { get; set; }
    }
}
