/*
 * Builds a string key from browser type, URL and application.
 */
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IKeyGeneratorService
    {
        string GetKey(NBrowserType browserType, string browserUrl, string application);
    }
}
