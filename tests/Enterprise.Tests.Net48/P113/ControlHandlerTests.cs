using System.Windows;
using WpfHook.Scraping;
using WpfHook.Search.Element;
using WpfHook.Search.Element.ControlHandlers;
using Xunit;

namespace com.sap.nw.nwbc.Tests { public class Shell : DependencyObject { } }
namespace Philips.Platform.Tests { public class Viewer : DependencyObject { } }
namespace PieMedicalImaging.Tests { public class Viewer : DependencyObject { } }

namespace Enterprise.Tests.P113
{
    // Mono has WindowsBase's DependencyObject but none of WPF's controls: these run over plain
    // dependency objects of the custom controls' namespaces, which stop every walk before a WPF type.
    public class ControlHandlerTests
    {
        [Fact]
        public void CustomHandlersTakeTheControlsOfTheirNamespacesOnly()
        {
            var philips = new PhilipsControlHandler();
            var sap = new SapNwbcControlHandler();

            Assert.True(philips.Handles(typeof(Philips.Platform.Tests.Viewer)));
            Assert.True(philips.Handles(typeof(PieMedicalImaging.Tests.Viewer)));
            Assert.False(philips.Handles(typeof(com.sap.nw.nwbc.Tests.Shell)));
            Assert.True(sap.Handles(typeof(com.sap.nw.nwbc.Tests.Shell)));
            Assert.False(sap.Handles(typeof(Philips.Platform.Tests.Viewer)));
            Assert.IsType<SapNwbcControlHandler>(AllControlHandlers.CustomControlHandler_ForDependencyObject(new com.sap.nw.nwbc.Tests.Shell()));
        }

        [Fact]
        public void SapElementsHaveNoColumnOrRowAndDoNotFallBackToTheDefaultHandler()
        {
            var shell = new com.sap.nw.nwbc.Tests.Shell();
            var element = new Element(shell, new DependencyObject[] { shell }, null, null);

            Assert.False(element.GetAttributeValue("col", out long col));
            Assert.Equal(-1, col);
            Assert.False(element.GetAttributeValue("row", out long row));
            Assert.True(element.IsNumberAttribute("row"));
        }

        [Fact]
        public void UnlinkedElementStopsAtItsRootAndAZeroOneAnswersEmpty()
        {
            var root = new UnlinkedElement(new com.sap.nw.nwbc.Tests.Shell());
            var zero = new UnlinkedElement(null);

            Assert.False(root.IsZero());
            Assert.Null(root.GetParent());
            Assert.True(zero.IsZero());
            Assert.Empty(zero.GetChildren());
            zero.GetTableRealizationInfo(out int minRow, out int maxRow, out int minCol, out int maxCol);
            Assert.Equal(new[] { -1, -1, -1, -1 }, new[] { minRow, maxRow, minCol, maxCol });
            Assert.True(zero.Equals(new UnlinkedElement(null)));
            Assert.False(root.Equals(zero));
        }
    }
}
