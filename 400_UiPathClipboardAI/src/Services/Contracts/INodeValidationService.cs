/*
 * Validates a UI node against a selection result code asynchronously and yields a
 * ValidateResultType.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Enums;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface INodeValidationService
    {
        /// <summary>
        /// isTextBox is optional and is false when callers omit it.
        /// </summary>
        Task<ValidateResultType> ValidateNodeAsync(IUiNodeX node, SelectionResultCode resultCode, bool isTextBox = false);
    }
}
