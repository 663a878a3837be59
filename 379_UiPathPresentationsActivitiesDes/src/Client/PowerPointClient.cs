/*
 * Implements the PowerPoint client by opening a presentation through
 * PresentationApplicationFactory for each call and disposing of it when the call ends. The
 * window-handle methods attach to a presentation open in that window and leave the document open
 * on dispose. The file-path export opens the file hidden and closes it afterwards. GetSelection
 * turns the selected shapes into text or table elements that carry their shape Id and caret or
 * focus data, and Replace and Insert send such elements back through the presentation's slide
 * operations. PowerPointRange, PowerPointTextElement and PowerPointTableElement are plain value
 * holders returned to callers.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UiPath.Presentations.Windows.Models;
using UiPath.Presentations.Activities.Design.Client.Contracts;
using System.Data;
using System.Text;

namespace UiPath.Presentations.Activities.Design.Client
{
	public class PowerPointClient : IPowerPointClient
	{
		public void ExportToPdf(int hwnd, string fileName, int slideStartNumber, int slideEndNumber)
		{
			using var presentation = GetPresentation(hwnd);
			presentation.SlideOperations.ExportToPdf(fileName, slideStartNumber, slideEndNumber);
		}
		
		public void ExportToPdf(string pptFilePath, string pdfFilePath, int slideStartNumber, int slideEndNumber)
		{
			// Opens the file by path without a window, hidden, and does not create it if it is
			// missing. CloseDocumentOnDispose is true, so disposing closes the document once the
			// PDF is written.
			var presentation = new PresentationApplicationFactory(new PresentationArguments()
			{ AutoSave = false, CreateIfNotExists = false, ReadOnly = false, CloseDocumentOnDispose = true, Path = pptFilePath, Visible = false, CreateWindow = false },
			UiPath.Presentations.Helpers.PowerPointRefCountInstanceManager.InstanceManager)
			.Create(onlyIfFileIsOpened: false, attachToAnyPresentation: false);
            using var presentationTemp = presentation;
            presentation.SlideOperations.ExportToPdf(pdfFilePath, slideStartNumber, slideEndNumber);
			
		}

		public IPowerPointRange GetSelection(int hwnd)
		{
			using var presentation = GetPresentation(hwnd);

			int slideNumber = presentation.SlideOperations.GetCurrentSlideNumber();
			int slideCount = presentation.NumberOfSlides;

			var selectedElements = presentation.SlideOperations.GetSelectedElements();
			var selectionInfo = new PowerPointTextSelectionInfo();
			var tableSelectionInfo = new PowerPointTableSelectionInfo();

			// Selection info is read only when exactly one element is selected; otherwise every
			// element gets default-constructed selection data.
			if (selectedElements.Count == 1) {
				var genericInfo = presentation.SlideOperations.GetSelectionInfo();
				if (genericInfo != null) {
					// The returned info is one of the two struct types. The nullable as-cast keeps
					// whichever one matches, and the other falls back to a default-constructed
					// value.
					selectionInfo = genericInfo as PowerPointTextSelectionInfo? ?? new PowerPointTextSelectionInfo();
					tableSelectionInfo = genericInfo as PowerPointTableSelectionInfo? ?? new PowerPointTableSelectionInfo();
				}
			}

			// Each entry's Key becomes the element Id. A DataTable value yields a table element,
			// and any other value is cast to string for a text element.
			var elements = selectedElements.Select(x => 
			{
				if (x.Value is DataTable dataTable) return new PowerPointTableElement(dataTable, x.Key, tableSelectionInfo.FocusedRowNumber, tableSelectionInfo.FocusedColumnNumber) as IPowerPointElement;
				else return new PowerPointTextElement((string)x.Value, x.Key, selectionInfo.TextSelectionStart, selectionInfo.TextSelectionLength);
			}).ToList();

			return new PowerPointRange(slideNumber, slideCount, elements);
		}

		public IPowerPointTableElement CreateTableElement(DataTable table, IPowerPointElement originalElement = null)
		{
			// With no original element, the Id is 0.
			return new PowerPointTableElement(table, id: originalElement?.Id ?? 0);
		}

		public IPowerPointTextElement CreateTextElement(string text, IPowerPointElement originalElement = null)
		{
			return new PowerPointTextElement(text, id: originalElement?.Id ?? 0);
		}

		public void Replace(int hwnd, int slideNumber, IReadOnlyList<IPowerPointElement> elements)
		{
			using var presentation = GetPresentation(hwnd);

			// The slide is selected first, so each replacement, addressed by shape Id, acts on
			// that slide. An element that matches neither interface is skipped.
			presentation.SlideOperations.SelectSlide(slideNumber);
			foreach (var element in elements)
			{
				if (element is IPowerPointTextElement textElement) presentation.SlideOperations.ReplaceText(textElement.Text, textElement.Id);
                if (element is IPowerPointTableElement tableElement) presentation.SlideOperations.ReplaceTable(tableElement.Table, tableElement.Id);
            }
        }

		public void Insert(int hwnd, int slideNumber, IReadOnlyList<IPowerPointElement> elements)
		{
			using var presentation = GetPresentation(hwnd);
			
			// Inserts create new shapes on the selected slide, so element Ids are not used here.
			presentation.SlideOperations.SelectSlide(slideNumber);
			foreach (var element in elements)
			{
				if (element is IPowerPointTextElement textElement) presentation.SlideOperations.CreateText(textElement.Text);
				if (element is IPowerPointTableElement tableElement) presentation.SlideOperations.CreateTable(tableElement.Table);
			}
		}

		public void Insert(int hwnd, int slideNumber, IPowerPointTextElement element, string text)
		{
			using var presentation = GetPresentation(hwnd);

			// Writes the text into the existing shape with the element's Id, using the span given
			// by SelectionStart and SelectionLength.
			presentation.SlideOperations.InsertText(slideNumber, element.Id, element.SelectionStart, element.SelectionLength, text);
		}

		public void Insert(int hwnd, int slideNumber, IPowerPointTableElement element, DataTable table)
		{
			using var presentation = GetPresentation(hwnd);

			// Only the focused row number is passed; the focused column is not used.
			presentation.SlideOperations.InsertTable(slideNumber, element.Id, table, element.FocusedRowNumber);
		}

		/// <summary>
		/// Attaches by window handle with onlyIfFileIsOpened set and the default COM instance
		/// manager. CloseDocumentOnDispose is false, so the callers' using statements release the
		/// handle without closing the open document.
		/// </summary>
		private IPresentation GetPresentation(int hwnd)
		{
			var presentation = new PresentationApplicationFactory(new PresentationArguments()
			{ AutoSave = false, CreateIfNotExists = false, ReadOnly = false, CloseDocumentOnDispose = false, WindowHandle = hwnd },
			new UiPath.Presentations.Helpers.PowerPointDefaultComInstanceManager())
			.Create(onlyIfFileIsOpened: true, attachToAnyPresentation: false);

			return presentation;
		}
	}

	internal class PowerPointRange : IPowerPointRange
	{
		public int SlideNumber { get; }
		public int SlideCount { get; }
		public IReadOnlyList<IPowerPointElement> Elements { get; }

		public PowerPointRange(int slideNumber, int slideCount, IReadOnlyList<IPowerPointElement> elements = null)
		{
			SlideNumber = slideNumber;
			SlideCount = slideCount;
			// A null element list becomes an empty array, so Elements is never null.
			Elements = elements ?? Array.Empty<IPowerPointElement>();
		}
	}

	internal class PowerPointTextElement : IPowerPointTextElement
	{
		public int Id { get; set; }
		public string Text { get; }
		public int SelectionStart { get; }
		public int SelectionLength { get; }

		public PowerPointTextElement(string text, int id = 0, int selectionStart = 0, int selectionLength = 0)
		{
			Text = text;
			Id = id;
			SelectionStart = selectionStart;
			SelectionLength = selectionLength;
		}
	}

	internal class PowerPointTableElement : IPowerPointTableElement
	{
		public int FocusedRowNumber { get; }
		public int FocusedColumnNumber { get; }
		public int Id { get; }
		public DataTable Table { get; }

		public PowerPointTableElement(DataTable table, int id = 0, int focusedRowNumber = 0, int focusedColumnNumber = 0)
		{
			Id = id;
			Table = table;
			FocusedRowNumber = focusedRowNumber;
			FocusedColumnNumber = focusedColumnNumber;
		}

        /// <summary>
        /// Returns tab-separated text: a header line of column names, then one line per row. For
        /// columns A and B holding the rows (1, 2) and (3, 4), the result is "A\tB", "1\t2" and
        /// "3\t4" joined by newlines, with no trailing newline.
        /// </summary>
        public override string ToString()
        {
            var builder = new StringBuilder();
            builder.Append(string.Join("\t", Table.Columns.Cast<DataColumn>().Select(x => x.ColumnName))).AppendLine();
            builder.Append(string.Join(Environment.NewLine, Table.Select().Select(x => string.Join("\t", x.ItemArray))));
            return builder.ToString();
        }
    }
}
