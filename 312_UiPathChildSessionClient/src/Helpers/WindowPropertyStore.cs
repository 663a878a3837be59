using System;
using System.Runtime.InteropServices;
using UiPath.Shared;

namespace UiPath.ChildSession.Client.Helpers
{
    /// <summary>
    /// Sets shell properties of a window through its property store.
    /// </summary>
    internal static class WindowPropertyStore
    {
        /// <summary>
        /// Keeps the window from being pinned to the taskbar or the start menu. Where the shell
        /// has no property store the window stays as it is and the failure is traced.
        /// </summary>
        public static void PreventPinning(IntPtr windowHandle)
        {
            try
            {
                var iid = typeof(IPropertyStore).GUID;
                Marshal.ThrowExceptionForHR(SHGetPropertyStoreForWindow(windowHandle, ref iid, out var store));
                try
                {
                    // PKEY_AppUserModel_PreventPinning, set to VT_BOOL true.
                    var key = new PropertyKey { FormatId = new Guid("9F4C2855-9F79-4B39-A8D0-E1D42DE1D5F3"), PropertyId = 9 };
                    var value = new PropVariant { VarType = 11, Value = new IntPtr(-1) };
                    Marshal.ThrowExceptionForHR(store.SetValue(ref key, ref value));
                    Marshal.ThrowExceptionForHR(store.Commit());
                }
                finally
                {
                    Marshal.ReleaseComObject(store);
                }
            }
            catch (Exception e)
            {
                e.Trace(nameof(PreventPinning));
            }
        }

        [DllImport("shell32.dll")]
        private static extern int SHGetPropertyStoreForWindow(IntPtr hwnd, ref Guid iid, out IPropertyStore propertyStore);

        [StructLayout(LayoutKind.Sequential)]
        private struct PropertyKey
        {
            public Guid FormatId;
            public int PropertyId;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct PropVariant
        {
            public ushort VarType;
            public ushort Reserved1, Reserved2, Reserved3;
            public IntPtr Value;
            public IntPtr Value2;
        }

        [ComImport, Guid("886D8EEB-8CF2-4446-8D02-CDBA1DBDCF99"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPropertyStore
        {
            [PreserveSig] int GetCount(out uint count);
            [PreserveSig] int GetAt(uint index, out PropertyKey key);
            [PreserveSig] int GetValue(ref PropertyKey key, out PropVariant value);
            [PreserveSig] int SetValue(ref PropertyKey key, ref PropVariant value);
            [PreserveSig] int Commit();
        }
    }
}
