/*
 * Declares the embedded COM view of a table's column collection, exposing only its Count. One
 * vtable slot before Count is padded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    [ComImport]
    [CompilerGenerated]
    [TypeIdentifier]
    [Guid("0002094B-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    public interface Columns : IEnumerable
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

    }
}
