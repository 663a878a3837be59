/*
 * Contract for a client that reads and edits PowerPoint presentations from design-time code. The
 * window-handle overloads act on a presentation already open in a window, while the path overload
 * of ExportToPdf opens the file itself.
 */
using System.Collections.Generic;
using UiPath.Presentations.Windows.Models;
using System.Data;

namespace UiPath.Presentations.Activities.Design.Client.Contracts
{
	public interface IPowerPointClient
	{
		void ExportToPdf(int hwnd, string filePath, int slideStartNumber, int slideEndNumber);
		void ExportToPdf(string pptFilePath, string pdfFilePath, int slideStartNumber, int slideEndNumber);
		IPowerPointRange GetSelection(int hwnd);
		void Replace(int hwnd, int slideNumber, IReadOnlyList<IPowerPointElement> elements);
		void Insert(int hwnd, int slideNumber, IReadOnlyList<IPowerPointElement> elements);
		void Insert(int hwnd, int slideNumber, IPowerPointTextElement element, string text);
		void Insert(int hwnd, int slideNumber, IPowerPointTableElement element, DataTable table);

		/// <summary>
		/// Passing an original element carries its Id over, so the result can target that shape.
		/// </summary>
		IPowerPointTableElement CreateTableElement(DataTable table, IPowerPointElement originalElement = default);
		IPowerPointTextElement CreateTextElement(string text, IPowerPointElement originalElement = default);
	}
}
