/*
 * Renders tokenized documents, pages, sections and word groups back to plain text. Pages and
 * sections are joined by separators placed only between items, sections are written by
 * TableSection or ParagraphSection according to their type, and the words in a group are joined by
 * single spaces. Each public Render takes a StringBuilder from StringBuilderCache, sized from the
 * item's length, and returns the string while releasing the builder.
 */
using System.Collections.Immutable;
using System.Text;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Sections;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.PlainText
{
    internal static class PlainTextRender
    {
        public const string NewLine = "\n";
        public const string SectionSeparator = NewLine + NewLine;
        /// <summary>
        /// The same two-newline string as SectionSeparator, so in the output a page break cannot be
        /// told apart from a section break.
        /// </summary>
        public const string PageSeparator = NewLine + NewLine;
        public const string GroupSeparator = NewLine;
        public const string WordSeparator = " ";

        public static string Render(TokenizedDocument document)
        {
            // The length serves as a capacity hint; Acquire and GetStringAndRelease must stay
            // paired so the builder goes back to the cache.
            var stringBuilder = StringBuilderCache.Acquire(document.Length);
            bool isFirst = true;
            foreach (TokenizedPage page in document.Pages)
            {
                // Separators go only between pages, never before the first or after the last.
                if (!isFirst)
                {
                    stringBuilder.Append(PageSeparator);
                }

                Write(page, stringBuilder);
                isFirst = false;
            }

            return StringBuilderCache.GetStringAndRelease(stringBuilder);
        }

        public static string Render(TokenizedPage page)
        {
            var stringBuilder = StringBuilderCache.Acquire(page.TextLength);
            Write(page, stringBuilder);

            return StringBuilderCache.GetStringAndRelease(stringBuilder);
        }

        private static void Write(TokenizedPage page, StringBuilder builder)
        {
            bool isFirst = true;
            foreach (TokenizedPageSection section in page.Sections)
            {
                if (!isFirst)
                {
                    builder.Append(SectionSeparator);
                }
                Write(section, builder);
                isFirst = false;
            }
        }

        public static string Render(TokenizedPageSection section)
        {
            var stringBuilder = StringBuilderCache.Acquire(section.Length);
            Write(section, stringBuilder);

            return StringBuilderCache.GetStringAndRelease(stringBuilder);
        }

        private static void Write(TokenizedPageSection section, StringBuilder builder)
        {
            // Only table sections get the table writer; every other section type is written as a
            // paragraph.
            if (section.Type == DocumentProcessing.Contracts.Dom.SectionType.Table)
            {
                TableSection.Write(section, builder);
            }
            else
            {
                ParagraphSection.Write(section, builder);
            }
        }

        public static string Render(TokenizedWordGroup group)
        {
            var stringBuilder = StringBuilderCache.Acquire(group.Length);
            Write(group, stringBuilder);

            return StringBuilderCache.GetStringAndRelease(stringBuilder);
        }

        /// <summary>
        /// Public so a caller can append a group into a builder it already holds; words "Total" and
        /// "12.50" become "Total 12.50".
        /// </summary>
        public static void Write(TokenizedWordGroup group, StringBuilder builder)
        {
            bool isFirst = true;
            foreach (var word in group.Words)
            {
                if (!isFirst)
                {
                    builder.Append(WordSeparator);
                }

                builder.Append(word.Text);
                isFirst = false;
            }
        }
    }
}
