using System.Collections.Generic;

namespace UiPath.Presentations.PresentationFile.Models
{
    /// <summary>
    /// The named items of a presentation file; a slide index of 0 means every slide.
    /// </summary>
    public interface IPresentationNamedItems
    {
        IEnumerable<PresentationNamedItem> GetSlideNamedItems();
        IEnumerable<PresentationNamedItem> GetShapesNamedItems(int slideIndex = 0);
        IEnumerable<PresentationNamedItem> GetPicturesNamedItems(int slideIndex = 0);
        IEnumerable<PresentationNamedItem> GetLayoutsNamedItems(string slideMaster = null);
        IEnumerable<PresentationNamedItem> GetSlideMastersNamedItems();
        IEnumerable<PresentationNamedItem> GetOleObjectsNamedItems(int slideIndex = 0);
        IEnumerable<PresentationNamedItem> GetTableNamedItems(int slideIndex = 0);
    }

    /// <summary>
    /// A presentation file opened at design time, with the path it was opened from.
    /// </summary>
    public interface IDesignTimePresentationFile : ISimplePresentationFile
    {
        string FilePath { get; }
    }
}
