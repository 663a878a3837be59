/*
 * Describes one template page: its page number, size box, measured skew angle, the evidence tokens
 * (text with a box), and the field and table boxes. Deskew produces a copy in which every box has
 * been rotated around the page centre by the skew angle and the angle is reset to zero, using a
 * matrix that is disposed once the copy is built. WithFieldsAndTables swaps only the fields and
 * tables.
 */
using System;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using PointF = System.Drawing.PointF;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    internal class PageTemplate
    {
        public int Page { get; }
        public Box Size { get; set; }
        public float SkewAngle { get; set; }
        /// <summary>
        /// Angles at or below this magnitude are treated as straight: 0.005 leaves the page as it
        /// is, while -0.5 triggers rotation.
        /// </summary>
        private const float AngleThresholdThatRequiresDeskew = 0.01f;

        public ImmutableArray<TokenTemplate> Evidence { get; }
        public ImmutableArray<FieldTemplate> Fields { get; }
        public ImmutableArray<TableTemplate> Tables { get; }

        public PageTemplate(
            ImmutableArray<TokenTemplate> evidence,
            ImmutableArray<FieldTemplate> fields,
            ImmutableArray<TableTemplate> tables,
            int page, Box pageSize,float skewAngle)
        {
            Check.Positive(page, nameof(page));
            // Default arrays become empty, so callers can enumerate these without checking.
            Fields = fields.DefaultToEmpty();
            Evidence = evidence.DefaultToEmpty();
            Tables = tables.DefaultToEmpty();
            Page = page;
            Size = pageSize;
            SkewAngle = skewAngle;
        }

        public bool IsDeskewNecesary() => Math.Abs(SkewAngle) > AngleThresholdThatRequiresDeskew;

        /// <summary>
        /// Even when no deskew is needed a copy is returned: the identity matrix leaves the boxes
        /// in place, and the copy's angle is still 0.
        /// </summary>
        public PageTemplate Deskew()
        {
            using (var deskewMatrix = GetDeskewMatrix())
            {
                var newEvidence = Evidence.Select(e =>
                    new TokenTemplate(e.Text, e.Box.Transform(deskewMatrix)))
                    .ToImmutableArray();
                var newTemplateFields = Fields.Select(f =>
                    new FieldTemplate(f.Field, f.Box.Transform(deskewMatrix)))
                    .ToImmutableArray();
                var newTableTemplates = Tables.Select(t =>
                    new TableTemplate(t.FieldId,
                        t.Headers.Select(h =>
                            new TableHeaderTemplate(h.FieldId, h.Box.Transform(deskewMatrix)))
                            .ToImmutableArray(),
                        t.Cells.Select(c =>
                            new TableCellTemplate(c.Row, c.Column, c.Box.Transform(deskewMatrix)))
                            .ToImmutableArray()))
                    .ToImmutableArray();
                 
                return new PageTemplate(newEvidence, newTemplateFields, newTableTemplates, Page, Size.Transform(deskewMatrix), 0f);
            }
        }

        internal PageTemplate WithFieldsAndTables(
            ImmutableArray<FieldTemplate> newTemplateFields, ImmutableArray<TableTemplate> newTableTemplates) =>
            new PageTemplate(Evidence, newTemplateFields, newTableTemplates, Page, Size, SkewAngle);

        private Matrix GetDeskewMatrix()
        {
            var m = new Matrix();
            if (!IsDeskewNecesary())
            {
                return m;
            }
            var size = Size;
            float centerX = (float)size.HorizontalCenter;
            float centerY = (float)size.VerticalCenter;

            // RotateAt takes degrees and pivots on the page centre, e.g. a size box spanning 0 to
            // 100 horizontally and 0 to 200 vertically rotates around (50, 100) for a skew of 2.
            m.RotateAt(SkewAngle, new PointF(centerX, centerY));
            return m;
        }
    }
}
