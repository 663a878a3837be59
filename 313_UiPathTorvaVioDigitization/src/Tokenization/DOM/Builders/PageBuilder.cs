/*
 * Turns a raw page into an ordered list of token sections. The page is deskewed, and its tokens
 * are grouped by rotation. Each group is rotated upright, split into lines and searched for
 * tables. The tokens left for paragraphs are then arranged into columns, line groups and headings.
 * Flowing and table sections are rotated back by the page skew, merged, and de-rotated. A line
 * counter, passed by reference, keeps line indices running across rotation groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableBuilding;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using static UiPath.TorvaVio.Language.SpellCheck;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
	static partial class PageBuilder
	{
		/// <summary>
		/// Skew is applied only when its absolute value lies between these bounds, in degrees as
		/// used by Matrix.RotateAt; an angle of 0.03 or 25 leaves sections untouched.
		/// </summary>
		private const float MinSkewAngle = 0.05f;
		private const float MaxSkewAngle = 20;

		public static ImmutableArray<TokenSection> BuildPageSections(RawPage rawPage)
		{
			var deskewPage = DeskewPage(rawPage);
			if (deskewPage.Tokens.Length == 0)
			{
				return ImmutableArray<TokenSection>.Empty;
			}

			// Word indices are used only if the largest one falls inside OriginalWords. For
			// example, a max index of 10 with 10 original words gives false. Max cannot throw here
			// because the empty case has already returned.
			var useWordIndex = deskewPage.Tokens.Max(t => t.Token.WordIndex) < deskewPage.OriginalWords.Length;

			// Ordering by group size decides which group BuildSections runs first, so the largest
			// rotation group takes the lowest line indices from the shared counter.
			var tokenGroups =
				from t in deskewPage.Tokens
				group t by t.Context.Rotation
				into g
				orderby g.Count() descending
				select g;

			var lineIndex = 0;
			// OrderBy buffers the whole projection in size order, then reorders the output by
			// rotation key, so section order differs from processing order.
			return tokenGroups
				.Select(g => new
				{
					Key = g.Key,
					Value = BuildSections(g.Key, g.ToImmutableArray(), rawPage, deskewPage, useWordIndex, ref lineIndex),
				})
				.OrderBy(x => x.Key)
				.SelectMany(x => x.Value)
				.ToImmutableArray();
		}

		/// <summary>
		/// index is advanced by the number of baseline lines built from the whole rotated group, so
		/// the next group continues numbering after it.
		/// </summary>
		private static ImmutableArray<TokenSection> BuildSections(Rotation rotation, ImmutableArray<RawToken> tokens, RawPage rawPage, RawPage deskewPage, bool useWordIndex, ref int index)
		{
			var rotatedPage = Rotator.RotateIfNecessary(deskewPage, tokens, deskewPage.OriginalWords, rotation);
			var tokensLines = rotatedPage.Tokens.BuildHorizontalLines(rotatedPage.OriginalWords, rawPage.Context, useWordIndex, index);
			index += tokensLines.Length;
			// These words come from lines built over all tokens of the group. They are handed to
			// both table finding and paragraph line building.
			var wordsWithBaseLineNumber = new HashSet<LineWord>(tokensLines.SelectMany(bhl => bhl.Words));

			var tableResult = FindTables(rotatedPage.Tokens, rotatedPage.OriginalWords, rotatedPage.Tables, rawPage, rotation, useWordIndex, wordsWithBaseLineNumber);

			// Only the tokens the table result leaves as paragraph tokens are grouped here.
			var tokenGroups = CanvasPage.CreateTokenGroups(tableResult.ParagraphTokens);

			var pageSections = ImmutableArray.CreateBuilder<TokenSection>();
			var center = GetCenter(rawPage);
			// Unlike index, this counter restarts at zero for each rotation group and grows by
			// each token group's line count.
			var lineNumber = 0;
			for (var i = 0; i < tokenGroups.Length; ++i)
			{
				var horizontalLines = tokenGroups[i].BuildHorizontalLines(rotatedPage.OriginalWords, rawPage.Context, useWordIndex, lineNumber, wordsWithBaseLineNumber);
				var lineSections = horizontalLines
					.SplitLinesIntoColumns()
					.ArrangeLinesByColumn()
					.BuildLineGroupsSections()
					.DetectHeadings(rotatedPage)
					.Skew(-rawPage.Context.SkewAngle, center);
				lineSections.MapAndAddSections(pageSections, rotation, rawPage.Context.SkewAngle);
				lineNumber += horizontalLines.Length;
			}

			// Table sections get the same back-rotation before being merged into the flowing
			// sections.
			TableBuildingResult
				.MergeWithSections(
					tableResult.TableSections
						.Select(t => t.TableSection)
						.ToImmutableArray()
						.Skew(-rawPage.Context.SkewAngle, center),
					pageSections);

			// de-rotate
			return Rotator.DerotateIfNecessary(pageSections.ToImmutable(), rotation, rotatedPage);
		}

		/// <summary>
		/// Grid-based tables and tables detected from tokens are built independently from the same
		/// inputs, then merged into one result.
		/// </summary>
		private static TableBuildingResult FindTables(ImmutableArray<RawToken> tokens, ImmutableArray<OriginalWord> originalWordsFromSource, ImmutableArray<TableProcessingResult> tableGrids, RawPage rawPage, Rotation rotation, bool useWordIndex, HashSet<LineWord> wordsWithBaseLineNumber)
		{
			var gridSections = TableGridMapping.TableGridBuilder.BuildTableGridSections(tokens, originalWordsFromSource, tableGrids, rawPage.Context, rotation, rawPage, useWordIndex, wordsWithBaseLineNumber);
			var sections = TableBuilder.BuildTables(tokens, originalWordsFromSource, rawPage.Context, rotation, useWordIndex, wordsWithBaseLineNumber);
			return TableBuilding.TableMerger.Merge(gridSections, sections);
		}

		private static ImmutableArray<Line> BuildHorizontalLines(this ImmutableArray<RawToken> tokens, ImmutableArray<OriginalWord> originalWordsFromSource, TokenizationContext context, bool useWordIndex, int startingLineIndex, HashSet<LineWord> wordsWithBaseLineNumber = null)
		{
			return LineBuilder.BuildHorizontalLines(tokens, originalWordsFromSource, context, useWordIndex, startingLineIndex, wordsWithBaseLineNumber);
		}

		private static ImmutableArray<LineSegments> SplitLinesIntoColumns(this ImmutableArray<Line> lines)
		{
			return LineSplitter.SplitLines(lines);
		}

		private static ImmutableArray<LineSection> ArrangeLinesByColumn(this ImmutableArray<LineSegments> segments)
		{
			return ColumnBuilder.BuildColumns(segments);
		}

		private static ImmutableArray<LineGroupSection> BuildLineGroupsSections(this ImmutableArray<LineSection> lineSections)
		{
			return GroupBuilder.BuildGroups(lineSections);
		}

		private static ImmutableArray<LineGroupSection> DetectHeadings(this ImmutableArray<LineGroupSection> lineSections, RawPage page)
		{
			return HeadingBuilder.BuildHeadings(lineSections, page);
		}

		private static ImmutableArray<LineGroupSection> Skew(this ImmutableArray<LineGroupSection> sections, float skewAngle, PointF center)
		{
			if (Math.Abs(skewAngle) < MinSkewAngle || Math.Abs(skewAngle) > MaxSkewAngle)
			{
				return sections;
			}

			// Matrix is disposable. CreateRange runs eagerly, so every section is transformed
			// before disposal.
			using (var m = new Matrix())
			{
				m.RotateAt(skewAngle, center);
				return ImmutableArray.CreateRange(sections, (s, matrix) => s.Rotate(matrix), m);
			}
		}

		private static ImmutableArray<TokenSection> Skew(this ImmutableArray<TokenSection> sections, float skewAngle, PointF center)
		{
			if (Math.Abs(skewAngle) < MinSkewAngle || Math.Abs(skewAngle) > MaxSkewAngle)
			{
				return sections;
			}

			using (var m = new Matrix())
			{
				m.RotateAt(skewAngle, center);
				// Because callers pass -SkewAngle, the recorded skew equals the page's own. For
				// example, with page skew 2, sections rotate by -2 degrees and record 2.
				return ImmutableArray.CreateRange(sections, (s, matrix) => s.Transform(matrix).WithSkewAngle(-skewAngle), m);
			}
		}

		/// <summary>
		/// Each line group in each column becomes one flowing section, added in section, column and
		/// group order.
		/// </summary>
		private static void MapAndAddSections(this ImmutableArray<LineGroupSection> sections, ImmutableArray<TokenSection>.Builder pageSections, Rotation rotation, float skewAngle)
		{
			foreach (var lineGroupSection in sections)
			{
				foreach (var sectionColumn in lineGroupSection.Columns)
				{
					foreach (var lineGroup in sectionColumn.LineGroups)
					{
						var tokenSection = MapLineGroup(lineGroup.Lines, SectionType.Flowing, lineGroup.IsHeading, rotation, skewAngle);
						pageSections.Add(tokenSection);
					}
				}
			}
		}

		/// <summary>
		/// The section language is detected from a text sample of the first sentences' token
		/// characters, with words separated by spaces.
		/// </summary>
		private static TokenSection MapLineGroup(ImmutableArray<Line> lines, SectionType sectionType, bool isHeading, Rotation rotation, float skewAngle)
		{
			var sentences = SentenceBuilder.BuildSentences(lines);

			var wordGroups = ImmutableArray.CreateBuilder<TokenWordGroup>(sentences.Length);
			var sb = StringBuilderCache.Acquire(16);
			foreach (var sentence in sentences)
			{
				var type = GetWordGroupType(sentence, sectionType, isHeading);
				var group = MapSentence(sentence, type);
				wordGroups.Add(group);

				// The length is checked before each sentence, so the sample can exceed 128
				// characters by up to one sentence.
				if (sb.Length < 128)
				{
					foreach (var word in group.Words)
					{
						foreach (var token in word.Tokens)
						{
							sb.Append(token.Char);
						}
						sb.Append(' ');
					}
				}
			}

			// The default is kept when five or fewer characters were sampled.
			var lang = "eng";
			if (sb.Length > 5)
			{
				lang = Language.SpellCheck.Language.Detect(StringBuilderCache.GetStringAndRelease(sb).ToLowerInvariant());
			}

			return TokenSection.Flowing(wordGroups.MoveToImmutable(), sectionType, lang, rotation, skewAngle);
		}

		/// <summary>
		/// Headings need both the heading flag and a known section type. Text that sentence
		/// detection rejects is labeled Footer, and the rest is labeled Paragraph.
		/// </summary>
		private static WordGroupType GetWordGroupType(Sentence sentence, SectionType sectionType, bool isHeading)
		{
			if (isHeading && sectionType != SectionType.Unknown)
			{
				return WordGroupType.Heading;
			}

			if (!SentenceDetector.IsSentence(Sentence.BuildText(sentence)))
			{
				return WordGroupType.Footer;
			}

			return WordGroupType.Paragraph;
		}

		private static TokenWordGroup MapSentence(Sentence sentence, WordGroupType type)
		{
			return new TokenWordGroup(ImmutableArray.CreateRange(sentence.Words, w => new TokenWord(w.Tokens, w.Polygon, w.VisualLineNumber)), type);
		}

		private static PointF GetCenter(RawPage rawPage)
		{
			return new PointF(rawPage.Width / 2f, rawPage.Height / 2f);
		}
	}
}
