using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.API.Enums;

namespace UiPath.Semantic.Activities.Extensions;

internal static class IndicateOperationStatusCodeExtensions
{
    /// <summary>
    /// How a paste ended, as the integration's paste request reports it: success, cancelled, the element not found,
    /// an unexpected error; any other failure is an error.
    /// </summary>
    public static PasteOperationStatusCode ToPasteOperationStatusCode(this IndicateOperationStatusCode statusCode) => statusCode switch
    {
        IndicateOperationStatusCode.Success => PasteOperationStatusCode.Success,
        IndicateOperationStatusCode.Canceled or IndicateOperationStatusCode.OperationCancelled => PasteOperationStatusCode.OperationCancelled,
        IndicateOperationStatusCode.InvalidElement or IndicateOperationStatusCode.InvalidActiveWindow => PasteOperationStatusCode.NodeNotFound,
        IndicateOperationStatusCode.UnexpectedError => PasteOperationStatusCode.UnexpectedError,
        _ => PasteOperationStatusCode.Error
    };
}
