/*
 * Renders email bodies from Razor templates in ~/Views/Templates/. Each call reads the .cshtml
 * file from disk and hands it to RazorEngine's RunCompile, together with a fixed template key and
 * the supplied model.
 */
using System.IO;
using Castle.Core.Configuration;
using RazorEngine.Templating;
using RazorEngine;
using System.Web.Hosting;

namespace UiPath.Core.Helpers
{
    public static class EmailTemplateResolver
    {
        /// <summary>
        /// If MapPath returns null, the empty fallback makes Path.Combine yield a bare file name,
        /// which is then resolved against the current working directory.
        /// </summary>
        private static readonly string BasePath = HostingEnvironment.MapPath("~/Views/Templates/") ?? "";

        public static string GetForgotPasswordEmailBody(object model)
        {
            var filePath = Path.Combine(BasePath, "ForgotPassword.cshtml");
            var body = File.ReadAllText(filePath);
            return Engine.Razor.RunCompile(body, "GetForgotPasswordEmailBody", null, model);
        }

        public static string GetConfirmationEmailBody(object model)
        {
            var filePath = Path.Combine(BasePath, "ConfirmationEmail.cshtml");
            var body = File.ReadAllText(filePath);
            return Engine.Razor.RunCompile(body, "GetConfirmationEmailBody", null, model);
        }
    }
}
