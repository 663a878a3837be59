using System.Threading.Tasks;
using System.Windows.Forms;
using Enterprise.Tests.P312;
using UiPath.Shared.Threading;
using UiPath.WebAppDotNetHook;
using Xunit;

namespace Enterprise.Tests.P445
{
    /// <summary>
    /// The WinForms side of the framework tools (WPF and the Win32 window walk don't run here). The
    /// controls are made on the one forms thread of the test run: Mono's WinForms hangs when two
    /// threads drive it.
    /// </summary>
    [Collection("ChildSession")]
    public class FrameworkToolsTests
    {
        private readonly ChildSessionFixture _fixture;

        public FrameworkToolsTests(ChildSessionFixture fixture) => _fixture = fixture;

        [Fact]
        public Task RawElementsBecomeWinFormsVisualsWhenOnlyWinFormsIsLoaded() => _fixture.FormsHost.Scheduler.Run(() =>
        {
            using (var button = new Button())
            {
                bool[] loaded = CSharpTools.CurrentDomainContainsAssemblies("PresentationCore", "System.Windows.Forms");
                Assert.Equal(new[] { false, true }, loaded);

                IVisual visual = FrameworkToolsFactory.CreateVisualFromRaw(button);
                Assert.Same(button, Assert.IsType<WinFormsVisual>(visual).RawElement);
            }
            Assert.Null(FrameworkToolsFactory.CreateVisualFromRaw("not a control"));
        });

        [Fact]
        public Task FindElementSearchesTheControlsBreadthFirst() => _fixture.FormsHost.Scheduler.Run(() =>
        {
            using (var form = new Form())
            {
                var panel = new Panel { Name = "panel" };
                var deep = new TextBox { Name = "browser" };
                var shallow = new Label { Name = "browser" };
                panel.Controls.Add(deep);
                form.Controls.Add(panel);
                form.Controls.Add(shallow);
                var tools = new WinFormsTools(form, System.IntPtr.Zero);

                Assert.Same(shallow, tools.FindElement(v => ((Control)v.RawElement).Name == "browser").RawElement);
                Assert.Same(deep, tools.FindElement(v => v.RawElement is TextBox).RawElement);
                Assert.Null(tools.FindElement(v => v.RawElement is ListBox));
                Assert.Null(tools.GetElementPosition(new WinFormsVisual(deep)));
            }
        });
    }
}
