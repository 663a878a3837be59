/*
 * Ribbon toolbar steps; None is the first member, so it is the zero default value.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Contracts
{
    [ExcludeFromCodeCoverage]
    internal enum RibbonToolbarStep
    {
        None,
        Default,
        Progress,
        Range,
        Feedback
    }
}
