/*
 * Image viewer view model with a single ShowDialog method that returns nothing.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IImageViewerWindowViewModel
    {
        void ShowDialog();
    }
}
