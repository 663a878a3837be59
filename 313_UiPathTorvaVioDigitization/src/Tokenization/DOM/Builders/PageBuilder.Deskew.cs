using System;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
	static partial class PageBuilder
	{
		/// <summary>
		/// Turns the page's tokens by its skew angle around the page's center, so that its lines run
		/// level while they are built; the sections built from them are turned back afterwards.
		/// Angles under MinSkewAngle, or over MaxSkewAngle in magnitude, leave the page as it is,
		/// as the turning back does.
		/// </summary>
		private static RawPage DeskewPage(RawPage rawPage)
		{
			var skewAngle = rawPage.Context.SkewAngle;
			if (Math.Abs(skewAngle) < MinSkewAngle || Math.Abs(skewAngle) > MaxSkewAngle)
			{
				return rawPage;
			}

			using (var matrix = new Matrix())
			{
				matrix.RotateAt(skewAngle, GetCenter(rawPage));
				var tokens = rawPage.Tokens
					.Select(t => new RawToken(t.Token.WithBox(t.Token.Box.Transform(matrix)), t.Context))
					.ToImmutableArray();
				return new RawPage(rawPage.PageNumber, rawPage.Width, rawPage.Height, tokens, rawPage.Context, rawPage.Tables, rawPage.OriginalWords);
			}
		}
	}
}
