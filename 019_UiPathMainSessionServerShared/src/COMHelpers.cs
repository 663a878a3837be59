/*
 * Holds the Win32 COM interop used on both sides of the pipe: stream creation, interface
 * marshaling and unmarshaling, and lookup of a running object by prog ID. With PreserveSig false,
 * a failing HRESULT from any of these imports surfaces as an exception rather than as a return
 * value.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace UiPath.MainSessionServer.Shared
{
    public static class COMHelpers
    {
        internal const string OLEAUT32 = "oleaut32.dll";
        internal const string OLE32 = "ole32.dll";

        [DllImport(OLE32, PreserveSig = false)]
        public static extern IStream CreateStreamOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease);

        [DllImport(OLE32, PreserveSig = false)]
        public static extern IntPtr CoUnmarshalInterface(IStream pStm, [In] ref Guid riid);

        [DllImport(OLE32, PreserveSig = false)]
        public static extern void CoMarshalInterface(IStream pStm, [In] ref Guid riid, IntPtr pUnk, uint dwDestContext, [Optional] IntPtr pvDestContext, uint mshlflags);

        [DllImport(OLE32, PreserveSig = false)]
        public static extern void CoGetMarshalSizeMax(ref uint pulSize, in Guid riid, IntPtr pUnk, uint dwDestContext, [Optional] IntPtr pvDestContext, uint mshlflags);

        [DllImport(OLE32, PreserveSig = false)]
        [SuppressUnmanagedCodeSecurity, SecurityCritical]
        private static extern void CLSIDFromProgIDEx([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        [DllImport(OLE32, PreserveSig = false)]
        [SuppressUnmanagedCodeSecurity, SecurityCritical]
        private static extern void CLSIDFromProgID([MarshalAs(UnmanagedType.LPWStr)] string progId, out Guid clsid);

        [DllImport(OLEAUT32, PreserveSig = false)]
        [SuppressUnmanagedCodeSecurity, SecurityCritical]
        private static extern void GetActiveObject(ref Guid rclsid, IntPtr reserved, [MarshalAs(UnmanagedType.Interface)] out object ppunk);

        /// <summary>
        /// Resolves the prog ID to a class id, trying CLSIDFromProgIDEx first and falling back to
        /// CLSIDFromProgID if that throws. An error from the fallback or from the running-object
        /// lookup propagates to the caller.
        /// </summary>
        [SecurityCritical]
        public static object GetActiveObject(string progID)
        {
            object obj;
            Guid clsid;
            try
            {
                CLSIDFromProgIDEx(progID, out clsid);
            }
            catch (Exception)
            {
                CLSIDFromProgID(progID, out clsid);
            }

            GetActiveObject(ref clsid, IntPtr.Zero, out obj);
            return obj;
        }

        /// <summary>
        /// Both flag values are passed unchanged to CoMarshalInterface and CoGetMarshalSizeMax as
        /// the destination context and the marshal flags.
        /// </summary>
        public static uint MSHCTX_LOCAL = 0;
        public static uint MSHLFLAGS_NORMAL = 0;
        /// <summary>
        /// This is a field rather than a constant because callers pass it by ref, which needs a
        /// variable.
        /// </summary>
        public static Guid IID_IUnknown = new Guid("{00000000-0000-0000-C000-000000000046}");
    }
}
