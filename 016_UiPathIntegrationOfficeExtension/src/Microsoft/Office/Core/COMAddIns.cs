/*
 * Local declaration of Office's COM add-in collection, matched by GUID through TypeIdentifier.
 * Item is the default member and takes its index as a by-ref VARIANT; Count gives the size, and
 * IEnumerable allows foreach.
 */
namespace Microsoft.Office.Core
{
    using System.Runtime.InteropServices;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Reflection;

    [ComImport]
    [TypeIdentifier, Guid("000C0339-0000-0000-C000-000000000046"), DefaultMember("Item")]
    public interface COMAddIns : _IMsoDispObj, IEnumerable
    {
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0)]
        COMAddIn Item([MarshalAs(UnmanagedType.Struct), In] ref object Index);
        
        [DispId(1)]
        int Count { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        get; }

    }
}
