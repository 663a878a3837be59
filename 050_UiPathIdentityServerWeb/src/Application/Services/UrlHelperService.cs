using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// The links sent in e-mails, to the front end's pages (FrontendUrl, else the server's own
    /// address, which serves the built-in front end) with the user, the code and the language.
    /// </summary>
    public class UrlHelperService : IUrlHelperService
    {
        public const string EmailConfirmationPage = "email-confirmation";
        public const string ResetPasswordPage = "reset-password";

        private readonly AppSettings _settings;

        public UrlHelperService(IOptions<AppSettings> settings)
        {
            _settings = settings.Value;
        }

        public string GenerateEmailConfirmationLink(Guid userId, string code, string languageCode)
        {
            return BuildLink(EmailConfirmationPage, userId, code, languageCode);
        }

        public string ResetPasswordCallbackLink(Guid userId, string code, string languageCode)
        {
            return BuildLink(ResetPasswordPage, userId, code, languageCode);
        }

        private string BuildLink(string page, Guid userId, string code, string languageCode)
        {
            var baseUrl = string.IsNullOrEmpty(_settings.FrontendUrl) ? _settings.IdentityServerAddress : _settings.FrontendUrl;
            var parameters = new Dictionary<string, string>
            {
                { "userId", userId.ToString() },
                { "code", code }
            };
            if (!string.IsNullOrEmpty(languageCode))
            {
                parameters.Add("language", languageCode);
            }

            return QueryHelpers.AddQueryString($"{baseUrl?.TrimEnd('/')}/{page}", parameters);
        }
    }
}
