using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.PDF;
using UiPath.PDF.Activities.PDF;
using Xunit;

namespace Enterprise.Tests.P193
{
    /// <summary>
    /// The activity runs in the workflow runtime, which doesn't run here; the pages it hands to the OCR engine and
    /// the text it makes of the engine's words are plain logic.
    /// </summary>
    public class ReadPdfWithOcrTests
    {
        private sealed class Reader : IFileReader
        {
            public int NumberOfPages => 3;
            public List<(int PageNo, ImageDpi Dpi)> Drawn { get; } = new List<(int PageNo, ImageDpi Dpi)>();
            public string GetPageText(int pageNo, bool withFormatting = false) => throw new NotSupportedException();

            public List<Image> GetPageImages(int pageNo, ImageDpi targetDpi)
            {
                Drawn.Add((pageNo, targetDpi));
                return new List<Image> { new Bitmap(4, 4) };
            }

            public void Dispose()
            {
            }
        }

        private static KeyValuePair<Rectangle, string>[] Words(params string[] words) =>
            words.Select(word => new KeyValuePair<Rectangle, string>(Rectangle.Empty, word)).ToArray();

        [Fact]
        public void The_range_pages_go_to_the_engine_one_at_a_time_and_their_text_keeps_page_order()
        {
            var reader = new Reader();
            var pages = new OcrPages(reader, "2-End", ImageDpi.High, 1);
            Assert.Equal(new[] { (2, ImageDpi.High), (3, ImageDpi.High) }, reader.Drawn);

            Assert.True(pages.TryTakeNext(out var second));
            pages.Started("a", second);
            Assert.False(pages.TryTakeNext(out _));
            pages.Completed("a", Words("page", "two"));
            Assert.False(pages.IsDone);
            Assert.True(pages.TryTakeNext(out var third));
            pages.Started("b", third);
            pages.Completed("b", null);

            Assert.True(pages.IsDone);
            Assert.Equal("page two" + Environment.NewLine, pages.Text);
            Assert.Throws<ArgumentException>(() => second.Image.Width);
        }

        [Fact]
        public void With_no_limit_every_page_goes_at_once_and_a_later_finish_keeps_its_place()
        {
            var pages = new OcrPages(new Reader(), "All", ImageDpi.Low, -1);
            var started = new List<(int Index, Image Image)>();
            while (pages.TryTakeNext(out var page))
            {
                pages.Started(page.Index, page);
                started.Add(page);
            }

            Assert.Equal(3, started.Count);
            pages.Completed(2, Words("c"));
            pages.Completed(0, Words("a"));
            pages.Completed(1, Words("b"));
            Assert.Equal(string.Join(Environment.NewLine, "a", "b", "c"), pages.Text);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(-2)]
        public void A_degree_of_parallelism_other_than_positive_or_minus_one_is_refused(int degreeOfParallelism)
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new OcrPages(new Reader(), "All", ImageDpi.Medium, degreeOfParallelism));
        }
    }
}
