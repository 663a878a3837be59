/*
 * Represents an immutable section of word groups with type, language, rotation and skew angle. The
 * private constructor requires at least one group. Callers build sections through Table or
 * Flowing. Table validates that cell-end and row-end groups form a full rectangular grid. Flowing
 * rejects table types entirely. Transform and WithSkewAngle return new copies that keep every
 * other field.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    [System.Diagnostics.DebuggerDisplay("{TokenizationDebug.Print(this)}")]
    internal struct TokenSection
    {
        public readonly SectionType Type;
        public readonly string Language;
        public readonly ImmutableArray<TokenWordGroup> WordGroups;
        public readonly Rotation Rotation;
        public readonly float SkewAngle;

        /// <summary>
        /// Newtonsoft uses this private constructor directly, so deserialized sections do not pass
        /// through the layout checks in Table or Flowing.
        /// </summary>
        [JsonConstructor]
        private TokenSection(ImmutableArray<TokenWordGroup> wordGroups, SectionType type, string language, Rotation rotation = Rotation.Rotate0, float skewAngle = 0f)
        {
            if (wordGroups.IsDefaultOrEmpty) throw new ArgumentException("wordGroups array must not be empty", nameof(wordGroups));

            WordGroups = wordGroups;
            Type = type;
            Language = language;
            Rotation = rotation;
            SkewAngle = skewAngle;
        }

        public static TokenSection Table(ImmutableArray<TokenWordGroup> wordGroups, string language, Rotation rotation = Rotation.Rotate0, float skewAngle = 0f)
        {
            // rowEnd becomes the row length, set at the first TableRowEnd. It stays -1 until then.
            int rowEnd = -1;

            // Example with 3 columns, C C R C C R. At i=2, rowEnd becomes 3. At i=5, (5+1)%3==0
            // requires R. Other positions must be TableCellEnd, so an early R or a regular group
            // throws.
            for (int i = 0; i < wordGroups.Length; i++) {
                if (rowEnd < 0 && wordGroups[i].Type == WordGroupType.TableRowEnd) {
                    rowEnd = i + 1;
                } else if (rowEnd > 0 && (i + 1) % rowEnd == 0) {
                    Check.Condition(wordGroups[i].Type == WordGroupType.TableRowEnd, "TableRowEnd wordgroups not properly aligned");
                } else if (wordGroups[i].Type != WordGroupType.TableCellEnd) {
                    throw new InvalidOperationException($"Invalid wordgroup type {wordGroups[i].Type}");
                }
            }

            // The first check requires at least one row. The second requires complete rows: for
            // example, 7 groups with rowEnd 3 fails, because 7%3 is 1.
            Check.Condition(rowEnd > 0, "Missing TableRowEnd");
            Check.Condition(wordGroups.Length % rowEnd == 0, "Invalid number of cells");

            return new TokenSection(wordGroups, SectionType.Table, language, rotation, skewAngle);
        }

        public static TokenSection Flowing(ImmutableArray<TokenWordGroup> wordGroups, SectionType type, string language, Rotation rotation, float skewAngle = 0f)
        {
            // Flowing sections may not use the Table type or contain table cell or row-end groups.
            Check.Condition(type != SectionType.Table, "Invalid flowing section type");
            Check.Condition(wordGroups.All(g => g.Type != WordGroupType.TableCellEnd && g.Type != WordGroupType.TableRowEnd),
                            "Invalid wordgroup type");

            return new TokenSection(wordGroups, type, language, rotation, skewAngle);
        }

        public TokenSection Transform(System.Drawing.Drawing2D.Matrix matrix)
        {
            // The state-passing overload of CreateRange hands the matrix to each group's
            // Transform, which transforms every word and token in turn.
            return new TokenSection(ImmutableArray.CreateRange(WordGroups, (w, m) => w.Transform(m), matrix), Type, Language, Rotation, SkewAngle);
        }

        public TokenSection WithSkewAngle(float skewAngle)
        {
            // Only the skew angle changes. The groups array is shared, not copied.
            return new TokenSection(WordGroups, Type, Language, Rotation, skewAngle);
        }
    }
}
