using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UiPath.PDF.Activities.PDF
{
    /// <summary>
    /// The pages of one Read PDF With OCR run: drawn as images up front (a page may give several), handed out to
    /// the OCR engine at most degreeOfParallelism at a time (-1: no limit), and their words joined into text in
    /// page order, whatever order the engine finishes them in.
    /// </summary>
    internal sealed class OcrPages
    {
        private readonly Queue<(int Index, Image Image)> _waiting = new Queue<(int Index, Image Image)>();
        private readonly Dictionary<object, (int Index, Image Image)> _reading = new Dictionary<object, (int Index, Image Image)>();
        private readonly string[] _texts;
        private readonly int _degreeOfParallelism;

        public OcrPages(IFileReader reader, string range, ImageDpi imageDpi, int degreeOfParallelism)
        {
            if (degreeOfParallelism == 0 || degreeOfParallelism < -1)
            {
                throw new ArgumentOutOfRangeException(nameof(degreeOfParallelism));
            }

            _degreeOfParallelism = degreeOfParallelism;
            foreach (var pageIndex in PageRange.Parse(range, reader.NumberOfPages))
            {
                foreach (var image in reader.GetPageImages(pageIndex + 1, imageDpi))
                {
                    _waiting.Enqueue((_waiting.Count, image));
                }
            }

            _texts = new string[_waiting.Count];
        }

        public bool IsDone => _waiting.Count == 0 && _reading.Count == 0;

        public string Text => string.Join(Environment.NewLine, _texts);

        public bool TryTakeNext(out (int Index, Image Image) page)
        {
            page = default;
            if (_waiting.Count == 0 || (_degreeOfParallelism != -1 && _reading.Count >= _degreeOfParallelism))
            {
                return false;
            }

            page = _waiting.Dequeue();
            return true;
        }

        /// <summary>The page is at the engine, known by the handle that its completion comes back with.</summary>
        public void Started(object reading, (int Index, Image Image) page) => _reading.Add(reading, page);

        public void Completed(object reading, IEnumerable<KeyValuePair<Rectangle, string>> words)
        {
            var page = _reading[reading];
            _reading.Remove(reading);
            page.Image.Dispose();
            _texts[page.Index] = words == null ? string.Empty : string.Join(" ", words.Select(word => word.Value));
        }
    }
}
