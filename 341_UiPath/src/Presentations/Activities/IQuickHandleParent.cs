/*
 * Declares a single accessor that returns the IPresentation for types that parent quick handles.
 */
namespace UiPath.Presentations.Activities;

public interface IQuickHandleParent
{
    IPresentation GetPresentation();
}
