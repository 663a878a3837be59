/*
 * Declares the part of Excel's worksheet COM interface that this library calls: name, visibility
 * and protection, activate, copy, delete and paste, cell, row, column and used ranges, chart
 * objects, pivot tables, tables, autofilter and sort. Calls are bound by vtable slot, so members
 * keep Excel's slot order, and the _VtblGap methods hold the slots of members not declared here.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Microsoft.Office.Interop.Excel;

#nullable enable

namespace Microsoft.Office.Interop.Excel
{
	/// <summary>
	/// ComImport, this Guid and TypeIdentifier make the runtime treat the interface as Excel's own
	/// _Worksheet, so a sheet object returned by Excel can be cast to it.
	/// </summary>
	[ComImport]
	[Guid("000208D8-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface _Worksheet
	{
		[DispId(148)]
		Application Application
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(148)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// The last number in a gap name is how many slots it reserves, two here; deleting or
		/// reordering any gap or member moves every later slot, and calls then reach the wrong
		/// Excel method.
		/// </summary>
		[SpecialName]
		void _VtblGap1_2();

		/// <summary>
		/// LCIDConversion(n) makes the runtime insert the locale id as unmanaged argument n;
		/// Activate has no parameters, so the locale id is its only argument.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(304)]
		[LCIDConversion(0)]
		void Activate();

		/// <summary>
		/// Optional parameters are passed as VARIANTs; leave them out with Type.Missing. The locale
		/// id goes third, after Before and After.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(551)]
		[LCIDConversion(2)]
		void Copy([In][Optional][MarshalAs(UnmanagedType.Struct)] object Before, [In][Optional][MarshalAs(UnmanagedType.Struct)] object After);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(117)]
		[LCIDConversion(0)]
		void Delete();

		[SpecialName]
		void _VtblGap2_5();

		[DispId(110)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(110)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(110)]
			[param: In]
			[param: MarshalAs(UnmanagedType.BStr)]
			set;
		}

		[SpecialName]
		void _VtblGap3_12();

		[DispId(292)]
		bool ProtectContents
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(292)]
			[LCIDConversion(0)]
			get;
		}

		[SpecialName]
		void _VtblGap4_6();

		[DispId(558)]
		XlSheetVisibility Visible
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(558)]
			[LCIDConversion(0)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(558)]
			[LCIDConversion(0)]
			[param: In]
			set;
		}

		[SpecialName]
		void _VtblGap5_4();

		[DispId(792)]
		bool AutoFilterMode
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(792)]
			[LCIDConversion(0)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(792)]
			[LCIDConversion(0)]
			[param: In]
			set;
		}

		[SpecialName]
		void _VtblGap6_5();

		[DispId(238)]
		Range Cells
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(238)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// Returns a plain IDispatch object that callers cast; without an index Excel returns the
		/// collection, with one a single item.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1060)]
		[LCIDConversion(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object ChartObjects([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index);

		[SpecialName]
		void _VtblGap7_4();

		[DispId(241)]
		Range Columns
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(241)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap8_36();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(211)]
		[LCIDConversion(2)]
		void Paste([In][Optional][MarshalAs(UnmanagedType.Struct)] object Destination, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Link);

		[SpecialName]
		void _VtblGap9_2();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(690)]
		[LCIDConversion(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object PivotTables([In][Optional][MarshalAs(UnmanagedType.Struct)] object Index);

		[SpecialName]
		void _VtblGap10_1();

		/// <summary>
		/// Exposed under the member name Range; Cell1 is an address or cell, and Cell2, when given,
		/// is the opposite corner.
		/// </summary>
		[IndexerName("Range")]
		[DispId(197)]
		Range this[[In][MarshalAs(UnmanagedType.Struct)] object Cell1, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Cell2]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(197)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap11_1();

		[DispId(258)]
		Range Rows
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(258)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap12_14();

		[DispId(412)]
		Range UsedRange
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(412)]
			[LCIDConversion(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap13_11();

		[DispId(793)]
		AutoFilter AutoFilter
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(793)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap14_13();

		[DispId(2259)]
		ListObjects ListObjects
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2259)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[SpecialName]
		void _VtblGap15_5();

		[DispId(880)]
		Sort Sort
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(880)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}
}
