/*
 * Declares the embedded COM view of a Word bookmark: its name, its range, and start and end
 * positions that can be read and moved. Members are bound by vtable slot, so gap methods pad the
 * slots that are not declared.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [CompilerGenerated]
    [TypeIdentifier]
    [Guid("00020968-0000-0000-C000-000000000046")]
    [DefaultMember("Name")]
    public interface Bookmark
    {
        /// <summary>
        /// DispId 0 together with DefaultMember("Name") makes Name the default property when the
        /// bookmark is read without naming a member.
        /// </summary>
        [DispId(0)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        [DispId(1)]
        Range Range
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(1)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Reserves one vtable slot so Start and End land on their real offsets; removing it would
        /// shift those calls onto the wrong COM methods.
        /// </summary>
        [SpecialName]
        void _VtblGap1_1();

        /// <summary>
        /// Start and End are settable character positions, so writing them moves the bookmark
        /// without recreating it.
        /// </summary>
        [DispId(3)]
        int Start
        {
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [param: In]
            [DispId(3)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        [DispId(4)]
        int End
        {
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [param: In]
            [DispId(4)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

    }
}
