using System;
using System.Diagnostics;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services
{
    internal class ApplicationIdentifierProvider : IApplicationIdentifierProvider
    {
        public string GetApplicationIdentifier(string application, string url, NBrowserType browserType)
        {
            if (browserType == NBrowserType.NativeBrowser || !TryGetDomain(url, out var domain))
            {
                return application;
            }

            return $"web({domain})";
        }

        private static bool TryGetDomain(string url, out string domain)
        {
            domain = null;
            try
            {
                if (string.IsNullOrWhiteSpace(url))
                {
                    return false;
                }

                // A relative or malformed URL makes the Uri constructor throw. The catch below
                // traces the exception and returns false, so the caller falls back to the
                // application name.
                var domainParser = new Uri(url);
                var authority = domainParser.Authority;

                // URIs without a host, such as file paths, have an empty authority and also count
                // as having no domain.
                if (!string.IsNullOrWhiteSpace(authority))
                {
                    domain = authority;
                }

                return !string.IsNullOrWhiteSpace(domain);
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                return false;
            }
        }
    }
}
