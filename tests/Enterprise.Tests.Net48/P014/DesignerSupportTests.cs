using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using UiPath.Core;
using UiPath.Core.Activities;
using Xunit;
using Region = UiPath.Core.Region;

namespace Enterprise.Tests.P014
{
    /// <summary>What the core gives the activity designers: image files and hashes, crops, the anchor filter, number formats.</summary>
    public class DesignerSupportTests
    {
        [Fact]
        public void An_image_saved_to_a_file_loads_back_with_the_same_hash()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            try
            {
                using (var bitmap = new Bitmap(5, 4))
                using (var image = new UiPath.Core.Image(bitmap, 0))
                {
                    bitmap.SetPixel(1, 1, Color.Red);
                    Assert.Matches("^[0-9a-f]{32}$", image.Hash);
                    image.SaveFile(file);
                    using (var loaded = new UiPath.Core.Image())
                    {
                        loaded.LoadFile(file);
                        Assert.Equal(new Size(5, 4), loaded.Bitmap.Size);
                        Assert.Equal(image.Hash, loaded.Hash);
                    }
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void A_crop_keeps_the_area_within_its_clipping_region_and_the_image()
        {
            using (var image = new UiPath.Core.Image(new Bitmap(100, 80), 0))
            {
                using (var area = image.CropImage(new Region { Rectangle = new Rectangle(10, 10, 50, 40) }, null))
                    Assert.Equal(new Size(50, 40), area.Bitmap.Size);
                // The clipping region lies inside the area, at its own offset.
                using (var clipped = image.CropImage(new Region { Rectangle = new Rectangle(10, 10, 50, 40) }, new Region { Rectangle = new Rectangle(5, 5, 20, 10) }))
                    Assert.Equal(new Size(20, 10), clipped.Bitmap.Size);
                // Expanded by half its size on each side, cut at the image's edges.
                using (var expanded = image.CropImage(new Region { Rectangle = new Rectangle(80, 60, 20, 20) }, null, true))
                    Assert.Equal(new Size(30, 30), expanded.Bitmap.Size);
                using (var whole = image.CropImage(null, null))
                    Assert.Equal(new Size(100, 80), whole.Bitmap.Size);
            }
        }

        [Fact]
        public void An_anchor_filter_is_the_elements_own_tag_without_its_index()
        {
            var selector = new Selector("<wnd app='notepad.exe' /><ctrl name='OK' role='push button' idx='2' />");

            var filter = AnchorElement.MakeAnchorFilter(selector);

            Assert.True(filter.IsEqual(new Selector("<ctrl name='OK' role='push button' />")));
            Assert.Equal(0, AnchorElement.MakeAnchorFilter(new Selector()).GetTagCount());
        }

        [Fact]
        public void Percentage_and_currency_formats_show_a_generic_value_with_two_decimals()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                Assert.Equal("12.50 %", new GenericValue(0.125) { FormatProvider = new PercentageNumberFormatProvider() }.ToString());
                Assert.Equal("¤1,234.50", new GenericValue(1234.5) { FormatProvider = new CurrencyNumberFormatProvider() }.ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
