/*
 * Drag-drop format names whose values equal their constant names via nameof.
 */
namespace System.Activities.ViewModels.Interfaces;

public static class DragDropFormats
{
    public const string FileDrop = nameof(FileDrop);
    public const string ImageBytes = nameof(ImageBytes);
}
