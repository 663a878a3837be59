/*
 * Null-safe shortcut that passes the application, URL and browser type of indicated data to the
 * provider. A null provider or null data gives null instead of an exception.
 */
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class IApplicationIdentifierProviderExtensions
    {
        public static string GetApplicationIdentifier(this IApplicationIdentifierProvider provider, IndicateElementData indicatedData)
        {
            if (provider == null || indicatedData == null)
            {
                return null;
            }

            return provider.GetApplicationIdentifier(indicatedData.Application, indicatedData.Url, indicatedData.BrowserType);
        }
    }
}
