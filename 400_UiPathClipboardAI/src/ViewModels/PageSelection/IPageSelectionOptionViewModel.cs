/*
 * Page selection option exposing a name, a page count as a string, and Select.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.PageSelection
{
    [ExcludeFromCodeCoverage]
    internal interface IPageSelectionOptionViewModel
    {
        string Name { get; }
        string NumberOfPages { get; }
        void Select();
    }
}
