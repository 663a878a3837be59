using System;
using System.Threading.Tasks;
using EldaLio.VncSdk;
using Xunit;

namespace Enterprise.Tests.P058
{
    /// <summary>
    /// The SDK's state (initialisation, logger, data store) is process-wide, so its tests run one
    /// after another, over the native stand-in in stubs/vncsdk.
    /// </summary>
    [CollectionDefinition(Name)]
    public class VncSdkCollection : ICollectionFixture<VncSdkFixture>
    {
        public const string Name = "P058 VNC SDK";
    }

    public sealed class VncSdkFixture
    {
        public VncSdkFixture()
        {
            Library.Init();
        }

        internal static TaskCompletionSource<T> Signal<T>()
        {
            return new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        }

        internal static T Wait<T>(TaskCompletionSource<T> signal)
        {
            Assert.True(signal.Task.Wait(TimeSpan.FromSeconds(15)), "timed out waiting for a callback");
            return signal.Task.Result;
        }

        internal static bool AddressInUse(Exception e) => e is VncException { ErrorCode: "AddressInUse" };
    }
}
