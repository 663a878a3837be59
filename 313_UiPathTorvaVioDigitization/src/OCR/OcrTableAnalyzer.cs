/*
 * Adapts an IOcrTableDetector to the ITableDetector contract used elsewhere. Detect forwards the
 * page directly, while Process first converts each table area Box into an integer Rectangle. Both
 * routes pass the detector's result through MapProcessingResult, which copies each detected
 * table's rows, columns, confidence and rotation into the data-layer TableProcessingResult.
 */
using UiPath.TorvaVio.OCR.TableDetection;
using System.Collections.Immutable;
using System.Drawing;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Digitization.PDF.Tables;
using UiPath.TorvaVio.TableProcessing;
using TableProcessingResult = UiPath.TorvaVio.Data.Tables.TableProcessingResult;

namespace UiPath.TorvaVio.Digitization.OCR
{
	/// <summary>
	/// Class used to call methods from ITableDetector and apply table analyzer on ocr tokens.
	/// </summary>
	internal class OcrTableAnalyzer : ITableDetector
	{
		private readonly IOcrTableDetector _ocrTableDetector;

		public OcrTableAnalyzer(IOcrTableDetector ocrTableDetector)
		{
			_ocrTableDetector = ocrTableDetector;
		}

		public ImmutableArray<TableProcessingResult> Detect(
			PageWithTokens page,
			string correlationId)
		{
			return MapProcessingResult(_ocrTableDetector.Detect(page, correlationId));
		}

		public ImmutableArray<TableProcessingResult> Process(
			PageWithTokens page,
			ImmutableArray<Box> tableAreas,
			string correlationId)
		{
			// The (int) casts truncate toward zero rather than round, so a Box with Left 10.7 and
			// Width 5.9 becomes a Rectangle with X 10 and Width 5.
			var rectangels = ImmutableArray.CreateRange(
				tableAreas,
				(b) => new Rectangle((int)b.Left, (int)b.Top, (int)b.Width, (int)b.Height));
			return MapProcessingResult(_ocrTableDetector.Process(page, rectangels, correlationId));
		}

		public static ImmutableArray<TableProcessingResult> MapProcessingResult(
			UiPath.TorvaVio.TableProcessing.TableProcessingResult result)
		{
			// Produces one mapped result per entry in result.Tables, keeping their order; a result
			// with no tables gives an empty array.
			return ImmutableArray.CreateRange(result.Tables, MapTableProcessingResult);
		}

		private static TableProcessingResult MapTableProcessingResult(ProcessedTable result)
		{
			return new TableProcessingResult(result.Rows, result.Columns, result.Confidence, result.Rotation);
		}
	}
}
