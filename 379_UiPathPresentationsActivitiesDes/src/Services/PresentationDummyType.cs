/*
 * An empty marker type that the autocomplete service accepts as a supported type.
 */
namespace UiPath.Presentations.Activities.Design.Services
{
    internal class PresentationDummyType
    {
    }
}
