using System.Threading;
using Newtonsoft.Json.Linq;
using UiPath.TorvaVio.ClassificationStation.Host.Local.Modules;
using Xunit;

namespace Enterprise.Tests.P385
{
    /// <summary>
    /// The station's window, its document module and its service hold WPF types, which don't load
    /// under Mono: they are followed through the code. The user settings module that the page
    /// calls is tested.
    /// </summary>
    public class ClassificationStationHostTests
    {
        [Fact]
        public void User_settings_give_the_page_the_theme_and_the_ui_culture()
        {
            var settings = JObject.Parse(new UserSettingsModule().GetSettings());

            Assert.Equal(Thread.CurrentThread.CurrentUICulture.Name, (string)settings["UiCulture"]);
            Assert.NotNull(settings["Theme"]);
        }
    }
}
