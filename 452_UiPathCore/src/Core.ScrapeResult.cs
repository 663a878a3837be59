using System;
using System.Drawing;
using System.Threading;

namespace UiPath.Core
{
    /// <summary>
    /// Represents retrieved text information.
    /// </summary>
    public class ScrapeResult
    {
        private UiScrapeResult _scrapeResult;

        /// <summary>
        /// Setting this copies Text and builds TextInfo from the framework result.
        /// </summary>
        internal UiScrapeResult uiScrapeResult
        {
            get
            {
                return _scrapeResult;
            }

            set
            {
                _scrapeResult = value;
                // This line reads text before the null check below, so assigning null throws
                // NullReferenceException.
                Text = _scrapeResult.text;
                if (_scrapeResult != null && _scrapeResult.textInfo != null)
                {
                    // If textInfo is null, TextInfo keeps its previous value and is not cleared.
                    var arr = UiFactory.Instance.CastArray<UiTextInfo>(uiScrapeResult.textInfo);
                    TextInfo = new TextInfo[arr.Length];
                    for (var i = 0; i < arr.Length; i++)
                    {
                        TextInfo[i] = new TextInfo { UiTextInfo = arr[i] };
                    }
                }
            }
        }

        /// <summary>
        /// Gets the text that was retrieved from the parsed region.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets an array of 'TextInfo' containing the retrieved text, text color, and the region of each word.
        /// </summary>
        public TextInfo[] TextInfo { get; private set; }

        /// <summary>
        /// Creates an empty ScrapeResult
        /// </summary>
        public ScrapeResult()
        {
        }

        /// <summary>
        /// Creates a new ScrapeResult
        /// </summary>
        public ScrapeResult(string text, TextInfo[] textInfo)
        {
            Text = text;
            TextInfo = textInfo;
        }

        /// <summary>
        /// Gets the region where the specified text (String) can be found.
        /// </summary>
        /// <param name="text">The text to be found.</param>
        /// <param name="occurrence">The specified occurrence of the text to be searched, if the text can be found multiple times.</param>
        /// <param name="cancellationToken">The cancellation token used to allow cancelling this method </param>
        /// <returns>The retrieved Region for the specified text (String).</returns>
        public Region GetTextRegion(string text, int occurrence, CancellationToken cancellationToken)
        {
            // The text is matched literally, so characters like '.' or '(' are not treated
            // as regex syntax. The occurrence index starts at zero.
            var matches = new System.Text.RegularExpressions.Regex(System.Text.RegularExpressions.Regex.Escape(text)).Matches(this.Text);
            // Returns null when the requested occurrence does not exist, for example occurrence 2
            // when there are only two matches.
            if (matches.Count <= occurrence)
            {
                return null;
            }

            // noChars walks through Text in step with the words in TextInfo, skipping whitespace
            // in Text that the word list does not hold.
            var noChars = 0;
            Rectangle rect = Rectangle.Empty;
            var textArray = this.Text.ToCharArray();

            for (int i = 0; i < this.TextInfo.Length; i++)
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                // Stops once the end of the match is passed; as the text is matched literally,
                // text.Length is the matched length.
                if (noChars >= matches[occurrence].Index + text.Length)
                {
                    break;
                }

                // Skips whitespace in Text before the next word, so the running count lines up
                // with the word's start.
                for (; noChars < textArray.Length && char.IsWhiteSpace(textArray[noChars]); noChars++)
                {
                }

                if (string.IsNullOrWhiteSpace(this.TextInfo[i].Text))
                {
                    continue;
                }

                noChars += this.TextInfo[i].Text.Length;
                // Each word that ends after the match start is added to the box. For example, with
                // a match at index 6 and words "Hello"(0-5) and "World"(6-11), only "World" is
                // taken.
                if (noChars > matches[occurrence].Index)
                {
                    if (rect.IsEmpty)
                    {
                        rect = this.TextInfo[i].Region.Rectangle.Value;
                    }
                    else
                    {
                        rect = Rectangle.Union(rect, this.TextInfo[i].Region.Rectangle.Value);
                    }
                }
            }

            // If cancelled before anything is found, this returns a region with Rectangle.Empty,
            // not null.
            return new Region { Rectangle = rect };
        }
    }
}
