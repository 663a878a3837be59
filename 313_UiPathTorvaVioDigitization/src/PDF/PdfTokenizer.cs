/*
 * Turns a PDF stream into one task per page, each producing a RawPage. A page gets the OCR route
 * when the force flag is set, when the document metadata names a listed creator tool, or when
 * PdfPageImageProcessor judges the page's own text insufficient. Otherwise it gets the text route.
 * Documents with several pages are first split into one in-memory single-page PDF per page, and
 * these are evaluated lazily as the caller enumerates. The text route reads tokens with
 * PdfPageTextExtractor and runs the table detector on the thread pool. The OCR route rewinds the
 * stream, hands it to the image tokenizer and stamps the page number onto the result.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Digitization.PDF.Tables;
using UiPath.TorvaVio.Digitization.Tokenization;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.PDF
{
	/// <summary>
	/// Class is used to analyze pdf files and extract their tokens.
	/// </summary>
	internal sealed class PdfTokenizer : ITokenizer
	{
		/// <summary>
		/// Any files producted by these applications will be processed with OCR
		/// </summary>
		private static readonly string[] s_needOcrTags = { "prepressmac1", "Adobe Illustrator" };

		private readonly ITableDetector _tableDetector;

		private readonly IImageTokenizer _imageTokenizer;

		private readonly bool _forceApplyOcr;

		/// <summary>
		/// Runs once before the first use of the type, so a license check precedes any PdfDocument
		/// being opened here.
		/// </summary>
		static PdfTokenizer()
		{
			PdfLicenseManager.EnsureValidLicense(false);
		}

		public PdfTokenizer(IImageTokenizer imageTokenizer, ITableDetector tableAnalyzer, bool forceApplyOcr)
		{
			_imageTokenizer = imageTokenizer;
			_tableDetector = tableAnalyzer;
			_forceApplyOcr = forceApplyOcr;
		}

		/// <summary>
		/// The comparison is exact and case-sensitive, so "application/PDF" or a value with a
		/// charset parameter returns false.
		/// </summary>
		public bool CanProcess(string contentType)
		{
			string type = contentType;
			return type == "application/pdf";
		}

		public IEnumerable<PageTask<RawPage>> Tokenize(string correlationId, Content content, CancellationToken token)
		{
			try
			{
				// Only exceptions raised while TokenizeDocument runs are wrapped; for multi-page
				// input, per-page failures surface later as faulted page tasks instead.
				return TokenizeDocument(correlationId, content.GetStream(), token);
			}
			catch (Exception ex)
			{
				throw new TokenizationException(ex, "Unable to process PDF document {0}", correlationId);
			}
		}

		private IEnumerable<PageTask<RawPage>> TokenizeDocument(
			string correlationId,
			Stream content,
			CancellationToken token)
		{
			Check.NotNull(content, nameof(content));

			using (PdfDocument document = new PdfDocument(content, PdfStreamProvider.Configuration))
			{
				token.ThrowIfCancellationRequested();

				// Read document once and check if we need OCR
				bool needsOcr = DocumentNeedsOcr(document, correlationId);
				// Every page is copied into a buffer before the source document is disposed, which
				// lets EnumeratePages run after this using block has ended.
				if (document.PageCount > 1)
				{
					// For multiple pages the page buffers are created here so that the stream can be disposed
					// of fast. This way the memory footprint is reduced (less to keep references to, in case
					// an exception is thrown and gets stored in a Task)
					ImmutableArray<Stream> pageBuffers = Enumerable.Range(0, document.PageCount)
						.Select((i) => GetPageBuffer(document, i))
						.ToImmutableArray();

					// EnumeratePages is an iterator, so the per-page OCR checks and task creation
					// happen only as the caller enumerates, one page at a time.
					return EnumeratePages(pageBuffers, correlationId, needsOcr, token);
				}

				// For single page documents we process them right away
				if (!(needsOcr || PageNeedsOcr(correlationId, content)))
				{
					// The text-route task is created inside the using block, while the document is
					// still open.
					return ImmutableArray.Create(
						new PageTask<RawPage>(
							TryProcessPdfOnlyPage(document, content, 0, correlationId, _tableDetector, token)));
				}
			}

			// Reached when a single-page document needs OCR; the original content stream is reused
			// and TokenizePageImage rewinds it before reading.
			return ImmutableArray.Create(
				new PageTask<RawPage>(
					TokenizePageImage(correlationId, 0, content, _imageTokenizer, token),
					true));
		}

		private IEnumerable<PageTask<RawPage>> EnumeratePages(
			ImmutableArray<Stream> pageBuffers,
			string correlationId,
			bool documentNeedsOcr,
			CancellationToken token)
		{
			for (int i = 0; i < pageBuffers.Length; i++)
			{
				PageTask<RawPage> pageTask;
				try
				{
					token.ThrowIfCancellationRequested();
					// Page indexes are zero-based, so the first page of "doc" gets the id
					// "doc_Page_0".
					string psglComelationId = string.Format(
						CultureInfo.InvariantCulture, "{0}_Page_{1}", correlationId, i);

					bool needsOcr = documentNeedsOcr || PageNeedsOcr(psglComelationId, pageBuffers[i]);
					pageTask = new PageTask<RawPage>(ProcessPageDocument(psglComelationId, needsOcr, i, pageBuffers[i], _imageTokenizer, _tableDetector, token), needsOcr);
				}
				catch (Exception ex)
				{
					// A failure on one page becomes a faulted task for that page, so enumeration
					// continues with the remaining pages.
					TaskCompletionSource<RawPage> completion = new TaskCompletionSource<RawPage>();
					completion.SetException(ex);
					pageTask = new PageTask<RawPage>(completion.Task);
				}

				yield return pageTask;
			}
		}

		private bool PageNeedsOcr(string correlationId, Stream buffer)
		{
			if (_forceApplyOcr)
			{
				return true;
			}

			// Each buffer holds a one-page PDF, so its page is always at index 0.
			using (PdfDocument document = new PdfDocument(buffer, PdfStreamProvider.Configuration))
			{
				PdfPage page = document.GetPage(0);
				ImmutableArray<RawToken> existingText = PdfPageTextExtractor.ReadTokens(page, correlationId);
				return PdfPageImageProcessor.PageNeedsOcr(correlationId, page, existingText);
			}
		}

		private static async Task<RawPage> ProcessPageDocument(
			string correlationId,
			bool needsOcr,
			int pageNumber,
			Stream buffer,
			IImageTokenizer tokenizer,
			ITableDetector tableDetector,
			CancellationToken token)
		{
			// This method takes ownership of the page buffer and disposes it after either route
			// finishes.
			using (buffer)
			{
				if (!needsOcr)
				{
					token.ThrowIfCancellationRequested();
					using (PdfDocument pageDoc = new PdfDocument(buffer, PdfStreamProvider.Configuration))
					{
						return await TryProcessPdfOnlyPage(pageDoc, buffer, pageNumber, correlationId, tableDetector, token)
							.ConfigureAwait(false);
					}
				}

				token.ThrowIfCancellationRequested();
				return await TokenizePageImage(correlationId, pageNumber, buffer, tokenizer, token).ConfigureAwait(false);
			}
		}

		private static async Task<RawPage> TryProcessPdfOnlyPage(
			PdfDocument document,
			Stream buffer,
			int pageNumber,
			string correlationId,
			ITableDetector detector,
			CancellationToken token)
		{
			// The document passed in holds a single page; pageNumber serves only to label the
			// resulting RawPage.
			PdfPage page = document.GetPage(0);

			ImmutableArray<RawToken> tokens = PdfPageTextExtractor.ReadTokens(page, correlationId);
			Size pageSize = PdfHelper.GetAdjustedPageSize(page);
			// Every token's box is passed to PageWithTokens as a table area.
			ImmutableArray<Box> tableAreas = tokens.Select(t => t.Token.Box).ToImmutableArray();
			return await CreatePageWithTables(
				PageWithTokens.Create(buffer, tableAreas, ProcessingSource.PdfText),
				pageNumber,
				correlationId,
				token,
				pageSize,
				tokens,
				detector).ConfigureAwait(false);
		}

		private static async Task<RawPage> TokenizePageImage(
			string correlationId,
			int pageNumber,
			Stream buffer,
			IImageTokenizer tokenizer,
			CancellationToken token)
		{
			// Rewinding is required because the stream may already have been read by PDF parsing,
			// which would leave the position at its end.
			buffer.Seek(0, SeekOrigin.Begin);

			RawPage rawPage = await tokenizer.TokenizeImage(correlationId, buffer, token)
				.ConfigureAwait(false);
			// The image tokenizer only sees a single-page buffer, so the original page index is
			// reapplied here.
			return rawPage.WithPageNumber(pageNumber);
		}

		private static async Task<RawPage> CreatePageWithTables(
			PageWithTokens page,
			int pageNumber,
			string correlationId,
			CancellationToken token,
			Size size,
			ImmutableArray<RawToken> tokens,
			ITableDetector tableDetector)
		{
			token.ThrowIfCancellationRequested();

			// Passing the token to Task.Run only stops the detection from starting; once Detect is
			// running it is not interrupted.
			ImmutableArray<TableProcessingResult> tables = await Task.Run(() => tableDetector.Detect(page, correlationId), token)
				.ConfigureAwait(false);

			return new RawPage(
				pageNumber,
				size.Width,
				size.Height,
				tokens,
				TokenizationContext.PdfContext,
				tables,
				ImmutableArray<OriginalWord>.Empty);
		}

		private static Stream GetPageBuffer(PdfDocument document, int page)
		{
			// The caller owns the returned stream; on failure it is disposed here before the
			// exception is rethrown.
			Stream buffer = new MemoryStream();
			try
			{
				using (PdfDocument pageDoc = document.CopyPages(page, 1))
				{
					pageDoc.Save(buffer);
				}

				// The stream is rewound so that later readers start at the beginning of the saved
				// page.
				buffer.Seek(0, SeekOrigin.Begin);
				return buffer;
			}
			catch (Exception ex)
			{
				buffer.Dispose();
				Trace.TraceWarning(
					string.Format(
						CultureInfo.CurrentCulture,
						"Exception when trying to create a page buffer for the PdfDocument: {0}",
						ex));
				throw;
			}
		}

		/// <summary>
		/// Indicates if the document needs OCR based on a colection of <see cref="CreatorToolProperties"/> 
		/// and <see cref="s_needOcrTags"/>.
		/// </summary>
		private bool DocumentNeedsOcr(PdfDocument document, string correlationId)
		{
			if (_forceApplyOcr)
			{
				return true;
			}

			try
			{
				// Returns true on the first property that matches any tag; an exception while
				// reading metadata is logged and treated as not needing OCR.
				foreach (string property in CreatorToolProperties(document))
				{
					foreach (string tag in s_needOcrTags)
					{
						if (AreSameName(property, tag))
						{
							return true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.TraceWarning("[{0}] Error reading metadata from document: {1}", correlationId, ex);
			}

			return false;
		}

		/// <summary>
		/// Returns all the properties containing the name of the software used for saving the document.
		/// </summary>
		private static IEnumerable<string> CreatorToolProperties(PdfDocument document)
		{
			// Any of these values may be null or empty, and AreSameName returns false for such
			// values.
			if (document.Info != null)
			{
				yield return document.Info.Creator;
				yield return document.Info.Author;
				yield return document.Info.Producer;
			}

			if (document.Metadata?.Basic?.CreatorTool != null)
			{
				yield return document.Metadata.Basic.CreatorTool.Value;
			}
		}

		/// <summary>
		/// Indicates if the first string is equal to the second.
		/// </summary>
		private static bool AreSameName(string first, string second)
		{
			if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
			{
				return false;
			}

			// This is a case-insensitive substring test, so a producer value such as "made with
			// adobe illustrator" matches the tag "Adobe Illustrator".
			return first.IndexOf(second, StringComparison.OrdinalIgnoreCase) >= 0;
		}
	}
}
