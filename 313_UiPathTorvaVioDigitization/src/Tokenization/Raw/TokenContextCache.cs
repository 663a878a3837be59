/*
 * Hands out shared TokenContext instances so that tokens with the same font and rotation refer to
 * one object. GetContext normalizes the font name, scans the list linearly for a context matching
 * on rotation, name, size and style, and appends a new one when none matches. Dispose only clears
 * the list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal sealed class TokenContextCache : IDisposable
    {
        private readonly List<TokenContext> _cache = new List<TokenContext>();

        public void Dispose()
        {
            this._cache.Clear();
        }

        public TokenContext GetContext(string fontName, float fontSize, FontStyle fontStyle, Rotation rotation)
        {
            var normalizedName = NormalizeName(fontName);
            // The scan is linear, which relies on a page using few distinct font and rotation
            // combinations.
            foreach (var candidate in this._cache)
            {
                if (candidate.Rotation != rotation)
                {
                    continue;
                }

                if (candidate.FontName != normalizedName)
                {
                    continue;
                }

                // Within float.Epsilon amounts to exact equality, so sizes 10 and 10.5 yield
                // separate contexts.
                if (Math.Abs(candidate.FontSize - fontSize) >= float.Epsilon)
                {
                    continue;
                }

                if (candidate.FontStyle != fontStyle)
                {
                    continue;
                }

                return candidate;
            }

            var result = new TokenContext(fontSize, normalizedName, fontStyle, rotation);

            // Storing the new context makes later calls with the same values return this instance.
            this._cache.Add(result);

            return result;
        }

        private static string NormalizeName(string fontName)
        {
            // Only names containing '-' or ',' are normalized. Worked example: "Arial-BoldItalic"
            // loses "-Bold" and "Italic" and becomes "Arial". "Arial,Bold" becomes "Arial,", and
            // "TimesBold" stays unchanged because it has neither character.
            if (fontName.LastIndexOfAny(new[] { '-', ',' }) != -1)
            {
                return FontNameUtils.FontNameNormalizer.Replace(fontName, string.Empty);
            }

            return fontName;
        }

        private static class FontNameUtils
        {
            /// <summary>
            /// ThreadStatic gives each thread its own lazily built compiled Regex, so no instance
            /// is shared between threads.
            /// </summary>
            [ThreadStatic]
            private static Regex t_fontNameNormalizer;

            public static Regex FontNameNormalizer
            {
                get
                {
                    return t_fontNameNormalizer
                           ?? (t_fontNameNormalizer = new Regex("\\-?(?:Bold|Italic)", RegexOptions.Compiled | RegexOptions.IgnoreCase));
                }
            }
        }
    }
}
