// Stand-in for the Tesseract OCR wrapper library. The native OCR engine is not rebuilt here:
// the engine loads its language data file like the real one, but Process reports that no
// recognizer is present. Images load for real.
using System;
using System.Drawing;
using System.IO;

namespace Tesseract
{
    public enum EngineMode { Default }

    public enum PageSegMode { SingleBlock }

    public enum PageIteratorLevel { Word, Symbol }

    public enum Orientation { PageUp, PageRight, PageDown, PageLeft }

    public struct Rect
    {
        public Rect(int x, int y, int width, int height)
        {
            X1 = x;
            Y1 = y;
            Width = width;
            Height = height;
        }

        public int X1 { get; }
        public int Y1 { get; }
        public int Width { get; }
        public int Height { get; }
    }

    public class TesseractException : Exception
    {
        public TesseractException(string message) : base(message) { }
    }

    public sealed class Pix : IDisposable
    {
        internal Bitmap Image { get; private set; }

        private Pix(Bitmap image) { Image = image; }

        public static Pix LoadFromMemory(byte[] bytes)
        {
            using (var ms = new MemoryStream(bytes))
            using (var bmp = new Bitmap(ms))
                return new Pix(new Bitmap(bmp));
        }

        public void Dispose()
        {
            Image?.Dispose();
            Image = null;
        }
    }

    public class TesseractEngine : IDisposable
    {
        private readonly System.Collections.Generic.Dictionary<string, string> _variables = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>Fails, as the real engine does, when the language data file is missing.</summary>
        public TesseractEngine(string datapath, string language, EngineMode engineMode)
        {
            var file = Path.Combine(datapath ?? string.Empty, language + ".traineddata");
            if (!File.Exists(file))
                throw new TesseractException("Failed to initialise tesseract engine: no " + file);
        }

        public bool SetVariable(string name, string value)
        {
            _variables[name] = value;
            return true;
        }

        public Page Process(Pix image, PageSegMode pageSegMode)
        {
            throw new NotSupportedException("The native Tesseract recognizer is not part of this build.");
        }

        public void Dispose()
        {
        }
    }

    public abstract class Page : IDisposable
    {
        public abstract string GetText();
        public abstract string GetHOCRText(int pageNum);
        public abstract ResultIterator GetIterator();
        public abstract PageIterator AnalyseLayout();
        public virtual void Dispose() { }
    }

    public class ElementProperties
    {
        public Orientation Orientation { get; set; }
    }

    public abstract class PageIterator : IDisposable
    {
        public abstract void Begin();
        public abstract bool Next(PageIteratorLevel level);
        public abstract bool IsAtFinalOf(PageIteratorLevel level, PageIteratorLevel element);
        public abstract bool TryGetBoundingBox(PageIteratorLevel level, out Rect bounds);
        public abstract ElementProperties GetProperties();
        public virtual void Dispose() { }
    }

    public abstract class ResultIterator : PageIterator
    {
        public abstract string GetText(PageIteratorLevel level);
        public abstract float GetConfidence(PageIteratorLevel level);
    }
}
