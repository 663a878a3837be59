/*
 * Two mutable value records describe a PowerPoint selection. Both carry a slide number and a shape
 * id; one adds the focused table cell, and the other a text start and length.
 */
namespace UiPath.Presentations.Windows.Models;

public record struct PowerPointTableSelectionInfo() : IPowerPointSelectionInfo
{
    public int SlideNumber { get; set; }

    public int ShapeId { get; set; }

    public int FocusedRowNumber { get; set; }

    public int FocusedColumnNumber { get; set; }
}

public record struct PowerPointTextSelectionInfo() : IPowerPointSelectionInfo
{
    public int SlideNumber { get; set; }

    public int ShapeId { get; set; }

    public int TextSelectionStart { get; set; }

    public int TextSelectionLength { get; set; }
}
