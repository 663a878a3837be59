/*
 * Declares the embedded COM view of a row's cells: a count and an integer indexer.
 * WordDocumentHelper loops over it from 1 to Count.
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
    [Guid("0002094A-0000-0000-C000-000000000046")]
    public interface Cells : IEnumerable
    {
        [SpecialName]
        void _VtblGap1_1();

        [DispId(2)]
        int Count
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

        /// <summary>
        /// Fourteen skipped slots separate Count from the indexer; the count must stay exact or the
        /// indexer binds elsewhere.
        /// </summary>
        [SpecialName]
        void _VtblGap2_14();

        [DispId(0)]
        Cell this[[In] int Index]
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [DispId(0)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
        }

    }
}
