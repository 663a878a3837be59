using System;
using System.Runtime.InteropServices;

namespace EldaLio.VncSdk
{
    /// <summary>
    /// Read-only view of a native data buffer. Buffers handed in by callbacks belong to the native
    /// side and are valid only during the callback; a DataBuffer the application created keeps its
    /// own wrapper.
    /// </summary>
    [CLSCompliant(true)]
    public class ImmutableDataBuffer
    {
        internal IntPtr NativePtr;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetDataType(IntPtr self, out int sizeBytes);

        private static NativeGetDataType NativeGetData;

        internal ImmutableDataBuffer()
        {
        }

        private ImmutableDataBuffer(IntPtr nativePtr)
        {
            NativePtr = nativePtr;
        }

        internal IntPtr GetNativePtr()
        {
            if (NativePtr == IntPtr.Zero)
                throw new ObjectDisposedException(typeof(ImmutableDataBuffer).FullName);
            return NativePtr;
        }

        /// <summary>
        /// A pointer the application created a DataBuffer for gives that object back; any other
        /// gets a fresh wrapper that is not mapped, since the native buffer does not outlive the
        /// call that handed it over.
        /// </summary>
        internal static ImmutableDataBuffer BindNativePtr(IntPtr ptr)
        {
            if (ptr == IntPtr.Zero) throw new NullReferenceException("ptr");
            object o;
            if (Library.TryGetKnownObject(ptr, out o)) return (ImmutableDataBuffer)o;
            return new ImmutableDataBuffer(ptr);
        }

        /// <summary>
        /// Copies the buffer's bytes into a new managed array.
        /// </summary>
        public byte[] GetData()
        {
            if (NativeGetData == null)
                NativeGetData = (NativeGetDataType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataBuffer_getData"), typeof(NativeGetDataType));
            int size;
            IntPtr data = NativeGetData(GetNativePtr(), out size);
            var bytes = new byte[size];
            if (size > 0) Marshal.Copy(data, bytes, 0, size);
            return bytes;
        }

        static ImmutableDataBuffer()
        {
            Library.Load();
        }
    }
}
