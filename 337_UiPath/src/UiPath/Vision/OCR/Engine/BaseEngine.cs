using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Vision.OCR.Preprocess;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// The steps every engine goes through for one image: Initialize (the language is resolved
    /// there), Preprocess (crop to FilterRegion, then Scale), then RecognizeAsync within the
    /// Timeout. An unexpected failure comes out as an <see cref="OCRException"/> with the engine's
    /// InternalErrorCode.
    /// </summary>
    public abstract class BaseEngine : IEngine
    {
        protected OCROptions Options { get; private set; }
        protected BaseEngineLanguageProvider LanguageProvider { get; set; }
        protected string PreprocessedLanguage { get; private set; }
        protected Bitmap WorkingImage { get; set; }

        protected abstract OCRResultCode InternalErrorCode { get; }

        /// <summary>The working image encoded as PNG.</summary>
        protected byte[] ImagePng
        {
            get
            {
                using (var ms = new MemoryStream())
                {
                    WorkingImage.Save(ms, ImageFormat.Png);
                    return ms.ToArray();
                }
            }
        }

        public async Task<OCROutput> ScrapeAsync(Bitmap image, OCROptions options, CancellationToken ct)
        {
            Options = options ?? throw new ArgumentNullException(nameof(options));
            WorkingImage = image ?? throw new ArgumentNullException(nameof(image));
            ct.ThrowIfCancellationRequested();

            using (var timeout = Options.Timeout > 0 ? new CancellationTokenSource(Options.Timeout.Value) : new CancellationTokenSource())
            using (var linked = CancellationTokenSource.CreateLinkedTokenSource(ct, timeout.Token))
            {
                try
                {
                    Initialize();
                    Preprocess();
                    return await RecognizeAsync(linked.Token).ConfigureAwait(false);
                }
                catch (OCRException)
                {
                    throw;
                }
                catch (OperationCanceledException) when (ct.IsCancellationRequested || timeout.IsCancellationRequested)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new OCRException(InternalErrorCode, e);
                }
            }
        }

        protected virtual void Initialize()
        {
            PreprocessedLanguage = LanguageProvider != null ? LanguageProvider.PreprocessLanguage(Options.Language) : Options.Language;
        }

        protected virtual void Preprocess()
        {
            if (Options.FilterRegion is Rectangle region)
            {
                region.Intersect(new Rectangle(0, 0, WorkingImage.Width, WorkingImage.Height));
                if (!region.IsEmpty)
                {
                    using (var old = WorkingImage)
                        WorkingImage = old.Clone(region, old.PixelFormat);
                }
            }

            if (Options.Scale is double scale && scale > 0 && Math.Abs(scale - 1) > 1e-6)
            {
                using (var processor = ImageProcessorProvider.GetProcessor(ImageEngine.Aforge))
                {
                    processor.Attach(WorkingImage);
                    processor.Scale(scale);
                    WorkingImage = processor.Detach();
                }
            }
        }

        protected abstract Task<OCROutput> RecognizeAsync(CancellationToken ct);

        /// <summary>The languages that the engine reads.</summary>
        public string[] GetLanguages()
        {
            return LanguageProvider?.GetLanguages() ?? new string[0];
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                WorkingImage?.Dispose();
                WorkingImage = null;
            }
        }
    }
}
