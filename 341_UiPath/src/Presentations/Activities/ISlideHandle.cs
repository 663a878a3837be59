/*
 * Gives indexed access to slides with a count; each slide exposes its layout string, a name-keyed
 * shape lookup and a shape count.
 */
namespace UiPath.Presentations.Activities;

public interface ISlideIndexer
{
    ISlideQuickHandle this[int index] { get; }

    int Count { get; }
}

public interface ISlideQuickHandle
{
    string Layout { get; }

    IShapeIndexer Shape { get; }

    int ShapeCount { get; }
}
