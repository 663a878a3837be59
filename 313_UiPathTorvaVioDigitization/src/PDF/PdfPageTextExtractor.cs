using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using BitMiracle.Docotic.Pdf;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.PDF
{
	/// <summary>
	/// Class is used to load different types of tokens from PDF in rawtoken format.
	/// </summary>
	internal static class PdfPageTextExtractor
	{
		/// <summary>
		/// Builds the raw tokens of one page: checkbox tokens first, then the flattened form fields
		/// and page text that intersect the crop box. The cache is disposed when the method
		/// returns.
		/// </summary>
		public static ImmutableArray<RawToken> ReadTokens(PdfPage page, string correlationId)
		{
			using (var cache = new TokenContextCache())
			{
				// The crop box is converted using the page height, and this one rectangle is the
				// clip for every control and text object below.
				PdfRectangle pageCropBox = page.CropBox.ToRectangle(page.Height);

				// get checkbox's tokens
				var checkBoxTokens = page.Controls.OfType<PdfCheckBox>().Select((c) => GetRawToken(c, page, pageCropBox)).ToImmutableArray();

				// Materialized with ToList before any Flatten call, so the filter sees the
				// controls as they were before flattening changes the page.
				var textBoxesToBeFlattened = page.Controls.Where(
					                             (t) =>
						                             pageCropBox.IntersectsWith(t.BoundingBox) &&
						                             t.Type != PdfWidgetType.pwtButton && t.Hidden == false).ToList();

				// flatten text box content in the page, containing the text
				foreach (var textBox in textBoxesToBeFlattened.OfType<PdfTextBox>())
				{
					// Flattening writes the field's value into the page content, so the GetObjects
					// call below returns it as ordinary text.
					textBox.Flatten();
				}

				// flatten combxobox content in the page, containing the text
				foreach (var comboBox in textBoxesToBeFlattened.OfType<PdfComboBox>())
				{
					comboBox.Flatten();
				}

				// get normal tokens from the rest of the page
				return page.GetObjects()
					.OfType<PdfTextData>()
					.Where((t) => pageCropBox.IntersectsWith(t.Bounds))
					.SelectMany((t) => GetRawTokens(t, checkBoxTokens, page, pageCropBox, cache))
					.Concat(checkBoxTokens)
					.ToImmutableArray();
			}
		}

		/// <summary>
		/// Create raw token for body of checkboxes.
		/// </summary>
		/// <param name="piece">Checkbox found in document</param>
		/// <param name="page">Page that contain the checkbox</param>
		/// <param name="cropBox">Part of pdf that we have to crop into (might include account)</param>
		/// <returns>Rawtoken that includes calculated box for it</returns>
		private static RawToken GetRawToken(PdfCheckBox piece, PdfPage page, PdfRectangle cropBox)
		{
			// Only the bounding box is kept; the token text is the checked or unchecked template
			// constant.
			Box box = PdfHelper.ToBox(piece.BoundingBox, page, cropBox);
			return new RawToken(
				Tokenization.Token.Create(
					piece.Checked
						? TemplateConstants.CheckboxChecked
						: TemplateConstants.CheckboxUnchecked, box),
				TokenContext.None);
		}

		/// <summary>
		/// Method used to extract all tokens from text
		/// </summary>
		/// <param name="piece"></param>
		/// <param name="checkboxes"></param>
		/// <param name="page"></param>
		/// <param name="cropBox"></param>
		/// <param name="cache"></param>
		/// <returns></returns>
		private static IEnumerable<RawToken> GetRawTokens(
			PdfTextData piece,
			ImmutableArray<RawToken> checkboxes,
			PdfPage page,
			PdfRectangle cropBox,
			TokenContextCache cache)
		{
			// Text, font, size, style and rotation are shared by every character yielded from this
			// piece.
			TokenContext context = GetContext(cache, piece, page.Rotation);

			// conversion of check mark symbols from ZapfDingbats font to checkbox token symbols
			if (IsCheckSign(context.FontName, piece.Text))
			{
				// A ZapfDingbats check mark that overlaps a form checkbox horizontally is dropped,
				// so the checkbox is not reported twice.
				Box box = PdfHelper.ToBox(piece.Bounds, page, cropBox);

				// if checkbox token is found ignore this token
				if (checkboxes.Any((c) => c.Token.Box.IsHorizontallyOverlapping(box)))
					yield break;
			}

			// Tabs before the first non-tab character are layout. Their widths are summed and
			// later subtracted from each character's Left.
			bool foundNonLayoutToken = false;
			double sumOfLayoutTokenWidths = 0.0;
			foreach (PdfTextData character in piece.GetCharacters())
			{
				// Empty characters are skipped without ending the leading-tab run.
				if (string.IsNullOrEmpty(character.Text))
					continue;

				Box box = PdfHelper.ToBox(character.Bounds, page, cropBox);
				// Only the first char of a character's text is kept.
				char value = character.Text[0];

				// If tabulation character and we haven't encountered any tokens yet, count the tab width
				// and continue to the next character.
				if (value == '\t' && !foundNonLayoutToken)
				{
					sumOfLayoutTokenWidths += box.Width;
					continue;
				}

				// This is set before the validity check, so an invalid character also ends the
				// leading-tab run.
				foundNonLayoutToken = true;
				var isValidToken = Tokenization.Token.IsValidToken(value);
				if (!isValidToken)
				{
					continue;
				}

				// Ensure that the token starts at the right position, not where layout tokens (tabulations,
				// whitespaces) are supposed to be
				Box newBox = Box.CreateUnchecked(
					box.Top,
					box.Left - sumOfLayoutTokenWidths,
					box.Width,
					box.Height);

				// Example: two leading tabs of width 10 each and a letter at Left 120 give a token
				// at Left 100.
				yield return new RawToken(
					Tokenization.Token.Create(
						value,
						newBox),
					context);
			}
		}

		/// <summary>
		/// Return true if font of token correspond to "ZapfDingbats" check mark char
		/// </summary>
		/// <param name="fontName"></param>
		/// <param name="text"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.AggressiveInlining)]
		private static bool IsCheckSign(string fontName, string text)
		{
			// Both the font name and the text must match exactly; the comparison is case
			// sensitive.
			return fontName == "ZapfDingbats" && text == "4";
		}

		/// <summary>
		/// Return correct tokencontext for current token
		/// </summary>
		/// <param name="cache"></param>
		/// <param name="text"></param>
		/// <param name="pageRotation"></param>
		/// <returns></returns>
		private static TokenContext GetContext(
			TokenContextCache cache,
			PdfTextData text,
			PdfRotation pageRotation)
		{
			PdfMatrix textRotationMatrix = text.TransformationMatrix;
			// Any page rotation other than zero yields R0. Only the text matrix of an unrotated
			// page is inspected.
			Rotation rotation = GetRotation(pageRotation, textRotationMatrix);
			FontStyle fontStyle = GetFontStyle(text.Font);
			return cache.GetContext(
				text.Font.Name,
				Convert.ToSingle(text.FontSize),
				fontStyle,
				rotation);
		}

		/// <summary>
		/// Gets the rotation annotation out of the page rotation and the text one.
		/// </summary>
		private static Rotation GetRotation(PdfRotation pageRotation, PdfMatrix matrix)
		{
			// matrix rotations below(for M11 and M21)
			// the loop was unrolled to improve performance(4 iterations for each pair of (M11 and M21))
			// radians=grades*π/180
			// 0 rad = 0 grades
			// π/2 rad = 90 grades
			// π rad = 180 grades
			// 3π/2 rad = 270 grades
			if (pageRotation != PdfRotation.Rotate0
			    || (Math.Abs(matrix.M12) < double.Epsilon && Math.Abs(matrix.M21) < double.Epsilon))
			{
				// A matrix with no shear terms counts as unrotated, whatever the sign of M11.
				return Rotation.R0;
			}

			// M11 is rounded to three decimals before Acos, so values close to 0 or -1 reach an
			// exact multiple of 90. The cast to int truncates toward zero.
			var degrees = (int)(Math.Acos(Math.Round(matrix.M11, 3)) * 180 / Math.PI);
			if (matrix.M12 > 0 && matrix.M21 < 0)
			{
				// Acos returns only 0 to 180 degrees. The signs of M12 and M21 pick the other half
				// of the circle, so 90 becomes 270.
				degrees = 360 - degrees;
			}

			if (degrees == 90)
			{
				return Rotation.R90;
			}

			if (degrees == 180)
			{
				return Rotation.R180;
			}

			if (degrees == 270)
			{
				return Rotation.R270;
			}

			// Any angle other than 90, 180 or 270 falls through to here, including 0 when the
			// shear terms are not negligible.
			return Rotation.Nonstandard;
		}

		/// <summary>
		/// Return font style
		/// </summary>
		private static FontStyle GetFontStyle(PdfFont pdfFont)
		{
			// The flags combine, so a bold italic font yields Bold | Italic.
			FontStyle fontStyle = FontStyle.Standard;
			if (pdfFont.Bold)
			{
				fontStyle |= FontStyle.Bold;
			}

			if (pdfFont.Italic)
			{
				fontStyle |= FontStyle.Italic;
			}

			if (pdfFont.Underline)
			{
				fontStyle |= FontStyle.Underline;
			}

			return fontStyle;
		}
	}
}
