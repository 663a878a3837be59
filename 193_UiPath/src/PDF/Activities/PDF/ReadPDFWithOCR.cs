using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using UiPath.PDF.Activities.Attributes;

namespace UiPath.PDF.Activities.PDF
{
    /// <summary>
    /// Reads the text of a PDF (or XPS) file by OCR: each page of the range is drawn as an image and handed to the
    /// OCR engine activity placed in OCREngine, at most DegreeOfParallelism pages at a time (-1: no limit); Text
    /// holds the pages' texts in page order.
    /// </summary>
    [LocalizedDisplayName("ReadPDFWithOCRNameDisplayName")]
    public sealed class ReadPDFWithOCR : NativeActivity
    {
        private readonly Variable<OcrPages> _pages = new Variable<OcrPages>();

        public ReadPDFWithOCR()
        {
            OCREngine = new ActivityFunc<Image, IEnumerable<KeyValuePair<Rectangle, string>>> { Argument = new DelegateInArgument<Image>("Image") };
        }

        [RequiredArgument]
        public InArgument<string> FileName { get; set; }

        public InArgument<string> Password { get; set; }

        /// <summary>One-based pages, such as "1-3, 5, End", or "All".</summary>
        public InArgument<string> Range { get; set; } = PageRange.All;

        public ImageDpi ImageDpi { get; set; } = ImageDpi.Medium;

        public InArgument<int> DegreeOfParallelism { get; set; } = 1;

        [Browsable(false)]
        public ActivityFunc<Image, IEnumerable<KeyValuePair<Rectangle, string>>> OCREngine { get; set; }

        public OutArgument<string> Text { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddImplementationVariable(_pages);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var fileName = FileName.Get(context);
            using IFileReader reader = PdfHelper.FilenameContainsPdfExtension(fileName)
                ? new PdfReader(fileName, Password.Get(context))
                : new XPSReader(fileName);
            var pages = new OcrPages(reader, Range.Get(context), ImageDpi, DegreeOfParallelism.Get(context));
            _pages.Set(context, pages);
            ReadNext(context, pages);
        }

        private void ReadNext(NativeActivityContext context, OcrPages pages)
        {
            while (pages.TryTakeNext(out var page))
            {
                pages.Started(context.ScheduleFunc(OCREngine, page.Image, OnPageRead), page);
            }

            if (pages.IsDone)
            {
                Text.Set(context, pages.Text);
            }
        }

        private void OnPageRead(NativeActivityContext context, ActivityInstance completedInstance, IEnumerable<KeyValuePair<Rectangle, string>> words)
        {
            var pages = _pages.Get(context);
            pages.Completed(completedInstance, words);
            ReadNext(context, pages);
        }
    }
}
