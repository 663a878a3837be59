/*
 * Reads plain text into raw pages where each visible character becomes one token with a 1 by 1 box
 * on a character grid, its top being the row and its left being the column. TextDocument splits
 * the text into pages on three newlines, each page into sections on two newlines, each section
 * into lines, and each line into space-separated words, dropping empty pieces along the way.
 * GetPages then walks pages, sections, lines and words in order, placing characters row by row and
 * leaving extra rows after every section. Page width and height are measured in characters and
 * rows.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.PlainText
{
    internal sealed class PlainTextReader
    {
        private readonly TextReader _reader;

        public PlainTextReader(TextReader reader)
        {
            _reader = reader;
        }

        public ImmutableArray<RawPage> Tokenize()
        {
            // ToImmutableArray enumerates the lazy GetPages sequence at once, so every page is
            // built before this returns.
            return ImmutableArray.ToImmutableArray(TextDocument.Read(_reader.ReadToEnd()).GetPages());
        }

        private sealed class TextLine
        {
            public ImmutableArray<string> Words { get; private set; }

            public int Width
            {
                // Splitting drops empty entries, so runs of spaces count as one; words "ab" and
                // "cde" give 2 + 3 + 1 = 6.
                get { return Words.Sum(w => w.Length) + Words.Length - 1; }
            }

            public static TextLine Read(string section)
            {
                // Only the space character separates words; tabs and other whitespace stay inside
                // a word and are filtered out later in ReadTokens.
                string[] words = section.Split(new []{ ' ' }, StringSplitOptions.RemoveEmptyEntries);
                return new TextLine
                       {
                           Words = ImmutableArray.CreateRange(words)
                       };
            }
        }

        private sealed class TextSection
        {
            public ImmutableArray<TextLine> Lines { get; private set; }

            public int Width
            {
                // Sections without lines are filtered out in TextPage.Read, so Max never runs on
                // an empty list there.
                get { return Lines.Max(l => l.Width); }
            }

            public int Height
            {
                get { return Lines.Length; }
            }

            public static TextSection Read(string section)
            {
                string[] lines = section.Split(new []{ "\n", Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                return new TextSection
                {
                    Lines = ImmutableArray.ToImmutableArray(
                                lines.Select(TextLine.Read)
                                     .Where(l => l.Words.Length > 0))
                };
            }
        }

        private sealed class TextPage
        {
            public ImmutableArray<TextSection> Sections { get; private set; }

            public int Width
            {
                get
                {
                    // A page made only of whitespace has no sections and reports a width and
                    // height of 0.
                    if (Sections.Length == 0)
                        return 0;
                    return this.Sections.Max(s => s.Width);
                }
            }

            public int Height
            {
                // Sections of 3 and 2 lines give 3 + 2 + 2 = 7 rows, counting two rows for each
                // gap between sections.
                get { return this.Sections.Length == 0 ? 0 : this.Sections.Sum(s => s.Height) + 2 * (this.Sections.Length - 1); }
            }

            public static TextPage Read(string page)
            {
                string[] sections = page.Split(new []{ "\n\n", Environment.NewLine + Environment.NewLine},
                                                           StringSplitOptions.RemoveEmptyEntries);
                return new TextPage
                {
                    Sections = ImmutableArray.ToImmutableArray(
                                    sections.Select(TextSection.Read)
                                            .Where(s => s.Lines.Length > 0))
                };
            }
        }

        private sealed class TextDocument
        {
            private ImmutableArray<TextPage> Pages { get; set; }

            public static TextDocument Read(string text)
            {
                // Pages are not filtered when empty, so a page with no sections still yields a
                // RawPage and takes a page index.
                string[] pages = text.Split(new []{ "\n\n\n", Environment.NewLine + Environment.NewLine + Environment.NewLine },
                                                           StringSplitOptions.RemoveEmptyEntries);
                // The capacity equals the number of pages added, which MoveToImmutable requires,
                // since it throws when count and capacity differ.
                var builder = ImmutableArray.CreateBuilder<TextPage>(pages.Length);
                foreach (var page in pages)
                {
                    builder.Add(TextPage.Read(page));
                }

                return new TextDocument
                {
                    Pages = builder.MoveToImmutable()
                };
            }

            public System.Collections.Generic.IEnumerable<RawPage> GetPages()
            {
                int pageIndex = 0;
                foreach (var page in Pages)
                {
                    var tokens = ImmutableArray.CreateBuilder<RawToken>();
                    // Row numbering restarts at 0 on each page and runs across all sections of
                    // that page.
                    int currentLine = 0;
                    foreach (var section in page.Sections)
                    {                        
                        foreach (var line in section.Lines)
                        {
                            // Column of the first character of the current word; it starts at 0 on
                            // every line.
                            int index = 0;
                            for (int i = 0; i < line.Words.Length; i++)
                            {
                                string word = line.Words[i];
                                // wordIndex is the word's position within its line, so it restarts
                                // at 0 on every line rather than counting across the page.
                                var words = ReadTokens(word, i, index, currentLine);
                                tokens.AddRange(words);

                                // Advances by the full word length plus one space, so a character
                                // ReadTokens skips inside a word still counts toward the next
                                // word's starting column.
                                index += word.Length + 1;
                            }

                            currentLine++;
                        }

                        // Together with the per-line increment this leaves three empty rows
                        // between sections; a section starting at row 0 with 3 lines puts the next
                        // one at row 6.
                        currentLine += 3;
                    }

                    yield return new RawPage(pageIndex++, page.Width, page.Height, tokens.ToImmutable(), TokenizationContext.PlainTextContext,
                                             ImmutableArray<TableProcessingResult>.Empty, ImmutableArray<OriginalWord>.Empty);
                }
            }

            private static System.Collections.Generic.IEnumerable<RawToken> ReadTokens(string word, int wordIndex, int index, int currentLine)
            {
                // index is a copy captured by the query and only advances for characters that pass
                // IsValidToken, so kept characters sit in consecutive columns; Token.Create also
                // normalizes typographic quotes, dashes and bullets.
                return from c in word
                       where Token.IsValidToken(c)
                       select Token.Create(c, Box.CreateUnchecked(currentLine, index++,1,1), 1, wordIndex) into token
                       select new RawToken(token, TokenContext.None);
            }
        }
    }
}
