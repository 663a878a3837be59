using System;
using System.Net;
using System.Threading.Tasks;
using UiPath.IdentityServer.Resources.Server;
using UiPath.IdentityServer.Web.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Models;

namespace UiPath.IdentityServer.Web.Application.Services
{
    /// <summary>
    /// The HTML bodies of the confirmation and password-reset e-mails, from the server's texts:
    /// title, greeting, reason, the request with its link button, and the closing.
    /// </summary>
    public class EmailTemplateProvider : IEmailTemplateProvider
    {
        public Task<string> GetForgotPasswordEmailBodyAsync(Guid? userId, EmailTemplateModel model)
        {
            return Task.FromResult(Build(Resource.ResetPasswordEmailTitle, Resource.ResetPasswordEmailReason,
                Resource.ResetPasswordEmailActionRequest, Resource.ResetPassword, model));
        }

        public Task<string> GetConfirmationEmailBody(Guid? userId, EmailTemplateModel model)
        {
            return Task.FromResult(Build(Resource.ConfirmationEmailTitle, Resource.ConfirmationEmailReason,
                Resource.ConfirmationEmailActionRequest, Resource.ConfirmEmail, model));
        }

        private static string Build(string title, string reason, string actionRequest, string action, EmailTemplateModel model)
        {
            var name = WebUtility.HtmlEncode(model.Name);
            var url = WebUtility.HtmlEncode(model.Url);
            return "<html><body>" +
                $"<h2>{WebUtility.HtmlEncode(title)}</h2>" +
                $"<p>{WebUtility.HtmlEncode(Resource.EmailGreeting)} {name}</p>" +
                $"<p>{WebUtility.HtmlEncode(reason)}</p>" +
                $"<p>{WebUtility.HtmlEncode(actionRequest)}</p>" +
                $"<p><a href=\"{url}\">{WebUtility.HtmlEncode(action)}</a></p>" +
                $"<p>{WebUtility.HtmlEncode(Resource.EmailThanks)}</p>" +
                $"<p>{WebUtility.HtmlEncode(Resource.EmailClosing)}<br/>{WebUtility.HtmlEncode(Resource.EmailTeamSignature)}</p>" +
                "</body></html>";
        }
    }
}
