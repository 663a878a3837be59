using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using UiPath.ChildSession.Client.Helpers;
using UiPath.ChildSession.Client.UI;
using UiPath.Robot.Core.Processes;
using UiPath.Shared.Threading;
using Xunit;

namespace Enterprise.Tests.P312
{
    [Collection("ChildSession")]
    public class SessionWindowTests
    {
        private readonly ChildSessionFixture _fixture;

        public SessionWindowTests(ChildSessionFixture fixture) => _fixture = fixture;

        [Fact]
        public void MissingSettingsAreWrittenWithTheDefaultsAndReadBack()
        {
            var settings = new SessionSettings("missing.json", true);
            Assert.True(settings.Data.AlwaysOnTop);
            Assert.True(settings.Data.IsReadOnly);
            Assert.True((bool)JObject.Parse(File.ReadAllText(_fixture.SettingsFile("missing.json")))["AlwaysOnTop"]);

            settings.Data.IsReadOnly = false;
            settings.Data.WindowNormalPosition = new Rectangle(10, 20, 300, 200);
            settings.SaveSettings();
            var reread = new SessionSettings("missing.json", false);
            Assert.False(reread.Data.IsReadOnly);
            Assert.Equal(new Rectangle(10, 20, 300, 200), reread.Data.WindowNormalPosition);
        }

        [Fact]
        public void UnreadableSettingsGivePlainDefaultsAndStayOnDisk()
        {
            var path = _fixture.SettingsFile("broken.json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "{ not json");

            var settings = new SessionSettings("broken.json", true);

            Assert.False(settings.Data.AlwaysOnTop);
            Assert.True(settings.Data.IsReadOnly);
            Assert.Equal("{ not json", File.ReadAllText(path));
        }

        [Fact]
        public async Task ClosingTheConnectedSessionWindowSavesItsPlace()
        {
            var path = _fixture.SettingsFile("ChildSession.json");
            var closed = new TaskCompletionSource<bool>();
            Rectangle bounds = default;
            await _fixture.FormsHost.Scheduler.Run(() =>
            {
                var form = new SessionForm(new PiPProcessObserver());
                form.FormClosed += (_, _) => closed.TrySetResult(true);
                form.Connect();
                bounds = new Rectangle(form.Location, form.Size);
                form.Close();
            });

            Assert.Same(closed.Task, await Task.WhenAny(closed.Task, Task.Delay(10000)));
            Assert.True(File.Exists(path));
            var saved = new SessionSettings("ChildSession.json", true).Data;
            Assert.Equal(bounds, saved.WindowNormalPosition);
            Assert.False(saved.WindowMinimized);
        }

        [Fact]
        public Task DraggingAnEdgeKeepsTheScreensAspectRatio() => _fixture.FormsHost.Scheduler.Run(() =>
        {
            using (var form = new Form())
            {
                var sizing = new FormSizeUtils(form, 10, 40);
                var screen = Screen.PrimaryScreen.Bounds;
                const int WMSZ_RIGHT = 2;
                var rc = new PInvokeHelper.Rect { Left = 100, Top = 100, Right = 100 + 10 + 400, Bottom = 300 };

                sizing.AdjustSizing(WMSZ_RIGHT, ref rc);

                Assert.Equal(100, rc.Left);
                Assert.Equal(410, rc.Right - rc.Left);
                Assert.Equal((int)(400 / ((double)screen.Width / screen.Height)) + 40, rc.Bottom - rc.Top);
            }
        });
    }
}
