extern alias P084;

using P084::UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Enums;
using Xunit;

namespace Enterprise.Tests.P275
{
    /// <summary>The key under which a screen's matchings and cache are kept: a web page's address without its query, else the application.</summary>
    public class KeyGeneratorServiceTests
    {
        [Fact]
        public void GetKey_KeysWebPagesByTheirPathAndDesktopScreensByTheirApplication()
        {
            var service = new KeyGeneratorService();

            var page = service.GetKey(NBrowserType.Chrome, "https://shop.example/orders/new?id=1#top", "chrome.exe");

            Assert.Equal(page, service.GetKey(NBrowserType.Edge, "https://shop.example/orders/new?id=2", "msedge.exe"));
            Assert.NotEqual(page, service.GetKey(NBrowserType.Chrome, "https://shop.example/orders/list", "chrome.exe"));
            Assert.Equal(service.GetKey(NBrowserType.None, "https://ignored.example/", "erp.exe"), service.GetKey(NBrowserType.None, null, "erp.exe"));
            Assert.NotEqual(page, service.GetKey(NBrowserType.None, "https://shop.example/orders/new", "https://shop.example/orders/new"));
            Assert.Null(service.GetKey(NBrowserType.None, null, ""));
            Assert.NotNull(service.GetKey(NBrowserType.Chrome, "not a url", null));
        }
    }
}
