using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using AspNetCore;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using UiPath.Orchestrator.Core.Model.Email;
using UiPath.Orchestrator.Resources.Server;
using Xunit;

namespace Enterprise.Tests.P040
{
    public class EmailTemplatesTests
    {
        private static async Task<string> Render<TModel>(RazorPage<TModel> page, TModel model)
        {
            var writer = new StringWriter();
            var viewData = new ViewDataDictionary<TModel>(new EmptyModelMetadataProvider(), new ModelStateDictionary()) { Model = model };
            page.ViewContext = new ViewContext { HttpContext = new DefaultHttpContext(), ViewData = viewData, Writer = writer };
            page.ViewData = viewData;
            page.HtmlEncoder = HtmlEncoder.Default;
            page.DiagnosticSource = new DiagnosticListener("P040");
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                await page.ExecuteAsync();
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            return writer.ToString();
        }

        private static string Html(string format, params object[] args) => HtmlEncoder.Default.Encode(string.Format(CultureInfo.InvariantCulture, format, args));

        [Fact]
        public async Task Confirmation_and_password_mails_greet_the_user_and_link_the_url_encoded()
        {
            var confirmation = await Render(new Views_Templates_ConfirmationEmail(), new ConfirmationEmailViewModel { Name = "Ann <b>", Url = "https://host/confirm?a=1&b=2" });
            var reset = await Render(new Views_Templates_ForgotPassword(), new ForgotPasswordEmailViewModel { Name = "Bob", Url = "https://host/reset" });

            Assert.Contains(Html(Resource.EmailGreeting, "Ann <b>"), confirmation);
            Assert.Contains("href=\"https://host/confirm?a=1&amp;b=2\"", confirmation);
            Assert.Contains(Html(Resource.ConfirmEmail), confirmation);
            Assert.Contains(Html(Resource.EmailGreeting, "Bob"), reset);
            Assert.Contains("href=\"https://host/reset\"", reset);
            Assert.Contains(Html(Resource.ResetPassword), reset);
        }

        [Fact]
        public async Task Licence_expiration_mail_names_the_tenant_when_there_is_one()
        {
            var date = new DateTime(2030, 1, 31);
            var own = await Render(new Views_Templates_LicenseExpirationEmail(), new LicenseExpirationEmailViewModel { Name = "Ann", ExpireDate = date });
            var tenant = await Render(new Views_Templates_LicenseExpirationEmail(), new LicenseExpirationEmailViewModel { Name = "Ann", TenantName = "Sales", ExpireDate = date });

            var day = date.ToString(Resource.EmailDateFormat, CultureInfo.InvariantCulture);
            Assert.Contains(Html(Resource.LicenseExpirationEmailMessage, day), own);
            Assert.Contains(Html(Resource.LicenseExpirationEmailForTenantMessage, "Sales", day), tenant);
        }

        [Fact]
        public async Task Error_summary_lists_its_items_and_notes_when_more_errors_occurred()
        {
            var items = new List<PeriodicErrorSummaryItem> { new() { CreationTime = new DateTime(2030, 1, 1, 10, 5, 0), Message = "Job <failed>" } };
            var cut = await Render(new Views_Templates_PeriodicErrorSummary(), new PeriodicErrorSummaryViewModel
            {
                StartDate = new DateTime(2030, 1, 1, 10, 0, 0), EndDate = new DateTime(2030, 1, 1, 11, 0, 0), Count = 3, Items = items
            });
            var whole = await Render(new Views_Templates_PeriodicErrorSummary(), new PeriodicErrorSummaryViewModel { Count = 1, Items = items });

            Assert.Contains(Html("{0:" + Resource.EmailDateTimeFormat + "} - {1:" + Resource.EmailDateTimeFormat + "}", new DateTime(2030, 1, 1, 10, 0, 0), new DateTime(2030, 1, 1, 11, 0, 0)), cut);
            Assert.Contains(Html(Resource.Alerts_PeriodicErrorEmailNumberOfErrors, 3), cut);
            Assert.Contains(Html("Job <failed>"), cut);
            Assert.Contains(Html(Resource.Alerts_PeriodicErrorEmailMoreItemsAvailable, 1), cut);
            Assert.DoesNotContain(Html(Resource.Alerts_PeriodicErrorEmailMoreItemsAvailable, 1), whole);
        }

        [Fact]
        public async Task Mail_settings_test_mail_renders_without_a_model()
        {
            var text = await Render<dynamic>(new Views_Templates_SmtpSettingsTestEmail(), null);

            Assert.Contains(Html(Resource.SmtpSettingsTestEmailSubject), text);
            Assert.Contains(Html(Resource.SmtpSettingsTestEmailMessage), text);
        }
    }
}
