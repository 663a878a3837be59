/*
 * Declares the embedded COM view of a border collection, exposing only its integer Enable switch.
 * It is enumerable through IEnumerable.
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
    [Guid("0002093C-0000-0000-C000-000000000046")]
    [DefaultMember("Item")]
    public interface Borders : IEnumerable
    {
        /// <summary>
        /// Pads five vtable slots so that Enable binds to its real COM slot; removing the padding
        /// misroutes both the get and the set call.
        /// </summary>
        [SpecialName]
        void _VtblGap1_5();

        [DispId(2)]
        int Enable
        {
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;

            [param: In]
            [DispId(2)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

    }
}
