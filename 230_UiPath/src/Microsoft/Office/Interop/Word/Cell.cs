/*
 * Declares the embedded COM view of one table cell: its text range, which is also the default
 * member, and its column index.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [CompilerGenerated]
    [DefaultMember("Range")]
    [Guid("0002094E-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface Cell
    {
        [DispId(0)]
        Range Range
        {
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Skips four vtable slots between Range and ColumnIndex so the getter calls the correct
        /// COM method.
        /// </summary>
        [SpecialName]
        void _VtblGap1_4();

        [DispId(5)]
        int ColumnIndex
        {
            [DispId(5)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

    }
}
