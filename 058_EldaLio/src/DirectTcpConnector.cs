/*
 * Owns a native connector for outgoing direct TCP connections. The constructor creates the native
 * object and adds it to the pointer map. SetProxySettings and Connect get the handle through
 * GetNativePtr, so they throw ObjectDisposedException after Dispose. They then marshal strings to
 * UTF-8 and pass the native status to CheckStatus. Dispose unregisters and zeroes the handle
 * before destroying the native object.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public sealed class DirectTcpConnector : IDisposable
{
  private IntPtr NativePtr;

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate IntPtr NativeCreateType();

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NativeSetProxySettingsType(IntPtr self, bool systemProxy, IntPtr proxyUrl);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeDestroyType(IntPtr self);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NativeConnectType(IntPtr self, IntPtr hostOrIpAddress, int port, IntPtr connectionHandler);

  internal IntPtr GetNativePtr()
  {
    if (NativePtr == IntPtr.Zero)
      throw new ObjectDisposedException(typeof(DirectTcpConnector).FullName);
    return NativePtr;
  }

  private static NativeCreateType NativeCreate;
  public DirectTcpConnector()
  {
    if (NativeCreate == null)
      NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpConnector_create"), typeof(
        NativeCreateType));

    // No arguments are marshalled here, so this constructor has no try/finally around the native
    // call.
    var nativeRv = NativeCreate();
    Library.CheckRvNotNull(nativeRv, "DirectTcpConnector.DirectTcpConnector()");
    Library.AddNativePtrMapping(this, nativeRv);
    NativePtr = nativeRv;
  }

  private static NativeSetProxySettingsType NativeSetProxySettings;
  public void SetProxySettings(bool systemProxy, string proxyUrl)
  {
    if (NativeSetProxySettings == null)
      NativeSetProxySettings = (NativeSetProxySettingsType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpConnector_setProxySettings"), typeof(
        NativeSetProxySettingsType));

    // The handle is fetched before the try block, so a disposed connector throws before any string
    // is converted.
    var native = GetNativePtr();
    try
    {
      // A null proxyUrl is sent as a zero pointer instead of being converted; systemProxy is
      // passed through unchanged.
      Library.CheckStatus(NativeSetProxySettings(native, systemProxy, proxyUrl == null ? IntPtr.Zero : Library.ToNativeUtf8(proxyUrl)), "DirectTcpConnector.SetProxySettings()");
    }
    finally
    {
      Library.FreeNativeCopyBuffers();
    }
  }

  private static NativeDestroyType NativeDestroy;
  public void Dispose()
  {
    if (NativeDestroy == null)
      NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpConnector_destroy"), typeof(
        NativeDestroyType));

    // A repeated Dispose call returns here without calling native destroy again.
    if (NativePtr == IntPtr.Zero) return;
    Library.RemoveNativePtrMapping(this, NativePtr);
    var native = NativePtr;
    NativePtr = IntPtr.Zero;
    NativeDestroy(native);
  }

  private static NativeConnectType NativeConnect;
  public void Connect(string hostOrIpAddress, int port, ConnectionHandler connectionHandler)
  {
    if (NativeConnect == null)
      NativeConnect = (NativeConnectType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DirectTcpConnector_connect"), typeof(
        NativeConnectType));

    var native = GetNativePtr();
    try
    {
      Library.CheckStrNotNull(hostOrIpAddress, "hostOrIpAddress");
      Library.CheckObjNotNull(connectionHandler, "connectionHandler");
      // The port is not range-checked on the managed side. Host and handler are null-checked
      // before the native call.
      Library.CheckStatus(NativeConnect(native, Library.ToNativeUtf8(hostOrIpAddress), port, connectionHandler.GetNativePtr()), "DirectTcpConnector.Connect()");
    }
    finally
    {
      Library.FreeNativeCopyBuffers();
    }
  }

  /// <summary>
  /// Calls Library.Load before any constructor or static member of this class is first used.
  /// </summary>
  static DirectTcpConnector()
  {
    Library.Load();
  }
}
}
}
