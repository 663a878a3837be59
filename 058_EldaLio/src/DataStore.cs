/*
 * Configures the native key-value data store in one of three ways: a custom store backed by
 * managed callbacks, a file path, or a registry path. DestroyStore tears the store down. The
 * custom variant passes a pinned table of two function pointers plus a userData value for the
 * Callback. Native code calls PutWrapper and GetWrapper, which resolve userData back to the
 * Callback and convert UTF-8 keys and buffer pointers into managed values. Each native entry point
 * is looked up on first call and cached in a static field.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio
{
namespace VncSdk
{
[CLSCompliant(true)]
public static class DataStore
{
  /// <summary>
  /// Both Put and Get are required, either as delegates or as overrides of OnPut and OnGet.
  /// </summary>
  [CLSCompliant(true)]
  public class Callback
  {
    public delegate void PutType(string key, ImmutableDataBuffer value);
    /// <summary>
    /// This nested delegate type is named GetType, which hides object.GetType inside Callback. The
    /// methods below therefore call base.GetType() to get the runtime type.
    /// </summary>
    public delegate DataBuffer GetType(string key);

    public PutType Put;
    public GetType Get;

    public Callback(
      PutType put = null,
      GetType get = null)
    {
      Put = put;
      Get = get;
    }

    internal Callback Validate()
    {
      // An exact Callback instance must have both delegates; subclasses are checked per method by
      // reflection.
      if (base.GetType() != typeof(Callback)) return ValidateSubclass();
      Library.CheckObjNotNull(Put, "Put");
      Library.CheckObjNotNull(Get, "Get");
      return this;
    }

    private Callback ValidateSubclass()
    {
      const System.Reflection.BindingFlags flags
        = System.Reflection.BindingFlags.Public
        | System.Reflection.BindingFlags.NonPublic
        | System.Reflection.BindingFlags.Instance;
      Type t = base.GetType();
      // DeclaringType is Callback only when the subclass did not override OnPut, and only then is
      // a null Put delegate an error. OnGet is checked the same way.
      if ((t.GetMethod("OnPut", flags)).DeclaringType == typeof(Callback) && Put == null)
        throw new ArgumentException("Required method not overridden", "OnPut");
      if ((t.GetMethod("OnGet", flags)).DeclaringType == typeof(Callback) && Get == null)
        throw new ArgumentException("Required method not overridden", "OnGet");
      return this;
    }

    protected virtual void OnPut(string key, ImmutableDataBuffer value)
    {
      Library.CheckStrNotNull(key, "key");
      Library.CheckObjNotNull(value, "value");
      Put(key, value);
    }

    protected virtual DataBuffer OnGet(string key)
    {
      Library.CheckStrNotNull(key, "key");
      // The delegate may return null, which GetWrapper passes to native code as a zero pointer.
      return Get(key);
    }

    [StructLayout (LayoutKind.Sequential)]
      internal struct NativeVtable
      {
        internal IntPtr Put;
        internal IntPtr Get;
      }

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate void NativePut(IntPtr userData, IntPtr key, IntPtr value);

    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
      private delegate IntPtr NativeGet(IntPtr userData, IntPtr key);

    /// <summary>
    /// The value pointer becomes a managed buffer through ImmutableDataBuffer.BindNativePtr before
    /// OnPut runs.
    /// </summary>
    private static void PutWrapper(IntPtr userData, IntPtr key, IntPtr value)
    {
      ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnPut(
        Library.FromNativeUtf8(key),
        ImmutableDataBuffer.BindNativePtr(value));
    }

    private static IntPtr GetWrapper(IntPtr userData, IntPtr key)
    {
      DataBuffer nativeRv = ((Callback)Library.CallbackFromNativePtr(userData, typeof(Callback).FullName)).OnGet(
        Library.FromNativeUtf8(key));
      // A null result becomes IntPtr.Zero; otherwise Library.ToNativePtr supplies the pointer for
      // the returned buffer.
      return nativeRv == null ? IntPtr.Zero : Library.ToNativePtr(nativeRv);
    }

      /// <summary>
      /// These static delegate fields keep the marshalled function pointers valid while native code
      /// may call them.
      /// </summary>
      private static readonly NativePut NativePutInstance = PutWrapper;
      private static readonly NativeGet NativeGetInstance = GetWrapper;

      internal static readonly NativeVtable NativeVtableData = new NativeVtable
      {
        Put = Marshal.GetFunctionPointerForDelegate(NativePutInstance),
        Get = Marshal.GetFunctionPointerForDelegate(NativeGetInstance),
      };

      /// <summary>
      /// The pinned box of the vtable struct gives native code a fixed address, and the handle is
      /// never freed.
      /// </summary>
      internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
      internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
  }

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NativeCreateCustomStoreType(IntPtr callback, IntPtr userData);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NativeCreateFileStoreType(IntPtr path);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate int NativeCreateRegistryStoreType(IntPtr registryPath);

  [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void NativeDestroyStoreType();

  private static NativeCreateCustomStoreType NativeCreateCustomStore;
  /// <summary>
  /// Holds the Callback from the last CreateCustomStore call whose status check passed.
  /// </summary>
  private static Callback CreateCustomStore_callback;

  public static void CreateCustomStore(Callback callback)
  {
    if (NativeCreateCustomStore == null)
      NativeCreateCustomStore = (NativeCreateCustomStoreType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataStore_createCustomStore"), typeof(
        NativeCreateCustomStoreType));

    Library.CheckObjNotNull(callback, "callback");
    // Validation runs before the native call, so a callback missing Put or Get throws without
    // creating a store.
    callback.Validate();
    Library.CheckStatus(NativeCreateCustomStore(Callback.VtablePtr, Library.CallbackToNativePtr(callback)), "DataStore.CreateCustomStore()");
    // Reached only if CheckStatus returns normally, so a failed creation leaves the previously
    // stored callback in place.
    CreateCustomStore_callback = callback;
  }

  private static NativeCreateFileStoreType NativeCreateFileStore;
  public static void CreateFileStore(string path)
  {
    if (NativeCreateFileStore == null)
      NativeCreateFileStore = (NativeCreateFileStoreType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataStore_createFileStore"), typeof(
        NativeCreateFileStoreType));

    try
    {
      Library.CheckStrNotNull(path, "path");
      Library.CheckStatus(NativeCreateFileStore(Library.ToNativeUtf8(path)), "DataStore.CreateFileStore()");
    }
    finally
    {
      // Runs whether the status check passes or throws.
      Library.FreeNativeCopyBuffers();
    }
  }

  private static NativeCreateRegistryStoreType NativeCreateRegistryStore;
  public static void CreateRegistryStore(string registryPath)
  {
    if (NativeCreateRegistryStore == null)
      NativeCreateRegistryStore = (NativeCreateRegistryStoreType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataStore_createRegistryStore"), typeof(
        NativeCreateRegistryStoreType));

    try
    {
      Library.CheckStrNotNull(registryPath, "registryPath");
      Library.CheckStatus(NativeCreateRegistryStore(Library.ToNativeUtf8(registryPath)), "DataStore.CreateRegistryStore()");
    }
    finally
    {
      Library.FreeNativeCopyBuffers();
    }
  }

  private static NativeDestroyStoreType NativeDestroyStore;
  public static void DestroyStore()
  {
    if (NativeDestroyStore == null)
      NativeDestroyStore = (NativeDestroyStoreType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_DataStore_destroyStore"), typeof(
        NativeDestroyStoreType));

    NativeDestroyStore();
  }

  /// <summary>
  /// Calls Library.Load before any static member of DataStore is first used.
  /// </summary>
  static DataStore()
  {
    Library.Load();
  }
}
}
}
