using System.Activities;
using System.Activities.Presentation;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities.Design.Factories
{
    /// <summary>
    /// The OCR engine that a dropped OCR activity starts with: the Google engine, reading the delegate's "Image".
    /// </summary>
    public static class OcrEngineTemplate
    {
        public static ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle, string>>> Create()
        {
            var image = new DelegateInArgument<System.Drawing.Image>("Image");
            return new ActivityFunc<System.Drawing.Image, IEnumerable<KeyValuePair<Rectangle, string>>>
            {
                Argument = image,
                Handler = new GoogleOCR { Image = new InArgument<System.Drawing.Image>(image) }
            };
        }
    }
}

namespace UiPath.Core.Activities.Design
{
    using UiPath.Core.Activities.Design.Factories;

    /// <summary>A Click that double-clicks.</summary>
    public sealed class DoubleClickWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new Click { ClickType = ClickType.CLICK_DOUBLE, DisplayName = "Double Click" };
        }
    }

    /// <summary>A Click Text that double-clicks.</summary>
    public sealed class DoubleClickTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new ClickText { ClickType = ClickType.CLICK_DOUBLE, DisplayName = "Double Click Text" };
        }
    }

    /// <summary>A Click Image that double-clicks.</summary>
    public sealed class DoubleClickImageWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new ClickImage { ClickType = ClickType.CLICK_DOUBLE, DisplayName = "Double Click Image" };
        }
    }

    /// <summary>A Click OCR Text with the default OCR engine.</summary>
    public sealed class ClickOCRTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new ClickOCRText { OCREngine = OcrEngineTemplate.Create(), DisplayName = "Click OCR Text" };
        }
    }

    /// <summary>A Click OCR Text that double-clicks, with the default OCR engine.</summary>
    public sealed class DoubleClickOCRTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new ClickOCRText { ClickType = ClickType.CLICK_DOUBLE, OCREngine = OcrEngineTemplate.Create(), DisplayName = "Double Click OCR Text" };
        }
    }

    /// <summary>A Hover OCR Text with the default OCR engine.</summary>
    public sealed class HoverOCRTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new HoverOCRText { OCREngine = OcrEngineTemplate.Create(), DisplayName = "Hover OCR Text" };
        }
    }

    /// <summary>A Get OCR Text with the default OCR engine.</summary>
    public sealed class GetOCRTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new GetOCRText { OCREngine = OcrEngineTemplate.Create(), DisplayName = "Get OCR Text" };
        }
    }

    /// <summary>A Find OCR Text Position with the default OCR engine.</summary>
    public sealed class FindOCRTextWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new FindOCRText { OCREngine = OcrEngineTemplate.Create(), DisplayName = "Find OCR Text Position" };
        }
    }

    /// <summary>An OCR Text Exists with the default OCR engine.</summary>
    public sealed class OCRTextExistsWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new OCRTextExists { OCREngine = OcrEngineTemplate.Create(), DisplayName = "OCR Text Exists" };
        }
    }

    /// <summary>A Generate Data Table that reads its text with commas between columns and a header line.</summary>
    public sealed class GenerateDataTableWithBodyFactory : IActivityTemplateFactory
    {
        public Activity Create(DependencyObject target)
        {
            return new GenerateDataTable { UseColumnHeader = true, DisplayName = "Generate Data Table" };
        }
    }
}
