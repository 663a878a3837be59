/*
 * Local declaration of the Office COM add-in interface; TypeIdentifier and the GUID let it stand
 * for Office's own type, and calls are routed by dispatch ID. Description (DispId 0) is the
 * default member, and Connect (DispId 6) reads and sets the add-in's connection state.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;
    using System.Reflection;

    [ComImport]
    [DefaultMember("Description"), TypeIdentifier, Guid("000C033A-0000-0000-C000-000000000046")]
    public interface COMAddIn : _IMsoDispObj
    {
        [DispId(0)]
        string Description
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [DispId(6)]
        bool Connect
        {
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
            [param: In]
            set;
        }
    }
}
