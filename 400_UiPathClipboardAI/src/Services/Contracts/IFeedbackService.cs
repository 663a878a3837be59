using UiPath.ClipboardAI.Models;

namespace UiPath.ClipboardAI.Services.Contracts;

/// <summary>
/// Service that submits feedback to the backend.
/// </summary>
internal interface IFeedbackService
{
    /// <summary>
    /// Send the feedback to UiPath server.
    /// </summary>
    Task SendFeedbackAsync(FeedbackRequest request, CancellationToken token);
}
