using System;

namespace EldaLio.VncSdk
{
    /// <summary>
    /// Handle of a native pixel format, as the viewer reports it and takes it back.
    /// </summary>
    [CLSCompliant(true)]
    public sealed class ImmutablePixelFormat
    {
        private readonly IntPtr NativePtr;

        private ImmutablePixelFormat(IntPtr nativePtr)
        {
            NativePtr = nativePtr;
        }

        internal IntPtr GetNativePtr()
        {
            if (NativePtr == IntPtr.Zero)
                throw new ObjectDisposedException(typeof(ImmutablePixelFormat).FullName);
            return NativePtr;
        }

        internal static ImmutablePixelFormat BindNativePtr(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) throw new NullReferenceException("ptr");
            return new ImmutablePixelFormat(ptr);
        }

        static ImmutablePixelFormat()
        {
            Library.Load();
        }
    }
}
