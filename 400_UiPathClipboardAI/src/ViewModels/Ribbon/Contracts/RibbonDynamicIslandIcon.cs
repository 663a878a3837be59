/*
 * Icon choice for the dynamic island: none or a success icon.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal enum RibbonDynamicIslandIcon
    {
        None,
        Success
    }
}
