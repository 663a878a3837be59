/*
 * Guidance message kinds for the default ribbon step; None is the first member and the zero
 * default.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Default
{
    [ExcludeFromCodeCoverage]
    internal enum DefaultRibbonStepGuidanceMessageType
    {
        None,
        NoSourceSchema,
        Indicating,
        CopyCompleted,
        CopyAppSpecificMessage,        
        PasteAppSpecificMessage
    }
}
