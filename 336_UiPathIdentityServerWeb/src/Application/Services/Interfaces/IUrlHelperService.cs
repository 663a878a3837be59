/*
 * Contract for building confirmation and password-reset links that carry a user id, a code and a
 * language.
 */
using System;

namespace UiPath.IdentityServer.Web.Application.Services.Interfaces
{
    public interface IUrlHelperService
    {
        string GenerateEmailConfirmationLink(Guid userId, string code, string languageCode);

        string ResetPasswordCallbackLink(Guid userId, string code, string languageCode);
    }
}
