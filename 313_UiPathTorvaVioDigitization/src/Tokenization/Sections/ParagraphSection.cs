/*
 * Lays out a paragraph-like section as plain text with each word group on its own line.
 * BuildDomParagraphSection advances the shared DomIndexer over each group plus a newline, then
 * drops the last newline to get the section's start offset and length. Write appends the same
 * layout to a StringBuilder, so the two must stay in step for recorded offsets to line up with the
 * written text.
 */
using System.Collections.Immutable;
using System.Text;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.PlainText;

namespace UiPath.TorvaVio.Digitization.Tokenization.Sections
{
    static class ParagraphSection
    {
        internal static TokenizedPageSection BuildDomParagraphSection(TokenSection section, DomIndexer index)
        {
            var startPosition = index.CurrentIndexInText;

            ImmutableArray<TokenizedWordGroup>.Builder newGroups = ImmutableArray.CreateBuilder<TokenizedWordGroup>(section.WordGroups.Length);

            foreach (TokenWordGroup group in section.WordGroups)
            {
                newGroups.Add(DomBuilder.BuildDomGroups(group, index));

                // A separator follows every group, including the last, which
                // DropLastSeparatorAndGetLength then removes.
                index.MoveIndexInText(SentenceSeparator);
            }

            int length = index.DropLastSeparatorAndGetLength(startPosition, SentenceSeparator);

            return new TokenizedPageSection(
                newGroups.MoveToImmutable(),
                section.Type,
                section.Language,
                length,
                startPosition,
                section.Rotation,
                section.SkewAngle);
        }

        internal static void Write(TokenizedPageSection section, StringBuilder builder)
        {
            foreach (TokenizedWordGroup group in section.WordGroups)
            {
                PlainTextRender.Write(group, builder);
                builder.Append(SentenceSeparator);
            }

            // Drops the trailing newline, mirroring the separator dropped in
            // BuildDomParagraphSection.
            builder.Remove(builder.Length - SentenceSeparator.Length, SentenceSeparator.Length);
        }


        private const string SentenceSeparator = "\n";
    }
}
