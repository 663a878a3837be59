/*
 * Component kinds of a VBA project, tied by TypeIdentifier to the interop enum; values skip from 3
 * to 11 and 100, so they are not positions.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.Vbe.Interop
{
  [TypeIdentifier("0002e157-0000-0000-c000-000000000046", "Microsoft.Vbe.Interop.vbext_ComponentType")]
  [Guid("BE39F3D5-1B13-11D0-887F-00A0C90F2744")]
  public enum vbext_ComponentType
  {
    vbext_ct_StdModule = 1,
    vbext_ct_ClassModule = 2,
    vbext_ct_MSForm = 3,
    vbext_ct_ActiveXDesigner = 11, // 0x0000000B
    vbext_ct_Document = 100, // 0x00000064
  }
}
