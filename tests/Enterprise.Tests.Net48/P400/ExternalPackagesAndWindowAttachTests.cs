extern alias P084;

using System;
using System.Drawing;
using System.Threading.Tasks;
using Moq;
using P084::UiPath.Semantic.Activities.Enums;
using UiPath.ClipboardAI.Services;
using UiPath.UIAutomationNext.Contracts;
using Xunit;

namespace Enterprise.Tests.P400
{
    /// <summary>Which packages the program may use; a helper window is not attached to a node that can't be placed.</summary>
    public class ExternalPackagesAndWindowAttachTests
    {
        [Fact]
        public void Integrated_only_the_packages_handed_over_by_file_name_are_enabled_none_before_and_all_on_its_own()
        {
            var packages = new ExternalPackagesService();
            Assert.False(packages.IsExcelAvailable);

            packages.Initialize(new[] { "/opt/packages/uipath.excel.activities.api.dll", "/opt/packages/Other.dll" });
            Assert.True(packages.IsExcelAvailable);
            Assert.False(packages.IsWordAvailable);

            packages.EnableAll();
            Assert.True(packages.IsWordAvailable && packages.IsRobotClientAvailable);
        }

        [Fact]
        public async Task No_window_handle_an_invalid_node_or_an_empty_area_attaches_nothing()
        {
            var node = new Mock<IUiNodeX>().Object;
            var driver = new Mock<IDriverService>();
            var attach = new WindowAttachService(driver.Object);

            Assert.False(await attach.AttachNodeAsync(IntPtr.Zero, node, null, AttachNodeMode.Application));
            Assert.False(await attach.AttachNodeAsync(new IntPtr(1), node, null, AttachNodeMode.Application));
            driver.Setup(d => d.IsValid(node)).Returns(true);
            Assert.False(await attach.AttachNodeAsync(new IntPtr(1), node, Rectangle.Empty, AttachNodeMode.NeverAttach));
        }
    }
}
