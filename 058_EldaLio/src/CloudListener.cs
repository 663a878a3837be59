/*
 * Wraps a native cloud listener handle and relays its three native callbacks to managed code. The
 * constructor checks its arguments and validates the Callback. It then passes the native side the
 * address of one pinned, shared function-pointer table plus a userData value that identifies the
 * callback object. The static wrappers later turn userData back into that object and call its
 * virtual On methods, which forward to the public delegates. BindNativePtr maps listener pointers
 * seen in callbacks back to a managed wrapper through the library's pointer map. Dispose
 * unregisters and zeroes the handle, destroys the native object and drops the callback reference.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public sealed class CloudListener : IDisposable
{
  /// <summary>
  /// Native handle. Zero means it was never set or has been disposed, and GetNativePtr turns zero
  /// into ObjectDisposedException.
  /// </summary>
  private IntPtr NativePtr;

  /// <summary>
  /// Receives listener events either through the public delegate fields or through overrides of the
  /// protected On methods in a subclass. Only ListeningFailed is required; the other two handlers
  /// have defaults.
  /// </summary>
  [CLSCompliant(true)]
  public class Callback
  {
    public delegate void ListeningFailedType(CloudListener listener, string cloudError, int retryTimeSecs);
    public delegate bool FilterConnectionType(CloudListener listener, string peerCloudAddress);
    public delegate void ListeningStatusChangedType(CloudListener listener, Status status);

    public ListeningFailedType ListeningFailed;
    public FilterConnectionType FilterConnection;
    public ListeningStatusChangedType ListeningStatusChanged;

    public Callback(
      ListeningFailedType listeningFailed = null,
      FilterConnectionType filterConnection = null,
      ListeningStatusChangedType listeningStatusChanged = null)
    {
      ListeningFailed = listeningFailed;
      FilterConnection = filterConnection;
      ListeningStatusChanged = listeningStatusChanged;
    }

    /// <summary>
    /// An exact Callback instance must supply the ListeningFailed delegate. Subclasses go through
    /// the reflection check instead, so an override of OnListeningFailed can stand in for the
    /// delegate.
    /// </summary>
    internal Callback Validate()
    {
      if (GetType() != typeof(Callback)) return ValidateSubclass();
      Library.CheckObjNotNull(ListeningFailed, "ListeningFailed");
      return this;
    }

    private Callback ValidateSubclass()
    {
      const System.Reflection.BindingFlags flags
        = System.Reflection.BindingFlags.Public
        | System.Reflection.BindingFlags.NonPublic
        | System.Reflection.BindingFlags.Instance;
      // GetMethod returns the most-derived override, so DeclaringType is Callback only when no
      // subclass overrode OnListeningFailed. That case is rejected only if the delegate is also
      // null.
      if ((GetType().GetMethod("OnListeningFailed", flags)).DeclaringType == typeof(Callback) && ListeningFailed == null)
        throw new ArgumentException("Required method not overridden", "OnListeningFailed");
      return this;
    }

    protected virtual void OnListeningFailed(CloudListener listener, string cloudError, int retryTimeSecs)
    {
      Library.CheckObjNotNull(listener, "listener");
      Library.CheckStrNotNull(cloudError, "cloudError");
      // This call has no null check. Validate is what ensures ListeningFailed is set, unless a
      // subclass overrides this method.
      ListeningFailed(listener, cloudError, retryTimeSecs);
    }

    protected virtual bool OnFilterConnection(CloudListener listener, string peerCloudAddress)
    {
      // With no filter delegate, every incoming peer is accepted.
      if (FilterConnection == null) return true;
      Library.CheckObjNotNull(listener, "listener");
      Library.CheckStrNotNull(peerCloudAddress, "peerCloudAddress");
      return FilterConnection(listener, peerCloudAddress);
    }

    protected virtual void OnListeningStatusChanged(CloudListener listener, Status status)
    {
      // A missing status delegate makes this a no-op.
      if (ListeningStatusChanged == null) return;
      Library.CheckObjNotNull(listener, "listener");
      ListeningStatusChanged(listener, status);
    }

    /// <summary>
    /// The sequential layout makes native code see the three function pointers in declaration
    /// order: ListeningFailed, FilterConnection, ListeningStatusChanged.
    /// </summary>
    [StructLayout (LayoutKind.Sequential)]
      internal struct NativeVtable
      {
        internal IntPtr ListeningFailed;
        internal IntPtr FilterConnection;
        internal IntPtr ListeningStatusChanged;
      }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate void NativeListeningFailed(IntPtr userData, IntPtr listener, IntPtr cloudError, int retryTimeSecs);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate bool NativeFilterConnection(IntPtr userData, IntPtr listener, IntPtr peerCloudAddress);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate void NativeListeningStatusChanged(IntPtr userData, IntPtr listener, int status);

    /// <summary>
    /// Native entry point. It resolves userData to the Callback registered at construction, maps
    /// the listener pointer to its managed wrapper, and converts the UTF-8 error before the virtual
    /// handler runs.
    /// </summary>
    private static void ListeningFailedWrapper(IntPtr userData, IntPtr listener, IntPtr cloudError, int retryTimeSecs)
    {
      ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnListeningFailed(
        BindNativePtr(listener),
        Library.FromNativeUtf8(cloudError),
        retryTimeSecs);
    }

    private static bool FilterConnectionWrapper(IntPtr userData, IntPtr listener, IntPtr peerCloudAddress)
    {
      return ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnFilterConnection(
        BindNativePtr(listener),
        Library.FromNativeUtf8(peerCloudAddress));
    }

    /// <summary>
    /// The raw int is cast to Status without a range check, so a value other than 0 or 1 arrives as
    /// an unnamed Status value.
    /// </summary>
    private static void ListeningStatusChangedWrapper(IntPtr userData, IntPtr listener, int status)
    {
      ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnListeningStatusChanged(
        BindNativePtr(listener),
        (Status)status);
    }

      /// <summary>
      /// These static delegate instances stay reachable for the whole process. That keeps the
      /// pointers from GetFunctionPointerForDelegate valid while native code may still call them.
      /// </summary>
      private static readonly NativeListeningFailed NativeListeningFailedInstance = ListeningFailedWrapper;
      private static readonly NativeFilterConnection NativeFilterConnectionInstance = FilterConnectionWrapper;
      private static readonly NativeListeningStatusChanged NativeListeningStatusChangedInstance = ListeningStatusChangedWrapper;

      internal static readonly NativeVtable NativeVtableData = new NativeVtable
      {
        ListeningFailed = Marshal.GetFunctionPointerForDelegate(NativeListeningFailedInstance),
        FilterConnection = Marshal.GetFunctionPointerForDelegate(NativeFilterConnectionInstance),
        ListeningStatusChanged = Marshal.GetFunctionPointerForDelegate(NativeListeningStatusChangedInstance),
      };

      /// <summary>
      /// GCHandle.Alloc boxes the struct and pins the box, so VtablePtr points at that pinned copy
      /// rather than at the NativeVtableData field. The handle is never freed, so the address stays
      /// fixed for every listener that shares it.
      /// </summary>
      internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
      internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
  }

  /// <summary>
  /// Native code sends these values as ints: 0 is Searching and 1 is Online.
  /// </summary>
  public enum Status
  {
    Searching = 0,
    Online = 1,
  }

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate IntPtr NativeCreateType(IntPtr localCloudAddress, IntPtr localCloudPassword, IntPtr connectionHandler, IntPtr callback, IntPtr userData);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeDestroyType(IntPtr self);

  internal IntPtr GetNativePtr()
  {
    if (NativePtr == IntPtr.Zero)
      throw new ObjectDisposedException(typeof(CloudListener).FullName);
    return NativePtr;
  }

  /// <summary>
  /// Returns the existing wrapper when the pointer is already mapped, such as one created by the
  /// public constructor. Otherwise it builds a new wrapper that registers itself. A zero pointer
  /// throws.
  /// </summary>
  internal static CloudListener BindNativePtr(IntPtr ptr)
  {
    if (ptr == IntPtr.Zero) throw new NullReferenceException("ptr");
    object o;
    if (Library.TryGetKnownObject(ptr, out o)) return (CloudListener)o;
    return new CloudListener(ptr);
  }

  private CloudListener(IntPtr nativePtr)
  {
    NativePtr = nativePtr;
    Library.AddNativePtrMapping(this, NativePtr);
  }

  private static NativeCreateType NativeCreate;
  /// <summary>
  /// The native create function is looked up on first construction and cached in a static field.
  /// </summary>
  public CloudListener(string localCloudAddress, string localCloudPassword, ConnectionHandler connectionHandler, Callback callback)
  {
    if (NativeCreate == null)
      NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_CloudListener_create"), typeof(
        NativeCreateType));

    try
    {
      Library.CheckStrNotNull(localCloudAddress, "localCloudAddress");
      Library.CheckStrNotNull(localCloudPassword, "localCloudPassword");
      Library.CheckObjNotNull(connectionHandler, "connectionHandler");
      Library.CheckObjNotNull(callback, "callback");
      // Validation runs before the native call, so a callback with no ListeningFailed handler
      // throws before any native object exists.
      callback.Validate();
      // The shared vtable pointer and a per-callback userData value are passed together; the
      // wrappers use userData to find this callback again.
      var nativeRv = NativeCreate(Library.ToNativeUtf8(localCloudAddress), Library.ToNativeUtf8(localCloudPassword), connectionHandler.GetNativePtr(), Callback.VtablePtr, Library.CallbackToNativePtr(callback));
      Library.CheckRvNotNull(nativeRv, "CloudListener.CloudListener()");
      // The mapping is added before NativePtr is assigned. If CheckRvNotNull throws, NativePtr
      // stays zero and the object behaves as disposed.
      Library.AddNativePtrMapping(this, nativeRv);
      Create_callback = callback;
      NativePtr = nativeRv;
    }
    finally
    {
      // Runs both on success and on any exception from the checks or the native call.
      Library.FreeNativeCopyBuffers();
    }
  }

  /// <summary>
  /// Holds the callback for as long as the native listener exists. Dispose clears it only after the
  /// native destroy call.
  /// </summary>
  Callback Create_callback;

  private static NativeDestroyType NativeDestroy;
  public void Dispose()
  {
    if (NativeDestroy == null)
      NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_CloudListener_destroy"), typeof(
        NativeDestroyType));

    // A repeated Dispose call returns here without calling native destroy again.
    if (NativePtr == IntPtr.Zero) return;
    Library.RemoveNativePtrMapping(this, NativePtr);
    var native = NativePtr;
    // NativePtr is zeroed before the native destroy, so any later call through GetNativePtr throws
    // ObjectDisposedException.
    NativePtr = IntPtr.Zero;
    NativeDestroy(native);

    Create_callback = null;
  }

  /// <summary>
  /// Calls Library.Load before any constructor or static member of this class is first used.
  /// </summary>
  static CloudListener()
  {
    Library.Load();
  }
}
}
}
