using System;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Resources;
using UiPath.PDF;
using UiPath.PDF.Extensions;
using Xunit;

namespace Enterprise.Tests.P325
{
    /// <summary>
    /// The PDF readers and the joining of files load the PDF library's licence first, and its data is not in the
    /// sources; the XPS reader needs the framework's XPS packaging, which Mono lacks. Page ranges, formats and DPI
    /// run here.
    /// </summary>
    public class PdfTests
    {
        [Fact]
        public void A_page_range_gives_zero_based_pages_with_end_and_all()
        {
            Assert.Equal(new[] { 0, 1, 2, 4, 5 }, PageRange.Parse("1-3, 5, End", 6));
            Assert.Equal(new[] { 0, 1, 2, 1 }, PageRange.Parse("all,2", 3));
        }

        [Theory]
        [InlineData("3-1", typeof(ArgumentOutOfRangeException))]
        [InlineData("0", typeof(ArgumentOutOfRangeException))]
        [InlineData("1-9", typeof(ArgumentOutOfRangeException))]
        [InlineData("one", typeof(FormatException))]
        [InlineData(" ", typeof(ArgumentException))]
        public void A_page_range_out_of_the_document_or_unreadable_is_refused(string range, Type error)
        {
            Assert.Throws(error, () => PageRange.Parse(range, 4).ToList());
        }

        [Theory]
        [InlineData("scan.PDF", true)]
        [InlineData("scan.pdf ", false)]
        [InlineData("scan.xps", false)]
        public void A_file_is_read_as_pdf_by_its_extension(string fileName, bool isPdf)
        {
            Assert.Equal(isPdf, PdfHelper.FilenameContainsPdfExtension(fileName));
        }

        [Fact]
        public void An_image_format_comes_from_the_file_extension_or_the_chosen_extension()
        {
            Assert.Equal(ImageFormat.Jpeg, "page.JPG".ExtractImageFormat());
            Assert.Equal(ImageFormat.Tiff, "page.tif".ExtractImageFormat());
            Assert.Equal(ImageFormat.Png, "dir.v2/page.png".ExtractImageFormat());
            Assert.StartsWith("Missing file extension.", Assert.Throws<ArgumentException>(() => "page".ExtractImageFormat()).Message);
            Assert.Equal("Invalid file extension.", Assert.Throws<ArgumentException>(() => "page.xyz".ExtractImageFormat()).Message);

            Assert.Equal(ImageFormat.Gif, ImageExtension.GIF.ToImageFormat());
            Assert.Equal(ImageFormat.Png, ((ImageExtension)99).ToImageFormat());
        }

        [Fact]
        public void An_image_dpi_is_shown_as_its_number_and_read_by_name_or_number()
        {
            var converter = TypeDescriptor.GetConverter(typeof(ImageDpi));
            Assert.Equal("300", converter.ConvertToString(ImageDpi.High));
            Assert.Equal(ImageDpi.Medium, converter.ConvertFromString("Medium"));
            Assert.Equal(ImageDpi.Low, converter.ConvertFromString("96"));
        }

        [Fact]
        public void Pdf_jobs_stop_at_the_library_licence_whose_data_is_not_in_the_sources()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            Assert.Throws<MissingManifestResourceException>(() => PdfHelper.JoinPdfFiles(new[] { file }, file));
            var error = Assert.Throws<TypeInitializationException>(() => new PdfReader(file));
            Assert.IsType<MissingManifestResourceException>(error.InnerException);
            Assert.False(File.Exists(file));
        }
    }
}
