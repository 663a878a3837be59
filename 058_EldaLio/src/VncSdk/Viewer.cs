/*
 * Wraps a native viewer object. Each native export is resolved by name through DynamicLoader on
 * first use and cached as a delegate in a static field. Each public method fetches the live
 * pointer with GetNativePtr, which throws after Dispose, forwards its arguments, and hands status
 * codes or returned pointers to Library checks. Events use nested callback classes: registration
 * passes a pinned table of static wrapper pointers plus a handle for the callback object, and
 * native calls come back through the wrappers into virtual On methods. Four helper wrappers are
 * created with the viewer, bound on first request and disposed with it.
 */
using System;
using System.Runtime.InteropServices;

namespace EldaLio.VncSdk {
/// <summary>
/// Instances come either from the public constructor, which creates a new native viewer, or from
/// BindNativePtr, which wraps a pointer handed back by native code. BindNativePtr first asks
/// Library.TryGetKnownObject for an object already known for the pointer. Both constructors
/// register their pointer with Library.AddNativePtrMapping.
/// </summary>
[CLSCompliant(true)]
public sealed class Viewer : IDisposable
{
	/// <summary>
	/// Native handle for this viewer. IntPtr.Zero means disposed, and both GetNativePtr and Dispose
	/// test for that value.
	/// </summary>
	private IntPtr NativePtr;
	/// <summary>
	/// These six fields hold the callback object last accepted by the matching Set method, so it
	/// stays reachable from the viewer. Each is written only after the native call's status has
	/// been passed to CheckStatus, and all are cleared in Dispose.
	/// </summary>
	private Viewer.ConnectionCallback SetConnectionCallback_callback;
	private Viewer.FramebufferCallback SetFramebufferCallback_callback;
	private Viewer.ServerEventCallback SetServerEventCallback_callback;
	private Viewer.ServerPointerCallback SetServerPointerCallback_callback;
	private Viewer.AuthenticationCallback SetAuthenticationCallback_callback;
	private Viewer.PeerVerificationCallback SetPeerVerificationCallback_callback;
	/// <summary>
	/// The four helper wrappers are built in both constructors with no native pointer. Their Use
	/// methods bind them lazily when the matching Get method first runs.
	/// </summary>
	private readonly AnnotationManagerImpl AnnotationManager;
	private readonly ConnectionHandlerImpl ConnectionHandler;
	private readonly DisplayManagerImpl DisplayManager;
	private readonly MessagingManagerImpl MessagingManager;

	/// <summary>
	/// Every public method fetches the pointer through here, so any call after Dispose raises
	/// ObjectDisposedException instead of passing a zero handle to native code.
	/// </summary>
	internal IntPtr GetNativePtr()
	{
		if (NativePtr == IntPtr.Zero) throw new ObjectDisposedException(typeof(Viewer).FullName);

		return NativePtr;
	}

	/// <summary>
	/// Turns a pointer received from native code, such as the viewer argument of a callback, into
	/// its managed object. A known pointer returns the existing object; otherwise a new wrapper is
	/// made and registered by the private constructor.
	/// </summary>
	internal static Viewer BindNativePtr(IntPtr ptr)
	{
		// A zero pointer throws NullReferenceException carrying the parameter name, before any
		// lookup is attempted.
		if (ptr == IntPtr.Zero) throw new NullReferenceException(nameof(ptr));

		Object existing;
		if (Library.TryGetKnownObject(ptr, out existing))
		{
			return (Viewer)existing;
		}
		else
		{
			return new Viewer(ptr);
		}
	}

	/// <summary>
	/// Wrapping constructor: it stores the pointer first, then registers it, so the object is in
	/// Library's map before the helper wrappers are built. It never calls the native create
	/// function.
	/// </summary>
	private Viewer(IntPtr nativePtr)
	{
		NativePtr = nativePtr;
		Library.AddNativePtrMapping(this, NativePtr);
		AnnotationManager = new AnnotationManagerImpl(this);
		ConnectionHandler = new ConnectionHandlerImpl(this);
		DisplayManager = new DisplayManagerImpl(this);
		MessagingManager = new MessagingManagerImpl(this);
	}
	/// <summary>
	/// Creating constructor: it loads and calls the native create function, passes the result to
	/// Library.CheckRvNotNull, registers the mapping and builds the helper wrappers. NativePtr is
	/// assigned only as the final step.
	/// </summary>
	public Viewer()
	{
		// Same lazy-load idiom used by every method: the export is resolved by name once and
		// cached in a static field shared by all viewers.
		if (NativeCreate == null) NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_create"), typeof(NativeCreateType));

		IntPtr ptr = NativeCreate();
		Library.CheckRvNotNull(ptr, "Viewer.Viewer()");
		Library.AddNativePtrMapping(this, ptr);
		AnnotationManager = new AnnotationManagerImpl(this);
		ConnectionHandler = new ConnectionHandlerImpl(this);
		DisplayManager = new DisplayManagerImpl(this);
		MessagingManager = new MessagingManagerImpl(this);
		NativePtr = ptr;
	}
	/// <summary>
	/// Bit flags reported with a disconnect. They combine, so AlertUser | CanReconnect arrives as
	/// 3. DisconnectedWrapper casts the value straight from the native Int32.
	/// </summary>
	[Flags]
	public enum DisconnectFlags
	{
		Zero = 0,
		AlertUser = 1 << 0,
		CanReconnect = 1 << 1,
	}

	/// <summary>
	/// Optional handlers for connection progress. Callers either assign the public delegates or
	/// subclass and override the On methods. Each On method does nothing when its delegate is null.
	/// </summary>
	[CLSCompliant(true)]
	public class ConnectionCallback
	{
		public ConnectingType Connecting;
		public ConnectedType Connected;
		public DisconnectedType Disconnected;

		public ConnectionCallback(ConnectingType connecting = null, ConnectedType connected = null, DisconnectedType disconnected = null)
		{
			Connecting = connecting;
			Connected = connected;
			Disconnected = disconnected;
		}

		/// <summary>
		/// No handler is required here, so validation returns the object unchanged.
		/// </summary>
		internal ConnectionCallback Validate()
		{
			return this;
		}
		public delegate void ConnectedType(Viewer viewer);
		public delegate void ConnectingType(Viewer viewer);
		public delegate void DisconnectedType(Viewer viewer, String reason, DisconnectFlags flags);
		/// <summary>
		/// Default dispatch: returns early when no delegate is set, otherwise checks the bound
		/// viewer with Library.CheckObjNotNull before invoking the delegate. An override replaces
		/// all of this, including the null test.
		/// </summary>
		protected virtual void OnConnecting(Viewer viewer)
		{
			if (Connecting == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			Connecting(viewer);
		}
		protected virtual void OnConnected(Viewer viewer)
		{
			if (Connected == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			Connected(viewer);
		}
		/// <summary>
		/// The reason string comes from FromNativeUtf8 in the wrapper and goes through
		/// CheckStrNotNull before the delegate runs.
		/// </summary>
		protected virtual void OnDisconnected(Viewer viewer, String reason, DisconnectFlags flags)
		{
			if (Disconnected == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			Library.CheckStrNotNull(reason, nameof(reason));
			Disconnected(viewer, reason, flags);
		}
		/// <summary>
		/// Entry point called from native code through the vtable. userData is expected to be the
		/// value produced by Library.CallbackToNativePtr at registration. It is turned back into
		/// the callback object, with the expected type name passed along, and the viewer pointer is
		/// mapped with BindNativePtr.
		/// </summary>
		private static void ConnectingWrapper(IntPtr userData, IntPtr viewer)
		{
			((ConnectionCallback)Library.CallbackFromNativePtr(userData, typeof(ConnectionCallback).FullName)).OnConnecting(Viewer.BindNativePtr(viewer));
		}
		private static void ConnectedWrapper(IntPtr userData, IntPtr viewer)
		{
			((ConnectionCallback)Library.CallbackFromNativePtr(userData, typeof(ConnectionCallback).FullName)).OnConnected(Viewer.BindNativePtr(viewer));
		}
		/// <summary>
		/// Converts the UTF-8 reason pointer to a String and casts the raw Int32 flags to
		/// DisconnectFlags without a range check, so unknown bits pass through.
		/// </summary>
		private static void DisconnectedWrapper(IntPtr userData, IntPtr viewer, IntPtr reason, Int32 flags)
		{
			((ConnectionCallback)Library.CallbackFromNativePtr(userData, typeof(ConnectionCallback).FullName)).OnDisconnected(Viewer.BindNativePtr(viewer), Library.FromNativeUtf8(reason), (DisconnectFlags)flags);
		}
		/// <summary>
		/// Cdecl signatures that native code uses to call the wrappers; userData is the first
		/// argument of every one.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeConnecting(IntPtr userData, IntPtr viewer);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeConnected(IntPtr userData, IntPtr viewer);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeDisconnected(IntPtr userData, IntPtr viewer, IntPtr reason, Int32 flags);
		/// <summary>
		/// Static instances keep these delegates reachable for the life of the type. Function
		/// pointers from GetFunctionPointerForDelegate are valid only while their delegate is
		/// alive.
		/// </summary>
		private static NativeConnecting NativeConnectingInstance = new NativeConnecting(ConnectingWrapper);
		private static NativeConnected NativeConnectedInstance = new NativeConnected(ConnectedWrapper);
		private static NativeDisconnected NativeDisconnectedInstance = new NativeDisconnected(DisconnectedWrapper);
		/// <summary>
		/// Field order must match the order in which native code reads the function pointers. C#
		/// structs default to sequential layout, so reordering these fields would route events to
		/// the wrong wrapper.
		/// </summary>
		internal struct NativeVtable
		{
			internal IntPtr Connecting;
			internal IntPtr Connected;
			internal IntPtr Disconnected;
		}
		/// <summary>
		/// Static initializers run in textual order. The delegate instances above therefore exist
		/// before their pointers are taken here, and this struct exists before it is pinned below.
		/// </summary>
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { Connecting = Marshal.GetFunctionPointerForDelegate<NativeConnecting>(NativeConnectingInstance), Connected = Marshal.GetFunctionPointerForDelegate<NativeConnected>(NativeConnectedInstance), Disconnected = Marshal.GetFunctionPointerForDelegate<NativeDisconnected>(NativeDisconnectedInstance) };
		/// <summary>
		/// Pinning boxes a copy of the table at a fixed address, and VtablePtr is what each
		/// registration hands to native code. One table serves every ConnectionCallback instance,
		/// because the per-object part travels separately as userData.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Registers or clears the connection callback. A null argument sends zero for both the table
	/// and userData. Otherwise Validate runs first, then the shared table pointer and a per-object
	/// handle are passed, and the status goes to CheckStatus.
	/// </summary>
	public void SetConnectionCallback(Viewer.ConnectionCallback callback)
	{
		if (NativeSetConnectionCallback == null) NativeSetConnectionCallback = (NativeSetConnectionCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setConnectionCallback"), typeof(NativeSetConnectionCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetConnectionCallback(selfPtr, callback == null ? IntPtr.Zero : ConnectionCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetConnectionCallback()");
		SetConnectionCallback_callback = callback;
	}
	/// <summary>
	/// Queries native code on every call. Use binds the single ConnectionHandler wrapper on the
	/// first call and throws ArgumentException if a later call returns a different pointer.
	/// </summary>
	public ConnectionHandler GetConnectionHandler()
	{
		if (NativeGetConnectionHandler == null) NativeGetConnectionHandler = (NativeGetConnectionHandlerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getConnectionHandler"), typeof(NativeGetConnectionHandlerType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetConnectionHandler(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetConnectionHandler()");
		return ConnectionHandler.Use(rvPtr);
	}
	/// <summary>
	/// Values match the native integers returned by GetConnectionStatus.
	/// </summary>
	public enum ConnectionStatus
	{
		Disconnected = 0,
		Connecting = 1,
		Connected = 2,
		Disconnecting = 3,
	}
	/// <summary>
	/// The native integer is cast without checking; for example 2 reads as Connected, and an
	/// unlisted value keeps its number.
	/// </summary>
	public ConnectionStatus GetConnectionStatus()
	{
		if (NativeGetConnectionStatus == null) NativeGetConnectionStatus = (NativeGetConnectionStatusType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getConnectionStatus"), typeof(NativeGetConnectionStatusType));
		IntPtr selfPtr = GetNativePtr();
		return (ConnectionStatus)NativeGetConnectionStatus(selfPtr);
	}
	/// <summary>
	/// A zero return is passed to CheckRvNotNull before conversion. The disconnect getters below
	/// instead use FromNativeUtf8Opt.
	/// </summary>
	public String GetPeerAddress()
	{
		if (NativeGetPeerAddress == null) NativeGetPeerAddress = (NativeGetPeerAddressType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getPeerAddress"), typeof(NativeGetPeerAddressType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetPeerAddress(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetPeerAddress()");
		return Library.FromNativeUtf8(rvPtr);
	}
	/// <summary>
	/// Requests a disconnect; only the status of the request is checked here.
	/// </summary>
	public void Disconnect()
	{
		if (NativeDisconnect == null) NativeDisconnect = (NativeDisconnectType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_disconnect"), typeof(NativeDisconnectType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeDisconnect(selfPtr), "Viewer.Disconnect()");
	}
	/// <summary>
	/// Uses FromNativeUtf8Opt, so a zero pointer from native code is left to that helper rather
	/// than to CheckRvNotNull.
	/// </summary>
	public String GetDisconnectReason()
	{
		if (NativeGetDisconnectReason == null) NativeGetDisconnectReason = (NativeGetDisconnectReasonType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getDisconnectReason"), typeof(NativeGetDisconnectReasonType));
		IntPtr selfPtr = GetNativePtr();
		return Library.FromNativeUtf8Opt(NativeGetDisconnectReason(selfPtr));
	}
	public String GetDisconnectMessage()
	{
		if (NativeGetDisconnectMessage == null) NativeGetDisconnectMessage = (NativeGetDisconnectMessageType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getDisconnectMessage"), typeof(NativeGetDisconnectMessageType));
		IntPtr selfPtr = GetNativePtr();
		return Library.FromNativeUtf8Opt(NativeGetDisconnectMessage(selfPtr));
	}

	/// <summary>
	/// Both handlers are optional, as in ConnectionCallback. ServerFbSizeChanged carries a width
	/// and height, and ViewerFbUpdated carries a rectangle as x, y, w, h.
	/// </summary>
	[CLSCompliant(true)]
	public class FramebufferCallback
	{
		public ServerFbSizeChangedType ServerFbSizeChanged;
		public ViewerFbUpdatedType ViewerFbUpdated;

		public FramebufferCallback(ServerFbSizeChangedType serverFbSizeChanged = null, ViewerFbUpdatedType viewerFbUpdated = null)
		{
			ServerFbSizeChanged = serverFbSizeChanged;
			ViewerFbUpdated = viewerFbUpdated;
		}

		/// <summary>
		/// Both handlers are optional, so nothing is checked.
		/// </summary>
		internal FramebufferCallback Validate()
		{
			return this;
		}
		public delegate void ServerFbSizeChangedType(Viewer viewer, Int32 w, Int32 h);
		public delegate void ViewerFbUpdatedType(Viewer viewer, Int32 x, Int32 y, Int32 w, Int32 h);
		protected virtual void OnServerFbSizeChanged(Viewer viewer, Int32 w, Int32 h)
		{
			if (ServerFbSizeChanged == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			ServerFbSizeChanged(viewer, w, h);
		}
		protected virtual void OnViewerFbUpdated(Viewer viewer, Int32 x, Int32 y, Int32 w, Int32 h)
		{
			if (ViewerFbUpdated == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			ViewerFbUpdated(viewer, x, y, w, h);
		}
		/// <summary>
		/// Width and height are forwarded unchanged as Int32 values, after the viewer pointer is
		/// mapped by BindNativePtr.
		/// </summary>
		private static void ServerFbSizeChangedWrapper(IntPtr userData, IntPtr viewer, Int32 w, Int32 h)
		{
			((FramebufferCallback)Library.CallbackFromNativePtr(userData, typeof(FramebufferCallback).FullName)).OnServerFbSizeChanged(Viewer.BindNativePtr(viewer), w, h);
		}
		private static void ViewerFbUpdatedWrapper(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Int32 w, Int32 h)
		{
			((FramebufferCallback)Library.CallbackFromNativePtr(userData, typeof(FramebufferCallback).FullName)).OnViewerFbUpdated(Viewer.BindNativePtr(viewer), x, y, w, h);
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeServerFbSizeChanged(IntPtr userData, IntPtr viewer, Int32 w, Int32 h);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeViewerFbUpdated(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Int32 w, Int32 h);
		/// <summary>
		/// Kept in static fields so the function pointers in the table below stay valid.
		/// </summary>
		private static NativeServerFbSizeChanged NativeServerFbSizeChangedInstance = new NativeServerFbSizeChanged(ServerFbSizeChangedWrapper);
		private static NativeViewerFbUpdated NativeViewerFbUpdatedInstance = new NativeViewerFbUpdated(ViewerFbUpdatedWrapper);
		/// <summary>
		/// Order must match the native layout: size change first, update second.
		/// </summary>
		internal struct NativeVtable
		{
			internal IntPtr ServerFbSizeChanged;
			internal IntPtr ViewerFbUpdated;
		}
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { ServerFbSizeChanged = Marshal.GetFunctionPointerForDelegate<NativeServerFbSizeChanged>(NativeServerFbSizeChangedInstance), ViewerFbUpdated = Marshal.GetFunctionPointerForDelegate<NativeViewerFbUpdated>(NativeViewerFbUpdatedInstance) };
		/// <summary>
		/// Pinned for the same reason as ConnectionCallback's table; SetFramebufferCallback passes
		/// VtablePtr.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Same registration pattern as SetConnectionCallback, using FramebufferCallback's table.
	/// </summary>
	public void SetFramebufferCallback(Viewer.FramebufferCallback callback)
	{
		if (NativeSetFramebufferCallback == null) NativeSetFramebufferCallback = (NativeSetFramebufferCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setFramebufferCallback"), typeof(NativeSetFramebufferCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetFramebufferCallback(selfPtr, callback == null ? IntPtr.Zero : FramebufferCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetFramebufferCallback()");
		SetFramebufferCallback_callback = callback;
	}
	/// <summary>
	/// Supplies the buffer the viewer renders into. pixels may be null, in which case 0 is sent as
	/// its byte count; pf must not be null. Width, height and stride are passed without checks, and
	/// the native status goes to CheckStatus.
	/// </summary>
	public void SetViewerFb(byte[] pixels, ImmutablePixelFormat pf, Int32 width, Int32 height, Int32 stride)
	{
		if (NativeSetViewerFb == null) NativeSetViewerFb = (NativeSetViewerFbType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setViewerFb"), typeof(NativeSetViewerFbType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckObjNotNull(pf, nameof(pf));
		Library.CheckStatus(NativeSetViewerFb(selfPtr, pixels, pixels != null ? pixels.Length : 0, pf.GetNativePtr(), width, height, stride), "Viewer.SetViewerFb()");
	}
	/// <summary>
	/// Plain pass-through getter; the native Int32 is returned unchecked, as for the other size and
	/// stride getters below.
	/// </summary>
	public Int32 GetViewerFbWidth()
	{
		if (NativeGetViewerFbWidth == null) NativeGetViewerFbWidth = (NativeGetViewerFbWidthType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getViewerFbWidth"), typeof(NativeGetViewerFbWidthType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetViewerFbWidth(selfPtr);
	}
	public Int32 GetViewerFbHeight()
	{
		if (NativeGetViewerFbHeight == null) NativeGetViewerFbHeight = (NativeGetViewerFbHeightType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getViewerFbHeight"), typeof(NativeGetViewerFbHeightType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetViewerFbHeight(selfPtr);
	}
	/// <summary>
	/// A zero result goes to CheckRvNotNull; otherwise the pointer is mapped to a managed
	/// pixel-format wrapper.
	/// </summary>
	public ImmutablePixelFormat GetViewerFbPixelFormat()
	{
		if (NativeGetViewerFbPixelFormat == null) NativeGetViewerFbPixelFormat = (NativeGetViewerFbPixelFormatType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getViewerFbPixelFormat"), typeof(NativeGetViewerFbPixelFormatType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetViewerFbPixelFormat(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetViewerFbPixelFormat()");
		return ImmutablePixelFormat.BindNativePtr(rvPtr);
	}
	/// <summary>
	/// Returns a buffer wrapper for the requested rectangle. The coordinates are passed unchecked,
	/// and a zero native result goes to CheckRvNotNull.
	/// </summary>
	public ImmutableDataBuffer GetViewerFbData(Int32 x, Int32 y, Int32 w, Int32 h)
	{
		if (NativeGetViewerFbData == null) NativeGetViewerFbData = (NativeGetViewerFbDataType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getViewerFbData"), typeof(NativeGetViewerFbDataType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetViewerFbData(selfPtr, x, y, w, h);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetViewerFbData()");
		return ImmutableDataBuffer.BindNativePtr(rvPtr);
	}
	public Int32 GetViewerFbStride()
	{
		if (NativeGetViewerFbStride == null) NativeGetViewerFbStride = (NativeGetViewerFbStrideType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getViewerFbStride"), typeof(NativeGetViewerFbStrideType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetViewerFbStride(selfPtr);
	}

	/// <summary>
	/// Handlers for events pushed by the server. Both are optional, and each checks its string with
	/// CheckStrNotNull before invoking.
	/// </summary>
	[CLSCompliant(true)]
	public class ServerEventCallback
	{
		public ServerClipboardTextChangedType ServerClipboardTextChanged;
		public ServerFriendlyNameChangedType ServerFriendlyNameChanged;

		public ServerEventCallback(ServerClipboardTextChangedType serverClipboardTextChanged = null, ServerFriendlyNameChangedType serverFriendlyNameChanged = null)
		{
			ServerClipboardTextChanged = serverClipboardTextChanged;
			ServerFriendlyNameChanged = serverFriendlyNameChanged;
		}

		/// <summary>
		/// Both handlers are optional, so nothing is checked.
		/// </summary>
		internal ServerEventCallback Validate()
		{
			return this;
		}
		public delegate void ServerClipboardTextChangedType(Viewer viewer, String text);
		public delegate void ServerFriendlyNameChangedType(Viewer viewer, String name);
		protected virtual void OnServerClipboardTextChanged(Viewer viewer, String text)
		{
			if (ServerClipboardTextChanged == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			Library.CheckStrNotNull(text, nameof(text));
			ServerClipboardTextChanged(viewer, text);
		}
		protected virtual void OnServerFriendlyNameChanged(Viewer viewer, String name)
		{
			if (ServerFriendlyNameChanged == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			Library.CheckStrNotNull(name, nameof(name));
			ServerFriendlyNameChanged(viewer, name);
		}
		/// <summary>
		/// The text arrives as a UTF-8 pointer and is converted with FromNativeUtf8 before
		/// dispatch.
		/// </summary>
		private static void ServerClipboardTextChangedWrapper(IntPtr userData, IntPtr viewer, IntPtr text)
		{
			((ServerEventCallback)Library.CallbackFromNativePtr(userData, typeof(ServerEventCallback).FullName)).OnServerClipboardTextChanged(Viewer.BindNativePtr(viewer), Library.FromNativeUtf8(text));
		}
		private static void ServerFriendlyNameChangedWrapper(IntPtr userData, IntPtr viewer, IntPtr name)
		{
			((ServerEventCallback)Library.CallbackFromNativePtr(userData, typeof(ServerEventCallback).FullName)).OnServerFriendlyNameChanged(Viewer.BindNativePtr(viewer), Library.FromNativeUtf8(name));
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeServerClipboardTextChanged(IntPtr userData, IntPtr viewer, IntPtr text);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeServerFriendlyNameChanged(IntPtr userData, IntPtr viewer, IntPtr name);
		private static NativeServerClipboardTextChanged NativeServerClipboardTextChangedInstance = new NativeServerClipboardTextChanged(ServerClipboardTextChangedWrapper);
		private static NativeServerFriendlyNameChanged NativeServerFriendlyNameChangedInstance = new NativeServerFriendlyNameChanged(ServerFriendlyNameChangedWrapper);
		internal struct NativeVtable
		{
			internal IntPtr ServerClipboardTextChanged;
			internal IntPtr ServerFriendlyNameChanged;
		}
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { ServerClipboardTextChanged = Marshal.GetFunctionPointerForDelegate<NativeServerClipboardTextChanged>(NativeServerClipboardTextChangedInstance), ServerFriendlyNameChanged = Marshal.GetFunctionPointerForDelegate<NativeServerFriendlyNameChanged>(NativeServerFriendlyNameChangedInstance) };
		/// <summary>
		/// Pinned like the other tables; SetServerEventCallback passes VtablePtr.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Same registration pattern, using ServerEventCallback's table.
	/// </summary>
	public void SetServerEventCallback(Viewer.ServerEventCallback callback)
	{
		if (NativeSetServerEventCallback == null) NativeSetServerEventCallback = (NativeSetServerEventCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setServerEventCallback"), typeof(NativeSetServerEventCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetServerEventCallback(selfPtr, callback == null ? IntPtr.Zero : ServerEventCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetServerEventCallback()");
		SetServerEventCallback_callback = callback;
	}
	/// <summary>
	/// Copies text to native UTF-8 for the call. The null check sits inside the try, so
	/// FreeNativeCopyBuffers runs whether the check, the conversion or the status check fails.
	/// </summary>
	public void SendClipboardText(String text)
	{
		if (NativeSendClipboardText == null) NativeSendClipboardText = (NativeSendClipboardTextType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendClipboardText"), typeof(NativeSendClipboardTextType));
		IntPtr selfPtr = GetNativePtr();
		try
		{
			Library.CheckStrNotNull(text, nameof(text));
			Library.CheckStatus(NativeSendClipboardText(selfPtr, Library.ToNativeUtf8(text)), "Viewer.SendClipboardText()");
		}
		finally
		{
			Library.FreeNativeCopyBuffers();
		}
	}

	/// <summary>
	/// Handlers for the server's pointer; both are optional. local is a Boolean passed straight
	/// through from native code.
	/// </summary>
	[CLSCompliant(true)]
	public class ServerPointerCallback
	{
		public ServerPointerPosType ServerPointerPos;
		public ServerPointerImageChangedType ServerPointerImageChanged;

		public ServerPointerCallback(ServerPointerPosType serverPointerPos = null, ServerPointerImageChangedType serverPointerImageChanged = null)
		{
			ServerPointerPos = serverPointerPos;
			ServerPointerImageChanged = serverPointerImageChanged;
		}

		/// <summary>
		/// Both handlers are optional, so nothing is checked.
		/// </summary>
		internal ServerPointerCallback Validate()
		{
			return this;
		}
		public delegate void ServerPointerPosType(Viewer viewer, Int32 x, Int32 y, Boolean local);
		public delegate void ServerPointerImageChangedType(Viewer viewer, Int32 x, Int32 y, Int32 width, Int32 height);
		protected virtual void OnServerPointerPos(Viewer viewer, Int32 x, Int32 y, Boolean local)
		{
			if (ServerPointerPos == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			ServerPointerPos(viewer, x, y, local);
		}
		protected virtual void OnServerPointerImageChanged(Viewer viewer, Int32 x, Int32 y, Int32 width, Int32 height)
		{
			if (ServerPointerImageChanged == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			ServerPointerImageChanged(viewer, x, y, width, height);
		}
		/// <summary>
		/// Boolean parameters in these delegates use default interop marshalling as a 4-byte value,
		/// so the native side must pass that width.
		/// </summary>
		private static void ServerPointerPosWrapper(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Boolean local)
		{
			((ServerPointerCallback)Library.CallbackFromNativePtr(userData, typeof(ServerPointerCallback).FullName)).OnServerPointerPos(Viewer.BindNativePtr(viewer), x, y, local);
		}
		private static void ServerPointerImageChangedWrapper(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Int32 width, Int32 height)
		{
			((ServerPointerCallback)Library.CallbackFromNativePtr(userData, typeof(ServerPointerCallback).FullName)).OnServerPointerImageChanged(Viewer.BindNativePtr(viewer), x, y, width, height);
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeServerPointerPos(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Boolean local);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeServerPointerImageChanged(IntPtr userData, IntPtr viewer, Int32 x, Int32 y, Int32 width, Int32 height);
		private static NativeServerPointerPos NativeServerPointerPosInstance = new NativeServerPointerPos(ServerPointerPosWrapper);
		private static NativeServerPointerImageChanged NativeServerPointerImageChangedInstance = new NativeServerPointerImageChanged(ServerPointerImageChangedWrapper);
		internal struct NativeVtable
		{
			internal IntPtr ServerPointerPos;
			internal IntPtr ServerPointerImageChanged;
		}
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { ServerPointerPos = Marshal.GetFunctionPointerForDelegate<NativeServerPointerPos>(NativeServerPointerPosInstance), ServerPointerImageChanged = Marshal.GetFunctionPointerForDelegate<NativeServerPointerImageChanged>(NativeServerPointerImageChangedInstance) };
		/// <summary>
		/// Pinned like the other tables; SetServerPointerCallback passes VtablePtr.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Same registration pattern, using ServerPointerCallback's table.
	/// </summary>
	public void SetServerPointerCallback(Viewer.ServerPointerCallback callback)
	{
		if (NativeSetServerPointerCallback == null) NativeSetServerPointerCallback = (NativeSetServerPointerCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setServerPointerCallback"), typeof(NativeSetServerPointerCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetServerPointerCallback(selfPtr, callback == null ? IntPtr.Zero : ServerPointerCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetServerPointerCallback()");
		SetServerPointerCallback_callback = callback;
	}
	/// <summary>
	/// pf must not be null. Unlike most setters, this native function returns nothing, so no status
	/// is checked.
	/// </summary>
	public void SetServerPointerFbPixelFormat(ImmutablePixelFormat pf)
	{
		if (NativeSetServerPointerFbPixelFormat == null) NativeSetServerPointerFbPixelFormat = (NativeSetServerPointerFbPixelFormatType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setServerPointerFbPixelFormat"), typeof(NativeSetServerPointerFbPixelFormatType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckObjNotNull(pf, nameof(pf));
		NativeSetServerPointerFbPixelFormat(selfPtr, pf.GetNativePtr());
	}
	/// <summary>
	/// Forwards the period exactly as given, with no range check and no status check.
	/// </summary>
	public void SetServerPointerPosPeriod(Int32 periodMs)
	{
		if (NativeSetServerPointerPosPeriod == null) NativeSetServerPointerPosPeriod = (NativeSetServerPointerPosPeriodType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setServerPointerPosPeriod"), typeof(NativeSetServerPointerPosPeriodType));
		IntPtr selfPtr = GetNativePtr();
		NativeSetServerPointerPosPeriod(selfPtr, periodMs);
	}
	public Int32 GetServerPointerFbWidth()
	{
		if (NativeGetServerPointerFbWidth == null) NativeGetServerPointerFbWidth = (NativeGetServerPointerFbWidthType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerFbWidth"), typeof(NativeGetServerPointerFbWidthType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetServerPointerFbWidth(selfPtr);
	}
	public Int32 GetServerPointerFbHeight()
	{
		if (NativeGetServerPointerFbHeight == null) NativeGetServerPointerFbHeight = (NativeGetServerPointerFbHeightType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerFbHeight"), typeof(NativeGetServerPointerFbHeightType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetServerPointerFbHeight(selfPtr);
	}
	public Int32 GetServerPointerXOffset()
	{
		if (NativeGetServerPointerXOffset == null) NativeGetServerPointerXOffset = (NativeGetServerPointerXOffsetType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerXOffset"), typeof(NativeGetServerPointerXOffsetType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetServerPointerXOffset(selfPtr);
	}
	public Int32 GetServerPointerYOffset()
	{
		if (NativeGetServerPointerYOffset == null) NativeGetServerPointerYOffset = (NativeGetServerPointerYOffsetType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerYOffset"), typeof(NativeGetServerPointerYOffsetType));
		IntPtr selfPtr = GetNativePtr();
		return NativeGetServerPointerYOffset(selfPtr);
	}
	/// <summary>
	/// A zero result goes to CheckRvNotNull; otherwise the pointer is mapped to a managed
	/// pixel-format wrapper.
	/// </summary>
	public ImmutablePixelFormat GetServerPointerFbPixelFormat()
	{
		if (NativeGetServerPointerFbPixelFormat == null) NativeGetServerPointerFbPixelFormat = (NativeGetServerPointerFbPixelFormatType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerFbPixelFormat"), typeof(NativeGetServerPointerFbPixelFormatType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetServerPointerFbPixelFormat(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetServerPointerFbPixelFormat()");
		return ImmutablePixelFormat.BindNativePtr(rvPtr);
	}
	/// <summary>
	/// Same checks as above, returning a buffer wrapper for the pointer image.
	/// </summary>
	public ImmutableDataBuffer GetServerPointerFbData()
	{
		if (NativeGetServerPointerFbData == null) NativeGetServerPointerFbData = (NativeGetServerPointerFbDataType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getServerPointerFbData"), typeof(NativeGetServerPointerFbDataType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetServerPointerFbData(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetServerPointerFbData()");
		return ImmutableDataBuffer.BindNativePtr(rvPtr);
	}
	/// <summary>
	/// Button bits combine: Left | Right is 5, Left | Middle | Right is 7, and Zero means no button
	/// pressed. SendPointerEvent casts the value to Int32 for native code.
	/// </summary>
	[Flags]
	public enum MouseButton
	{
		Zero = 0,
		Left = 1 << 0,
		Middle = 1 << 1,
		Right = 1 << 2,
	}
	/// <summary>
	/// Axis bits: Horizontal is 1 and Vertical is 2, cast to Int32 by SendScrollEvent.
	/// </summary>
	[Flags]
	public enum MouseWheel
	{
		Zero = 0,
		Horizontal = 1 << 0,
		Vertical = 1 << 1,
	}
	/// <summary>
	/// Coordinates and rel are forwarded as given; only the returned status is checked.
	/// </summary>
	public void SendPointerEvent(Int32 x, Int32 y, MouseButton buttonState, Boolean rel)
	{
		if (NativeSendPointerEvent == null) NativeSendPointerEvent = (NativeSendPointerEventType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendPointerEvent"), typeof(NativeSendPointerEventType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSendPointerEvent(selfPtr, x, y, (Int32)buttonState, rel), "Viewer.SendPointerEvent()");
	}
	/// <summary>
	/// The sign and size of delta are passed unchecked.
	/// </summary>
	public void SendScrollEvent(Int32 delta, MouseWheel axis)
	{
		if (NativeSendScrollEvent == null) NativeSendScrollEvent = (NativeSendScrollEventType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendScrollEvent"), typeof(NativeSendScrollEventType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSendScrollEvent(selfPtr, delta, (Int32)axis), "Viewer.SendScrollEvent()");
	}
	/// <summary>
	/// keysym must be non-negative, which CheckNotNegative enforces before the native call; keyCode
	/// is not checked.
	/// </summary>
	public void SendKeyDown(Int32 keysym, Int32 keyCode)
	{
		if (NativeSendKeyDown == null) NativeSendKeyDown = (NativeSendKeyDownType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendKeyDown"), typeof(NativeSendKeyDownType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckNotNegative(keysym, nameof(keysym));
		Library.CheckStatus(NativeSendKeyDown(selfPtr, keysym, keyCode), "Viewer.SendKeyDown()");
	}
	/// <summary>
	/// Takes only keyCode, the second argument of SendKeyDown.
	/// </summary>
	public void SendKeyUp(Int32 keyCode)
	{
		if (NativeSendKeyUp == null) NativeSendKeyUp = (NativeSendKeyUpType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendKeyUp"), typeof(NativeSendKeyUpType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSendKeyUp(selfPtr, keyCode), "Viewer.SendKeyUp()");
	}
	public void ReleaseAllKeys()
	{
		if (NativeReleaseAllKeys == null) NativeReleaseAllKeys = (NativeReleaseAllKeysType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_releaseAllKeys"), typeof(NativeReleaseAllKeysType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeReleaseAllKeys(selfPtr), "Viewer.ReleaseAllKeys()");
	}

	/// <summary>
	/// Unlike the earlier callbacks, RequestUserCredentials is required. OnRequestUserCredentials
	/// calls the delegate with no null test, so Validate rejects a base-class instance that lacks
	/// it. CancelUserCredentialsRequest stays optional.
	/// </summary>
	[CLSCompliant(true)]
	public class AuthenticationCallback
	{
		public RequestUserCredentialsType RequestUserCredentials;
		public CancelUserCredentialsRequestType CancelUserCredentialsRequest;

		public AuthenticationCallback(RequestUserCredentialsType requestUserCredentials = null, CancelUserCredentialsRequestType cancelUserCredentialsRequest = null)
		{
			RequestUserCredentials = requestUserCredentials;
			CancelUserCredentialsRequest = cancelUserCredentialsRequest;
		}

		/// <summary>
		/// For the exact base type it checks the delegate. For a subclass it defers to
		/// ValidateSubclass, since an override may supply the behaviour instead.
		/// </summary>
		internal AuthenticationCallback Validate()
		{
			if (GetType() != typeof(AuthenticationCallback)) return ValidateSubclass();

			Library.CheckObjNotNull(RequestUserCredentials, nameof(RequestUserCredentials));
			return this;
		}
		/// <summary>
		/// Reflection looks up OnRequestUserCredentials among non-public instance methods. If the
		/// subclass did not override it, DeclaringType is still AuthenticationCallback, and with no
		/// delegate set it throws ArgumentException. An override alone, or a delegate alone,
		/// passes.
		/// </summary>
		private AuthenticationCallback ValidateSubclass()
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			if (GetType().GetMethod("OnRequestUserCredentials", flags).DeclaringType == typeof (AuthenticationCallback) && RequestUserCredentials == null)
			{
				throw new ArgumentException("Required method not overridden", "OnRequestUserCredentials");
			}
			return this;
		}
		public delegate void RequestUserCredentialsType(Viewer viewer, Boolean needUser, Boolean needPasswd);
		public delegate void CancelUserCredentialsRequestType(Viewer viewer);
		/// <summary>
		/// No null test here; this relies on Validate. An override that never calls base needs no
		/// delegate.
		/// </summary>
		protected virtual void OnRequestUserCredentials(Viewer viewer, Boolean needUser, Boolean needPasswd)
		{
			Library.CheckObjNotNull(viewer, nameof(viewer));
			RequestUserCredentials(viewer, needUser, needPasswd);
		}
		protected virtual void OnCancelUserCredentialsRequest(Viewer viewer)
		{
			if (CancelUserCredentialsRequest == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			CancelUserCredentialsRequest(viewer);
		}
		private static void RequestUserCredentialsWrapper(IntPtr userData, IntPtr viewer, Boolean needUser, Boolean needPasswd)
		{
			((AuthenticationCallback)Library.CallbackFromNativePtr(userData, typeof(AuthenticationCallback).FullName)).OnRequestUserCredentials(Viewer.BindNativePtr(viewer), needUser, needPasswd);
		}
		private static void CancelUserCredentialsRequestWrapper(IntPtr userData, IntPtr viewer)
		{
			((AuthenticationCallback)Library.CallbackFromNativePtr(userData, typeof(AuthenticationCallback).FullName)).OnCancelUserCredentialsRequest(Viewer.BindNativePtr(viewer));
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeRequestUserCredentials(IntPtr userData, IntPtr viewer, Boolean needUser, Boolean needPasswd);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeCancelUserCredentialsRequest(IntPtr userData, IntPtr viewer);
		private static NativeRequestUserCredentials NativeRequestUserCredentialsInstance = new NativeRequestUserCredentials(RequestUserCredentialsWrapper);
		private static NativeCancelUserCredentialsRequest NativeCancelUserCredentialsRequestInstance = new NativeCancelUserCredentialsRequest(CancelUserCredentialsRequestWrapper);
		internal struct NativeVtable
		{
			internal IntPtr RequestUserCredentials;
			internal IntPtr CancelUserCredentialsRequest;
		}
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { RequestUserCredentials = Marshal.GetFunctionPointerForDelegate<NativeRequestUserCredentials>(NativeRequestUserCredentialsInstance), CancelUserCredentialsRequest = Marshal.GetFunctionPointerForDelegate<NativeCancelUserCredentialsRequest>(NativeCancelUserCredentialsRequestInstance) };
		/// <summary>
		/// Pinned like the other tables; SetAuthenticationCallback passes VtablePtr.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Same registration pattern. Validate can throw before anything is sent to native code, in
	/// which case the earlier native registration and the stored field are left as they were.
	/// </summary>
	public void SetAuthenticationCallback(Viewer.AuthenticationCallback callback)
	{
		if (NativeSetAuthenticationCallback == null) NativeSetAuthenticationCallback = (NativeSetAuthenticationCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setAuthenticationCallback"), typeof(NativeSetAuthenticationCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetAuthenticationCallback(selfPtr, callback == null ? IntPtr.Zero : AuthenticationCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetAuthenticationCallback()");
		SetAuthenticationCallback_callback = callback;
	}
	public void EnableSingleSignOn(Boolean enable)
	{
		if (NativeEnableSingleSignOn == null) NativeEnableSingleSignOn = (NativeEnableSingleSignOnType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_enableSingleSignOn"), typeof(NativeEnableSingleSignOnType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeEnableSingleSignOn(selfPtr, enable), "Viewer.EnableSingleSignOn()");
	}
	/// <summary>
	/// Replies to a credentials request. A null user or passwd is sent as a zero pointer; otherwise
	/// each is copied to native UTF-8. FreeNativeCopyBuffers in finally releases those copies even
	/// when CheckStatus fails.
	/// </summary>
	public void SendAuthenticationResponse(Boolean ok, String user, String passwd)
	{
		if (NativeSendAuthenticationResponse == null) NativeSendAuthenticationResponse = (NativeSendAuthenticationResponseType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendAuthenticationResponse"), typeof(NativeSendAuthenticationResponseType));
		IntPtr selfPtr = GetNativePtr();
		try
		{
			Library.CheckStatus(NativeSendAuthenticationResponse(selfPtr, ok, user == null ? IntPtr.Zero : Library.ToNativeUtf8(user), passwd == null ? IntPtr.Zero : Library.ToNativeUtf8(passwd)), "Viewer.SendAuthenticationResponse()");
		}
		finally
		{
			Library.FreeNativeCopyBuffers();
		}
	}

	/// <summary>
	/// VerifyPeer is required in the same way as RequestUserCredentials; CancelPeerVerification is
	/// optional.
	/// </summary>
	[CLSCompliant(true)]
	public class PeerVerificationCallback
	{
		public VerifyPeerType VerifyPeer;
		public CancelPeerVerificationType CancelPeerVerification;

		public PeerVerificationCallback(VerifyPeerType verifyPeer = null, CancelPeerVerificationType cancelPeerVerification = null)
		{
			VerifyPeer = verifyPeer;
			CancelPeerVerification = cancelPeerVerification;
		}

		/// <summary>
		/// Same two-way check as AuthenticationCallback.Validate, applied to VerifyPeer and
		/// OnVerifyPeer.
		/// </summary>
		internal PeerVerificationCallback Validate()
		{
			if (GetType() != typeof(PeerVerificationCallback)) return ValidateSubclass();

			Library.CheckObjNotNull(VerifyPeer, nameof(VerifyPeer));
			return this;
		}
		private PeerVerificationCallback ValidateSubclass()
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
			if (GetType().GetMethod("OnVerifyPeer", flags).DeclaringType == typeof (PeerVerificationCallback) && VerifyPeer == null)
			{
				throw new ArgumentException("Required method not overridden", "OnVerifyPeer");
			}
			return this;
		}
		public delegate void VerifyPeerType(Viewer viewer, String hexFingerprint, String catchphraseFingerprint, ImmutableDataBuffer serverRsaPublic);
		public delegate void CancelPeerVerificationType(Viewer viewer);
		/// <summary>
		/// All four arguments are checked before the delegate runs. The delegate itself is not
		/// null-tested; this relies on Validate.
		/// </summary>
		protected virtual void OnVerifyPeer(Viewer viewer, String hexFingerprint, String catchphraseFingerprint, ImmutableDataBuffer serverRsaPublic)
		{
			Library.CheckObjNotNull(viewer, nameof(viewer));
			Library.CheckStrNotNull(hexFingerprint, nameof(hexFingerprint));
			Library.CheckStrNotNull(catchphraseFingerprint, nameof(catchphraseFingerprint));
			Library.CheckObjNotNull(serverRsaPublic, nameof(serverRsaPublic));
			VerifyPeer(viewer, hexFingerprint, catchphraseFingerprint, serverRsaPublic);
		}
		protected virtual void OnCancelPeerVerification(Viewer viewer)
		{
			if (CancelPeerVerification == null) return;

			Library.CheckObjNotNull(viewer, nameof(viewer));
			CancelPeerVerification(viewer);
		}
		/// <summary>
		/// Both fingerprints arrive as UTF-8 pointers, and the key arrives as a native buffer
		/// pointer bound through ImmutableDataBuffer.BindNativePtr.
		/// </summary>
		private static void VerifyPeerWrapper(IntPtr userData, IntPtr viewer, IntPtr hexFingerprint, IntPtr catchphraseFingerprint, IntPtr serverRsaPublic)
		{
			((PeerVerificationCallback)Library.CallbackFromNativePtr(userData, typeof(PeerVerificationCallback).FullName)).OnVerifyPeer(Viewer.BindNativePtr(viewer), Library.FromNativeUtf8(hexFingerprint), Library.FromNativeUtf8(catchphraseFingerprint), ImmutableDataBuffer.BindNativePtr(serverRsaPublic));
		}
		private static void CancelPeerVerificationWrapper(IntPtr userData, IntPtr viewer)
		{
			((PeerVerificationCallback)Library.CallbackFromNativePtr(userData, typeof(PeerVerificationCallback).FullName)).OnCancelPeerVerification(Viewer.BindNativePtr(viewer));
		}
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeVerifyPeer(IntPtr userData, IntPtr viewer, IntPtr hexFingerprint, IntPtr catchphraseFingerprint, IntPtr serverRsaPublic);
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		private delegate void NativeCancelPeerVerification(IntPtr userData, IntPtr viewer);
		private static NativeVerifyPeer NativeVerifyPeerInstance = new NativeVerifyPeer(VerifyPeerWrapper);
		private static NativeCancelPeerVerification NativeCancelPeerVerificationInstance = new NativeCancelPeerVerification(CancelPeerVerificationWrapper);
		internal struct NativeVtable
		{
			internal IntPtr VerifyPeer;
			internal IntPtr CancelPeerVerification;
		}
		internal static readonly NativeVtable NativeVtableData = new NativeVtable { VerifyPeer = Marshal.GetFunctionPointerForDelegate<NativeVerifyPeer>(NativeVerifyPeerInstance), CancelPeerVerification = Marshal.GetFunctionPointerForDelegate<NativeCancelPeerVerification>(NativeCancelPeerVerificationInstance) };
		/// <summary>
		/// Pinned like the other tables; SetPeerVerificationCallback passes VtablePtr.
		/// </summary>
		internal static readonly System.Runtime.InteropServices.GCHandle VtableHandle = System.Runtime.InteropServices.GCHandle.Alloc(NativeVtableData, System.Runtime.InteropServices.GCHandleType.Pinned);
		internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
	}
	/// <summary>
	/// Same registration pattern, with Validate enforcing VerifyPeer.
	/// </summary>
	public void SetPeerVerificationCallback(Viewer.PeerVerificationCallback callback)
	{
		if (NativeSetPeerVerificationCallback == null) NativeSetPeerVerificationCallback = (NativeSetPeerVerificationCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setPeerVerificationCallback"), typeof(NativeSetPeerVerificationCallbackType));
		IntPtr selfPtr = GetNativePtr();
		if (callback != null) callback.Validate();
		Library.CheckStatus(NativeSetPeerVerificationCallback(selfPtr, callback == null ? IntPtr.Zero : PeerVerificationCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Viewer.SetPeerVerificationCallback()");
		SetPeerVerificationCallback_callback = callback;
	}
	/// <summary>
	/// Answers a VerifyPeer call; ok is forwarded as given and the status is checked.
	/// </summary>
	public void SendPeerVerificationResponse(Boolean ok)
	{
		if (NativeSendPeerVerificationResponse == null) NativeSendPeerVerificationResponse = (NativeSendPeerVerificationResponseType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_sendPeerVerificationResponse"), typeof(NativeSendPeerVerificationResponseType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSendPeerVerificationResponse(selfPtr, ok), "Viewer.SendPeerVerificationResponse()");
	}
	public void EnableAudio(Boolean enable)
	{
		if (NativeEnableAudio == null) NativeEnableAudio = (NativeEnableAudioType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_enableAudio"), typeof(NativeEnableAudioType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeEnableAudio(selfPtr, enable), "Viewer.EnableAudio()");
	}
	/// <summary>
	/// Wrapper for the annotation manager. It records the pointer from its first Use call and
	/// registers it, and later calls must pass the same pointer. Calls made through it do not use
	/// that stored pointer, because GetNativePtr asks the viewer for a fresh one each time.
	/// </summary>
	private sealed class AnnotationManagerImpl : AnnotationManager, IDisposable
	{
		private readonly Viewer Viewer;
		/// <summary>
		/// Zero until Use binds it, and zero again after Dispose.
		/// </summary>
		internal IntPtr NativePtr;

		internal AnnotationManagerImpl(Viewer viewer)
		{
			Viewer = viewer;
		}
		/// <summary>
		/// The first call binds and registers. A later call with the same pointer returns this
		/// unchanged, and a different pointer throws ArgumentException.
		/// </summary>
		internal AnnotationManager Use(IntPtr nativePtr)
		{
			if (NativePtr == IntPtr.Zero)
			{
				NativePtr = nativePtr;
				Library.AddNativePtrMapping(this, NativePtr);
			}
			else
			{
				if (nativePtr != NativePtr) throw new ArgumentException("Pointer changed");
			}
			return this;
		}
		/// <summary>
		/// Removes the mapping and zeroes the pointer only if bound, then calls the inherited
		/// DisposeCallbackRefs in either case. The viewer's Dispose calls this for all four
		/// wrappers.
		/// </summary>
		public void Dispose()
		{
			if (NativePtr != IntPtr.Zero)
			{
				Library.RemoveNativePtrMapping(this, NativePtr);
				NativePtr = IntPtr.Zero;
			}
			DisposeCallbackRefs();
		}
		/// <summary>
		/// NativeGetAnnotationManager is already loaded here. NativePtr becomes non-zero only
		/// through Use, which runs only after GetAnnotationManager has loaded the delegate. This
		/// reads Viewer.NativePtr directly, not the viewer's checked GetNativePtr.
		/// </summary>
		internal override IntPtr GetNativePtr()
		{
			if (NativePtr == IntPtr.Zero) throw new ObjectDisposedException(typeof(AnnotationManager).FullName);

			IntPtr rvPtr = NativeGetAnnotationManager(Viewer.NativePtr);
			Library.CheckRvNotNull(rvPtr, "Viewer.GetAnnotationManager()");
			return rvPtr;
		}
	}
	/// <summary>
	/// Each call queries native code. Use binds the wrapper on the first call and returns the same
	/// object afterwards.
	/// </summary>
	public AnnotationManager GetAnnotationManager()
	{
		if (NativeGetAnnotationManager == null) NativeGetAnnotationManager = (NativeGetAnnotationManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getAnnotationManager"), typeof(NativeGetAnnotationManagerType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetAnnotationManager(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetAnnotationManager()");
		return AnnotationManager.Use(rvPtr);
	}
	/// <summary>
	/// Values map to the native integers; GetPictureQuality casts the result without checking, so 3
	/// reads as Low.
	/// </summary>
	public enum PictureQuality
	{
		Auto = 0,
		High = 1,
		Medium = 2,
		Low = 3,
	}
	public PictureQuality GetPictureQuality()
	{
		if (NativeGetPictureQuality == null) NativeGetPictureQuality = (NativeGetPictureQualityType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getPictureQuality"), typeof(NativeGetPictureQualityType));
		IntPtr selfPtr = GetNativePtr();
		return (PictureQuality)NativeGetPictureQuality(selfPtr);
	}
	/// <summary>
	/// The enum is cast to Int32, so Medium is sent as 2; the native status goes to CheckStatus.
	/// </summary>
	public void SetPictureQuality(PictureQuality quality)
	{
		if (NativeSetPictureQuality == null) NativeSetPictureQuality = (NativeSetPictureQualityType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setPictureQuality"), typeof(NativeSetPictureQualityType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSetPictureQuality(selfPtr, (Int32)quality), "Viewer.SetPictureQuality()");
	}
	/// <summary>
	/// Same binding scheme as AnnotationManagerImpl, for the messaging manager.
	/// </summary>
	private sealed class MessagingManagerImpl : MessagingManager, IDisposable
	{
		private readonly Viewer Viewer;
		internal IntPtr NativePtr;

		internal MessagingManagerImpl(Viewer viewer)
		{
			Viewer = viewer;
		}
		internal MessagingManager Use(IntPtr nativePtr)
		{
			if (NativePtr == IntPtr.Zero)
			{
				NativePtr = nativePtr;
				Library.AddNativePtrMapping(this, NativePtr);
			}
			else
			{
				if (nativePtr != NativePtr) throw new ArgumentException("Pointer changed");
			}
			return this;
		}
		public void Dispose()
		{
			if (NativePtr != IntPtr.Zero)
			{
				Library.RemoveNativePtrMapping(this, NativePtr);
				NativePtr = IntPtr.Zero;
			}
			DisposeCallbackRefs();
		}
		/// <summary>
		/// NativeGetMessagingManager is non-null here, because Use is reached only through
		/// GetMessagingManager, which loads it first.
		/// </summary>
		internal override IntPtr GetNativePtr()
		{
			if (NativePtr == IntPtr.Zero) throw new ObjectDisposedException(typeof(MessagingManager).FullName);

			IntPtr rvPtr = NativeGetMessagingManager(Viewer.NativePtr);
			Library.CheckRvNotNull(rvPtr, "Viewer.GetMessagingManager()");
			return rvPtr;
		}
	}
	public MessagingManager GetMessagingManager()
	{
		if (NativeGetMessagingManager == null) NativeGetMessagingManager = (NativeGetMessagingManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getMessagingManager"), typeof(NativeGetMessagingManagerType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetMessagingManager(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetMessagingManager()");
		return MessagingManager.Use(rvPtr);
	}
	/// <summary>
	/// Server is 0xff, so it is sent to native code as 255, not as the value after Maximum.
	/// </summary>
	public enum EncryptionLevel
	{
		Default = 0,
		Maximum = 1,
		Server = 0xff,
	}
	public void SetEncryptionLevel(EncryptionLevel level)
	{
		if (NativeSetEncryptionLevel == null) NativeSetEncryptionLevel = (NativeSetEncryptionLevelType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_setEncryptionLevel"), typeof(NativeSetEncryptionLevelType));
		IntPtr selfPtr = GetNativePtr();
		Library.CheckStatus(NativeSetEncryptionLevel(selfPtr, (Int32)level), "Viewer.SetEncryptionLevel()");
	}
	/// <summary>
	/// The native integer is cast straight back, so 255 reads as Server and any unlisted value
	/// keeps its number.
	/// </summary>
	public EncryptionLevel GetEncryptionLevel()
	{
		if (NativeGetEncryptionLevel == null) NativeGetEncryptionLevel = (NativeGetEncryptionLevelType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getEncryptionLevel"), typeof(NativeGetEncryptionLevelType));
		IntPtr selfPtr = GetNativePtr();
		return (EncryptionLevel)NativeGetEncryptionLevel(selfPtr);
	}
	/// <summary>
	/// Same binding scheme, for the connection handler returned by GetConnectionHandler.
	/// </summary>
	private sealed class ConnectionHandlerImpl : ConnectionHandler, IDisposable
	{
		private readonly Viewer Viewer;
		internal IntPtr NativePtr;

		internal ConnectionHandlerImpl(Viewer viewer)
		{
			Viewer = viewer;
		}
		internal ConnectionHandler Use(IntPtr nativePtr)
		{
			if (NativePtr == IntPtr.Zero)
			{
				NativePtr = nativePtr;
				Library.AddNativePtrMapping(this, NativePtr);
			}
			else
			{
				if (nativePtr != NativePtr) throw new ArgumentException("Pointer changed");
			}
			return this;
		}
		public void Dispose()
		{
			if (NativePtr != IntPtr.Zero)
			{
				Library.RemoveNativePtrMapping(this, NativePtr);
				NativePtr = IntPtr.Zero;
			}
			DisposeCallbackRefs();
		}
		/// <summary>
		/// NativeGetConnectionHandler is loaded by GetConnectionHandler before Use can make
		/// NativePtr non-zero.
		/// </summary>
		internal override IntPtr GetNativePtr()
		{
			if (NativePtr == IntPtr.Zero) throw new ObjectDisposedException(typeof(ConnectionHandler).FullName);

			IntPtr rvPtr = NativeGetConnectionHandler(Viewer.NativePtr);
			Library.CheckRvNotNull(rvPtr, "Viewer.GetConnectionHandler()");
			return rvPtr;
		}
	}
	/// <summary>
	/// Same binding scheme, for the display manager.
	/// </summary>
	private sealed class DisplayManagerImpl : DisplayManager, IDisposable
	{
		private readonly Viewer Viewer;
		internal IntPtr NativePtr;

		internal DisplayManagerImpl(Viewer viewer)
		{
			Viewer = viewer;
		}
		internal DisplayManager Use(IntPtr nativePtr)
		{
			if (NativePtr == IntPtr.Zero)
			{
				NativePtr = nativePtr;
				Library.AddNativePtrMapping(this, NativePtr);
			}
			else
			{
				if (nativePtr != NativePtr) throw new ArgumentException("Pointer changed");
			}
			return this;
		}
		public void Dispose()
		{
			if (NativePtr != IntPtr.Zero)
			{
				Library.RemoveNativePtrMapping(this, NativePtr);
				NativePtr = IntPtr.Zero;
			}
			DisposeCallbackRefs();
		}
		internal override IntPtr GetNativePtr()
		{
			if (NativePtr == IntPtr.Zero) throw new ObjectDisposedException(typeof(DisplayManager).FullName);

			IntPtr rvPtr = NativeGetDisplayManager(Viewer.NativePtr);
			Library.CheckRvNotNull(rvPtr, "Viewer.GetDisplayManager()");
			return rvPtr;
		}
	}
	/// <summary>
	/// Same pattern as GetAnnotationManager, binding the display manager wrapper on the first call.
	/// </summary>
	public DisplayManager GetDisplayManager()
	{
		if (NativeGetDisplayManager == null) NativeGetDisplayManager = (NativeGetDisplayManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_getDisplayManager"), typeof(NativeGetDisplayManagerType));
		IntPtr selfPtr = GetNativePtr();
		IntPtr rvPtr = NativeGetDisplayManager(selfPtr);
		Library.CheckRvNotNull(rvPtr, "Viewer.GetDisplayManager()");
		return DisplayManager.Use(rvPtr);
	}
	/// <summary>
	/// Cdecl signatures for the native exports. Most Int32 results are status codes handed to
	/// CheckStatus, but the getters' Int32 results are plain values. IntPtr results are object or
	/// string pointers.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeCreateType();
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate void NativeDestroyType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetConnectionCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetConnectionHandlerType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetConnectionStatusType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetPeerAddressType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeDisconnectType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetDisconnectReasonType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetDisconnectMessageType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetFramebufferCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	/// <summary>
	/// The byte[] is marshalled as a pointer to the array's data for the duration of the call, with
	/// its length passed separately as pixelsBytes.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetViewerFbType(IntPtr self, byte[] pixels, Int32 pixelsBytes, IntPtr pf, Int32 width, Int32 height, Int32 stride);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetViewerFbWidthType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetViewerFbHeightType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetViewerFbPixelFormatType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetViewerFbDataType(IntPtr self, Int32 x, Int32 y, Int32 w, Int32 h);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetViewerFbStrideType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetServerEventCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendClipboardTextType(IntPtr self, IntPtr text);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetServerPointerCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate void NativeSetServerPointerFbPixelFormatType(IntPtr self, IntPtr pf);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate void NativeSetServerPointerPosPeriodType(IntPtr self, Int32 periodMs);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetServerPointerFbWidthType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetServerPointerFbHeightType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetServerPointerXOffsetType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetServerPointerYOffsetType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetServerPointerFbPixelFormatType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetServerPointerFbDataType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendPointerEventType(IntPtr self, Int32 x, Int32 y, Int32 buttonState, Boolean rel);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendScrollEventType(IntPtr self, Int32 delta, Int32 axis);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendKeyDownType(IntPtr self, Int32 keysym, Int32 keyCode);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendKeyUpType(IntPtr self, Int32 keyCode);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeReleaseAllKeysType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetAuthenticationCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeEnableSingleSignOnType(IntPtr self, Boolean enable);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendAuthenticationResponseType(IntPtr self, Boolean ok, IntPtr user, IntPtr passwd);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetPeerVerificationCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSendPeerVerificationResponseType(IntPtr self, Boolean ok);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeEnableAudioType(IntPtr self, Boolean enable);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetAnnotationManagerType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetPictureQualityType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetPictureQualityType(IntPtr self, Int32 quality);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetMessagingManagerType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeSetEncryptionLevelType(IntPtr self, Int32 level);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate Int32 NativeGetEncryptionLevelType(IntPtr self);
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	private delegate IntPtr NativeGetDisplayManagerType(IntPtr self);
	/// <summary>
	/// Static cache of resolved exports, shared by all instances. Each stays null until its method
	/// first runs; NativeCreate is loaded by the public constructor and NativeDestroy by Dispose.
	/// </summary>
	private static NativeCreateType NativeCreate;
	private static NativeDestroyType NativeDestroy;
	private static NativeSetConnectionCallbackType NativeSetConnectionCallback;
	private static NativeGetConnectionHandlerType NativeGetConnectionHandler;
	private static NativeGetConnectionStatusType NativeGetConnectionStatus;
	private static NativeGetPeerAddressType NativeGetPeerAddress;
	private static NativeDisconnectType NativeDisconnect;
	private static NativeGetDisconnectReasonType NativeGetDisconnectReason;
	private static NativeGetDisconnectMessageType NativeGetDisconnectMessage;
	private static NativeSetFramebufferCallbackType NativeSetFramebufferCallback;
	private static NativeSetViewerFbType NativeSetViewerFb;
	private static NativeGetViewerFbWidthType NativeGetViewerFbWidth;
	private static NativeGetViewerFbHeightType NativeGetViewerFbHeight;
	private static NativeGetViewerFbPixelFormatType NativeGetViewerFbPixelFormat;
	private static NativeGetViewerFbDataType NativeGetViewerFbData;
	private static NativeGetViewerFbStrideType NativeGetViewerFbStride;
	private static NativeSetServerEventCallbackType NativeSetServerEventCallback;
	private static NativeSendClipboardTextType NativeSendClipboardText;
	private static NativeSetServerPointerCallbackType NativeSetServerPointerCallback;
	private static NativeSetServerPointerFbPixelFormatType NativeSetServerPointerFbPixelFormat;
	private static NativeSetServerPointerPosPeriodType NativeSetServerPointerPosPeriod;
	private static NativeGetServerPointerFbWidthType NativeGetServerPointerFbWidth;
	private static NativeGetServerPointerFbHeightType NativeGetServerPointerFbHeight;
	private static NativeGetServerPointerXOffsetType NativeGetServerPointerXOffset;
	private static NativeGetServerPointerYOffsetType NativeGetServerPointerYOffset;
	private static NativeGetServerPointerFbPixelFormatType NativeGetServerPointerFbPixelFormat;
	private static NativeGetServerPointerFbDataType NativeGetServerPointerFbData;
	private static NativeSendPointerEventType NativeSendPointerEvent;
	private static NativeSendScrollEventType NativeSendScrollEvent;
	private static NativeSendKeyDownType NativeSendKeyDown;
	private static NativeSendKeyUpType NativeSendKeyUp;
	private static NativeReleaseAllKeysType NativeReleaseAllKeys;
	private static NativeSetAuthenticationCallbackType NativeSetAuthenticationCallback;
	private static NativeEnableSingleSignOnType NativeEnableSingleSignOn;
	private static NativeSendAuthenticationResponseType NativeSendAuthenticationResponse;
	private static NativeSetPeerVerificationCallbackType NativeSetPeerVerificationCallback;
	private static NativeSendPeerVerificationResponseType NativeSendPeerVerificationResponse;
	private static NativeEnableAudioType NativeEnableAudio;
	private static NativeGetAnnotationManagerType NativeGetAnnotationManager;
	private static NativeGetPictureQualityType NativeGetPictureQuality;
	private static NativeSetPictureQualityType NativeSetPictureQuality;
	private static NativeGetMessagingManagerType NativeGetMessagingManager;
	private static NativeSetEncryptionLevelType NativeSetEncryptionLevel;
	private static NativeGetEncryptionLevelType NativeGetEncryptionLevel;
	private static NativeGetDisplayManagerType NativeGetDisplayManager;
	/// <summary>
	/// Loads the destroy function before the disposed check, then returns early if already
	/// disposed, so a repeated call does nothing further. The native object is destroyed before
	/// callbacks are released and the helper wrappers disposed.
	/// </summary>
	public void Dispose()
	{
		if (NativeDestroy == null) NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Viewer_destroy"), typeof(NativeDestroyType));
		if (NativePtr == IntPtr.Zero) return;

		// The mapping is removed and NativePtr zeroed before the destroy call, so GetNativePtr
		// throws from this point on. selfPtr keeps the handle for the destroy call itself.
		Library.RemoveNativePtrMapping(this, NativePtr);
		IntPtr selfPtr = NativePtr;
		NativePtr = IntPtr.Zero;
		NativeDestroy(selfPtr);
		// Clearing these drops the viewer's references to the registered callback objects.
		SetConnectionCallback_callback = null;
		SetFramebufferCallback_callback = null;
		SetServerEventCallback_callback = null;
		SetServerPointerCallback_callback = null;
		SetAuthenticationCallback_callback = null;
		SetPeerVerificationCallback_callback = null;
		AnnotationManager.Dispose();
		ConnectionHandler.Dispose();
		DisplayManager.Dispose();
		MessagingManager.Dispose();
	}
	/// <summary>
	/// Runs Library.Load before any instance is created or any static member of Viewer is used.
	/// </summary>
	static Viewer()
	{
		Library.Load();
	}
}
}
