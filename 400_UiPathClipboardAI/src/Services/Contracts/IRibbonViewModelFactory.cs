/*
 * Builds a RibbonToolbarViewModel from two flags: whether it runs in the background and whether
 * the app is integrated.
 */
using System.Diagnostics.CodeAnalysis;
using UiPath.ClipboardAI.ViewModels.Ribbon;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IRibbonViewModelFactory
    {
        RibbonToolbarViewModel Create(bool isBackground, bool isAppIntegrated);
    }
}
