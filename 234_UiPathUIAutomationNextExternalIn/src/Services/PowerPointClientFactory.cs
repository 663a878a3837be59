/*
 * Hands out a new PowerPoint client on every call, with no settings or caching.
 */
namespace UiPath.UIAutomationNext.ExternalIntegrations.Services;

using Presentations.Activities.Design.Client;
using Presentations.Activities.Design.Client.Contracts;

internal class PowerPointClientFactory : IPowerPointClientFactory
{
    public IPowerPointClient Create()
    {
        return new PowerPointClient();
    }
}
