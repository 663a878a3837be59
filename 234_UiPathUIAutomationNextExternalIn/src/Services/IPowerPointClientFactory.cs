/*
 * Declares a factory contract that creates a PowerPoint design client.
 */
using UiPath.Presentations.Activities.Design.Client.Contracts;

namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

internal interface IPowerPointClientFactory
{
    IPowerPointClient Create();
}
