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

        [Fact]
        public async Task Confirmation_and_password_mails_greet_the_user_and_link_the_url_encoded()
        {
            var confirmation = await Render(new Views_Templates_ConfirmationEmail(), new ConfirmationEmailViewModel { Name = "Ann <b>", Url = "https://host/confirm?a=1&b=2" });
            var reset = await Render(new Views_Templates_ForgotPassword(), new ForgotPasswordEmailViewModel { Name = "Bob", Url = "https://host/reset" });

            Assert.Contains("Hello Ann &lt;b&gt;,", confirmation);
            Assert.Contains("href=\"https://host/confirm?a=1&amp;b=2\"", confirmation);
            Assert.Contains("Confirm e-mail", confirmation);
            Assert.Contains("Hello Bob,", reset);
            Assert.Contains("href=\"https://host/reset\"", reset);
            Assert.Contains("Reset password", reset);
        }

        [Fact]
        public async Task Licence_expiration_mail_names_the_tenant_when_there_is_one()
        {
            var date = new DateTime(2030, 1, 31);
            var own = await Render(new Views_Templates_LicenseExpirationEmail(), new LicenseExpirationEmailViewModel { Name = "Ann", ExpireDate = date });
            var tenant = await Render(new Views_Templates_LicenseExpirationEmail(), new LicenseExpirationEmailViewModel { Name = "Ann", TenantName = "Sales", ExpireDate = date });

            Assert.Contains("Your license expires on 2030-01-31.", own);
            Assert.Contains("The license of the tenant Sales expires on 2030-01-31.", tenant);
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

            Assert.Contains("2030-01-01 10:00 - 2030-01-01 11:00", cut);
            Assert.Contains("3 errors in this period", cut);
            Assert.Contains("Job &lt;failed&gt;", cut);
            Assert.Contains("Only the latest 1 errors are listed here.", cut);
            Assert.DoesNotContain("Only the latest", whole);
        }

        [Fact]
        public async Task Mail_settings_test_mail_renders_without_a_model()
        {
            var text = await Render<dynamic>(new Views_Templates_SmtpSettingsTestEmail(), null);

            Assert.Contains("Test e-mail", text);
            Assert.Contains("This e-mail confirms that the mail settings work.", text);
        }
    }
}
