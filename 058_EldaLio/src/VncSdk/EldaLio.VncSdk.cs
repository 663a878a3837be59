using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace EldaLio.VncSdk
{
    [CLSCompliant(true)]
    public static class Keyboard
    {
        // Backspace key
        public const int XK_BackSpace = 0xff08;

        // Tab key
        public const int XK_Tab = 0xff09;

        // Return key. Also known as the 'Enter' key.
        public const int XK_Return = 0xff0d;

        // ESC key
        public const int XK_Escape = 0xff1b;

        // Cancel key
        public const int XK_Break = 0xff6b;

        // Sys Req key
        public const int XK_Sys_Req = 0xff15;

        // Print key
        public const int XK_Print = 0xff61;

        // Menu key
        public const int XK_Menu = 0xff67;

        // Pause key
        public const int XK_Pause = 0xff13;

        // Scroll Lock key
        public const int XK_Scroll_Lock = 0xff14;

        // Page Up key
        public const int XK_Page_Up = 0xff55;

        // Page Down key
        public const int XK_Page_Down = 0xff56;

        // Left arrow key
        public const int XK_Left = 0xff51;

        // Right arrow key
        public const int XK_Right = 0xff53;

        // Up arrow key
        public const int XK_Up = 0xff52;

        // Down arrow key
        public const int XK_Down = 0xff54;

        // Home key
        public const int XK_Home = 0xff50;

        // End key
        public const int XK_End = 0xff57;

        // Delete key
        public const int XK_Delete = 0xffff;

        // Insert key
        public const int XK_Insert = 0xff63;

        // F1 key
        public const int XK_F1 = 0xffbe;

        // F2 key
        public const int XK_F2 = 0xffbf;

        // F3 key
        public const int XK_F3 = 0xffc0;

        // F4 key
        public const int XK_F4 = 0xffc1;

        // F5 key
        public const int XK_F5 = 0xffc2;

        // F6 key
        public const int XK_F6 = 0xffc3;

        // F7 key
        public const int XK_F7 = 0xffc4;

        // F8 key
        public const int XK_F8 = 0xffc5;

        // F9 key
        public const int XK_F9 = 0xffc6;

        // F10 key
        public const int XK_F10 = 0xffc7;

        // F11 key
        public const int XK_F11 = 0xffc8;

        // F12 key
        public const int XK_F12 = 0xffc9;

        // Shift key (left)
        public const int XK_Shift_L = 0xffe1;

        // Shift key (right)
        public const int XK_Shift_R = 0xffe2;

        // Control key (left)
        public const int XK_Control_L = 0xffe3;

        // Control key (right)
        public const int XK_Control_R = 0xffe4;

        // Alt key (left)
        public const int XK_Alt_L = 0xffe9;

        // Alt key (right)
        public const int XK_Alt_R = 0xffea;

        // Super key (left) (aka Meta key)
        public const int XK_Super_L = 0xffeb;

        // Super key (right) (aka Meta key)
        public const int XK_Super_R = 0xffec;

        // AltGr key
        public const int XK_ISO_Level3_Shift = 0xfe03;

        // Keypad '/'
        public const int XK_KP_Divide = 0xffaf;

        // Keypad '*'
        public const int XK_KP_Multiply = 0xffaa;

        // Keypad '-'
        public const int XK_KP_Subtract = 0xffad;

        // Keypad '+'
        public const int XK_KP_Add = 0xffab;

        // Keypad Return key
        public const int XK_KP_Enter = 0xff8d;

        // Keypad separator key
        public const int XK_KP_Separator = 0xffac;

        // Keypad '.'
        public const int XK_KP_Decimal = 0xffae;

        // Keypad '.' or Delete
        public const int XK_KP_Delete = 0xff9f;

        // Keypad '0' or Insert
        public const int XK_KP_Insert = 0xff9e;

        // Keypad '1' or End
        public const int XK_KP_End = 0xff9c;

        // Keypad '2' or Down arrow
        public const int XK_KP_Down = 0xff99;

        // Keypad '3' or Page Down
        public const int XK_KP_Page_Down = 0xff9b;

        // Keypad '4' or Left arrow
        public const int XK_KP_Left = 0xff96;

        // Keypad '6' or Right arrow
        public const int XK_KP_Right = 0xff98;

        // Keypad '7' or Home
        public const int XK_KP_Home = 0xff95;

        // Keypad '8' or Up arrow
        public const int XK_KP_Up = 0xff97;

        // Keypad '9' or Page Up
        public const int XK_KP_Page_Up = 0xff9a;

        // Keypad '0'
        public const int XK_KP_0 = 0xffb0;

        // Keypad '1'
        public const int XK_KP_1 = 0xffb1;

        // Keypad '2'
        public const int XK_KP_2 = 0xffb2;

        // Keypad '3'
        public const int XK_KP_3 = 0xffb3;

        // Keypad '4'
        public const int XK_KP_4 = 0xffb4;

        // Keypad '5'
        public const int XK_KP_5 = 0xffb5;

        // Keypad '6'
        public const int XK_KP_6 = 0xffb6;

        // Keypad '7'
        public const int XK_KP_7 = 0xffb7;

        // Keypad '8'
        public const int XK_KP_8 = 0xffb8;

        // Keypad '9'
        public const int XK_KP_9 = 0xffb9;

        /// <summary>
        /// Touching Keyboard runs Library's static constructor, which installs the assertion
        /// handler.
        /// </summary>
        static Keyboard()
        {
            Library.Load();
        }
    }

    [CLSCompliant(true)]
    public static class Logger
    {
        // Logger level.
        public enum Level
        {
            // Error level, used for logging errors.
            Error = 0,

            // Basic level, minimal logging of the flow of the client or server.
            Basic = 1,

            // Heavier logging level, used for debugging issues.
            Full = 2,

            // Maximum logging level, used for debugging issues. Warning this can
            // be slow.
            Debug = 3,
        }

        // Logger message callback.
        [CLSCompliant(true)]
        public class Callback
        {
            // Callback to receive log messages, called on the SDK event loop.
            public delegate void LogMessageType (Level level, string message);
            public LogMessageType LogMessage;
            public Callback (LogMessageType logMessage = null)
            {
                this.LogMessage = logMessage;
            }

            internal Callback Validate ()
            {
                // Subclasses may override OnLogMessage in place of setting the delegate, so they
                // get their own check. A plain Callback must have LogMessage set, or OnLogMessage
                // would call a null delegate.
                if (this.GetType() != typeof(Callback)) return this.ValidateSubclass();
                Library.CheckObjNotNull(this.LogMessage, "LogMessage");
                return this;
            }

            private Callback ValidateSubclass ()
            {
                var _bindingAttr = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
                // Reflection finds the most derived OnLogMessage. If it is still the base one and
                // no delegate was given, nothing could handle a message, so this is rejected early
                // rather than failing later on the event loop.
                if (this.GetType().GetMethod("OnLogMessage", _bindingAttr).DeclaringType == typeof(Callback) &&
                    this.LogMessage == null)
                {
                    throw new System.ArgumentException("Required method not overridden", "OnLogMessage");
                }
                return this;
            }

            protected virtual void OnLogMessage(Level level, string message)
            {
                Library.CheckStrNotNull(message, "message");
                this.LogMessage(level, message);
            }

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeLogMessage (IntPtr userData, int level, IntPtr message);

            private static void LogMessageWrapper(
                IntPtr userData,
                int level,
                IntPtr message)
            {
                // userData is the CallbackRefs index from CallbackToNativePtr, not a real address.
                // It is resolved back to the registered Callback, including subclasses, and that
                // object's virtual OnLogMessage is called.
                var _userObject = ((Callback)Library.CallbackFromNativePtr(userData, typeof (Callback).FullName));
                _userObject.OnLogMessage ((Level)level, Library.FromNativeUtf8(message));
            }

            /// <summary>
            /// Keeping the delegate in a static field stops the garbage collector from collecting
            /// it; the function pointer taken from it in NativeVtableData would dangle otherwise.
            /// </summary>
            private static NativeLogMessage NativeLogMessageInstance = LogMessageWrapper;
            [StructLayout (LayoutKind.Sequential)]
            internal struct NativeVtable
            {
                internal IntPtr LogMessage;
            }

            internal static readonly NativeVtable NativeVtableData = new NativeVtable()
            {
                LogMessage = Marshal.GetFunctionPointerForDelegate(NativeLogMessageInstance),
            };

            /// <summary>
            /// The vtable struct is pinned so the native side can hold its address for the life of
            /// the process. The handle is never freed, so every Callback instance shares this one
            /// static table.
            /// </summary>
            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);

            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        private static Callback CreateCustomLogger_callback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeSetLevelType(
            int level);

        private static NativeSetLevelType NativeSetLevel;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeCreateCustomLoggerType(
            IntPtr callback,
            IntPtr userData);

        private static NativeCreateCustomLoggerType NativeCreateCustomLogger;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeCreateFileLoggerType(
            IntPtr path);

        private static NativeCreateFileLoggerType NativeCreateFileLogger;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeCreateStderrLoggerType();

        private static NativeCreateStderrLoggerType NativeCreateStderrLogger;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeDestroyLoggerType();

        private static NativeDestroyLoggerType NativeDestroyLogger;

        // Set the logging level used by the logger.
        public static void SetLevel(
            Level level)
        {
            // Each native entry point is resolved on first use and cached in a static field. The
            // check is not locked, so concurrent first calls may each resolve the function; both
            // get a delegate for the same entry point.
            if(NativeSetLevel == null)
            {
                NativeSetLevel = (NativeSetLevelType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Logger_setLevel"), typeof(NativeSetLevelType));
            }
            NativeSetLevel((int) (level));
        }

        // Create a logger that sends log messages to the given callback.
        //
        // The supplied callback is retained by the SDK and not released until
        // destroyLogger is called or the library is shut down.
        public static void CreateCustomLogger(
            Callback callback)
        {
            if(NativeCreateCustomLogger == null)
            {
                NativeCreateCustomLogger = (NativeCreateCustomLoggerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Logger_createCustomLogger"), typeof(NativeCreateCustomLoggerType));
            }
            Library.CheckObjNotNull(callback, "callback");
            callback.Validate();
            // The callback is registered before it is stored in the field. If CheckStatus throws,
            // the previous logger's callback stays referenced.
            Library.CheckStatus(NativeCreateCustomLogger((Callback.VtablePtr), Library.CallbackToNativePtr(callback)), "Logger.CreateCustomLogger()");
            // Store a reference to the callback to prevent it from being garbage collected
            CreateCustomLogger_callback = callback;
        }

        // Create a logger that writes log messages to a file.
        public static void CreateFileLogger(string path)
        {
            if(NativeCreateFileLogger == null)
            {
                NativeCreateFileLogger = (NativeCreateFileLoggerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Logger_createFileLogger"), typeof(NativeCreateFileLoggerType));
            }
        try
            {
            Library.CheckStrNotNull(path, "path");
            Library.CheckStatus(NativeCreateFileLogger(Library.ToNativeUtf8(path)), "Logger.CreateFileLogger()");
            }
            finally
            {
                Library.FreeNativeCopyBuffers();
            }
    }

        // Create a logger that writes log messages to standard error.
        public static void CreateStderrLogger()
        {
            if(NativeCreateStderrLogger == null)
            {
                NativeCreateStderrLogger = (NativeCreateStderrLoggerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Logger_createStderrLogger"), typeof(NativeCreateStderrLoggerType));
            }
            NativeCreateStderrLogger();
            }

        // Destroy a logger that was previously created.
        public static void DestroyLogger()
        {
            if(NativeDestroyLogger == null)
            {
                NativeDestroyLogger = (NativeDestroyLoggerType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_Logger_destroyLogger"), typeof(NativeDestroyLoggerType));
            }
            NativeDestroyLogger();
            }

        /// <summary>
        /// Logger relies on Library's static constructor having run first, so the assertion handler
        /// is in place before any logger call reaches native code.
        /// </summary>
        static Logger()
        {
            Library.Load();
        }
    }

    [CLSCompliant(true)]
    public abstract class MessagingManager
    {
        // Callback for application messaging.
        [CLSCompliant(true)]
        public class Callback
        {
            // Callback to be called when an application message is received.
            public delegate void MessageReceivedType (MessagingManager messagingManager, Connection sender, ImmutableDataBuffer buffer);
            public MessageReceivedType MessageReceived;
            public Callback (MessageReceivedType messageReceived = null)
            {
                this.MessageReceived = messageReceived;
            }

            internal Callback Validate ()
            {
                return this;
            }

            protected virtual void OnMessageReceived(MessagingManager messagingManager, Connection sender, ImmutableDataBuffer buffer)
            {
                // Unlike the logger callback, a message callback with no delegate is allowed and
                // just ignores the message, which is why Validate checks nothing.
                if (this.MessageReceived == null) return;
                Library.CheckObjNotNull(messagingManager, "messagingManager");
                Library.CheckObjNotNull(sender, "sender");
                Library.CheckObjNotNull(buffer, "buffer");
                this.MessageReceived(messagingManager, sender, buffer);
            }

            [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
            private delegate void NativeMessageReceived (IntPtr userData, IntPtr messagingManager, IntPtr sender, IntPtr buffer);

            private static void MessageReceivedWrapper(
                IntPtr userData,
                IntPtr messagingManager,
                IntPtr sender,
                IntPtr buffer)
            {
                var _userObject = ((Callback)Library.CallbackFromNativePtr(userData, typeof (Callback).FullName));
                // The manager pointer must already be mapped through AddNativePtrMapping. An
                // unknown non-zero pointer throws ObjectDisposedException, and a zero pointer
                // gives null, which the null check in OnMessageReceived then rejects.
                _userObject.OnMessageReceived (
                    (MessagingManager)Library.FromNativePtr(messagingManager, "messagingManager"),
                    Connection.BindNativePtr(sender),
                    ImmutableDataBuffer.BindNativePtr(buffer));
            }

            private static NativeMessageReceived NativeMessageReceivedInstance = MessageReceivedWrapper;
            [StructLayout (LayoutKind.Sequential)]
            internal struct NativeVtable
            {
                internal IntPtr MessageReceived;
            }

            internal static readonly NativeVtable NativeVtableData = new NativeVtable()
            {
                MessageReceived = Marshal.GetFunctionPointerForDelegate(NativeMessageReceivedInstance),
            };

            internal static readonly GCHandle VtableHandle = GCHandle.Alloc(NativeVtableData, GCHandleType.Pinned);

            internal static readonly IntPtr VtablePtr = VtableHandle.AddrOfPinnedObject();
        }

        private Callback SetCallback_callback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetCallbackType(
            IntPtr self,
            IntPtr callback,
            IntPtr userData);

        private static NativeSetCallbackType NativeSetCallback;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSendMessageType(
            IntPtr self,
            IntPtr buffer,
            int bufferLength,
            IntPtr connection);

        private static NativeSendMessageType NativeSendMessage;

        internal abstract IntPtr GetNativePtr();

        /// <summary>
        /// This drops the strong reference to the message callback so it can be collected; after
        /// that the weak entry in CallbackRefs resolves to null.
        /// </summary>
        internal void DisposeCallbackRefs()
        {
            this.SetCallback_callback = null;
        }

        // Set the callback for application messaging.
        //
        // The supplied callback is retained by the SDK and not released until
        // this manager or the library is shut down, or the callback replaced.
        public void SetCallback(
            Callback callback)
        {
            if(NativeSetCallback == null)
            {
                NativeSetCallback = (NativeSetCallbackType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_MessagingManager_setCallback"), typeof(NativeSetCallbackType));
            }
            IntPtr thisPtr = GetNativePtr();
            if (callback != null)
            {
                callback.Validate();
            }
            // Passing null sends zero for both the vtable and the user data, which clears the
            // native callback. The stored reference is then set to null too.
            Library.CheckStatus(NativeSetCallback((thisPtr), (callback == null) ? IntPtr.Zero : Callback.VtablePtr, (callback == null) ? IntPtr.Zero : Library.CallbackToNativePtr(callback)), "MessagingManager.SetCallback()");
            // Store a reference to the callback to prevent it from being garbage collected
            SetCallback_callback = callback;
        }

        // Send an application message over this connection. This method will
        // return immediately, and the message will be sent at some later point.
        //
        // A recipient must be specified, and the messaging manager must have
        // been configured as a client to use a client connection as a recipient
        // or a server (using connection.none()) as a recipient.
        //
        // It is not necessarily an error to send a message to a client
        // connection while it is still connecting, however the message might
        // fail to arrive if the connection fails.
        public void SendMessage(
            byte[] buffer,
            Connection connection)
        {
            if(NativeSendMessage == null)
            {
                NativeSendMessage = (NativeSendMessageType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_MessagingManager_sendMessage"), typeof(NativeSendMessageType));
            }
            IntPtr thisPtr = GetNativePtr();
            // The buffer is copied into native memory for the duration of the call and freed in
            // finally, so the native side must have taken its own copy before returning. A null
            // connection is passed as a zero pointer.
            try
            {
            Library.CheckObjNotNull(buffer, "buffer");
            // buffer.Length is passed as the length with no terminator added. An empty array
            // allocates a zero-byte block and sends length 0.
            Library.CheckStatus(NativeSendMessage((thisPtr), Library.AllocateNativeCopyBuffer(buffer), buffer.Length, (connection == null) ? IntPtr.Zero : connection.GetNativePtr()), "MessagingManager.SendMessage()");
            }
            finally
            {
                Library.FreeNativeCopyBuffers();
            }
        }

        static MessagingManager()
        {
            Library.Load();
        }
    }

    [CLSCompliant(true)]
    public static class Library
    {
        // SDK major version used to initialize the library.
        internal const int MajorVersion = 1;

        // SDK minor version used to initialize the library.
        internal const int MinorVersion = 13;

        // SDK patch version used to initialize the library.
        internal const int PatchVersion = 0;

        // SDK build number used to initialize the library.
        internal const int BuildNumber = 13;

        private static Dictionary<IntPtr, System.Object> PtrToObjectMap = new Dictionary<IntPtr, System.Object>();
        private static Dictionary<System.Object, IntPtr> ObjectToPtrMap = new Dictionary<System.Object, IntPtr>();
        private static List<System.WeakReference> CallbackRefs = new List<System.WeakReference>();

        /// <summary>
        /// Native calls report success as exactly 1. Any other value, including other non-zero
        /// values, is treated as failure and turned into an exception carrying the native
        /// last-error text.
        /// </summary>
        internal static void CheckStatus (int returnValue, string callingFunction)
        {
            if (returnValue != 1)
                throw new VncException(Library.GetLastError(), callingFunction);
        }

        internal static void CheckRvNotNull (IntPtr value, string callingFunction)
        {
            if (value == IntPtr.Zero)
                throw new VncException(Library.GetLastError(), callingFunction);
        }

        internal static void CheckNotNegative (int value, string paramName)
        {
            if (value < 0)
                throw new System.ArgumentOutOfRangeException(paramName);
        }

        internal static void CheckStrNotNull (string value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException (paramName);
        }

        internal static void CheckObjNotNull (System.Object value, string paramName)
        {
            if (value == null)
                throw new ArgumentNullException (paramName);
        }

        internal static bool TryGetKnownObject (IntPtr key, out System.Object knownObject)
        {
            return PtrToObjectMap.TryGetValue (key, out knownObject);
        }

        // Look up an existing object from a native pointer.
        internal static System.Object FromNativePtr (IntPtr key, string objectName)
        {
            // A zero pointer maps to null rather than throwing. A non-zero pointer that is not
            // registered means the managed object has already been removed, so that case is
            // reported as disposed.
            if (key == IntPtr.Zero) return null;
            try
            {
                return PtrToObjectMap [key];
            }
            catch(KeyNotFoundException)
            {
                throw new ObjectDisposedException (objectName);
            }
        }

        // Fetch an object's underlying native pointer
        internal static IntPtr ToNativePtr (System.Object obj)
        {
            return ObjectToPtrMap [obj];
        }

        // Associated a native pointer with a managed SDK object.
        internal static void AddNativePtrMapping (System.Object obj, IntPtr ptr)
        {
            // Both maps must be kept in step. Add throws on a duplicate key, so an object or
            // pointer cannot be registered twice without first calling RemoveNativePtrMapping.
            ObjectToPtrMap.Add (obj, ptr);
            PtrToObjectMap.Add (ptr, obj);
        }

        // Remove the association between an SDK object and its native pointer
        internal static void RemoveNativePtrMapping (System.Object obj, IntPtr ptr)
        {
            ObjectToPtrMap.Remove (obj);
            PtrToObjectMap.Remove (ptr);
        }

        // Keep a reference to a managed callback pointer to stop it being garbage collected.
        internal static IntPtr CallbackToNativePtr (System.Object obj)
        {
            // Callback handles are list indices, not real pointers; an object already registered
            // reuses its index, so the native user data for one callback stays the same across
            // calls. Example: with three live entries, a new callback gets handle 3.
            for (int _i = CallbackRefs.Count - 1; _i >= 0; _i--)
            {
                if (CallbackRefs [_i].Target == obj)
                    return _i;
            }

            int _n = CallbackRefs.Count;
            // Only a weak reference is held here; the callback stays alive through a separate
            // strong field (such as CreateCustomLogger_callback), so dropping that field lets the
            // Target become null. Entries are never removed, so the list only grows.
            CallbackRefs.Add (new WeakReference (obj));
            return _n;
        }

        // Retrieve a callback object for an SDK call.
        internal static System.Object CallbackFromNativePtr (IntPtr ptr, string objectName)
        {
            // The user data is cast back to a list index. Once the callback object is collected,
            // Target is null and the native call into managed code ends in
            // ObjectDisposedException.
            System.Object _obj = CallbackRefs [(int)ptr].Target;
            if (_obj == null)
            {
                throw new ObjectDisposedException (objectName);
            }

            return _obj;
        }

        // Convert a pointer to a native UTF-8 string to a modern UTF-16 string.
        internal static string FromNativeUtf8 (IntPtr source)
        {
            // This scans for the NUL terminator byte by byte, so the source must be non-zero and
            // NUL-terminated. Example: bytes 68 69 00 give a length of 2 and the string "hi".
            int length = 0;
            while (Marshal.ReadByte (source, length) != 0) length++;
            byte[] bytes = new byte [length];
            Marshal.Copy (source, bytes, 0, length);
            return Encoding.UTF8.GetString (bytes);
        }

        // Convert a pointer to a native UTF-8 string to a modern UTF-16 string
        // or return null if it is a NULL value.
        internal static string FromNativeUtf8Opt (IntPtr source)
        {
            return (source == IntPtr.Zero) ? null : FromNativeUtf8 (source);
        }

        // Convert a UTF-16 string to a native UTF-8 string.
        internal static IntPtr ToNativeUtf8 (string text)
        {
            // Appending "\0" before encoding gives the native side a terminated string in the same
            // copy buffer. The memory lasts only until FreeNativeCopyBuffers.
            return AllocateNativeCopyBuffer (Encoding.UTF8.GetBytes (text + "\0"));
        }

        // Array-based variants of native_copy_buffer() for different types of argument
        internal static IntPtr AllocateNativeCopyBuffer (byte[] bytes)
        {
            IntPtr _ptr = AllocateNativeCopyBuffer (bytes.Length);
            Marshal.Copy (bytes, 0, _ptr, bytes.Length);
            return _ptr;
        }

        // Convert array of strings to native baseString type
        internal static IntPtr AllocateNativeCopyBuffer (string[] strings)
        {
            int _num = strings.Length;
            var _string_ptrs = new IntPtr [_num];
            for (int _i = 0; _i < _num; _i++)
            {
                _string_ptrs [_i] = Library.ToNativeUtf8 (strings [_i]);
            }

            // This builds an array of pointers, one per string, each of IntPtr.Size bytes.
            // Example: 3 strings on a 64-bit process take 24 bytes, plus the three string buffers,
            // all freed together.
            IntPtr _ptr = AllocateNativeCopyBuffer (_num * IntPtr.Size);
            Marshal.Copy (_string_ptrs, 0, _ptr, _num);
            return _ptr;
        }

        // Allocate a buffer of native memory that will be freed at the next
        // call to freeNativeCopyBuffers() in this file.
        internal static IntPtr AllocateNativeCopyBuffer (int numBytes)
        {
            // Every allocation is recorded in the calling thread's list. Callers free it in a
            // finally block after their native call, and that frees every outstanding buffer of
            // the thread, not only their own.
            IntPtr _ptr = Marshal.AllocHGlobal (numBytes);
            (CopyBufferStack ??= new List<IntPtr> ()).Add (_ptr);
            return _ptr;
        }

        // One list a thread: callbacks come on the SDK's own thread while other threads call in.
        [ThreadStatic]
        private static List<IntPtr> CopyBufferStack;

        // Free all buffers created by prior call to native_copy_buffer().
        internal static void FreeNativeCopyBuffers ()
        {
            // Buffers are freed in reverse order of allocation until the list is empty. Calling
            // this with nothing allocated does nothing.
            while (CopyBufferStack != null && CopyBufferStack.Count > 0)
            {
                IntPtr _frame = CopyBufferStack [CopyBufferStack.Count - 1];
                CopyBufferStack.RemoveAt (CopyBufferStack.Count - 1);
                Marshal.FreeHGlobal (_frame);
            }
        }

        // Event loop types.
        public enum EventLoopType
        {
            // Default event loop type.
            Default = 0,

            // Event loop for Windows platforms.
            Win = 1,

            // Event loop using file descriptors on supported platforms.
            Fd = 2,

            // Event loop for platforms using Core Foundation.
            Cf = 3,

            // Event loop for platforms using Android.
            Android = 4,
        }

        // Initialize the library, this must be called before any other call into
        // the library. If this fails then the SDK must not be used.
        //
        // These versions must match those that the client and/or server is
        // compiled against, to ensure compatibility with the prebuilt library. The
        // macros VNC_SDK_MAJOR_VERSION, VNC_SDK_MINOR_VERSION,
        // VNC_SDK_PATCH_VERSION and VNC_SDK_BUILD_NUMBER will exist and will match
        // these arguments if being compatible with the prebuilt library.
        //
        // If an event loop type is given other than NULL, then the SDK will be
        // integrated into a client or server which is using that type of event
        // loop.
        //
        // If the assertions parameter is set then SDK assertions will be enabled,
        // otherwise they will be disabled. Assertions are a lightweight run-time
        // checking facility that detect logic errors (for example, assertion
        // failures) in client code.
        public static void Init(
            EventLoopType eventLoopType = 0,
            bool assertions = true)
        {
            // All four version parts must equal the constants this binding was built for. Example:
            // a native library reporting 1.13.0 build 14 is rejected before native initialization
            // is attempted.
            if (Library.GetMajorVersion () != MajorVersion ||
                Library.GetMinorVersion () != MinorVersion ||
                Library.GetPatchVersion () != PatchVersion ||
                Library.GetBuildNumber () != BuildNumber)
            {
                // This raises VersionError directly instead of reading GetLastError, because the
                // failure is detected here and not by a native call.
                throw new VncException("VersionError", "Library.init()");
            }

            InitInternal(
                MajorVersion,
                MinorVersion,
                PatchVersion,
                BuildNumber,
                eventLoopType,
                assertions);
        }

        // Set a callback to handle assertion failures when library assertions are
        // enabled. This should not be called without an assertion handler because
        // the default C++ stdlib assertion handler calls exit() and makes this
        // a hard crash.
        private delegate void AssertionHandlerType (string message);
        private static AssertionHandlerType AssertionHandler;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void NativeAssertionHandlerType (string message);

        /// <summary>
        /// This one static delegate is handed to native code, so it must stay referenced for as
        /// long as native code may call it. It forwards to whichever managed handler is current.
        /// </summary>
        private static NativeAssertionHandlerType AssertionHandlerInstance = message => {
            if (AssertionHandler != null) AssertionHandler (message);
        };

        /// <summary>
        /// The static constructor installs a handler that throws, so native assertion failures
        /// surface as InvalidOperationException instead of the default handler ending the process.
        /// This makes loading the native function part of first use of Library.
        /// </summary>
        static Library ()
        {
            // Initialize by default to maintain internal consistency
            SetAssertionHandlerInternal((message) => {
                // The exception is thrown from inside a native-to-managed callback, so it unwinds
                // through native frames.
                throw new System.InvalidOperationException(message);
            });
        }

        /// <summary>
        /// This is empty on purpose. Calling it from other static constructors forces the Library
        /// static constructor, and so the assertion handler, to run before those types make native
        /// calls.
        /// </summary>
        internal static void Load()
        {
        }

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeEnableAddOnType(
            IntPtr addOnCode);

        private static NativeEnableAddOnType NativeEnableAddOn;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeSetCloudProxySettingsType(
            bool systemProxy,
            IntPtr proxyUrl);

        private static NativeSetCloudProxySettingsType NativeSetCloudProxySettings;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate IntPtr NativeGetLastErrorType();

        private static NativeGetLastErrorType NativeGetLastError;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetMajorVersionType();

        private static NativeGetMajorVersionType NativeGetMajorVersion;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetMinorVersionType();

        private static NativeGetMinorVersionType NativeGetMinorVersion;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetPatchVersionType();

        private static NativeGetPatchVersionType NativeGetPatchVersion;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeGetBuildNumberType();

        private static NativeGetBuildNumberType NativeGetBuildNumber;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeShutdownType();

        private static NativeShutdownType NativeShutdown;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeInitInternalType(
            int majorVersion,
            int minorVersion,
            int patchVersion,
            int buildNumber,
            int eventLoopType,
            bool assertions);

        private static NativeInitInternalType NativeInitInternal;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate NativeAssertionHandlerType NativeSetAssertionHandlerInternalType(
            NativeAssertionHandlerType handler);

        private static NativeSetAssertionHandlerInternalType NativeSetAssertionHandlerInternal;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeUnicodeToKeysymType(
            int unicodeChar);

        private static NativeUnicodeToKeysymType NativeUnicodeToKeysym;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int NativeKeysymToUnicodeType(
            int keysym);

        private static NativeKeysymToUnicodeType NativeKeysymToUnicode;

        // Enable an add-on. Within the lifetime of a process each add-on can
        // only be enabled once.
        public static void EnableAddOn(
            string addOnCode)
        {
            if(NativeEnableAddOn == null)
            {
                NativeEnableAddOn = (NativeEnableAddOnType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_enableAddOn"), typeof(NativeEnableAddOnType));
            }
        try
            {
            Library.CheckStrNotNull(addOnCode, "addOnCode");
            Library.CheckStatus(NativeEnableAddOn(Library.ToNativeUtf8(addOnCode)), "Library.EnableAddOn()");
            }
            finally
            {
                Library.FreeNativeCopyBuffers();
            }
    }

        // Defines the proxy settings we wish to use for all the VNC cloud
        // interactions. Can select to use system default settings, no proxy, or a
        // specified proxy.
        // If proxyUrl isn't NULL, systemProxy will be ignored.
        // If proxyUrl is NULL and systemProxy is false, no proxy is set.
        // If proxyUrl is NULL and systemProxy is true, system default proxy
        // settings are used.
        // This function can be called any time library is initialised.
        public static void SetCloudProxySettings(
            bool systemProxy,
            string proxyUrl)
        {
            if(NativeSetCloudProxySettings == null)
            {
                NativeSetCloudProxySettings = (NativeSetCloudProxySettingsType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_setCloudProxySettings"), typeof(NativeSetCloudProxySettingsType));
            }
        try
            {
            // A null proxyUrl is passed as a zero pointer, which selects the systemProxy behaviour
            // described above. A non-null URL is copied to UTF-8 and freed after the call.
            Library.CheckStatus(NativeSetCloudProxySettings((systemProxy), (proxyUrl == null) ? IntPtr.Zero : Library.ToNativeUtf8(proxyUrl)), "Library.SetCloudProxySettings()");
            }
            finally
            {
                Library.FreeNativeCopyBuffers();
            }
    }

        // Get the last error generated by any SDK call. This is only valid to
        // call if an SDK call has failed, and is valid until the next SDK call
        // on any thread.
        public static string GetLastError()
        {
            if(NativeGetLastError == null)
            {
                NativeGetLastError = (NativeGetLastErrorType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_getLastError"), typeof(NativeGetLastErrorType));
            }
            // Native code may return no error string; that comes back as null instead of causing a
            // read at address zero.
            return Library.FromNativeUtf8Opt(NativeGetLastError());
        }

        // Get the major version of this SDK.
        public static int GetMajorVersion()
        {
            if(NativeGetMajorVersion == null)
            {
                NativeGetMajorVersion = (NativeGetMajorVersionType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_getMajorVersion"), typeof(NativeGetMajorVersionType));
            }
            return NativeGetMajorVersion();
        }

        // Get the minor version of this SDK.
        public static int GetMinorVersion()
        {
            if(NativeGetMinorVersion == null)
            {
                NativeGetMinorVersion = (NativeGetMinorVersionType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_getMinorVersion"), typeof(NativeGetMinorVersionType));
            }
            return NativeGetMinorVersion();
        }

        // Get the patch version of this SDK.
        public static int GetPatchVersion()
        {
            if(NativeGetPatchVersion == null)
            {
                NativeGetPatchVersion = (NativeGetPatchVersionType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_getPatchVersion"), typeof(NativeGetPatchVersionType));
            }
            return NativeGetPatchVersion();
        }

        // Get the build number of this SDK.
        public static int GetBuildNumber()
        {
            if(NativeGetBuildNumber == null)
            {
                NativeGetBuildNumber = (NativeGetBuildNumberType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_getBuildNumber"), typeof(NativeGetBuildNumberType));
            }
            return NativeGetBuildNumber();
        }

        // Shut down the library. Once this call has completed successfully
        // then it is safe to stop using the event loop. The library can then
        // be initialized again if required.
        public static void Shutdown()
        {
            if(NativeShutdown == null)
            {
                NativeShutdown = (NativeShutdownType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_shutdown"), typeof(NativeShutdownType));
            }
            Library.CheckStatus(NativeShutdown(), "Library.Shutdown()");
        }

        private static void InitInternal(
            int majorVersion,
            int minorVersion,
            int patchVersion,
            int buildNumber,
            EventLoopType eventLoopType,
            bool assertions)
        {
            if(NativeInitInternal == null)
            {
                NativeInitInternal = (NativeInitInternalType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_initInternal"), typeof(NativeInitInternalType));
            }
            Library.CheckStatus(NativeInitInternal(majorVersion, minorVersion, patchVersion, buildNumber, (int) (eventLoopType), assertions), "Library.InitInternal()");
        }

        private static void SetAssertionHandlerInternal(
            AssertionHandlerType handler)
        {
            if(NativeSetAssertionHandlerInternal == null)
            {
                NativeSetAssertionHandlerInternal = (NativeSetAssertionHandlerInternalType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_setAssertionHandlerInternal"), typeof(NativeSetAssertionHandlerInternalType));
            }
            // The managed handler is stored before the native registration, so an assertion raised
            // during registration already reaches it.
            AssertionHandler = handler;
            NativeSetAssertionHandlerInternal(AssertionHandlerInstance);
        }

        // Convert a Unicode character value to an X11 keysym value.
        public static int UnicodeToKeysym(
            int unicodeChar)
        {
            if(NativeUnicodeToKeysym == null)
            {
                NativeUnicodeToKeysym = (NativeUnicodeToKeysymType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_unicodeToKeysym"), typeof(NativeUnicodeToKeysymType));
            }
            // Negative inputs are rejected in managed code before the native call. Zero and larger
            // values are passed through unchanged.
            Library.CheckNotNegative(unicodeChar, "unicodeChar");
            return NativeUnicodeToKeysym(unicodeChar);
        }

        // Convert an X11 keysym value to a Unicode character value.
        // This may return NoValue if the keysym is unrecognized or has no Unicode
        // representation.
        public static int KeysymToUnicode(
            int keysym)
        {
            if(NativeKeysymToUnicode == null)
            {
                NativeKeysymToUnicode = (NativeKeysymToUnicodeType)Marshal.GetDelegateForFunctionPointer(DynamicLoader.LoadFunction("vnc_keysymToUnicode"), typeof(NativeKeysymToUnicodeType));
            }
            Library.CheckNotNegative(keysym, "keysym");
            return NativeKeysymToUnicode(keysym);
        }
    }
}
