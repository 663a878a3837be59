/*
 * Looks up shapes by name, each giving a read-only view of its text, font size, z-index and table.
 */
using System.Data;

namespace UiPath.Presentations.Activities;

public interface IShapeIndexer
{
    IShapeQuickHandle this[string name] { get; }
}

public interface IShapeQuickHandle
{
    string Text { get; }

    float FontSize { get; }

    int ZIndex { get; }

    DataTable Table { get; }
}
