using System.Xml.Linq;

namespace UiPath.Studio.Contracts.Recents
{
    /// <summary>
    /// Reads and writes the recent documents list's entries of one kind of document: from the
    /// list's XML, from an opened document, and back to XML. Each returns false for an entry that
    /// is not of its kind.
    /// </summary>
    public interface IRecentDocumentSerializer
    {
        bool TryDeserialize(XElement element, out IDocumentReferenceData data);

        bool TryDeserialize(IPersistableItem item, out IDocumentReferenceData data);

        bool TrySerialize(IDocumentReferenceData data, XElement element);
    }
}
