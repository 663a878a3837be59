/*
 * Declares P/Invoke bindings into the native PDFium library, so managed code can load, edit,
 * render, search, save and inspect PDF documents and pages. Each member maps to one native export
 * of the same name; handles come back as IntPtr, and the caller owns closing each one with its
 * matching close or destroy call. The usual order is FPDF_InitLibrary first, then a load or create
 * call for a document, then FPDF_LoadPage, then the page, text or link work, and finally the close
 * calls in reverse order. FPDF_DestroyLibrary ends the sequence.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;

namespace UiPath.PDF.Pdfium
{
    /// <summary>
    /// Holds only extern declarations and no state. No EntryPoint is set, so each method name must
    /// match the native export exactly, including spellings such as FPDFPageObj_NewImgeObj.
    /// </summary>
    internal class PdfiumMethods
    {
        /// <summary>
        /// Relative path to the native DLL, resolved when the first extern here is called. The
        /// DLL's bitness must match the process, or every call fails to load.
        /// </summary>
        const string DllName = "x86\\pdfium.dll";
        #region FPDF_ANNOT
        #endregion FPDF_ANNOT
        #region FPDF_ATTACHMENT
        #endregion FPDF_ATTACHMENT

        #region fpdf_formfill.h
        #endregion fpdf_formfill.h
        #region fpdf_ppo_h
        /// <summary>
        /// Releases an availability handle. It should run after any document taken from that handle
        /// through FPDFAvail_GetDocument has been closed.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFAvail_Destroy(IntPtr avail);

        /// <summary>
        /// The hints struct is passed by reference so the native side can call back into it and ask
        /// for byte ranges that have not been downloaded yet.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFAvail_IsDocAvail(IntPtr avail, ref FX_DOWNLOADHINTS hints);

        /// <summary>
        /// The password is marshaled as an ANSI (LPStr) string, so characters outside the current
        /// code page do not reach the native side unchanged. The same holds for every LPStr
        /// parameter here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFAvail_GetDocument(IntPtr avail, [In][MarshalAs(UnmanagedType.LPStr)] string password);

        /// <summary>
        /// Takes the document handle, not the availability handle. For a linearized file it gives
        /// the page that can be shown first.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFAvail_GetFirstPageNum(IntPtr doc);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFAvail_IsPageAvail(IntPtr avail, int page_index, ref FX_DOWNLOADHINTS hints);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFAvail_IsFormAvail(IntPtr avail, ref FX_DOWNLOADHINTS hints);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFAvail_IsLinearized(IntPtr avail);
        #endregion fpdf_ppo_h
        #region fpdf_doc.h
        /// <summary>
        /// Passing IntPtr.Zero as the bookmark gives the first top-level bookmark. Together with
        /// FPDFBookmark_GetNextSibling, which returns IntPtr.Zero at the end of a level, this walks
        /// the outline tree.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFBookmark_GetFirstChild(IntPtr document, IntPtr bookmark);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFBookmark_GetNextSibling(IntPtr document, IntPtr bookmark);

        /// <summary>
        /// Two-call pattern: call with buflen 0 to get the size in bytes, then allocate that many
        /// bytes and call again. The title is UTF-16LE with a terminator, so a 5-character title
        /// needs 12 bytes.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFBookmark_GetTitle(IntPtr bookmark, IntPtr buffer, uint buflen);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFBookmark_GetDest(IntPtr document, IntPtr bookmark);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFBookmark_GetAction(IntPtr bookmark);
        #endregion fpdf_doc.h
        #region fpdf_action.h
        /// <summary>
        /// The result is a numeric action kind. Only some kinds carry data for FPDFAction_GetDest,
        /// GetFilePath or GetURIPath.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFAction_GetType(IntPtr action);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFAction_GetDest(IntPtr document, IntPtr action);

        /// <summary>
        /// Uses the same size-query pattern as FPDFBookmark_GetTitle, but the buffer holds 8-bit
        /// bytes with a terminator, not UTF-16.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFAction_GetFilePath(IntPtr action, IntPtr buffer, uint buflen);

        /// <summary>
        /// Needs the document handle as well as the action. The result is the byte length,
        /// including the terminator.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFAction_GetURIPath(IntPtr document, IntPtr action, IntPtr buffer, uint buflen);
        #endregion fpdf_action.h
        #region fpdf_dest.h
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFDest_GetPageIndex(IntPtr document, IntPtr dest);
        #endregion fpdf_dest.h
        #region fpdf_link.h
        /// <summary>
        /// x and y are in page coordinates, not device pixels. FPDF_DeviceToPage converts a mouse
        /// position into these coordinates first.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFLink_GetLinkAtPoint(IntPtr page, double x, double y);



        /// <summary>
        /// When links overlap, the z-order value tells which one is on top at that point.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFLink_GetLinkZOrderAtPoint(IntPtr page, double x, double y);



        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFLink_GetDest(IntPtr document, IntPtr link);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFLink_GetAction(IntPtr link);


        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFLink_CountQuadPoints(IntPtr linkAnnot);
#endregion fpdf_link.h
        #region fpdf_transformpage.h
        #endregion fpdf_transformpage.h
        #region fpdf_editpage.h
        /// <summary>
        /// Creates an empty document in memory. It is released with FPDF_CloseDocument, like a
        /// loaded one.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDF_CreateNewDocument();


        /// <summary>
        /// page_index is the insert position. Width and height are in points, so a US Letter page
        /// is 612 by 792 (8.5 and 11 inches times 72).
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFPage_New(IntPtr document, int page_index, double width, double height);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_Delete(IntPtr document, int page_index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_GetRotation(IntPtr page);

        /// <summary>
        /// rotate counts quarter turns, 0 to 3, so 1 means 90 degrees clockwise.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_SetRotation(IntPtr page, int rotate);

        /// <summary>
        /// Once inserted, the object belongs to the page. Edits reach the saved file only after
        /// FPDFPage_GenerateContent runs on the page.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_InsertObject(IntPtr page, IntPtr page_obj);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_CountObject(IntPtr page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFPage_GetObject(IntPtr page, int index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_HasTransparency(IntPtr page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_GenerateContent(IntPtr page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPageObj_HasTransparency(IntPtr pageObject);

        /// <summary>
        /// a to f form the matrix that maps x' = a*x + c*y + e and y' = b*x + d*y + f. For example,
        /// a=2, b=0, c=0, d=2, e=10, f=0 doubles the size and shifts 10 points right.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPageObj_Transform(IntPtr page_object, double a, double b, double c, double d, double e, double f);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_TransformAnnots(IntPtr page, double a, double b, double c, double d, double e, double f);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFPageObj_NewImgeObj(IntPtr document);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFImageObj_SetMatrix(IntPtr image_object, double a, double b, double c, double d, double e, double f);

        /// <summary>
        /// pages is a by-ref IntPtr, so passing ref arr[0] hands over the address of an array of
        /// nCount page handles.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFImageObj_SetBitmap(ref IntPtr pages, int nCount, IntPtr image_object, IntPtr bitmap);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FSDK_SetUnSpObjProcessHandler(ref UNSUPPORT_INFO unsp_info);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFDoc_GetPageMode(IntPtr document);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_GetType(IntPtr page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_Flatten(IntPtr page, int nFlag);

        /// <summary>
        /// pagerange is a 1-based list such as "1,3,5-7". index is the position in dest_doc where
        /// the imported pages are inserted.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_ImportPages(IntPtr dest_doc, IntPtr src_doc, [In][MarshalAs(UnmanagedType.LPStr)] string pagerange, int index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_CopyViewerPreferences(IntPtr dest_doc, IntPtr src_doc);

        /// <summary>
        /// Starts progressive rendering. The pause struct is asked whether to yield, and
        /// FPDF_RenderPage_Continue resumes until the work is done. FPDF_RenderPage_Close must
        /// follow to release the progressive state.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_RenderPageBitmap_Start(IntPtr bitmap, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags, ref IFSDK_PAUSE pause);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_RenderPage_Continue(IntPtr page, ref IFSDK_PAUSE pause);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDF_RenderPage_Close(IntPtr page);

        /// <summary>
        /// The write struct carries a callback that receives the output in chunks. The flags choose
        /// things such as incremental or full save.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_SaveAsCopy(IntPtr document, ref FPDF_FILEWRITE_ pFileWrite, uint flags);

        /// <summary>
        /// fileVersion uses the same integer form that FPDF_GetFileVersion reports, for example 17
        /// for PDF 1.7.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDF_SaveWithVersion(IntPtr document, ref FPDF_FILEWRITE_ pFileWrite, uint flags, int fileVersion);
        #endregion fpdf_editpage.h
        #region fpdf_catalog.h
        #endregion fpdf_catalog.h
        #region fpdf_dataavail.h
        #endregion fpdf_dataavail.h
        #region fpdf_ext.h
        #endregion fpdf_ext.h
        #region fpdf_signature.h
        #endregion fpdf_signature.h
        #region fpdf_text.h
        /// <summary>
        /// Maps a position in the extracted text, as used by FPDFText_GetText, back to the
        /// character index used by the per-character calls.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetCharIndexFromTextIndex(IntPtr text_page, int nTextIndex);

        #endregion fpdf_text.h
        #region fpdf_edit.h
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDF_GetDefaultTTFMap();

        /// <summary>
        /// Registers a font face name and charset with the mapper handle passed in. It is meant for
        /// use while fonts are being enumerated.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDF_AddInstalledFont(IntPtr mapper, [In][MarshalAs(UnmanagedType.LPStr)] string face, int charset);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDF_SetSystemFontInfo(ref FPDF_SYSFONTINFO pFontInfo);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDF_GetDefaultSystemFontInfo();
        #endregion fpdf_edit.h
        #region fpdf_text.h.h
        /// <summary>
        /// Builds the text layer for an already loaded page. It must be closed with
        /// FPDFText_ClosePage before FPDF_ClosePage is called on that page.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFText_LoadPage(IntPtr page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFText_ClosePage(IntPtr text_page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_CountChars(IntPtr text_page);

        /// <summary>
        /// Returns one UTF-16 code unit widened to uint. A character outside the Basic Multilingual
        /// Plane takes two consecutive indices.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern uint FPDFText_GetUnicode(IntPtr text_page, int index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern double FPDFText_GetFontSize(IntPtr text_page, int index);

        /// <summary>
        /// The output order here is left, right, bottom, top. FPDFText_GetRect and FPDFLink_GetRect
        /// use left, top, right, bottom, so arguments are easy to swap.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFText_GetCharBox(IntPtr text_page, int index, ref double left, ref double right, ref double bottom, ref double top);

        /// <summary>
        /// The tolerances widen the hit area around each character box. The result is negative when
        /// no character is close enough.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetCharIndexAtPos(IntPtr text_page, double x, double y, double xTolerance, double yTolerance);

        /// <summary>
        /// result must have room for count + 1 UTF-16 units, because a terminator is written. The
        /// return value includes that terminator.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetText(IntPtr text_page, int start_index, int count, IntPtr result);

        /// <summary>
        /// Groups the given character range into rectangles, which are then read one by one with
        /// FPDFText_GetRect.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_CountRects(IntPtr text_page, int start_index, int count);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFText_GetRect(IntPtr text_page, int rect_index, ref double left, ref double top, ref double right, ref double bottom);

        /// <summary>
        /// Passing ref buffer[0] of a ushort array gives the native side the array's address. This
        /// works because ushort is blittable and the element is pinned for the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetBoundedText(IntPtr text_page, double left, double top, double right, double bottom, ref ushort buffer, int buflen);

        /// <summary>
        /// findwhat must point at a null-terminated UTF-16 string, such as ref chars[0]. The
        /// returned search handle is advanced with FindNext or FindPrev and released with
        /// FPDFText_FindClose.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFText_FindStart(IntPtr text_page, ref ushort findwhat, uint flags, int start_index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_FindNext(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_FindPrev(IntPtr handle);

        /// <summary>
        /// Valid only after FindNext or FindPrev has returned nonzero. It gives the first character
        /// index of the current match, and GetSchCount gives its length.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetSchResultIndex(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFText_GetSchCount(IntPtr handle);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFText_FindClose(IntPtr handle);

        /// <summary>
        /// Detects URLs in the plain page text, not link annotations. The handle must be closed
        /// with FPDFLink_CloseWebLinks.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDFLink_LoadWebLinks(IntPtr text_page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFLink_CountWebLinks(IntPtr link_page);

        /// <summary>
        /// With buflen 0 it returns the needed size in UTF-16 units, including the terminator, so
        /// the buffer can be allocated before a second call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFLink_GetURL(IntPtr link_page, int link_index, ref ushort buffer, int buflen);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFLink_CountRects(IntPtr link_page, int link_index);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFLink_GetRect(IntPtr link_page, int link_index, int rect_index, ref double left, ref double top, ref double right, ref double bottom);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFLink_CloseWebLinks(IntPtr link_page);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_SetMediaBox(IntPtr page, float left, float bottom, float right, float top);


        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_SetCropBox(IntPtr page, float left, float bottom, float right, float top);


        /// <summary>
        /// Returns nonzero only when the page defines the box. Otherwise the ref values should not
        /// be relied on.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_GetMediaBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_GetCropBox(IntPtr page, ref float left, ref float bottom, ref float right, ref float top);


        /// <summary>
        /// Applies the matrix to the page content and clips it to the rectangle in one call. Both
        /// structs are passed by reference.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern int FPDFPage_TransFormWithClip(IntPtr page, ref FS_MATRIX matrix, ref FS_RECTF clipRect);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPageObj_TransformClipPath(IntPtr page_object, double a, double b, double c, double d, double e, double f);

        /// <summary>
        /// Creates a rectangular clip path owned by the caller. It stays alive after
        /// FPDFPage_InsertClipPath and must still be freed with FPDF_DestroyClipPath.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern IntPtr FPDF_CreateClipPath(float left, float bottom, float right, float top);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDF_DestroyClipPath(IntPtr clipPath);

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        internal static extern void FPDFPage_InsertClipPath(IntPtr page, IntPtr clipPath);
        #endregion fpdf_text.h.h
#region fpdfview.h
		#region External Methods
		/// <summary>
		/// Must run before any other call here. These declarations leave the calling convention at
		/// its default, which on Windows is Winapi, the same as StdCall on x86.
		/// </summary>
		[DllImport(DllName)]
		internal static extern void FPDF_InitLibrary();

		[DllImport(DllName)]
		internal static extern void FPDF_InitLibraryWithConfig(ref FPDF_LIBRARY_CONFIG_ config);

		[DllImport(DllName)]
		internal static extern void FPDF_DestroyLibrary();

		[DllImport(DllName)]
		internal static extern void FPDF_SetSandBoxPolicy(uint policy, int enable);

		/// <summary>
		/// Returns IntPtr.Zero on failure. FPDF_GetLastError, called right after, gives the reason.
		/// </summary>
		[DllImport(DllName)]
		internal static extern IntPtr FPDF_LoadDocument([In][MarshalAs(UnmanagedType.LPStr)] string file_path,
			[In][MarshalAs(UnmanagedType.LPStr)] string password);

		/// <summary>
		/// The memory at data_buf is read by the document as long as it stays open. It must stay
		/// pinned or unmanaged, and unfreed, until FPDF_CloseDocument.
		/// </summary>
		[DllImport(DllName)]
		internal static extern IntPtr FPDF_LoadMemDocument(IntPtr data_buf, int size, [In][MarshalAs(UnmanagedType.LPStr)] string password);

		/// <summary>
		/// The file-access struct supplies a read callback that the document keeps using after this
		/// call returns.
		/// </summary>
		[DllImport(DllName)]
		internal static extern IntPtr FPDF_LoadCustomDocument(ref FPDF_FILEACCESS pFileAccess, [In][MarshalAs(UnmanagedType.LPStr)] string password);

		[DllImport(DllName)]
		internal static extern int FPDF_GetFileVersion(IntPtr doc, ref int fileVersion);

        [DllImport(DllName)]
        internal static extern uint FPDF_GetLastError();

		[DllImport(DllName)]
		internal static extern uint FPDF_GetDocPermissions(IntPtr document);

		[DllImport(DllName)]
		internal static extern int FPDF_GetSecurityHandlerRevision(IntPtr document);

		[DllImport(DllName)]
		internal static extern int FPDF_GetPageCount(IntPtr document);

		[DllImport(DllName)]
		internal static extern IntPtr FPDF_LoadPage(IntPtr document, int page_index);
		
		[DllImport(DllName)]
		internal static extern double FPDF_GetPageWidth(IntPtr page);
		
		[DllImport(DllName)]
		internal static extern double FPDF_GetPageHeight(IntPtr page);
		
		/// <summary>
		/// Reads the size without loading the page and returns nonzero on success. An A4 page gives
		/// about 595 by 842 points.
		/// </summary>
		[DllImport(DllName)]
		internal static extern int FPDF_GetPageSizeByIndex (IntPtr document, int page_index, ref double width, ref double height);

		/// <summary>
		/// dc is a Windows device context. The rotate value counts quarter turns, as in
		/// FPDFPage_SetRotation.
		/// </summary>
		[DllImport(DllName)]
		internal static extern void FPDF_RenderPage(IntPtr dc, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags);

		[DllImport(DllName)]
		internal static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int flags);
		
		[DllImport(DllName)]
		internal static extern void FPDF_ClosePage(IntPtr page);

		[DllImport(DllName)]
		internal static extern void FPDF_CloseDocument(IntPtr document);

		/// <summary>
		/// Inverse of FPDF_PageToDevice. Both need the same start, size and rotate values that were
		/// used to render, or the points will not line up.
		/// </summary>
		[DllImport(DllName)]
		internal static extern void FPDF_DeviceToPage(IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, int device_x, int device_y, ref double page_x, ref double page_y);

		[DllImport(DllName)]
		internal static extern void FPDF_PageToDevice(IntPtr page, int start_x, int start_y, int size_x, int size_y, int rotate, double page_x, double page_y, ref int device_x, ref int device_y);

		/// <summary>
		/// A nonzero alpha gives a 4-byte-per-pixel BGRA bitmap. The handle must be freed by the
		/// caller.
		/// </summary>
		[DllImport(DllName)]
		internal static extern IntPtr FPDFBitmap_Create(int width, int height, int alpha);

		/// <summary>
		/// Passing IntPtr.Zero as first_scan lets the library allocate the pixels. With a 4-byte
		/// format and width 100, the stride is 400 bytes.
		/// </summary>
		[DllImport(DllName)]
		internal static extern IntPtr FPDFBitmap_CreateEx(int width, int height, int format, IntPtr first_scan, int stride);

		/// <summary>
		/// color is 0xAARRGGBB, so 0xFFFFFFFF fills the area with opaque white, as is usually done
		/// before rendering a page.
		/// </summary>
		[DllImport(DllName)]
		internal static extern void FPDFBitmap_FillRect(IntPtr bitmap,int left,int top,int width,int height,uint color);
		#endregion External Methods
		#endregion fpdfview.h
    }
}
