/*
 * Wraps one native server object behind a managed class: each native entry point is looked up by
 * name on its first use and cached in a static delegate field shared by all instances. Every
 * public instance method except Dispose first fetches the native pointer through GetNativePtr,
 * which throws once Dispose has zeroed it. Library keeps a mapping between native pointers and
 * wrappers, so BindNativePtr hands native callbacks the same Server object that created the native
 * one. Four nested callback classes each publish a pinned table of static function pointers; a
 * setter passes that table plus a userData value for the caller's object, and the wrappers turn
 * that value back into the object. Four sub-object wrappers are built unbound, bound to a native
 * pointer by the first matching Get call, and disposed after the native server is destroyed.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace EldaLio.VncSdk {

    /// <summary>
    /// Hosts a VNC service on the local machine.
    /// </summary>
    [CLSCompliant(true)]
    public sealed class Server: IDisposable {

        // Native instance pointer
        private IntPtr NativePtr;

        // Callback reference fields.
        private ConnectionCallback SetConnectionCallback_callback;
        /// <summary>
        /// Each of these callback fields holds the object last registered by its setter; it is
        /// stored only after the native call reports success and is set to null in Dispose, so the
        /// Server keeps the object reachable for as long as the native side was handed a userData
        /// value made from it.
        /// </summary>
        private SecurityCallback SetSecurityCallback_callback;
        private AgentCallback SetAgentCallback_callback;
        private InputEventsCallback SetInputEventsCallback_callback;

        // Sub-object fields
        private readonly AnnotationManagerImpl AnnotationManager;
        /// <summary>
        /// Both constructors create these sub-objects unbound, which is required because they are
        /// readonly; each gets its native pointer only when the matching Get method first runs, and
        /// Dispose releases all four after the native server is gone.
        /// </summary>
        private readonly ConnectionHandlerImpl ConnectionHandler;
        private readonly DisplayManagerImpl DisplayManager;
        private readonly MessagingManagerImpl MessagingManager;

        /// <summary>
        /// A zero pointer means Dispose has run or the public constructor never finished, so
        /// callers get ObjectDisposedException instead of handing zero to native code.
        /// </summary>
        internal IntPtr GetNativePtr() {
            if (NativePtr == IntPtr.Zero) {
                throw new System.ObjectDisposedException(typeof(Server).FullName);
            }
            return NativePtr;
        }

        /// <summary>
        /// Maps a native server pointer to its managed wrapper; native callbacks and CreateService
        /// come through here, and a zero pointer is rejected before any lookup.
        /// </summary>
        internal static Server BindNativePtr(IntPtr ptr) {
            if (ptr == IntPtr.Zero) {
                throw new NullReferenceException("ptr");
            }
            Object objRef;
            // Returning the registered wrapper keeps one managed object per native pointer, so a
            // callback receives the very Server the application holds and sees its callback fields
            // and sub-objects.
            if (Library.TryGetKnownObject(ptr, out objRef)) {
                return (Server)objRef;
            }
            // The private constructor registers the new wrapper, so a second call with the same
            // pointer takes the lookup branch above.
            return new Server(ptr);
        }

        /// <summary>
        /// Adopts a native object that already exists; the mapping is added before the sub-objects
        /// are built, and NativePtr is set first so GetNativePtr works as soon as construction
        /// ends.
        /// </summary>
        private Server(IntPtr nativePtr) {
            NativePtr = nativePtr;
            Library.AddNativePtrMapping(this, NativePtr);
            AnnotationManager = new AnnotationManagerImpl(this);
            ConnectionHandler = new ConnectionHandlerImpl(this);
            DisplayManager = new DisplayManagerImpl(this);
            MessagingManager = new MessagingManagerImpl(this);
        }

        // Native function pointer fields
        private static NativeCreateType NativeCreate;
        /// <summary>
        /// Like NativeCreate above, these static delegates start null; each is resolved by symbol
        /// name in the method that uses it, on that method's first call, and then reused by every
        /// Server instance.
        /// </summary>
        private static NativeCreateServiceType NativeCreateService;
        private static NativeDestroyType NativeDestroy;
        private static NativeSetConnectionCallbackType NativeSetConnectionCallback;
        private static NativeGetConnectionCountType NativeGetConnectionCount;
        private static NativeSetSecurityCallbackType NativeSetSecurityCallback;
        private static NativeSetPermissionsType NativeSetPermissions;
        private static NativeGetPermissionsType NativeGetPermissions;
        private static NativeSetAgentCallbackType NativeSetAgentCallback;
        private static NativeIsAgentReadyType NativeIsAgentReady;
        private static NativeSetFriendlyNameType NativeSetFriendlyName;
        private static NativeGetConnectionHandlerType NativeGetConnectionHandler;
        private static NativeGetPeerAddressType NativeGetPeerAddress;
        private static NativeDisconnectType NativeDisconnect;
        private static NativeDisconnectAllType NativeDisconnectAll;
        private static NativeSetBlacklistType NativeSetBlacklist;
        private static NativeEnableAudioType NativeEnableAudio;
        private static NativeGetAnnotationManagerType NativeGetAnnotationManager;
        private static NativeGetMessagingManagerType NativeGetMessagingManager;
        private static NativeGetDisplayManagerType NativeGetDisplayManager;
        private static NativeSetEncryptionLevelType NativeSetEncryptionLevel;
        private static NativeGetEncryptionLevelType NativeGetEncryptionLevel;
        private static NativeSetVncAuthPasswordType NativeSetVncAuthPassword;
        private static NativeSetIdleTimeoutType NativeSetIdleTimeout;
        private static NativeGetIdleTimeoutType NativeGetIdleTimeout;
        private static NativeSetInputEventsCallbackType NativeSetInputEventsCallback;
        private static NativeSetCaptureMethodType NativeSetCaptureMethod;

        // Static constructor for required marshalling setup.
        static Server() {
            // C# runs this once, before any instance is created or any static member is used, so
            // Library.Load precedes every path into the class, including BindNativePtr reached
            // from a native callback.
            Library.Load();
        }

        /// <summary>
        /// Values used to determine the encryption configuration.
        /// </summary>
        public enum EncryptionLevel {

            /// <summary>
            /// Default encryption level.
            /// </summary>
            Default = 0,

            /// <summary>
            /// Maximum encryption level.
            /// </summary>
            Maximum = 1,

            /// <summary>
            /// Prefer encryption but allow unencrypted connections.
            /// </summary>
            AllowUnencrypted = 2,

        }

        /// <summary>
        /// Values used to set peer disconnect configuration.
        /// </summary>
        [Flags]
        public enum DisconnectFlags {

            /// <summary>
            /// Plain disconnect.
            /// </summary>
            Zero = 0,

            /// <summary>
            /// Alert the remote user with the disconnect message.
            /// </summary>
            Alert = 1,

            /// <summary>
            /// Allow the remote user to reconnect.
            /// </summary>
            Reconnect = 2,

        }

        /// <summary>
        /// Values used to determine the screen capture method.
        /// </summary>
        public enum CaptureMethod {

            /// <summary>
            /// The capture method will be chosen automatically.
            /// </summary>
            Optimal = 0,

            /// <summary>
            /// The capture method is forcibly set to the fallback method.
            /// </summary>
            Fallback = 1,
        }

        /// <summary>
        /// Values used to set client permissions configuration.
        /// </summary>
        [Flags]
        public enum Permissions {

            /// <summary>
            /// All permissions are disabled.
            /// </summary>
            Zero = 0,

            /// <summary>
            /// View access only.
            /// </summary>
            View = 1,

            /// <summary>
            /// Control of the keyboard is allowed.
            /// </summary>
            Keyboard = 2,

            /// <summary>
            /// Control of the pointer is allowed.
            /// </summary>
            Pointer = 4,

            /// <summary>
            /// Use of clipboards is allowed.
            /// </summary>
            Clipboard = 8,

            /// <summary>
            /// Use of annotations is allowed.
            /// </summary>
            Annotation = 16,

            /// <summary>
            /// Display selection.
            /// </summary>
            SelectDisplay = 32,

            /// <summary>
            /// Listen access only.
            /// </summary>
            Listen = 64,

            /// <summary>
            /// All permissions are enabled.
            /// </summary>
            All = 0x7fffffff,
        }

        /// <summary>
        /// Callback methods for lifecycle of client connections.
        ///
        /// These methods are called from internal event threads. Your implementation of these methods must not block
        /// (e.g. by using synchronous VNC SDK calls) as that would lead to deadlocks.
        /// </summary>
        [CLSCompliant(true)]
        public class ConnectionCallback {

            /// <summary>
            /// Create a callback object with default method implementations.
            ///
            /// Callbacks interface implementations may derive from this class and optionally provide overridden
            /// methods for events. Alternatively, callback interface implementation may assign method delegates
            /// directly.
            /// </summary>
            public ConnectionCallback(ConnectionStartedType connectionStarted = null, ConnectionEndedType connectionEnded = null) {
                // Either delegate may be left null; the matching On method then returns at once,
                // so a callback object may handle just one of the two events.
                this.ConnectionStarted = connectionStarted;
                this.ConnectionEnded = connectionEnded;
            }

            /// <summary>
            /// No member is required here, so this returns the object unchanged; the setter still
            /// calls it before the native registration, in the same place as for SecurityCallback.
            /// </summary>
            internal ConnectionCallback Validate() {
                return this;
            }

            public delegate void ConnectionStartedType(Server server, Connection connection);

            /// <summary>
            /// Called when a client connection has started.
            /// </summary>
            public ConnectionStartedType ConnectionStarted;

            public delegate void ConnectionEndedType(Server server, Connection connection);

            /// <summary>
            /// Called when a client connection has ended.
            /// </summary>
            public ConnectionEndedType ConnectionEnded;

            /// <summary>
            /// Virtual so a subclass can handle the event without assigning the delegate; the base
            /// version returns when no delegate is assigned, before any argument check, and
            /// otherwise checks both arguments and forwards them.
            /// </summary>
            protected virtual void OnConnectionStarted(Server server, Connection connection) {
                if (this.ConnectionStarted == null) {
                    return;
                }
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                ConnectionStarted(server, connection);
            }

            /// <summary>
            /// Same pattern as OnConnectionStarted: an unassigned delegate makes this a no-op,
            /// otherwise both arguments are checked and passed on.
            /// </summary>
            protected virtual void OnConnectionEnded(Server server, Connection connection) {
                if (this.ConnectionEnded == null) {
                    return;
                }
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                ConnectionEnded(server, connection);
            }

            /// <summary>
            /// Static entry point that native code calls through the vtable; userData is turned
            /// back into the registered callback object, both native pointers are bound to managed
            /// wrappers, and the call goes through the virtual On method so overrides take effect.
            /// </summary>
            private static void ConnectionStartedWrapper(IntPtr userData, IntPtr server, IntPtr connection) {
                ((ConnectionCallback)Library.CallbackFromNativePtr(userData, typeof(ConnectionCallback).FullName)).OnConnectionStarted(Server.BindNativePtr(server), Connection.BindNativePtr(connection));
            }

            private static void ConnectionEndedWrapper(IntPtr userData, IntPtr server, IntPtr connection) {
                ((ConnectionCallback)Library.CallbackFromNativePtr(userData, typeof(ConnectionCallback).FullName)).OnConnectionEnded(Server.BindNativePtr(server), Connection.BindNativePtr(connection));
            }
            /// <summary>
            /// Cdecl signatures for the two entries; they must match the parameters the native side
            /// passes, userData first, then the server and connection pointers.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeConnectionStarted(IntPtr userData, IntPtr server, IntPtr connection);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeConnectionEnded(IntPtr userData, IntPtr server, IntPtr connection);

            /// <summary>
            /// C# lays struct fields out sequentially by default, so this field order is the order
            /// in which the native side reads the entries; swapping the two fields would swap which
            /// wrapper runs for which event.
            /// </summary>
            internal struct NativeVtable {
                internal IntPtr ConnectionStarted;
                internal IntPtr ConnectionEnded;
            }

            /// <summary>
            /// Marshal.GetFunctionPointerForDelegate does not keep the delegate alive, so these
            /// instances live in static fields to stay reachable for as long as native code may
            /// call the pointers made from them.
            /// </summary>
            private static NativeConnectionStarted NativeConnectionStartedInstance = new NativeConnectionStarted(ConnectionStartedWrapper);
            private static NativeConnectionEnded NativeConnectionEndedInstance = new NativeConnectionEnded(ConnectionEndedWrapper);
            /// <summary>
            /// Static field initializers run in textual order, so the delegate instances above
            /// already exist when their function pointers are taken here; moving this before them
            /// would pass null.
            /// </summary>
            internal static readonly NativeVtable NativeVtableData = new NativeVtable {
                ConnectionStarted = Marshal.GetFunctionPointerForDelegate<NativeConnectionStarted>(NativeConnectionStartedInstance),
                ConnectionEnded = Marshal.GetFunctionPointerForDelegate<NativeConnectionEnded>(NativeConnectionEndedInstance),
            };
            /// <summary>
            /// GCHandle.Alloc boxes a copy of the struct and pins it, giving it an address the
            /// garbage collector will not move; the handle sits in a static readonly field, so the
            /// pinned copy stays for the life of the type.
            /// </summary>
            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
            /// <summary>
            /// This address is what SetConnectionCallback passes as the table argument; it is the
            /// same for every callback object, which is told apart only by its userData.
            /// </summary>
            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Callbacks to verify and authenticate client connections as they come in.
        ///
        /// AuthenticateUser must be provided by callback interface implementations, either by overriding
        /// OnAuthenticateUser or by assigning the AuthenticateUser delegate.
        ///
        /// These methods are called from internal event threads. Your implementation of these methods must not block
        /// (e.g. by using synchronous VNC SDK calls) as that would lead to deadlocks.
        /// </summary>
        [CLSCompliant(true)]
        public class SecurityCallback {

            /// <summary>
            /// Create a callback object with default method implementations.
            ///
            /// Callbacks interface implementations may derive from this class and optionally provide overridden
            /// methods for events. Alternatively, callback interface implementation may assign method delegates
            /// directly.
            /// </summary>
            public SecurityCallback(VerifyPeerType verifyPeer = null, IsUserNameRequiredType isUserNameRequired = null, IsPasswordRequiredType isPasswordRequired = null, AuthenticateUserType authenticateUser = null) {
                // All four delegates are optional in the constructor, but Validate rejects an
                // object that has neither an AuthenticateUser delegate nor an override of
                // OnAuthenticateUser.
                this.VerifyPeer = verifyPeer;
                this.IsUserNameRequired = isUserNameRequired;
                this.IsPasswordRequired = isPasswordRequired;
                this.AuthenticateUser = authenticateUser;
            }

            /// <summary>
            /// A plain SecurityCallback can only authenticate through its delegate, so that
            /// delegate is checked directly; a subclass may supply an override instead, which needs
            /// the reflection test below.
            /// </summary>
            internal SecurityCallback Validate() {
                if (this.GetType() != typeof(SecurityCallback)) {
                    return ValidateSubclass();
                }
                Library.CheckObjNotNull(this.AuthenticateUser, "AuthenticateUser");
                return this;
            }

            /// <summary>
            /// GetMethod with NonPublic and Instance finds the protected OnAuthenticateUser as seen
            /// from the runtime type; its DeclaringType is SecurityCallback only when no subclass
            /// along the chain overrides it.
            /// </summary>
            private SecurityCallback ValidateSubclass() {
                var bindingFlags = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;
                // For example, a subclass that overrides OnAuthenticateUser and leaves the
                // delegate null passes; one that overrides only OnVerifyPeer and leaves the
                // delegate null throws ArgumentException here.
                if (this.GetType().GetMethod("OnAuthenticateUser", bindingFlags).DeclaringType == typeof(SecurityCallback) &&
                    this.AuthenticateUser == null) {
                    throw new ArgumentException("Required method not overridden", "OnAuthenticateUser");
                }
                return this;
            }

            public delegate bool VerifyPeerType(Server server, Connection connection, String viewerHexFingerprint, ImmutableDataBuffer viewerRsaPublic);

            /// <summary>
            /// Decides whether to accept or reject a client connection based on the fingerprint or the public key
            /// of the viewer. Returns 'true' if the connection can proceed. If not assigned, connections are accepted.
            /// </summary>
            public VerifyPeerType VerifyPeer;

            public delegate bool IsUserNameRequiredType(Server server, Connection connection);

            /// <summary>
            /// Decides whether a user name is required from the client. If not assigned, a user name is required.
            /// </summary>
            public IsUserNameRequiredType IsUserNameRequired;

            public delegate bool IsPasswordRequiredType(Server server, Connection connection);

            /// <summary>
            /// Decides whether a password is required from the client. If not assigned, a password is required.
            /// </summary>
            public IsPasswordRequiredType IsPasswordRequired;

            public delegate Permissions AuthenticateUserType(Server server, Connection connection, String username, String password);

            /// <summary>
            /// Authenticates the client with the given credentials and returns the permissions granted to the connection.
            /// </summary>
            public AuthenticateUserType AuthenticateUser;

            /// <summary>
            /// With no delegate the result is returned before any argument check, so a null
            /// fingerprint or key is not examined in that case; when a delegate exists, all four
            /// arguments are checked before it runs.
            /// </summary>
            protected virtual bool OnVerifyPeer(Server server, Connection connection, String viewerHexFingerprint, ImmutableDataBuffer viewerRsaPublic) {
                if (this.VerifyPeer == null) {
                    return true;
                }
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                Library.CheckStrNotNull(viewerHexFingerprint, "viewerHexFingerprint");
                Library.CheckObjNotNull(viewerRsaPublic, "viewerRsaPublic");
                return VerifyPeer(server, connection, viewerHexFingerprint, viewerRsaPublic);
            }

            /// <summary>
            /// As in OnVerifyPeer, the default result is returned before the arguments are checked,
            /// and the arguments are checked only when a delegate will receive them.
            /// </summary>
            protected virtual bool OnIsUserNameRequired(Server server, Connection connection) {
                if (this.IsUserNameRequired == null) {
                    return true;
                }
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                return IsUserNameRequired(server, connection);
            }

            /// <summary>
            /// Same order as OnIsUserNameRequired: default result first, argument checks only when
            /// the delegate is called.
            /// </summary>
            protected virtual bool OnIsPasswordRequired(Server server, Connection connection) {
                if (this.IsPasswordRequired == null) {
                    return true;
                }
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                return IsPasswordRequired(server, connection);
            }

            /// <summary>
            /// There is no unassigned-delegate shortcut here, because Validate has already required
            /// either this delegate or an override of this method; the user name and password are
            /// checked as strings before they are forwarded.
            /// </summary>
            protected virtual Permissions OnAuthenticateUser(Server server, Connection connection, String username, String password) {
                Library.CheckObjNotNull(server, "server");
                Library.CheckObjNotNull(connection, "connection");
                Library.CheckStrNotNull(username, "username");
                Library.CheckStrNotNull(password, "password");
                return AuthenticateUser(server, connection, username, password);
            }

            /// <summary>
            /// The fingerprint arrives as a native UTF-8 string and is converted to a managed
            /// string, and the public key pointer is bound to an ImmutableDataBuffer wrapper before
            /// the virtual method runs.
            /// </summary>
            private static bool VerifyPeerWrapper(IntPtr userData, IntPtr server, IntPtr connection, IntPtr viewerHexFingerprint, IntPtr viewerRsaPublic) {
                return ((SecurityCallback)Library.CallbackFromNativePtr(userData, typeof(SecurityCallback).FullName)).OnVerifyPeer(Server.BindNativePtr(server), Connection.BindNativePtr(connection), Library.FromNativeUtf8(viewerHexFingerprint), ImmutableDataBuffer.BindNativePtr(viewerRsaPublic));
            }

            private static bool IsUserNameRequiredWrapper(IntPtr userData, IntPtr server, IntPtr connection) {
                return ((SecurityCallback)Library.CallbackFromNativePtr(userData, typeof(SecurityCallback).FullName)).OnIsUserNameRequired(Server.BindNativePtr(server), Connection.BindNativePtr(connection));
            }

            private static bool IsPasswordRequiredWrapper(IntPtr userData, IntPtr server, IntPtr connection) {
                return ((SecurityCallback)Library.CallbackFromNativePtr(userData, typeof(SecurityCallback).FullName)).OnIsPasswordRequired(Server.BindNativePtr(server), Connection.BindNativePtr(connection));
            }

            /// <summary>
            /// The managed Permissions result is cast to its underlying int, matching
            /// NativeAuthenticateUser's int return; for example View plus Pointer goes back to
            /// native code as 5.
            /// </summary>
            private static int AuthenticateUserWrapper(IntPtr userData, IntPtr server, IntPtr connection, IntPtr username, IntPtr password) {
                return (int)((SecurityCallback)Library.CallbackFromNativePtr(userData, typeof(SecurityCallback).FullName)).OnAuthenticateUser(Server.BindNativePtr(server), Connection.BindNativePtr(connection), Library.FromNativeUtf8(username), Library.FromNativeUtf8(password));
            }
            /// <summary>
            /// A bool in these signatures marshals by default as a 4-byte Win32 BOOL, so the native
            /// side must use a 32-bit boolean for these results.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate bool NativeVerifyPeer(IntPtr userData, IntPtr server, IntPtr connection, IntPtr viewerHexFingerprint, IntPtr viewerRsaPublic);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate bool NativeIsUserNameRequired(IntPtr userData, IntPtr server, IntPtr connection);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate bool NativeIsPasswordRequired(IntPtr userData, IntPtr server, IntPtr connection);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate int NativeAuthenticateUser(IntPtr userData, IntPtr server, IntPtr connection, IntPtr username, IntPtr password);

            /// <summary>
            /// Four entries in this order; as with ConnectionCallback, the sequential layout is
            /// what the native side reads, so the order must not change.
            /// </summary>
            internal struct NativeVtable {
                internal IntPtr VerifyPeer;
                internal IntPtr IsUserNameRequired;
                internal IntPtr IsPasswordRequired;
                internal IntPtr AuthenticateUser;
            }

            /// <summary>
            /// Held in static fields so the delegates behind the function pointers stay reachable
            /// while native code can call them.
            /// </summary>
            private static NativeVerifyPeer NativeVerifyPeerInstance = new NativeVerifyPeer(VerifyPeerWrapper);
            private static NativeIsUserNameRequired NativeIsUserNameRequiredInstance = new NativeIsUserNameRequired(IsUserNameRequiredWrapper);
            private static NativeIsPasswordRequired NativeIsPasswordRequiredInstance = new NativeIsPasswordRequired(IsPasswordRequiredWrapper);
            private static NativeAuthenticateUser NativeAuthenticateUserInstance = new NativeAuthenticateUser(AuthenticateUserWrapper);
            /// <summary>
            /// Relies on the static delegate instances above being initialized first, which textual
            /// order guarantees.
            /// </summary>
            internal static readonly NativeVtable NativeVtableData = new NativeVtable {
                VerifyPeer = Marshal.GetFunctionPointerForDelegate<NativeVerifyPeer>(NativeVerifyPeerInstance),
                IsUserNameRequired = Marshal.GetFunctionPointerForDelegate<NativeIsUserNameRequired>(NativeIsUserNameRequiredInstance),
                IsPasswordRequired = Marshal.GetFunctionPointerForDelegate<NativeIsPasswordRequired>(NativeIsPasswordRequiredInstance),
                AuthenticateUser = Marshal.GetFunctionPointerForDelegate<NativeAuthenticateUser>(NativeAuthenticateUserInstance),
            };
            /// <summary>
            /// The pinned boxed copy gives SetSecurityCallback a fixed table address, shared by
            /// every SecurityCallback object.
            /// </summary>
            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Callback functions for input events from the remote user.
        ///
        /// These methods are called from internal event threads. Your implementation of these methods must not block
        /// (e.g. by using synchronous VNC SDK calls) as that would lead to deadlocks.
        /// </summary>
        [CLSCompliant(true)]
        public class InputEventsCallback {

            /// <summary>
            /// Create a callback object with default method implementations.
            ///
            /// Callbacks interface implementations may derive from this class and optionally provide overridden
            /// methods for events. Alternatively, callback interface implementation may assign method delegates
            /// directly.
            /// </summary>
            public InputEventsCallback(PointerEventCallbackType pointerEventCallback = null, KeyEventCallbackType keyEventCallback = null) {
                // Either delegate may be null; an input event with no matching delegate yields
                // false from the On method.
                this.PointerEventCallback = pointerEventCallback;
                this.KeyEventCallback = keyEventCallback;
            }

            /// <summary>
            /// Nothing here is required, so the object is returned unchanged before
            /// SetInputEventsCallback registers it.
            /// </summary>
            internal InputEventsCallback Validate() {
                return this;
            }

            /// <summary>
            /// Coordinates, button mask and key value are passed through unchanged from native
            /// code; the wrapper applies no scaling or mapping.
            /// </summary>
            public delegate bool PointerEventCallbackType(Server server, int x, int y, int buttonMask, bool isRelative);

            /// <summary>
            /// Callback for pointer events. If not assigned, the result is 'false'.
            /// </summary>
            public PointerEventCallbackType PointerEventCallback;

            public delegate bool KeyEventCallbackType(Server server, int key, bool down);

            /// <summary>
            /// Callback for key events. If not assigned, the result is 'false'.
            /// </summary>
            public KeyEventCallbackType KeyEventCallback;

            /// <summary>
            /// Returns false when nothing is assigned, before the server argument is checked;
            /// otherwise the server is checked and the delegate's result is returned as given.
            /// </summary>
            protected virtual bool OnPointerEventCallback(Server server, int x, int y, int buttonMask, bool isRelative) {
                if (this.PointerEventCallback == null) {
                    return false;
                }
                Library.CheckObjNotNull(server, "server");
                return PointerEventCallback(server, x, y, buttonMask, isRelative);
            }

            /// <summary>
            /// Same shape as OnPointerEventCallback: false with no delegate, otherwise the delegate
            /// decides.
            /// </summary>
            protected virtual bool OnKeyEventCallback(Server server, int key, bool down) {
                if (this.KeyEventCallback == null) {
                    return false;
                }
                Library.CheckObjNotNull(server, "server");
                return KeyEventCallback(server, key, down);
            }

            /// <summary>
            /// Only the server pointer needs binding; x, y, buttonMask and isRelative are plain
            /// values the marshaller copies straight into the managed call.
            /// </summary>
            private static bool PointerEventCallbackWrapper(IntPtr userData, IntPtr server, int x, int y, int buttonMask, bool isRelative) {
                return ((InputEventsCallback)Library.CallbackFromNativePtr(userData, typeof(InputEventsCallback).FullName)).OnPointerEventCallback(Server.BindNativePtr(server), x, y, buttonMask, isRelative);
            }

            private static bool KeyEventCallbackWrapper(IntPtr userData, IntPtr server, int key, bool down) {
                return ((InputEventsCallback)Library.CallbackFromNativePtr(userData, typeof(InputEventsCallback).FullName)).OnKeyEventCallback(Server.BindNativePtr(server), key, down);
            }
            /// <summary>
            /// The bool return and the bool parameters use the default 4-byte BOOL marshalling.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate bool NativePointerEventCallback(IntPtr userData, IntPtr server, int x, int y, int buttonMask, bool isRelative);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate bool NativeKeyEventCallback(IntPtr userData, IntPtr server, int key, bool down);

            /// <summary>
            /// Pointer entry first, key entry second; the sequential layout fixes this order for
            /// the native reader.
            /// </summary>
            internal struct NativeVtable {
                internal IntPtr PointerEventCallback;
                internal IntPtr KeyEventCallback;
            }

            /// <summary>
            /// Kept in static fields so the function pointers taken from them remain valid.
            /// </summary>
            private static NativePointerEventCallback NativePointerEventCallbackInstance = new NativePointerEventCallback(PointerEventCallbackWrapper);
            private static NativeKeyEventCallback NativeKeyEventCallbackInstance = new NativeKeyEventCallback(KeyEventCallbackWrapper);
            /// <summary>
            /// Built after the delegate instances above, as textual initializer order requires.
            /// </summary>
            internal static readonly NativeVtable NativeVtableData = new NativeVtable {
                PointerEventCallback = Marshal.GetFunctionPointerForDelegate<NativePointerEventCallback>(NativePointerEventCallbackInstance),
                KeyEventCallback = Marshal.GetFunctionPointerForDelegate<NativeKeyEventCallback>(NativeKeyEventCallbackInstance),
            };
            /// <summary>
            /// The pinned copy's address is shared by every InputEventsCallback registration.
            /// </summary>
            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Callback functions to be notified of agent lifecycle events.
        /// </summary>
        [CLSCompliant(true)]
        public class AgentCallback {

            /// <summary>
            /// Create a callback object with default method implementations.
            ///
            /// Callbacks interface implementations may derive from this class and optionally provide overridden
            /// methods for events. Alternatively, callback interface implementation may assign method delegates
            /// directly.
            /// </summary>
            public AgentCallback(AgentStartedType agentStarted = null, AgentStoppedType agentStopped = null) {
                // Either delegate may be null; the matching agent event is then ignored by the On
                // method.
                this.AgentStarted = agentStarted;
                this.AgentStopped = agentStopped;
            }

            /// <summary>
            /// No member is required, so this returns the object unchanged.
            /// </summary>
            internal AgentCallback Validate() {
                return this;
            }

            public delegate void AgentStartedType(Server server);

            /// <summary>
            /// Called after the agent starts.
            /// </summary>
            public AgentStartedType AgentStarted;

            public delegate void AgentStoppedType(Server server);

            /// <summary>
            /// Called after the agent stops.
            /// </summary>
            public AgentStoppedType AgentStopped;

            /// <summary>
            /// Returns at once without a delegate; otherwise the bound server is checked and passed
            /// to the delegate.
            /// </summary>
            protected virtual void OnAgentStarted(Server server) {
                if (this.AgentStarted == null) {
                    return;
                }
                Library.CheckObjNotNull(server, "server");
                AgentStarted(server);
            }

            /// <summary>
            /// Mirrors OnAgentStarted for the stop event.
            /// </summary>
            protected virtual void OnAgentStopped(Server server) {
                if (this.AgentStopped == null) {
                    return;
                }
                Library.CheckObjNotNull(server, "server");
                AgentStopped(server);
            }

            /// <summary>
            /// Native code supplies only userData and the server pointer; the pointer is bound to
            /// its registered wrapper, so the delegate receives the application's own Server.
            /// </summary>
            private static void AgentStartedWrapper(IntPtr userData, IntPtr server) {
                ((AgentCallback)Library.CallbackFromNativePtr(userData, typeof(AgentCallback).FullName)).OnAgentStarted(Server.BindNativePtr(server));
            }

            private static void AgentStoppedWrapper(IntPtr userData, IntPtr server) {
                ((AgentCallback)Library.CallbackFromNativePtr(userData, typeof(AgentCallback).FullName)).OnAgentStopped(Server.BindNativePtr(server));
            }
            /// <summary>
            /// Both agent entries take just userData and the server pointer and return nothing.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeAgentStarted(IntPtr userData, IntPtr server);
            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeAgentStopped(IntPtr userData, IntPtr server);

            /// <summary>
            /// Started entry first, stopped entry second, read in this order by the native side.
            /// </summary>
            internal struct NativeVtable {
                internal IntPtr AgentStarted;
                internal IntPtr AgentStopped;
            }

            /// <summary>
            /// Static fields keep these delegate instances alive for as long as their function
            /// pointers may be called.
            /// </summary>
            private static NativeAgentStarted NativeAgentStartedInstance = new NativeAgentStarted(AgentStartedWrapper);
            private static NativeAgentStopped NativeAgentStoppedInstance = new NativeAgentStopped(AgentStoppedWrapper);
            /// <summary>
            /// Initialized after the instances above, as textual order guarantees.
            /// </summary>
            internal static readonly NativeVtable NativeVtableData = new NativeVtable {
                AgentStarted = Marshal.GetFunctionPointerForDelegate<NativeAgentStarted>(NativeAgentStartedInstance),
                AgentStopped = Marshal.GetFunctionPointerForDelegate<NativeAgentStopped>(NativeAgentStoppedInstance),
            };
            /// <summary>
            /// Pinned so SetAgentCallback can pass a fixed address for the table.
            /// </summary>
            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);
            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        /// <summary>
        /// Managed view of the server's annotation manager; it starts with a zero pointer, is bound
        /// by GetAnnotationManager, and is unbound again when the Server is disposed.
        /// </summary>
        private sealed class AnnotationManagerImpl: AnnotationManager, IDisposable {
            private readonly Server Server;
            internal IntPtr NativePtr;
            internal AnnotationManagerImpl(Server server) {
                this.Server = server;
            }
            /// <summary>
            /// The first call records the pointer and registers this object in the mapping; later
            /// calls with the same pointer return the same object, so the application always gets
            /// one wrapper per Server.
            /// </summary>
            internal AnnotationManager Use(IntPtr nativePtr) {
                if (this.NativePtr == IntPtr.Zero) {
                    this.NativePtr = nativePtr;
                    Library.AddNativePtrMapping(this, this.NativePtr);
                } else if (nativePtr != this.NativePtr) {
                    // A different non-zero pointer after binding means the native side returned
                    // another manager, which this object cannot represent, so the call fails
                    // instead of silently rebinding.
                    throw new ArgumentException("Pointer changed");
                }
                return this;
            }
            /// <summary>
            /// Removes the mapping only if the object was ever bound, so disposing a manager that
            /// was never fetched is harmless; a second call finds the pointer already zero.
            /// </summary>
            public void Dispose() {
                if (NativePtr != IntPtr.Zero) {
                    Library.RemoveNativePtrMapping(this, NativePtr);
                    NativePtr = IntPtr.Zero;
                }
                DisposeCallbackRefs();
            }
            /// <summary>
            /// The stored pointer serves only as a bound and not disposed check; the pointer
            /// actually returned is fetched again from the native server each time, reading the
            /// Server's field directly rather than through Server.GetNativePtr.
            /// </summary>
            internal override IntPtr GetNativePtr() {
                if (NativePtr == IntPtr.Zero) {
                    throw new System.ObjectDisposedException(typeof(AnnotationManager).FullName);
                }
                IntPtr result = NativeGetAnnotationManager(Server.NativePtr);
                Library.CheckRvNotNull(result, "Server.GetAnnotationManager()");
                return result;
            }
        }

        /// <summary>
        /// Same binding and disposal pattern as AnnotationManagerImpl, applied to the connection
        /// handler.
        /// </summary>
        private sealed class ConnectionHandlerImpl: ConnectionHandler, IDisposable {
            private readonly Server Server;
            internal IntPtr NativePtr;
            internal ConnectionHandlerImpl(Server server) {
                this.Server = server;
            }
            /// <summary>
            /// Binds on first use and returns this object on repeats; another pointer raises
            /// "Pointer changed".
            /// </summary>
            internal ConnectionHandler Use(IntPtr nativePtr) {
                if (this.NativePtr == IntPtr.Zero) {
                    this.NativePtr = nativePtr;
                    Library.AddNativePtrMapping(this, this.NativePtr);
                } else if (nativePtr != this.NativePtr) {
                    throw new ArgumentException("Pointer changed");
                }
                return this;
            }
            /// <summary>
            /// Unregisters only when bound, then runs the inherited DisposeCallbackRefs in either
            /// case.
            /// </summary>
            public void Dispose() {
                if (NativePtr != IntPtr.Zero) {
                    Library.RemoveNativePtrMapping(this, NativePtr);
                    NativePtr = IntPtr.Zero;
                }
                DisposeCallbackRefs();
            }
            /// <summary>
            /// Throws once unbound, otherwise asks the native server for the handler again and
            /// rejects a zero result.
            /// </summary>
            internal override IntPtr GetNativePtr() {
                if (NativePtr == IntPtr.Zero) {
                    throw new System.ObjectDisposedException(typeof(ConnectionHandler).FullName);
                }
                IntPtr result = NativeGetConnectionHandler(Server.NativePtr);
                Library.CheckRvNotNull(result, "Server.GetConnectionHandler()");
                return result;
            }
        }

        /// <summary>
        /// Same pattern as the other sub-object wrappers, for the display manager.
        /// </summary>
        private sealed class DisplayManagerImpl: DisplayManager, IDisposable {
            private readonly Server Server;
            internal IntPtr NativePtr;
            internal DisplayManagerImpl(Server server) {
                this.Server = server;
            }
            /// <summary>
            /// First call binds and registers; a later different pointer is refused.
            /// </summary>
            internal DisplayManager Use(IntPtr nativePtr) {
                if (this.NativePtr == IntPtr.Zero) {
                    this.NativePtr = nativePtr;
                    Library.AddNativePtrMapping(this, this.NativePtr);
                } else if (nativePtr != this.NativePtr) {
                    throw new ArgumentException("Pointer changed");
                }
                return this;
            }
            /// <summary>
            /// Safe to call when never bound, because the mapping removal is skipped for a zero
            /// pointer.
            /// </summary>
            public void Dispose() {
                if (NativePtr != IntPtr.Zero) {
                    Library.RemoveNativePtrMapping(this, NativePtr);
                    NativePtr = IntPtr.Zero;
                }
                DisposeCallbackRefs();
            }
            /// <summary>
            /// Re-fetches the display manager from the native server on each call after checking
            /// this object is still bound.
            /// </summary>
            internal override IntPtr GetNativePtr() {
                if (NativePtr == IntPtr.Zero) {
                    throw new System.ObjectDisposedException(typeof(DisplayManager).FullName);
                }
                IntPtr result = NativeGetDisplayManager(Server.NativePtr);
                Library.CheckRvNotNull(result, "Server.GetDisplayManager()");
                return result;
            }
        }

        /// <summary>
        /// Same pattern again, for the messaging manager.
        /// </summary>
        private sealed class MessagingManagerImpl: MessagingManager, IDisposable {
            private readonly Server Server;
            internal IntPtr NativePtr;
            internal MessagingManagerImpl(Server server) {
                this.Server = server;
            }
            /// <summary>
            /// Binding happens once; matching pointers return this object, a different one throws.
            /// </summary>
            internal MessagingManager Use(IntPtr nativePtr) {
                if (this.NativePtr == IntPtr.Zero) {
                    this.NativePtr = nativePtr;
                    Library.AddNativePtrMapping(this, this.NativePtr);
                } else if (nativePtr != this.NativePtr) {
                    throw new ArgumentException("Pointer changed");
                }
                return this;
            }
            /// <summary>
            /// Unregisters when bound, then releases inherited callback references.
            /// </summary>
            public void Dispose() {
                if (NativePtr != IntPtr.Zero) {
                    Library.RemoveNativePtrMapping(this, NativePtr);
                    NativePtr = IntPtr.Zero;
                }
                DisposeCallbackRefs();
            }
            /// <summary>
            /// Checks binding, then fetches the current native messaging manager and rejects zero.
            /// </summary>
            internal override IntPtr GetNativePtr() {
                if (NativePtr == IntPtr.Zero) {
                    throw new System.ObjectDisposedException(typeof(MessagingManager).FullName);
                }
                IntPtr result = NativeGetMessagingManager(Server.NativePtr);
                Library.CheckRvNotNull(result, "Server.GetMessagingManager()");
                return result;
            }
        }

        /// <summary>
        /// Creates a Server using the given agent path.
        /// </summary>
        /// <param name="agentPath">
        ///     Path of the agent to use.
        /// </param>
        public Server(String agentPath) {
            // Resolved here instead of in the static constructor, so the symbol is looked up only
            // when a Server is first built this way.
            if (NativeCreate == null) {
                NativeCreate = (NativeCreateType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_create"), typeof(NativeCreateType));
            }
            try {
                // A null agentPath is passed as a zero pointer; otherwise the string is copied to
                // a native UTF-8 buffer that lives until FreeNativeCopyBuffers runs.
                IntPtr result = NativeCreate(agentPath == null ? IntPtr.Zero : Library.ToNativeUtf8(agentPath));
                Library.CheckRvNotNull(result, "Server.Server()");
                // The wrapper is registered before the sub-objects are created, so callbacks
                // arriving during construction can already find it through BindNativePtr.
                Library.AddNativePtrMapping(this, result);
                AnnotationManager = new AnnotationManagerImpl(this);
                ConnectionHandler = new ConnectionHandlerImpl(this);
                DisplayManager = new DisplayManagerImpl(this);
                MessagingManager = new MessagingManagerImpl(this);
                // NativePtr is set only after everything above has succeeded, so if the native
                // create returns zero and CheckRvNotNull throws, the object stays with a zero
                // pointer and later calls get ObjectDisposedException.
                NativePtr = result;
            }
            finally {
                // In a finally so the native copy of agentPath is released whether creation
                // succeeded or threw.
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Creates a Server that runs as a service, using the given agent path.
        /// </summary>
        /// <param name="agentPath">
        ///     Path of the agent to use.
        /// </param>
        static public Server CreateService(String agentPath) {
            // Resolved on first use like the other entry points; the rest follows the public
            // constructor's path but returns a wrapper instead of initializing this.
            if (NativeCreateService == null) {
                NativeCreateService = (NativeCreateServiceType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_createService"), typeof(NativeCreateServiceType));
            }
            try {
                // A null agentPath becomes a zero pointer, otherwise a temporary UTF-8 copy.
                IntPtr result = NativeCreateService(agentPath == null ? IntPtr.Zero : Library.ToNativeUtf8(agentPath));
                Library.CheckRvNotNull(result, "Server.CreateService()");
                // BindNativePtr reuses a registered wrapper for this pointer or builds one through
                // the private constructor, which registers it and creates its sub-objects.
                return BindNativePtr(result);
            }
            finally {
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Destroys the Server.
        /// </summary>
        public void Dispose() {
            // The destroy entry is resolved before the disposed check, so even a repeated Dispose
            // may trigger the symbol lookup on its first call.
            if (NativeDestroy == null) {
                NativeDestroy = (NativeDestroyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_destroy"), typeof(NativeDestroyType));
            }
            // A zero pointer means the Server is already disposed or was never fully built, so a
            // second Dispose returns without calling native code.
            if (NativePtr == IntPtr.Zero) {
                return;
            }
            // The mapping is removed and the field zeroed before the native destroy, so from this
            // point BindNativePtr no longer finds this wrapper and every public method throws
            // ObjectDisposedException.
            Library.RemoveNativePtrMapping(this, NativePtr);
            IntPtr nativePtr = NativePtr;
            NativePtr = IntPtr.Zero;
            NativeDestroy(nativePtr);
            // The callback references are cleared only after NativeDestroy returns, so the
            // callback objects stay reachable for the whole native teardown.
            SetConnectionCallback_callback = null;
            SetSecurityCallback_callback = null;
            SetAgentCallback_callback = null;
            SetInputEventsCallback_callback = null;
            // The sub-objects are disposed last; each unregisters its own pointer if it was ever
            // bound.
            AnnotationManager.Dispose();
            ConnectionHandler.Dispose();
            DisplayManager.Dispose();
            MessagingManager.Dispose();
        }

        /// <summary>
        /// Sets the callback for connection lifecycle events.
        /// </summary>
        /// <param name="callback">
        ///     The callback methods table, or null to remove it.
        /// </param>
        public void SetConnectionCallback(ConnectionCallback callback) {
            // Resolves the entry on first call, before the disposed check below.
            if (NativeSetConnectionCallback == null) {
                NativeSetConnectionCallback = (NativeSetConnectionCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setConnectionCallback"), typeof(NativeSetConnectionCallbackType));
            }
            // The disposed check comes before validation, so a disposed Server throws
            // ObjectDisposedException even for an invalid callback.
            IntPtr nativePtr = GetNativePtr();
            if (callback != null) {
                // Validation runs before native registration, so an object that fails it is never
                // handed to the native side and the stored callback is left as it was.
                callback.Validate();
            }
            // For null both the table and userData are passed as zero, which is how the native
            // side is asked to drop the callback; a non-null object passes the shared pinned table
            // and its own userData.
            Library.CheckStatus(NativeSetConnectionCallback(nativePtr, callback == null ? IntPtr.Zero : Server.ConnectionCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Server.SetConnectionCallback()");
            // Stored only after CheckStatus accepts the native result, so a failed registration
            // leaves the previous object referenced.
            SetConnectionCallback_callback = callback;
        }

        /// <summary>
        /// Gets the total number of client connections.
        /// </summary>
        public int GetConnectionCount() {
            // A plain count from native code, returned without a status check.
            if (NativeGetConnectionCount == null) {
                NativeGetConnectionCount = (NativeGetConnectionCountType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getConnectionCount"), typeof(NativeGetConnectionCountType));
            }
            IntPtr nativePtr = GetNativePtr();
            int result = NativeGetConnectionCount(nativePtr);
            return result;
        }

        /// <summary>
        /// Sets the callback for verifying and authenticating client connections.
        /// </summary>
        /// <param name="callback">
        ///     The callback methods table, or null to remove it.
        /// </param>
        public void SetSecurityCallback(SecurityCallback callback) {
            // Same registration sequence as SetConnectionCallback: disposed check, validation,
            // native call, then storing the object.
            if (NativeSetSecurityCallback == null) {
                NativeSetSecurityCallback = (NativeSetSecurityCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setSecurityCallback"), typeof(NativeSetSecurityCallbackType));
            }
            IntPtr nativePtr = GetNativePtr();
            if (callback != null) {
                // Here validation can throw, for an object with neither an AuthenticateUser
                // delegate nor an override, before anything reaches native code.
                callback.Validate();
            }
            // The SecurityCallback table is shared; userData is what makes the wrappers reach this
            // particular object.
            Library.CheckStatus(NativeSetSecurityCallback(nativePtr, callback == null ? IntPtr.Zero : Server.SecurityCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Server.SetSecurityCallback()");
            SetSecurityCallback_callback = callback;
        }

        /// <summary>
        /// Sets the permissions of the specified connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection whose permissions should be set. Cannot be null.
        /// </param>
        /// <param name="perms">
        ///     Bitmask of permissions the client is allowed.
        /// </param>
        public void SetPermissions(Connection connection, Permissions perms) {
            // The disposed check runs first, then the connection argument check, then the native
            // call.
            if (NativeSetPermissions == null) {
                NativeSetPermissions = (NativeSetPermissionsType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setPermissions"), typeof(NativeSetPermissionsType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckObjNotNull(connection, "connection");
            // The flags are sent as their int value; for example View, Keyboard and Pointer
            // together are 1 + 2 + 4 = 7, while All is 0x7fffffff, every bit of a non-negative
            // int.
            Library.CheckStatus(NativeSetPermissions(nativePtr, connection.GetNativePtr(), (int)perms), "Server.SetPermissions()");
        }

        /// <summary>
        /// Gets current permissions of the specified connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection whose permissions to retrieve. Cannot be null.
        /// </param>
        public Permissions GetPermissions(Connection connection) {
            if (NativeGetPermissions == null) {
                NativeGetPermissions = (NativeGetPermissionsType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getPermissions"), typeof(NativeGetPermissionsType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckObjNotNull(connection, "connection");
            // The int from native code is cast straight to Permissions; enum casts do not
            // validate, so bits with no named member are kept in the result.
            Permissions result = (Permissions)NativeGetPermissions(nativePtr, connection.GetNativePtr());
            return result;
        }

        /// <summary>
        /// Sets the callback for agent lifecycle events.
        /// </summary>
        /// <param name="callback">
        ///     The callback methods table, or null to remove it.
        /// </param>
        public void SetAgentCallback(AgentCallback callback) {
            // Same registration sequence as the other callback setters.
            if (NativeSetAgentCallback == null) {
                NativeSetAgentCallback = (NativeSetAgentCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setAgentCallback"), typeof(NativeSetAgentCallbackType));
            }
            IntPtr nativePtr = GetNativePtr();
            if (callback != null) {
                callback.Validate();
            }
            // Null clears the agent callback by passing zero for both the table and userData.
            Library.CheckStatus(NativeSetAgentCallback(nativePtr, callback == null ? IntPtr.Zero : Server.AgentCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Server.SetAgentCallback()");
            SetAgentCallback_callback = callback;
        }

        /// <summary>
        /// Indicates whether the agent is ready.
        /// </summary>
        public bool IsAgentReady() {
            // The native bool result uses the default 4-byte BOOL marshalling.
            if (NativeIsAgentReady == null) {
                NativeIsAgentReady = (NativeIsAgentReadyType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_isAgentReady"), typeof(NativeIsAgentReadyType));
            }
            IntPtr nativePtr = GetNativePtr();
            bool result = NativeIsAgentReady(nativePtr);
            return result;
        }

        /// <summary>
        /// Sets the name presented to connecting clients.
        /// </summary>
        /// <param name="name">
        ///     Friendly name presented to clients. Cannot be null.
        /// </param>
        public void SetFriendlyName(String name) {
            // Resolved on first use; the native entry returns nothing, so there is no status to
            // check.
            if (NativeSetFriendlyName == null) {
                NativeSetFriendlyName = (NativeSetFriendlyNameType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setFriendlyName"), typeof(NativeSetFriendlyNameType));
            }
            IntPtr nativePtr = GetNativePtr();
            try {
                // The null check sits inside the try, so the finally still runs if it throws.
                Library.CheckStrNotNull(name, "name");
                NativeSetFriendlyName(nativePtr, Library.ToNativeUtf8(name));
            }
            finally {
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Gets the ConnectionHandler of this Server.
        /// </summary>
        public ConnectionHandler GetConnectionHandler() {
            // The native handler pointer is fetched and checked before being bound to the existing
            // ConnectionHandler wrapper.
            if (NativeGetConnectionHandler == null) {
                NativeGetConnectionHandler = (NativeGetConnectionHandlerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getConnectionHandler"), typeof(NativeGetConnectionHandlerType));
            }
            IntPtr nativePtr = GetNativePtr();
            IntPtr handlerPointer = NativeGetConnectionHandler(nativePtr);
            Library.CheckRvNotNull(handlerPointer, "Server.GetConnectionHandler()");
            // Use binds on the first call and returns the same wrapper afterwards, throwing if the
            // native pointer has changed since.
            return ConnectionHandler.Use(handlerPointer);
        }

        /// <summary>
        /// Gets the network address of the peer of the specified connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection whose peer address to retrieve. Cannot be null.
        /// </param>
        public String GetPeerAddress(Connection connection) {
            // Only native-to-managed string conversion happens here, so there is no native copy
            // buffer to free.
            if (NativeGetPeerAddress == null) {
                NativeGetPeerAddress = (NativeGetPeerAddressType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getPeerAddress"), typeof(NativeGetPeerAddressType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckObjNotNull(connection, "connection");
            IntPtr addressPointer = NativeGetPeerAddress(nativePtr, connection.GetNativePtr());
            Library.CheckRvNotNull(addressPointer, "Server.GetPeerAddress()");
            // The UTF-8 text at the returned pointer is converted to a managed string.
            return Library.FromNativeUtf8(addressPointer);
        }

        /// <summary>
        /// Disconnects the specified connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection to disconnect. Cannot be null.
        /// </param>
        /// <param name="message">
        ///     Message to be sent to the user. Cannot be null.
        /// </param>
        /// <param name="flags">
        ///     Flags controlling further actions.
        /// </param>
        public void Disconnect(Connection connection, String message, DisconnectFlags flags) {
            // The flags combine by bitwise OR; Alert | Reconnect is sent as 3, and Zero as 0 for a
            // plain disconnect.
            if (NativeDisconnect == null) {
                NativeDisconnect = (NativeDisconnectType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_disconnect"), typeof(NativeDisconnectType));
            }
            IntPtr nativePtr = GetNativePtr();
            try {
                Library.CheckObjNotNull(connection, "connection");
                Library.CheckStrNotNull(message, "message");
                // The connection pointer is fetched inside the try, so a failure there still
                // reaches the finally that frees the message copy.
                NativeDisconnect(nativePtr, connection.GetNativePtr(), Library.ToNativeUtf8(message), (int)flags);
            }
            finally {
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Disconnects all client connections.
        /// </summary>
        /// <param name="message">
        ///     Message to be sent to the users. Cannot be null.
        /// </param>
        /// <param name="flags">
        ///     Flags controlling further actions.
        /// </param>
        public void DisconnectAll(String message, DisconnectFlags flags) {
            // Same shape as Disconnect without a connection argument; the message copy is freed in
            // the finally.
            if (NativeDisconnectAll == null) {
                NativeDisconnectAll = (NativeDisconnectAllType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_disconnectAll"), typeof(NativeDisconnectAllType));
            }
            IntPtr nativePtr = GetNativePtr();
            try {
                Library.CheckStrNotNull(message, "message");
                NativeDisconnectAll(nativePtr, Library.ToNativeUtf8(message), (int)flags);
            }
            finally {
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Sets blacklisting parameters.
        /// </summary>
        /// <param name="threshold">
        ///     Number of authentication failures before a host is blacklisted.
        /// </param>
        /// <param name="timeout">
        ///     Blacklist timeout in seconds.
        /// </param>
        public void SetBlacklist(int threshold, int timeout) {
            // Both integers go to native code unchanged; the native status decides whether they
            // are accepted.
            if (NativeSetBlacklist == null) {
                NativeSetBlacklist = (NativeSetBlacklistType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setBlacklist"), typeof(NativeSetBlacklistType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckStatus(NativeSetBlacklist(nativePtr, threshold, timeout), "Server.SetBlacklist()");
        }

        /// <summary>
        /// Enables or disables audio.
        /// </summary>
        /// <param name="enable">
        ///     'true' to enable audio, 'false' to disable it.
        /// </param>
        public void EnableAudio(bool enable) {
            // The bool argument marshals as a 4-byte BOOL by default.
            if (NativeEnableAudio == null) {
                NativeEnableAudio = (NativeEnableAudioType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_enableAudio"), typeof(NativeEnableAudioType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckStatus(NativeEnableAudio(nativePtr, enable), "Server.EnableAudio()");
        }

        /// <summary>
        /// Gets the AnnotationManager of this Server.
        /// </summary>
        public AnnotationManager GetAnnotationManager() {
            // The manager pointer is fetched and checked for zero before binding.
            if (NativeGetAnnotationManager == null) {
                NativeGetAnnotationManager = (NativeGetAnnotationManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getAnnotationManager"), typeof(NativeGetAnnotationManagerType));
            }
            IntPtr nativePtr = GetNativePtr();
            IntPtr managerPointer = NativeGetAnnotationManager(nativePtr);
            Library.CheckRvNotNull(managerPointer, "Server.GetAnnotationManager()");
            // Repeated calls return the same AnnotationManager wrapper as long as the native
            // pointer stays the same.
            return AnnotationManager.Use(managerPointer);
        }

        /// <summary>
        /// Gets the MessagingManager of this Server.
        /// </summary>
        public MessagingManager GetMessagingManager() {
            // Follows the same fetch, check and bind sequence as GetAnnotationManager.
            if (NativeGetMessagingManager == null) {
                NativeGetMessagingManager = (NativeGetMessagingManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getMessagingManager"), typeof(NativeGetMessagingManagerType));
            }
            IntPtr nativePtr = GetNativePtr();
            IntPtr managerPointer = NativeGetMessagingManager(nativePtr);
            Library.CheckRvNotNull(managerPointer, "Server.GetMessagingManager()");
            // Use returns the single MessagingManager wrapper, or throws if the native pointer has
            // changed.
            return MessagingManager.Use(managerPointer);
        }

        /// <summary>
        /// Gets the DisplayManager of this Server.
        /// </summary>
        public DisplayManager GetDisplayManager() {
            // Same fetch, check and bind sequence for the display manager.
            if (NativeGetDisplayManager == null) {
                NativeGetDisplayManager = (NativeGetDisplayManagerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getDisplayManager"), typeof(NativeGetDisplayManagerType));
            }
            IntPtr nativePtr = GetNativePtr();
            IntPtr managerPointer = NativeGetDisplayManager(nativePtr);
            Library.CheckRvNotNull(managerPointer, "Server.GetDisplayManager()");
            // Binds on first call, returns the same wrapper afterwards.
            return DisplayManager.Use(managerPointer);
        }

        /// <summary>
        /// Sets the encryption level.
        /// </summary>
        /// <param name="level">
        ///     The encryption level.
        /// </param>
        public void SetEncryptionLevel(EncryptionLevel level) {
            // The enum is sent as its int value: Default 0, Maximum 1, AllowUnencrypted 2.
            if (NativeSetEncryptionLevel == null) {
                NativeSetEncryptionLevel = (NativeSetEncryptionLevelType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setEncryptionLevel"), typeof(NativeSetEncryptionLevelType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckStatus(NativeSetEncryptionLevel(nativePtr, (int)level), "Server.SetEncryptionLevel()");
        }

        /// <summary>
        /// Gets the encryption level of the specified connection.
        /// </summary>
        /// <param name="connection">
        ///     The connection whose encryption level to retrieve. Cannot be null.
        /// </param>
        public EncryptionLevel GetEncryptionLevel(Connection connection) {
            // Disposed check first, then the connection argument check.
            if (NativeGetEncryptionLevel == null) {
                NativeGetEncryptionLevel = (NativeGetEncryptionLevelType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getEncryptionLevel"), typeof(NativeGetEncryptionLevelType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckObjNotNull(connection, "connection");
            // The native int is cast to EncryptionLevel without validation, so a value outside 0
            // to 2 comes back as an unnamed member.
            EncryptionLevel result = (EncryptionLevel)NativeGetEncryptionLevel(nativePtr, connection.GetNativePtr());
            return result;
        }

        /// <summary>
        /// Sets the password for VNC Authentication.
        /// </summary>
        /// <param name="password">
        ///     The password. Cannot be null.
        /// </param>
        public void SetVncAuthPassword(String password) {
            // Resolved on first use; unlike SetFriendlyName this entry returns a status that is
            // checked.
            if (NativeSetVncAuthPassword == null) {
                NativeSetVncAuthPassword = (NativeSetVncAuthPasswordType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setVncAuthPassword"), typeof(NativeSetVncAuthPasswordType));
            }
            IntPtr nativePtr = GetNativePtr();
            // The password's native UTF-8 copy is freed in the finally whether CheckStatus passes
            // or throws.
            try {
                Library.CheckStrNotNull(password, "password");
                Library.CheckStatus(NativeSetVncAuthPassword(nativePtr, Library.ToNativeUtf8(password)), "Server.SetVncAuthPassword()");
            }
            finally {
                Library.FreeNativeCopyBuffers();
            }
        }

        /// <summary>
        /// Sets the idle timeout value.
        /// </summary>
        /// <param name="idleTimeout">
        ///     Timeout in seconds.
        /// </param>
        public void SetIdleTimeout(int idleTimeout) {
            // The value is passed unchanged; native code decides through the status whether it is
            // accepted.
            if (NativeSetIdleTimeout == null) {
                NativeSetIdleTimeout = (NativeSetIdleTimeoutType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setIdleTimeout"), typeof(NativeSetIdleTimeoutType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckStatus(NativeSetIdleTimeout(nativePtr, idleTimeout), "Server.SetIdleTimeout()");
        }

        /// <summary>
        /// Gets the idle timeout value.
        /// </summary>
        public int GetIdleTimeout() {
            // Returned as native code gives it, with no status check.
            if (NativeGetIdleTimeout == null) {
                NativeGetIdleTimeout = (NativeGetIdleTimeoutType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_getIdleTimeout"), typeof(NativeGetIdleTimeoutType));
            }
            IntPtr nativePtr = GetNativePtr();
            int result = NativeGetIdleTimeout(nativePtr);
            return result;
        }

        /// <summary>
        /// Sets the callback for input events.
        /// </summary>
        /// <param name="callback">
        ///     Callback for input events, or null to remove it.
        /// </param>
        public void SetInputEventsCallback(InputEventsCallback callback) {
            // Same registration sequence as the other callback setters.
            if (NativeSetInputEventsCallback == null) {
                NativeSetInputEventsCallback = (NativeSetInputEventsCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setInputEventsCallback"), typeof(NativeSetInputEventsCallbackType));
            }
            IntPtr nativePtr = GetNativePtr();
            if (callback != null) {
                callback.Validate();
            }
            Library.CheckStatus(NativeSetInputEventsCallback(nativePtr, callback == null ? IntPtr.Zero : Server.InputEventsCallback.VtablePtr, callback == null ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "Server.SetInputEventsCallback()");
            // Stored only after the native status is accepted.
            SetInputEventsCallback_callback = callback;
        }

        /// <summary>
        /// Sets the screen capture method.
        /// </summary>
        /// <param name="captureMethod">
        ///     Optimal or Fallback.
        /// </param>
        public void SetCaptureMethod(CaptureMethod captureMethod) {
            // The enum is passed as its int value: Optimal 0, Fallback 1.
            if (NativeSetCaptureMethod == null) {
                NativeSetCaptureMethod = (NativeSetCaptureMethodType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Server_setCaptureMethod"), typeof(NativeSetCaptureMethodType));
            }
            IntPtr nativePtr = GetNativePtr();
            Library.CheckStatus(NativeSetCaptureMethod(nativePtr, (int)captureMethod), "Server.SetCaptureMethod()");
        }

        /// <summary>
        /// Cdecl delegate types for the native entry points; each must match its exported function,
        /// and LoadFunction's pointer is turned into one of them in the method that first needs it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeCreateType(IntPtr agentPath);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeCreateServiceType(IntPtr agentPath);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeDestroyType(IntPtr self);
        /// <summary>
        /// The callback setters share this shape: the native object, the address of a pinned
        /// vtable, and the userData value that the wrappers turn back into the managed object.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetConnectionCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetConnectionCountType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetSecurityCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetPermissionsType(IntPtr self, IntPtr connection, int perms);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetPermissionsType(IntPtr self, IntPtr connection);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetAgentCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
        /// <summary>
        /// The bool result uses the default 4-byte BOOL marshalling.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate bool NativeIsAgentReadyType(IntPtr self);
        /// <summary>
        /// Returns void, which is why SetFriendlyName, unlike most setters, has no status to check.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeSetFriendlyNameType(IntPtr self, IntPtr name);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetConnectionHandlerType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetPeerAddressType(IntPtr self, IntPtr connection);
        /// <summary>
        /// Also void, so Disconnect and DisconnectAll report no native status.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeDisconnectType(IntPtr self, IntPtr connection, IntPtr message, int flags);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeDisconnectAllType(IntPtr self, IntPtr message, int flags);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetBlacklistType(IntPtr self, int threshold, int timeout);
        /// <summary>
        /// The bool parameter is marshalled as a 4-byte BOOL.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeEnableAudioType(IntPtr self, bool enable);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetAnnotationManagerType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetMessagingManagerType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetDisplayManagerType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetEncryptionLevelType(IntPtr self, int level);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetEncryptionLevelType(IntPtr self, IntPtr connection);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetVncAuthPasswordType(IntPtr self, IntPtr password);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetIdleTimeoutType(IntPtr self, int idleTimeout);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetIdleTimeoutType(IntPtr self);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetInputEventsCallbackType(IntPtr self, IntPtr callback, IntPtr userData);
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetCaptureMethodType(IntPtr self, int captureMethod);

    }
}
