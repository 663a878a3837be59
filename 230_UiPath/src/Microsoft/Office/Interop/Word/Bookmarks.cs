/*
 * Declares the embedded COM view of a document's bookmark collection: indexed lookup, creation of
 * a named bookmark and a name-existence test. It is enumerable through IEnumerable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [CompilerGenerated]
    [TypeIdentifier]
    [Guid("00020967-0000-0000-C000-000000000046")]
    public interface Bookmarks : IEnumerable
    {
        /// <summary>
        /// Skips nine vtable slots so the indexer, Add and Exists bind to their actual positions.
        /// </summary>
        [SpecialName]
        void _VtblGap1_9();

        /// <summary>
        /// The index is marshalled as a VARIANT, so callers pass any value the COM collection
        /// accepts as a key.
        /// </summary>
        [DispId(0)]
        Bookmark this[[MarshalAs(UnmanagedType.Struct)] in object Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Range is an optional VARIANT passed by reference, so callers may leave it out.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        Bookmark Add([In][MarshalAs(UnmanagedType.BStr)] string Name, [In] [Optional][MarshalAs(UnmanagedType.Struct)] ref object Range);

        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool Exists([In][MarshalAs(UnmanagedType.BStr)] string Name);
    }
}
