/*
 * Collects raw tokens that sit on one text line, deciding membership by comparing each candidate
 * against running averages of the line's top, vertical center, bottom and height. TryAdd first
 * applies the line test, then drops near-duplicate glyphs of the same character, and otherwise
 * updates the averages and stores the token. BuildLineTokensArray sorts the stored tokens left to
 * right in place and returns them.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    [DebuggerDisplay("{Debug.Print(BuildLineTokensArray())}")]
    internal sealed class TokenLine
    {
        /// <summary>
        /// Boxes already stored for each character, used to spot the same glyph being reported
        /// twice.
        /// </summary>
        private readonly Dictionary<char, List<Box>>
            _map = new Dictionary<char, List<Box>>();

        private readonly ImmutableArray<RawToken>.Builder _tokens
            = ImmutableArray.CreateBuilder<RawToken>();

        private double _averageTop;
        private double _averageCenter;
        private double _averageBottom;
        private double _averageHeight;
        /// <summary>
        /// Font size ratio that last counted as a jump; it starts at 1, which selects the wider
        /// threshold.
        /// </summary>
        private double _lastFontSizeDifference = 1;

        public TokenLine(RawToken token)
        {
            UpdateMinMax(token.Token.Box);
            AddToken(token);
        }

        /// <summary>
        /// Returns true whenever the token belongs to this line, even if it was skipped as a
        /// duplicate, so the caller does not start a new line for it.
        /// </summary>
        public bool TryAdd(RawToken token)
        {
            if (!IsOnSameLine(token))
                return false;

            if (!IsOverlapping(token))
            {
                UpdateMinMax(token.Token.Box);
                AddToken(token);
            }

            return true;
        }

        private void AddToken(RawToken token)
        {
            _tokens.Add(token);
            var actual = token.Token;
            if (!_map.TryGetValue(actual.Char, out var boxes))
            {
                boxes = new List<Box>();
                _map.Add(actual.Char, boxes);
            }

            boxes.Add(actual.Box);
        }

        /// <summary>
        /// A token is a duplicate when a stored box of the same character, other than an identical
        /// box, passes Box.IsOverlapping with 0.95 against it.
        /// </summary>
        private bool IsOverlapping(RawToken token)
        {
            var actual = token.Token;
            if (_map.TryGetValue(actual.Char, out var boxes))
            {
                foreach (var box in boxes)
                {
                    if (box != actual.Box && box.IsOverlapping(actual.Box, 0.95))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Must run before AddToken, because _tokens.Count is taken as the number of boxes already
        /// averaged. For example, an average top of 10 over 2 tokens and a new top of 16 gives
        /// (10*2+16)/3 = 12.
        /// </summary>
        private void UpdateMinMax(Box box)
        {
            _averageTop = (_averageTop * _tokens.Count + box.Top) / (_tokens.Count + 1);
            _averageCenter = (_averageCenter * _tokens.Count + box.VerticalCenter) / (_tokens.Count + 1);
            _averageBottom = (_averageBottom * _tokens.Count + box.Bottom) / (_tokens.Count + 1);
            _averageHeight = (_averageHeight * _tokens.Count + box.Height) / (_tokens.Count + 1);
        }

        private bool IsOnSameLine(RawToken token)
        {
            var topDiff = System.Math.Abs(_averageTop - token.Token.Box.Top);
            var centerDiff = System.Math.Abs(_averageCenter - token.Token.Box.VerticalCenter);
            var bottomDiff = System.Math.Abs(_averageBottom - token.Token.Box.Bottom);

            // With fewer than 4 tokens, a fixed 0.65 of the average height is used, so a height of
            // 20 gives 13. Passing any one of the top, center or bottom tests is enough.
            var threshold = _tokens.Count < 4
                ? _averageHeight * 0.65f
                : ComputeThreshold(token.Context.FontSize);

            return topDiff < threshold || bottomDiff < threshold || centerDiff < threshold;
        }

        /// <summary>
        /// Called from IsOnSameLine, so it updates _lastFontSizeDifference even for tokens that are
        /// then rejected. The stored ratio is replaced only by a jump above 1.3 or below 0.6, or
        /// when the stored value is negative. For example, a last size of 10 and a current size of
        /// 5 give 0.5, which is stored, so the threshold stays at 0.2 of the average height until
        /// another jump. A last size of -1 gives a negative ratio, which the next call always
        /// replaces.
        /// </summary>
        private double ComputeThreshold(double currentFontSize)
        {
            var lastFontSize = _tokens.Last().Context.FontSize;
            var ratio = currentFontSize / lastFontSize;
            _lastFontSizeDifference = ratio > 1.3
                    || ratio < 0.6
                    || _lastFontSizeDifference < 0
                ? ratio
                : _lastFontSizeDifference;

            return IsUnknownFontSize(currentFontSize) ||
                IsUnknownFontSize(lastFontSize) ||
                _lastFontSizeDifference > 0.7
                    ? _averageHeight * 0.4f
                    : _averageHeight * 0.2f;
        }

        /// <summary>
        /// A font size of exactly -1 marks it as unknown.
        /// </summary>
        private static bool IsUnknownFontSize(double fontSize)
            => System.Math.Abs(fontSize - -1d) < double.Epsilon;

        /// <summary>
        /// Sorting changes the stored builder itself, so afterwards _tokens.Last() in
        /// ComputeThreshold is the rightmost token, not the one added most recently.
        /// </summary>
        public ImmutableArray<RawToken> BuildLineTokensArray()
        {
            StableSort(_tokens);
            return _tokens.ToImmutable();
        }

        /// <summary>
        /// Insertion sort by left edge; a swap happens only when the earlier box is strictly
        /// further right, so tokens with equal Left keep their insertion order.
        /// </summary>
        private static void StableSort(
            ImmutableArray<RawToken>.Builder array
        )
        {
            for (int i = 0; i < array.Count; ++i)
            {
                for (int j = i; j > 0
                     && Compare(array[j - 1].Token.Box, array[j].Token.Box) > 0;
                     --j)
                {
                    var tmp = array[j];
                    array[j] = array[j - 1];
                    array[j - 1] = tmp;
                }
            }
        }

        private static int Compare(Box first, Box second) => Comparer<double>.Default.Compare(
            first.Left,
            second.Left
        );
    }
}
