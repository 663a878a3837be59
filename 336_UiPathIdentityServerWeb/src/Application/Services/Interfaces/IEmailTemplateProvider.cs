/*
 * Contract for building the body text of password-reset and confirmation emails from a template
 * model and an optional user id.
 */
using System;
using System.Threading.Tasks;
using UiPath.IdentityServer.Web.Models;

namespace UiPath.IdentityServer.Web.Application.Services.Interfaces
{
    public interface IEmailTemplateProvider
    {
        Task<string> GetForgotPasswordEmailBodyAsync(Guid? userId, EmailTemplateModel model);

        Task<string> GetConfirmationEmailBody(Guid? userId, EmailTemplateModel model);
    }
}
