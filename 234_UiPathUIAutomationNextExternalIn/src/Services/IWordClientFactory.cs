/*
 * Declares a factory contract that creates a Word design client.
 */
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal interface IWordClientFactory
{
    IWordClient Create();
}
