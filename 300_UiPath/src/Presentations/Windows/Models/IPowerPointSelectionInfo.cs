namespace UiPath.Presentations.Windows.Models;

/// <summary>
/// What is selected in the presentation's window: the slide (from 1) and the shape's id.
/// </summary>
public interface IPowerPointSelectionInfo
{
    int SlideNumber { get; set; }

    int ShapeId { get; set; }
}
