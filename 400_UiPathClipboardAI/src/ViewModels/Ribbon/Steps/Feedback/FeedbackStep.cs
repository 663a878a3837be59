/*
 * Feedback steps; Default is the zero value, followed by Positive and Negative.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ClipboardAI.ViewModels.Ribbon.Steps.Feedback
{
    [ExcludeFromCodeCoverage]
    internal enum FeedbackStep
    {
        Default,
        Positive, 
        Negative
    }
}
