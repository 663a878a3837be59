using System;
using System.Collections.Generic;
using System.IO;
using EldaLio.VncSdk;
using Xunit;

namespace Enterprise.Tests.P058
{
    [Collection(VncSdkCollection.Name)]
    public class DataTests
    {
        [Fact]
        public void DataBuffer_KeepsItsOwnCopyUntilDisposed()
        {
            var bytes = new byte[] { 1, 2, 3 };
            var buffer = new DataBuffer(bytes);
            bytes[0] = 9;
            Assert.Equal(new byte[] { 1, 2, 3 }, buffer.GetData());
            buffer.Dispose();
            buffer.Dispose();
            Assert.Throws<ObjectDisposedException>(() => buffer.GetData());
            Assert.Throws<ArgumentNullException>(() => new DataBuffer(null));
        }

        [Fact]
        public void CustomStore_KeepsTheViewersIdentityKey()
        {
            Assert.Throws<ArgumentNullException>(() => DataStore.CreateCustomStore(new DataStore.Callback((k, v) => { })));
            var stored = new Dictionary<string, byte[]>();
            int puts = 0;
            DataStore.CreateCustomStore(new DataStore.Callback(
                (key, value) => { puts++; stored[key] = value.GetData(); },
                key => stored.TryGetValue(key, out var b) ? new DataBuffer(b) : null));
            try
            {
                using (new Viewer()) { }
                Assert.Equal(32, stored["Viewer.Key"].Length);
                using (new Viewer()) { }
                Assert.Equal(1, puts);
            }
            finally
            {
                DataStore.DestroyStore();
            }
        }

        [Fact]
        public void FileStore_KeepsTheServersIdentityKeyInItsFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "p058-" + Guid.NewGuid() + ".store");
            try
            {
                DataStore.CreateFileStore(path);
                using (new Server(null)) { }
                string first = File.ReadAllText(path);
                Assert.Matches("^Server\\.Key=[0-9a-f]{64}\n$", first);
                using (new Server(null)) { }
                Assert.Equal(first, File.ReadAllText(path));
            }
            finally
            {
                DataStore.DestroyStore();
                File.Delete(path);
            }
            Assert.Equal("UnsupportedPlatform", Assert.Throws<VncException>(() => DataStore.CreateRegistryStore("HKCU\\Software\\Vnc")).ErrorCode);
        }

        [Fact]
        public void ViewerFramebuffer_GivesBackARectangleOfItsPixels()
        {
            using var viewer = new Viewer();
            var pf = viewer.GetViewerFbPixelFormat();
            var pixels = new byte[4 * 3 * 4];
            for (int i = 0; i < pixels.Length; i++) pixels[i] = (byte)i;
            viewer.SetViewerFb(pixels, pf, 4, 3, 4);
            Assert.Equal(4, viewer.GetViewerFbWidth());
            Assert.Equal(3, viewer.GetViewerFbHeight());
            var rect = viewer.GetViewerFbData(1, 1, 2, 2).GetData();
            Assert.Equal(new byte[] { 20, 21, 22, 23, 24, 25, 26, 27, 36, 37, 38, 39, 40, 41, 42, 43 }, rect);
            Assert.Equal("BufferTooSmall", Assert.Throws<VncException>(() => viewer.SetViewerFb(new byte[10], pf, 4, 3, 4)).ErrorCode);
            Assert.Throws<ArgumentNullException>(() => viewer.SetViewerFb(pixels, null, 4, 3, 4));
        }
    }
}
