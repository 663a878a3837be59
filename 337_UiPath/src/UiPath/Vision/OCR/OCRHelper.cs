using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

namespace UiPath.Vision.OCR
{
    /// <summary>
    /// Turns the words that an OCR engine returns (each with its box, in reading order) into text.
    /// </summary>
    public static class OCRHelper
    {
        /// <summary>
        /// The words in their order: a word whose vertical middle lies outside the previous word's
        /// box starts a new line, any other follows after a space. Null gives an empty string.
        /// </summary>
        public static string FormatText(IEnumerable<KeyValuePair<Rectangle, string>> words)
        {
            var text = new StringBuilder();
            Rectangle? previous = null;
            foreach (var word in words ?? new KeyValuePair<Rectangle, string>[0])
            {
                if (previous.HasValue)
                {
                    var middle = word.Key.Top + word.Key.Height / 2;
                    text.Append(middle < previous.Value.Top || middle > previous.Value.Bottom ? Environment.NewLine : " ");
                }
                text.Append(word.Value);
                previous = word.Key;
            }
            return text.ToString();
        }
    }
}
