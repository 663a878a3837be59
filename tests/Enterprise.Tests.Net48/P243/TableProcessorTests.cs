using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.TableProcessing;
using Xunit;

namespace Enterprise.Tests.P243
{
    public class TableProcessorTests
    {
        private static readonly Rectangle Area = new Rectangle(100, 100, 400, 200);

        /// <summary>A 600x400 white page with 2 px ruling lines inside the table area, in area coordinates.</summary>
        private static MemoryStream Page(int[] rows, int[] columns, int columnsBottom)
        {
            using (var page = new Bitmap(600, 400, PixelFormat.Format24bppRgb))
            {
                using (var graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    foreach (var row in rows)
                        graphics.FillRectangle(Brushes.Black, Area.Left + 4, Area.Top + row, 392, 2);
                    foreach (var column in columns)
                        graphics.FillRectangle(Brushes.Black, Area.Left + column, Area.Top + 4, 2, columnsBottom - 3);
                }
                var stream = new MemoryStream();
                page.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                return stream;
            }
        }

        private static TableProcessingResult Process(Stream page, params Rectangle[] areas) =>
            TableProcessor.Process(page, ImmutableArray.Create(areas), ImmutableArray<Box>.Empty, ProcessingSource.Images, "doc", CancellationToken.None);

        [Fact]
        public void The_ruling_lines_of_a_table_area_give_its_rows_and_columns_on_the_page()
        {
            using (var page = Page(new[] { 4, 64, 124, 194 }, new[] { 4, 134, 264, 394 }, 195))
            {
                var table = Assert.Single(Process(page, Area).Tables);

                Assert.Equal(new[] { 104, 164, 224, 294 }, table.Rows);
                Assert.Equal(new[] { 104, 234, 364, 494 }, table.Columns);
                Assert.Equal(1f, table.Confidence);
                Assert.Equal(Rotation.Rotation000, table.Rotation);
            }
        }

        [Fact]
        public void A_missing_bottom_border_is_placed_in_the_gap_below_the_last_row()
        {
            using (var page = Page(new[] { 4, 64, 124 }, new[] { 4, 134, 264, 394 }, 195))
            {
                var table = Assert.Single(Process(page, Area).Tables);

                Assert.Equal(new[] { 104, 164, 224, 297 }, table.Rows);
                Assert.Equal(4, table.Columns.Length);
                Assert.InRange(table.Confidence, 0f, 1f);
            }
        }

        [Fact]
        public void Areas_without_ruling_lines_give_no_table()
        {
            using (var page = Page(new[] { 4, 64, 124, 194 }, new int[0], 195))
            {
                Assert.Empty(Process(page, Area).Tables);
            }

            using (var page = Page(new int[0], new int[0], 0))
            {
                Assert.Same(TableProcessingResult.Empty, Process(page));
            }
        }
    }
}
