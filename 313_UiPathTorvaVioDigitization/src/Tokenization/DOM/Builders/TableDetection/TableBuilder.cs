/*
 * Finds tables in a page's raw tokens and splits the tokens into table content and the tokens left
 * outside any table. BuildTables hands the tokens to TableCanvas, which builds a Canvas and a
 * TableDetector; the detector groups the canvas into segments per row. The detector then treats
 * any row of distinct segments as a possible header and extends it downward while the following
 * rows align with it. It merges the tables through TableMerger, scores them, and keeps only those
 * with confidence of at least .85. TableCanvas maps each kept segment table back to the tokens
 * under its segment boxes, and TableBuilder turns each cell into words and sections. TableCleaner
 * holds heuristics that reject implausible segment tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;

using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
	/// <summary>
	/// Extracts tables from a list of raw tokens and builds a structure of nested tables (<see cref="WordTable"/>).
	/// </summary>
	/// <remarks>
	/// Tokens are grouped into segments, which are maximal contiguous sets of character horizontally packed tokens.
	/// By aligning segments, they're mapped in tables if they're consistent with each other and their surrounding elements.
	/// </remarks>
	internal static class TableBuilder
	{
		/// <summary>
		/// Threshold for the segment coverage ratio above which columns are not considered clearly delimited.
		/// </summary>
		internal const float TableRowCoverageThreshold = .905f;

		/// <summary>
		/// Gets the word tables found in the given tokens.
		/// </summary>
		/// <param name="tokens">The raw tokens</param>
		/// <param name="context">The context of tokens.</param>
		/// <param name="rotation">The page rotation.</param>
		/// <returns>A result comprising the resulting OCRWords and the OCRWordTables found</returns>
		internal static TableBuildingResult BuildTables(ImmutableArray<RawToken> tokens, ImmutableArray<OriginalWord> originalWordsFromSource, TokenizationContext context,
			Rotation rotation, bool useWordIndex, HashSet<LineWord> wordsWithBaseLineNumber)
		{
			// The same TokenTable list feeds two steps: building the word tables and filtering out
			// the tokens they contain.
			var tableTokens = TableCanvas.FindTables(tokens, context.ProcessingSource);
			// Each table's cells become words first; the resulting WordTable is then mapped to
			// sections for the page rotation, keeping its box and dimensions.
			var tables = ImmutableArray.ToImmutableArray(tableTokens.Select(t => ToWordTable(t, originalWordsFromSource, context, useWordIndex, wordsWithBaseLineNumber))
				.Select(t => new ProcessedTable(TableToSectionMapper.Map(t, rotation), t.Box, t.NumberOfColumns, t.NumberOfRows)));
			var remainingTokens = GetTokensOutsideTables(tokens, tableTokens);
			return new TableBuildingResult(remainingTokens, tables);
		}

		private static ImmutableArray<RawToken> GetTokensOutsideTables(ImmutableArray<RawToken> allTokens, ImmutableArray<TokenTable> tables)
		{
			if (tables.IsEmpty)
			{
				return allTokens;
			}
			// The capacity is an estimate of how many tokens stay outside tables, floored at 2.
			// For example, 100 tokens with tables holding 30 gives 70.
			int capacity = Math.Max(2, allTokens.Length - tables.Sum(t => t.TokenCount));
			var result = ImmutableArray.CreateBuilder<RawToken>(capacity);
			foreach (var token in allTokens)
			{
				var isInsideTable = false;
				foreach (var table in tables)
				{
					// A token belongs to the first table whose Contains accepts it, and the search
					// stops there.
					if (table.Contains(token))
					{
						isInsideTable = true;
						break;
					}
				}
				if (!isInsideTable)
				{
					result.Add(token);
				}
			}
			// MoveToImmutable needs Count to equal Capacity exactly, so it is only used on an
			// exact match. With capacity 70 and 70 tokens kept, the buffer is moved; with 68 kept,
			// ToImmutable copies instead.
			return result.Count != capacity ? result.ToImmutable() : result.MoveToImmutable();
		}

		private static WordTable ToWordTable(TokenTable table, ImmutableArray<OriginalWord> originalWordsFromSource, TokenizationContext context, bool useWordIndex, HashSet<LineWord> wordsWithBaseLineNumber)
		{
			// The builders are sized to the exact row and cell counts so that MoveToImmutable
			// below succeeds.
			var cellRows = ImmutableArray.CreateBuilder<WordTable.Row>(table.Rows.Length);
			foreach (var row in table.Rows)
			{
				var cells = ImmutableArray.CreateBuilder<WordTable.Cell>(row.Cells.Length);
				foreach (var cell in row.Cells)
				{
					// Each cell's tokens are built into horizontal lines on their own, and the
					// words of all lines are flattened in line order into a single list for the
					// cell.
					var lines = LineBuilder.BuildHorizontalLines(cell.Tokens, originalWordsFromSource, context, useWordIndex, -1, wordsWithBaseLineNumber);
					var words = ImmutableArray.ToImmutableArray(lines.SelectMany(l => l.Words));
					var builtCell = new WordTable.Cell(cell.Box, words);
					cells.Add(builtCell);
				}
				var builtRow = new WordTable.Row(cells.MoveToImmutable());
				cellRows.Add(builtRow);
			}
			return new WordTable(cellRows.MoveToImmutable(), table.Box);
		}
	}

	internal sealed class TableCanvas
	{
		private readonly TableDetector _tableDetector;
		private readonly ImmutableArray<RawToken> _tokens;

		private TableCanvas(ImmutableArray<RawToken> tokens, ProcessingSource tokenizationOrigin)
		{
			_tokens = tokens;
			// The canvas is built from every token, so segment rows and columns and the boxes
			// derived from them all share its coordinate space.
			_tableDetector = new TableDetector(Canvas.Create(tokens, .5), tokenizationOrigin);
		}

		/// <summary>
		/// Finds tables in the given tokens, groups every table row's tokens together.
		/// </summary>
		/// <param name="tokens">The tokens to find tables for.</param>
		/// <returns>A result consisting of the ungrouped and grouped tokens.</returns>
		public static ImmutableArray<TokenTable> FindTables(ImmutableArray<RawToken> tokens, ProcessingSource tokenizationOrigin)
		{
			// Default or empty arrays return early, before any canvas is created.
			return tokens.IsDefaultOrEmpty ? ImmutableArray<TokenTable>.Empty : new TableCanvas(tokens, tokenizationOrigin).FindTables();
		}

		private ImmutableArray<TokenTable> FindTables()
		{
			var tables = _tableDetector.DetectTables();
			return ImmutableArray.CreateRange(tables, Convert);
		}

		private TokenTable Convert(SegmentTable table)
		{
			return new TokenTable(ImmutableArray.CreateRange(table.Rows, Convert));
		}

		private TokenTable.Row Convert(SegmentTable.Row row)
		{
			// One placeholder cell is built per row and shared by all of that row's empty
			// segments. First requires the row to have at least one non-empty segment.
			var emptyCell = CreateEmptyCell(row);
			var rowBuilder = ImmutableArray.CreateBuilder<TokenTable.Cell>(row.SegmentCount);
			for (int c = 0; c < row.SegmentCount; c++)
			{
				if (row.Segments[c].IsEmpty)
				{
					rowBuilder.Add(emptyCell);
				}
				else
				{
					rowBuilder.Add(new TokenTable.Cell(Convert(row.Segments[c])));
				}
			}
			return new TokenTable.Row(rowBuilder.MoveToImmutable());
		}

		private ImmutableArray<RawToken> Convert(Segment segment)
		{
			var result = ImmutableArray.CreateBuilder<RawToken>();
			foreach (var component in segment.Components)
			{
				var componentRange = new CanvasRange(component.Row, component.Row, component.FirstCol, component.LastCol);
				var componentBox = _tableDetector.Canvas.GetRangeBox(componentRange);
				// A token must overlap a component's box horizontally by half. Vertically it needs
				// .62 on the segment's own row and .5 on other rows. A token can match several
				// components, which adds it more than once.
				double verticalOverlap = component.Row == segment.Row ? .62 : .5;
				result.AddRange(_tokens.Where(t => componentBox.HasVerticalOverlapPercent(t.Token.Box, verticalOverlap) && componentBox.IsHorizontallyOverlapping(t.Token.Box, .5)));
			}
			// Duplicates are only detected between neighbouring entries with equal boxes, so a
			// repeated match must come out adjacent to be removed.
			RemoveDuplicatesDueToHorizontalOverlapping(result);
			if (result.Count == 0)
			{
				// A cell with no matching tokens still gets a single space token, so cells are
				// never empty.
				return ImmutableArray.Create(new RawToken(Token.Space, TokenContext.None));
			}
			return result.ToImmutable();
		}

		private static void RemoveDuplicatesDueToHorizontalOverlapping(ImmutableArray<RawToken>.Builder tokensInCell)
		{
			// The walk runs backward so that RemoveAt does not shift entries not yet visited. For
			// example, boxes A, A, B become A, B.
			for (int i = tokensInCell.Count - 1; i > 0; i--)
			{
				if (tokensInCell[i].Token.Box == tokensInCell[i - 1].Token.Box)
				{
					tokensInCell.RemoveAt(i);
				}
			}
		}

		private TokenTable.Cell CreateEmptyCell(SegmentTable.Row row)
		{
			var nonEmpty = row.Segments.First(s => !s.IsEmpty);
			var segmentRange = new CanvasRange(nonEmpty.Row, nonEmpty.Row, nonEmpty.FirstCol, nonEmpty.LastCol);
			var segmentBox = _tableDetector.Canvas.GetRangeBox(segmentRange);
			// The placeholder has a near-zero box at the top of the row's first non-empty segment,
			// so the empty cell still carries the row's vertical position.
			var nonEmptyToken = Token.Space.WithBox(Box.CreateUnchecked(segmentBox.Top, double.Epsilon, double.Epsilon, double.Epsilon));
			return new TokenTable.Cell(ImmutableArray.Create(new RawToken(nonEmptyToken, TokenContext.None)));
		}
	}

	internal static class TableCleaner
	{
		internal static void RemoveFalsePositives(ImmutableArray<SegmentTable>.Builder tables, int pageWidth, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
		{
			// The walk runs backward so that RemoveAt does not skip tables. The checks
			// short-circuit, and the proximity check only runs for tables with fewer than five
			// full rows.
			for (int i = tables.Count - 1; i >= 0; i--)
			{
				var table = tables[i];
				bool isWronglyDetected = IsTooShort(table) ||
										 HasDegenerateColumns(table) ||
										 HasUnclearlyDelimitedColumns(table, pageWidth) ||
										 HasColumnsTooFarApart(table, pageWidth) ||
										 (table.GetNumberOfFullRows() < 5 && IsTooCloseToOtherContent(table, segmentsByRow));
				if (isWronglyDetected)
				{
					tables.RemoveAt(i);
				}
			}
		}

		private static bool IsTooShort(SegmentTable table)
		{
			// A full row has a non-empty segment in every column.
			return table.GetNumberOfFullRows() < 3;
		}

		private static bool HasDegenerateColumns(SegmentTable table)
		{
			// The first full row is treated as the header. If no row is full, the index ends at
			// RowCount, nothing is counted, and every column reads zero.
			int firstFullRowIndex = 0;
			while (firstFullRowIndex < table.RowCount)
			{
				if (table.Rows[firstFullRowIndex].Segments.Count(s => !s.IsEmpty) == table.ColumnCount)
				{
					break;
				}
				firstFullRowIndex++;
			}
			int[] nonEmptySegmentsOverRowsPerColumn = new int[table.ColumnCount];
			// For example, with 4 columns, row 0 full, and column 2 empty in every later row, the
			// count for column 2 stays 0 and the table is degenerate.
			for (int rowIndex = firstFullRowIndex + 1; rowIndex < table.RowCount; rowIndex++)
			{
				for (int columnIndex = 0; columnIndex < table.ColumnCount; columnIndex++)
				{
					nonEmptySegmentsOverRowsPerColumn[columnIndex] += table.Rows[rowIndex].Segments[columnIndex].IsEmpty ? 0 : 1;
				}
			}
			for (int i = 0; i < table.ColumnCount; i++)
			{
				// At least one column contains no content (apart from possibly the header)
				if (nonEmptySegmentsOverRowsPerColumn[i] == 0)
				{
					return true;
				}
			}
			return false;
		}

		private static bool HasUnclearlyDelimitedColumns(SegmentTable table, int pageWidth)
		{
			// If the coverage is too high, there's a high risk of unclear delimitation between columns.
			return GetCoverageRelativeToOwnWidth(table, pageWidth) > TableBuilder.TableRowCoverageThreshold;
		}

		private static double GetCoverageRelativeToOwnWidth(SegmentTable table, int pageWidth)
		{
			// Bits are indexed by canvas column, so segment columns must lie within [0,
			// pageWidth).
			var coveredColumns = new BitArray(pageWidth);
			// Row 0, the header, is skipped here, so only body rows count toward coverage.
			for (int i = 1; i < table.RowCount; i++)
			{
				for (int j = 0; j < table.ColumnCount; j++)
				{
					var segment = table.Rows[i].Segments[j];
					if (!segment.IsEmpty)
					{
						for (int k = segment.FirstCol; k <= segment.LastCol; k++)
						{
							coveredColumns[k] = true;
						}
					}
				}
			}
			int coveredSegmentLength = 0;
			for (int k = 0; k < coveredColumns.Count; k++)
			{
				if (coveredColumns[k])
				{
					coveredSegmentLength++;
				}
			}
			// The covered columns are divided by the table box's inclusive width. For example,
			// Left 10 and Right 109 give 100; with 92 columns covered the ratio is .92, which
			// exceeds .905 and rejects the table.
			return coveredSegmentLength / (double)(table.Box.Right - table.Box.Left + 1);
		}

		private static bool HasColumnsTooFarApart(SegmentTable table, int pageWidth)
		{
			var coveredColumns = new BitArray(pageWidth);
			// Unlike the coverage check, this one includes the header row.
			for (int i = 0; i < table.RowCount; i++)
			{
				for (int j = 0; j < table.ColumnCount; j++)
				{
					var segment = table.Rows[i].Segments[j];
					if (!segment.IsEmpty)
					{
						for (int k = segment.FirstCol; k <= segment.LastCol; k++)
						{
							coveredColumns[k] = true;
						}
					}
				}
			}
			// Each pass skips a run of uncovered columns. A run counts as a hole only if it starts
			// after column 0, ends before the last column, and spans more than half the page. For
			// example, on a 1000-wide page an uncovered run from 200 to 759 is 560/1000, which is
			// .56, so it counts.
			for (int k = 0; k < pageWidth; k++)
			{
				int firstCol = k;
				while (k < pageWidth && !coveredColumns[k])
				{
					k++;
				}
				// Found a hole in the table
				if (firstCol > 0 && k < pageWidth - 1 && (k - firstCol) / (double)pageWidth > .5)
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsTooCloseToOtherContent(SegmentTable table, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
		{
			// The distance is the average number of blank rows plus one, with a minimum of 2, and
			// up to distance − 1 rows are checked on each side. An average of 1 checks only the
			// adjacent rows; an average of 3 checks three rows above and three below.
			int distance = Math.Max(table.GetAverageDistanceBetweenRows() + 1, 2);
			int firstRow = table.Box.Top;
			int firstCheckedRow;
			// segmentsByRow is indexed by canvas row, so the table's Top and Bottom index into it
			// directly.
			for (firstCheckedRow = firstRow - 1; firstCheckedRow >= 0 && firstRow - firstCheckedRow < distance; firstCheckedRow--)
			{
				if (!segmentsByRow[firstCheckedRow].IsEmpty)
				{
					return true;
				}
			}
			int lastRow = table.Box.Bottom;
			int lastCheckedRow;
			for (lastCheckedRow = lastRow + 1;lastCheckedRow < segmentsByRow.Length && lastCheckedRow - lastRow < distance; lastCheckedRow++)
			{
				if (!segmentsByRow[lastCheckedRow].IsEmpty)
				{
					return true;
				}
			}
			return false;
		}
	}

	internal static class TableDetectionExtensions
	{
		internal static bool IsBetween(this int x, int a, int b)
		{
			// Check.Condition enforces that the range bounds are ordered before testing.
			Check.Condition(a <= b, nameof(a) + " must be <= " + nameof(b));
			return a <= x && x <= b;
		}

		internal static double GetCoverage(this ImmutableArray<Segment> segments, int relativeTo)
		{
			// This is the summed segment length over the given width, computed in double, so a
			// width of zero gives Infinity or NaN rather than throwing.
			return segments.Sum(s => s.Length) / (double)relativeTo;
		}

		internal static int GetAverageDistanceBetweenRows(this SegmentTable table)
		{
			int sumOfBlankRows = 0;
			for (int i = 1; i < table.RowCount; i++)
			{
				// Each row's position is the Row of its first non-empty segment, so every row
				// needs one. For example, rows at 10, 12 and 15 give 1 + 2 = 3 blank rows over 2
				// gaps, which is 1.5, rounded up to 2.
				int firstNonEmptySegmentRow = table.Rows[i].Segments.First(s => !s.IsEmpty).Row;
				int previousRow = table.Rows[i - 1].Segments.First(s => !s.IsEmpty).Row;
				sumOfBlankRows += firstNonEmptySegmentRow - previousRow - 1;
			}
			// Round up so that it's more conservative.
			return (int)Math.Ceiling(sumOfBlankRows / (double)(table.RowCount - 1));
		}

		internal static int GetNumberOfFullRows(this SegmentTable table)
		{
			// This is the same definition of a full row as in HasDegenerateColumns: every column
			// non-empty.
			Func<SegmentTable.Row, bool> isRowFulled = r => r.Segments.Count(s => !s.IsEmpty) == table.ColumnCount;
			return table.Rows.Count(isRowFulled);
		}
	}

	internal sealed class TableDetector
	{
		private readonly int _pageWidth;
		private readonly ImmutableArray<ImmutableArray<Segment>> _segmentsByRow;

		internal Canvas Canvas { get; }

		internal TableDetector(Canvas canvas, ProcessingSource tokenizationOrigin)
		{
			Canvas = canvas;
			// The page width is the length of the binary surface's first row, so the surface must
			// have at least one row.
			_pageWidth = this.Canvas.BinarySurface[0].Length;
			// The result is indexed by canvas row, and a row with no segments is an empty array.
			_segmentsByRow = Digitization.Tokenization.DOM.Builders.TableDetection.SegmentBuilder.GetSegmentsByRow(Canvas, tokenizationOrigin);
		}

		/// <summary>
		/// Detects tables into a <see cref="Canvas"/>.
		/// </summary>
		internal ImmutableArray<SegmentTable> DetectTables()
		{
			// The order matters: detection, then in-place merging, then scoring of the merged
			// tables, then filtering by confidence.
			var tables = FindTables();
			TableMerger.MergeTables(tables, _pageWidth, _segmentsByRow);
			AssignConfidenceLevel(tables);
			return ImmutableArray.ToImmutableArray(tables.Where(t => t.Confidence >= .85));
		}

		private ImmutableArray<SegmentTable>.Builder FindTables()
		{
			var tables = ImmutableArray.CreateBuilder<SegmentTable>();
			// The last row is never tried as a header, since a table needs rows below its header.
			for (int firstRowIndex = 0; firstRowIndex < _segmentsByRow.Length - 1; firstRowIndex++)
			{
				if (AreSegmentsPlausibleHeaders(_segmentsByRow[firstRowIndex]))
				{
					var table = FindTable(_segmentsByRow, firstRowIndex);
					tables.Add(table);
					// Skip the already included rows, they're being used in other detections
					firstRowIndex = table.Box.Bottom;
				}
			}
			return tables;
		}

		private static bool AreSegmentsPlausibleHeaders(ImmutableArray<Segment> rowSegments)
		{
			// A header needs at least two segments.
			if (rowSegments.Length < 2)
			{
				return false;
			}

			// Segments are distinct enough when they don't cover almost the whole page
			var firstCol = rowSegments.First().FirstCol;
			var lastCol = rowSegments.Last().LastCol;
			int width = lastCol - firstCol + 1;
			// Coverage is the summed segment length over the span from the first segment's start
			// to the last segment's end. Segments 0–39 and 60–99 give 80/100 = .8, which is
			// plausible. Segments 0–49 and 51–99 give .99, which is rejected.
			return rowSegments.GetCoverage(width) < TableBuilder.TableRowCoverageThreshold;
		}

		private static SegmentTable FindTable(ImmutableArray<ImmutableArray<Segment>> segmentsByRow, int headerRow)
		{
			var headerSegments = segmentsByRow[headerRow];
			var tableRowsBuilder = ImmutableArray.CreateBuilder<SegmentTable.Row>();
			tableRowsBuilder.Add(new SegmentTable.Row(headerSegments));
			int successiveEmptyRows = 0; // Tables could have blank rows
			// Blank rows are never added as table rows. The loop ends once three successive empty
			// rows have been seen, or at the first row that does not fit.
			for (int i = headerRow + 1; i < segmentsByRow.Length && successiveEmptyRows <= 2; i++) // Tables rarely have more than two successive blank rows
			{
				var segments = segmentsByRow[i];
				if (segments.IsEmpty)
				{
					successiveEmptyRows++;
					continue;
				}
				if (!FitTogether(segments, headerSegments, successiveEmptyRows))
				{
					break;
				}
				tableRowsBuilder.Add(GetRow(headerSegments, segments));
				successiveEmptyRows = 0;
			}
			// The result always holds at least the header row.
			return new SegmentTable(tableRowsBuilder.ToImmutable());
		}

		private static bool FitTogether(ImmutableArray<Segment> currentRowSegments, ImmutableArray<Segment> headerRowSegments, int skippedBlankRows)
		{
			// All four conditions must hold for the row to join the table.
			return
				currentRowSegments.Length <= headerRowSegments.Length && // Rows can't have more segments than the table header
				AreAllSegmentsVerticallyAligned(headerRowSegments, currentRowSegments) &&
				!AnyStretchIntoAdjacentColumns(headerRowSegments, currentRowSegments) &&
				(skippedBlankRows != 2 || currentRowSegments.Length >= headerRowSegments.Length); // If there's a gap of two blank rows, the row needs to have the same number of segments as the header
		}

		/// <summary>
		/// Calculates the confidence level for the given tables.
		/// </summary>
		private static void AssignConfidenceLevel(ImmutableArray<SegmentTable>.Builder tables)
		{
			for (int i = 0; i < tables.Count; i++)
			{
				// For example, 4 rows and 2 columns with 2 of 8 cells empty give 1 − .1 − .025 −
				// .25/3 ≈ .79, which is filtered out. 6 rows and 4 columns with 1 of 24 cells
				// empty give about .986.
				float confidence = 1.0f;
				if (tables[i].RowCount < 5)
				{
					confidence -= .1f;
				}
				if (tables[i].ColumnCount < 3 || tables[i].ColumnCount > 10)
				{
					confidence -= .025f;
				}
				confidence -= GetEmptyCellRatio(tables[i]) / 3f;
				// The empty ratio is at most 1, so the penalties total at most about .458 and
				// confidence stays positive.
				Check.Positive(confidence, "confidence");
				// WithConfidence returns a new table, which replaces the old one in the builder.
				tables[i] = tables[i].WithConfidence(confidence);
			}
		}

		private static bool AreAllSegmentsVerticallyAligned(ImmutableArray<Segment> reference, ImmutableArray<Segment> segments)
		{
			// Ensure a 1-1 correspondence
			var builder = ImmutableArray.CreateBuilder<Segment>(segments.Length);
			foreach (var segment in segments)
			{
				var alignedSegments = segment.GetVerticallyAlignedSegments(reference);
				if (alignedSegments.Length != 1 || builder.Contains(alignedSegments.Single()))
				{
					return false;
				}
				builder.Add(alignedSegments.Single());
			}
			return true;
		}

		private static SegmentTable.Row GetRow(ImmutableArray<Segment> headerSegments, ImmutableArray<Segment> rowSegments)
		{
			// Every produced row has one entry per header segment, in header order, so all rows
			// share the header's column count.
			var alignedSegments = ImmutableArray.CreateBuilder<Segment>(headerSegments.Length);
			foreach (var headerSegment in headerSegments)
			{
				var segments = headerSegment.GetVerticallyAlignedSegments(rowSegments);
				if (segments.Length > 0)
				{
					// This will just add the first segment if the header has more segments than the row. Missing segments are instead being imputed
					alignedSegments.Add(segments[0]);
				}
				else
				{
					// A column with no aligned segment gets an empty Segment on the row's canvas
					// row.
					alignedSegments.Add(new Segment(rowSegments[0].Row));
				}
			}
			return new SegmentTable.Row(alignedSegments.MoveToImmutable());
		}

		private static bool AnyStretchIntoAdjacentColumns(ImmutableArray<Segment> reference, ImmutableArray<Segment> segments)
		{
			// A segment stretches when it crosses an edge of any header segment other than the one
			// it aligns with. With headers 0–20 and 30–50, a row segment 10–35 aligned to the
			// first crosses column 30 of the second.
			foreach (var segment in segments)
			{
				var alignedSegments = segment.GetVerticallyAlignedSegments(reference);
				if (alignedSegments.Length > 0)
				{
					foreach (var refSegment in reference)
					{
						if (refSegment == alignedSegments[0])
						{
							continue;
						}
						bool stretchesToTheRight = segment.FirstCol <= refSegment.LastCol && segment.LastCol > refSegment.LastCol;
						bool stretchesToTheLeft = segment.LastCol >= refSegment.FirstCol && segment.FirstCol < refSegment.FirstCol;
						if (stretchesToTheRight || stretchesToTheLeft)
						{
							return true;
						}
					}
				}
			}
			return false;
		}

		private static float GetEmptyCellRatio(SegmentTable table)
		{
			// The ratio counts cells over all rows, including the header.
			int totalCells = table.ColumnCount * table.RowCount;
			int emptyCells = 0;
			for (int i = 0; i < table.RowCount; i++)
			{
				for (int j = 0; j < table.ColumnCount; j++)
				{
					if (table.Rows[i].Segments[j].IsEmpty)
					{
						emptyCells++;
					}
				}
			}
			return emptyCells / (float)totalCells;
		}

		private string Render()
		{
			// Draws one text line per canvas row, with "+" for columns covered by a segment and
			// "-" elsewhere.
			var builder = new System.Text.StringBuilder();
			BitArray canvas = new BitArray(Canvas.BinarySurface[0].Length);
			for (int i = 0; i < _segmentsByRow.Length; i++)
			{
				canvas.SetAll(false);
				foreach (var segment in _segmentsByRow[i])
				{
					for (int j = segment.FirstCol; j <= segment.LastCol; j++)
					{
						canvas[j] = true;
					}
				}
				for (int j = 0; j < canvas.Length; j++)
				{
					builder.Append(canvas[j] ? "+" : "-");
				}
				builder.AppendLine();
			}
			return builder.ToString();
		}
	}
}
