/*
 * Editor kinds that code can target: all, StudioWeb, Studio or Designer.
 */
namespace System.Activities.ViewModels;

public enum EditorType
{
    All,
    StudioWeb,
    Studio,
    Designer
}
