using System.Globalization;
using System.Linq;
using System.Threading;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.WPF.Properties;
using Xunit;

namespace Enterprise.Tests.P266
{
    public class TranslationTests
    {
        [Fact]
        public void A_text_is_found_by_its_key_in_any_case_and_an_unknown_key_gives_null()
        {
            var previous = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            try
            {
                var service = new TranslationService();

                Assert.Equal("Select all", service.GetTranslation("selectall", UiPath_TorvaVio_WPF.ResourceManager).Translation);
                Assert.Null(service.GetTranslation("NoSuchKey", UiPath_TorvaVio_WPF.ResourceManager));
                Assert.Contains(service.GetAllTranslations(UiPath_TorvaVio_WPF.ResourceManager, "fr-FR"), t => t.Key == "MessageBoxButtonContentYes");
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = previous;
            }
        }
    }
}
