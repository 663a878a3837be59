extern alias P084;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using P084::UiPath.TorvaVio.Data;
using P084::UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.ValidationStation.Integration.TableProcessing;
using Xunit;

namespace Enterprise.Tests.P321
{
    public class TableDispatcherTests
    {
        [Fact]
        public void A_marked_area_of_an_image_page_gives_its_rows_and_columns()
        {
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            try
            {
                using (var page = new Bitmap(600, 400, PixelFormat.Format24bppRgb))
                using (var graphics = Graphics.FromImage(page))
                {
                    graphics.Clear(Color.White);
                    foreach (var row in new[] { 104, 164, 224, 294 })
                        graphics.FillRectangle(Brushes.Black, 104, row, 392, 2);
                    foreach (var column in new[] { 104, 234, 364, 494 })
                        graphics.FillRectangle(Brushes.Black, column, 104, 2, 192);
                    page.Save(path, ImageFormat.Png);
                }
                var content = Content.GetContentFromDisk("doc", path);
                var tokenizedPage = new TokenizedPage(0, Box.CreateUnchecked(0, 0, 600, 400), ImmutableArray<TokenizedPageSection>.Empty, ProcessingSource.Images, 0, 0, 0, new List<Metadata>());
                var document = new TokenizedDocument("doc", "image/png", 0, ImmutableArray.Create(tokenizedPage), new List<Metadata>());

                var results = TableProcessingDispatcherFactory.Create().Process(content, document, 0, ImmutableArray.Create(Box.CreateUnchecked(100, 100, 400, 200)), new OperationContext("doc", CancellationToken.None));

                var table = Assert.Single(results);
                Assert.Equal(4, table.Rows.Length);
                Assert.Equal(4, table.Columns.Length);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
