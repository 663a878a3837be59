/*
 * Owns a native listener for incoming direct TCP connections. An optional Callback can accept or
 * reject each peer by IP address and port. The constructor passes either a pinned one-entry
 * function table plus userData for the callback, or two zero pointers when no callback is given.
 * Native code calls FilterConnectionWrapper, which resolves userData back to the Callback and maps
 * the listener pointer to its wrapper through BindNativePtr. Dispose unregisters and zeroes the
 * handle, destroys the native listener and drops the callback reference.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public sealed class DirectTcpListener : IDisposable
{
  private IntPtr NativePtr;

  [CLSCompliant(true)]
  public class Callback
  {
    public delegate bool FilterConnectionType(DirectTcpListener listener, string ipAddress, int port);

    public FilterConnectionType FilterConnection;

    public Callback(
      FilterConnectionType filterConnection = null)
    {
      FilterConnection = filterConnection;
    }

    /// <summary>
    /// Nothing is required, because the only handler, OnFilterConnection, accepts every peer when
    /// no delegate is set.
    /// </summary>
    internal Callback Validate()
    {
      return this;
    }

    protected virtual bool OnFilterConnection(DirectTcpListener listener, string ipAddress, int port)
    {
      // With no filter delegate, every incoming address is accepted.
      if (FilterConnection == null) return true;
      Library.CheckObjNotNull(listener, "listener");
      Library.CheckStrNotNull(ipAddress, "ipAddress");
      return FilterConnection(listener, ipAddress, port);
    }

    [StructLayout (LayoutKind.Sequential)]
      internal struct NativeVtable
      {
        internal IntPtr FilterConnection;
      }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate bool NativeFilterConnection(IntPtr userData, IntPtr listener, IntPtr ipAddress, int port);

    private static bool FilterConnectionWrapper(IntPtr userData, IntPtr listener, IntPtr ipAddress, int port)
    {
      // Resolves userData to the Callback registered at construction. The IP address arrives as
      // UTF-8 and the port as a raw int.
      return ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnFilterConnection(
        BindNativePtr(listener),
        Library.FromNativeUtf8(ipAddress),
        port);
    }

      /// <summary>
      /// Kept in a static field so the delegate, and the function pointer made from it, stay alive
      /// while native code may call it.
      /// </summary>
      private static readonly NativeFilterConnection NativeFilterConnectionInstance = FilterConnectionWrapper;

      internal static readonly NativeVtable NativeVtableData = new NativeVtable
      {
        FilterConnection = Marshal.GetFunctionPointerForDelegate(NativeFilterConnectionInstance),
      };

      /// <summary>
      /// Pins a boxed copy of the vtable. VtablePtr is its fixed address, shared by every listener
      /// that has a callback.
      /// </summary>
      internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
      internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
  }

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate IntPtr NativeCreateType(int port, IntPtr addressList, IntPtr connectionHandler, IntPtr callback, IntPtr userData);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeDestroyType(IntPtr self);

  internal IntPtr GetNativePtr()
  {
    if (NativePtr == IntPtr.Zero)
      throw new ObjectDisposedException(typeof(DirectTcpListener).FullName);
    return NativePtr;
  }

  /// <summary>
  /// Reuses the wrapper already mapped to this pointer, such as one made by the public constructor.
  /// An unmapped pointer gets a new wrapper that registers itself, and a zero pointer throws.
  /// </summary>
  internal static DirectTcpListener BindNativePtr(IntPtr ptr)
  {
    if (ptr == IntPtr.Zero) throw new NullReferenceException("ptr");
    object o;
    if (Library.TryGetKnownObject(ptr, out o)) return (DirectTcpListener)o;
    return new DirectTcpListener(ptr);
  }

  private DirectTcpListener(IntPtr nativePtr)
  {
    NativePtr = nativePtr;
    Library.AddNativePtrMapping(this, NativePtr);
  }

  private static NativeCreateType NativeCreate;
  /// <summary>
  /// The port is passed on unchecked. A null addressList is sent as a zero pointer.
  /// </summary>
  public DirectTcpListener(int port, string addressList, ConnectionHandler connectionHandler, Callback callback)
  {
    if (NativeCreate == null)
      NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpListener_create"), typeof(
        NativeCreateType));

    try
    {
      Library.CheckObjNotNull(connectionHandler, "connectionHandler");
      // The callback is optional. When it is null, both the vtable and userData arguments below
      // are zero.
      if (callback != null) callback.Validate();
      var nativeRv = NativeCreate(port, addressList == null ? IntPtr.Zero : Library.ToNativeUtf8(addressList), connectionHandler.GetNativePtr(), callback == null ? IntPtr.Zero : Callback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback));
      Library.CheckRvNotNull(nativeRv, "DirectTcpListener.DirectTcpListener()");
      // The mapping is added before NativePtr is set, so a CheckRvNotNull failure leaves NativePtr
      // zero and the object behaves as disposed.
      Library.AddNativePtrMapping(this, nativeRv);
      Create_callback = callback;
      NativePtr = nativeRv;
    }
    finally
    {
      Library.FreeNativeCopyBuffers();
    }
  }

  /// <summary>
  /// Keeps the callback referenced while the native listener exists. Dispose clears it after the
  /// native destroy.
  /// </summary>
  Callback Create_callback;

  private static NativeDestroyType NativeDestroy;
  public void Dispose()
  {
    if (NativeDestroy == null)
      NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpListener_destroy"), typeof(
        NativeDestroyType));

    // A repeated Dispose call returns here without calling native destroy again.
    if (NativePtr == IntPtr.Zero) return;
    Library.RemoveNativePtrMapping(this, NativePtr);
    var native = NativePtr;
    NativePtr = IntPtr.Zero;
    NativeDestroy(native);

    Create_callback = null;
  }

  /// <summary>
  /// Calls Library.Load before any constructor or static member of this class is first used.
  /// </summary>
  static DirectTcpListener()
  {
    Library.Load();
  }
}
}
}
