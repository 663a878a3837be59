/*
 * Copies a managed byte array into a new native data buffer and owns that buffer until Dispose.
 * The handle is kept in the inherited NativePtr and registered in the library's pointer map.
 * Dispose unregisters it, zeroes the handle and calls native destroy, or returns early if already
 * disposed.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public sealed class DataBuffer : ImmutableDataBuffer, IDisposable
{
  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate IntPtr NativeCreateType(IntPtr data, int sizeBytes);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeDestroyType(IntPtr self);

  private static NativeCreateType NativeCreate;
  public DataBuffer(byte[] data)
  {
    if (NativeCreate == null)
      NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataBuffer_create"), typeof(
        NativeCreateType));

    try
    {
      // A null array throws before any native copy is made; data.Length is passed as the byte
      // count.
      Library.CheckObjNotNull(data, "data");
      var nativeRv = NativeCreate(Library.AllocateNativeCopyBuffer(data), data.Length);
      Library.CheckRvNotNull(nativeRv, "DataBuffer.DataBuffer()");
      Library.AddNativePtrMapping(this, nativeRv);
      NativePtr = nativeRv;
    }
    finally
    {
      // Reached whether creation succeeds or throws.
      Library.FreeNativeCopyBuffers();
    }
  }

  private static NativeDestroyType NativeDestroy;
  public void Dispose()
  {
    if (NativeDestroy == null)
      NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataBuffer_destroy"), typeof(
        NativeDestroyType));

    if (NativePtr == IntPtr.Zero) return;
    Library.RemoveNativePtrMapping(this, NativePtr);
    var native = NativePtr;
    NativePtr = IntPtr.Zero;
    NativeDestroy(native);
  }

  static DataBuffer()
  {
    Library.Load();
  }
}
}
}
