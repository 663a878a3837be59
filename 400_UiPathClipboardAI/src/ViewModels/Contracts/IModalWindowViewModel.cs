/*
 * Modal window whose ShowDialog returns a bool result.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IModalWindowViewModel
    {
        bool ShowDialog();
    }
}
