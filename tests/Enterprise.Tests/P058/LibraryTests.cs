using System;
using System.Collections.Generic;
using System.IO;
using EldaLio.VncSdk;
using Xunit;
using static Enterprise.Tests.P058.VncSdkFixture;

namespace Enterprise.Tests.P058
{
    [Collection(VncSdkCollection.Name)]
    public class LibraryTests
    {
        [Fact]
        public void Shutdown_StopsObjectCreationUntilInitAgain_AndReportsNativeErrors()
        {
            Library.Shutdown();
            try
            {
                var created = Assert.Throws<VncException>(() => new Viewer());
                Assert.Equal("NotInitialized", created.ErrorCode);
                Assert.Equal("Error in Viewer.Viewer(): NotInitialized", created.Message);
                Assert.Equal("NotInitialized", Assert.Throws<VncException>(() => Library.Shutdown()).ErrorCode);
            }
            finally
            {
                Library.Init();
            }
            using (new Viewer()) { }
        }

        [Fact]
        public void EnableAddOn_RefusesEveryCode()
        {
            Assert.Equal("AddOnNotAvailable", Assert.Throws<VncException>(() => Library.EnableAddOn("ANY-CODE")).ErrorCode);
            Assert.Throws<ArgumentNullException>(() => Library.EnableAddOn(null));
        }

        [Fact]
        public void KeysymConversions_MapCharactersBothWays()
        {
            Assert.Equal('a', Library.UnicodeToKeysym('a'));
            Assert.Equal(Keyboard.XK_Return, Library.UnicodeToKeysym('\r'));
            Assert.Equal(0x010020ac, Library.UnicodeToKeysym(0x20ac));
            Assert.Equal(0x20ac, Library.KeysymToUnicode(0x010020ac));
            Assert.Equal('7', Library.KeysymToUnicode(Keyboard.XK_KP_7));
            Assert.Equal(-1, Library.KeysymToUnicode(Keyboard.XK_F1));
            Assert.Throws<ArgumentOutOfRangeException>(() => Library.UnicodeToKeysym(-1));
        }

        private sealed class CollectingLogger : Logger.Callback
        {
            public readonly List<string> Messages = new List<string>();

            protected override void OnLogMessage(Logger.Level level, string message)
            {
                lock (Messages) Messages.Add(level + ": " + message);
            }
        }

        [Fact]
        public void CustomLogger_GetsMessagesUpToItsLevel()
        {
            Assert.Throws<ArgumentNullException>(() => Logger.CreateCustomLogger(new Logger.Callback()));
            var logger = new CollectingLogger();
            Logger.CreateCustomLogger(logger);
            try
            {
                Logger.SetLevel(Logger.Level.Error);
                using (new Server(null)) { }
                Assert.Empty(logger.Messages);
                Logger.SetLevel(Logger.Level.Basic);
                using (new Server(null)) { }
                Assert.Contains("Basic: Server created", logger.Messages);
            }
            finally
            {
                Logger.DestroyLogger();
            }
        }

        [Fact]
        public void FileLogger_AppendsToItsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "p058-" + Guid.NewGuid() + ".log");
            try
            {
                Logger.CreateFileLogger(path);
                using (new Server(null)) { }
                Logger.DestroyLogger();
                Assert.Contains("Server created", File.ReadAllText(path));
            }
            finally
            {
                Logger.DestroyLogger();
                File.Delete(path);
            }
        }

        [Fact]
        public void CloudListener_ReportsThatTheCloudCantBeReached()
        {
            Assert.Throws<ArgumentNullException>(() => new CloudListener("addr", "pwd", new Viewer().GetConnectionHandler(), new CloudListener.Callback()));
            var failed = Signal<(CloudListener, string)>();
            var statuses = new List<CloudListener.Status>();
            using var server = new Server(null);
            using var listener = new CloudListener("local-address", "local-password", server.GetConnectionHandler(),
                new CloudListener.Callback((l, error, retry) => failed.TrySetResult((l, error)), null, (l, status) => statuses.Add(status)));
            var (reported, cloudError) = Wait(failed);
            Assert.Same(listener, reported);
            Assert.Equal("CloudUnavailable", cloudError);
            Assert.Equal(new[] { CloudListener.Status.Searching }, statuses);
        }
    }
}
