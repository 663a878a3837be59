using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;

namespace UiPath.DocumentUnderstanding.Digitizer.Utils
{
    /// <summary>
    /// Reads the frames (pages) of a TIFF stream and writes each as a one-page TIFF, its compressed data
    /// copied as it is, into a stream from the stream manager. The input stream is not disposed.
    /// </summary>
    internal sealed class TiffHandler : IDisposable
    {
        /// <summary>
        /// The tags that describe a frame's image; the strip and tile offsets are written anew.
        /// </summary>
        private static readonly TiffTag[] s_copiedTags =
        {
            TiffTag.IMAGEWIDTH, TiffTag.IMAGELENGTH, TiffTag.BITSPERSAMPLE, TiffTag.SAMPLESPERPIXEL,
            TiffTag.COMPRESSION, TiffTag.PHOTOMETRIC, TiffTag.FILLORDER, TiffTag.ORIENTATION, TiffTag.PLANARCONFIG,
            TiffTag.ROWSPERSTRIP, TiffTag.TILEWIDTH, TiffTag.TILELENGTH, TiffTag.XRESOLUTION, TiffTag.YRESOLUTION,
            TiffTag.RESOLUTIONUNIT, TiffTag.PREDICTOR, TiffTag.COLORMAP, TiffTag.EXTRASAMPLES, TiffTag.SAMPLEFORMAT,
            TiffTag.T4OPTIONS, TiffTag.T6OPTIONS, TiffTag.JPEGTABLES, TiffTag.YCBCRSUBSAMPLING,
            TiffTag.YCBCRPOSITIONING, TiffTag.REFERENCEBLACKWHITE
        };

        private readonly Tiff _tiff;
        private readonly IStreamManager _streamManager;

        public TiffHandler(Stream input, IStreamManager streamManager)
        {
            Check.NotNull(input, nameof(input));
            _streamManager = Check.NotNull(streamManager, nameof(streamManager));
            input.Seek(0, SeekOrigin.Begin);
            _tiff = Tiff.ClientOpen("input", "r", input, new KeepOpenTiffStream())
                    ?? throw new ArgumentException("The stream holds no TIFF image");
        }

        public int GetPageCount()
        {
            return _tiff.NumberOfDirectories();
        }

        /// <summary>
        /// The zero-based frame as a one-page TIFF stream; the caller owns it.
        /// </summary>
        public Stream GetFrameAt(int index)
        {
            if (index < 0 || index >= GetPageCount())
            {
                throw new ArgumentOutOfRangeException(nameof(index), index, "The TIFF image has no such page");
            }

            return WriteFrame(index);
        }

        public IReadOnlyCollection<Stream> GetAllFrames()
        {
            return GetFrames(0, GetPageCount());
        }

        /// <summary>
        /// pageCount frames from the zero-based startIndex; on a failure the streams made so far are disposed.
        /// </summary>
        public IReadOnlyCollection<Stream> GetFrames(int startIndex, int pageCount)
        {
            Check.Condition(startIndex >= 0 && pageCount >= 0 && startIndex + pageCount <= GetPageCount(),
                "There are not enough pages in the tiff file");
            var frames = new List<Stream>();
            try
            {
                for (var index = startIndex; index < startIndex + pageCount; index++)
                {
                    frames.Add(WriteFrame(index));
                }
            }
            catch
            {
                frames.ForEach(frame => frame.Dispose());
                throw;
            }

            return frames;
        }

        private Stream WriteFrame(int index)
        {
            _tiff.SetDirectory((short)index);
            var output = _streamManager.GetStream(0);
            try
            {
                using (var frame = Tiff.ClientOpen("frame", "w", output, new KeepOpenTiffStream()))
                {
                    foreach (var tag in s_copiedTags)
                    {
                        var value = _tiff.GetField(tag);
                        if (value != null)
                        {
                            frame.SetField(tag, value.Select(v => v.Value).ToArray());
                        }
                    }

                    var tiled = _tiff.IsTiled();
                    var counts = _tiff.GetField(tiled ? TiffTag.TILEBYTECOUNTS : TiffTag.STRIPBYTECOUNTS)[0].TolongArray();
                    for (var part = 0; part < counts.Length; part++)
                    {
                        var data = new byte[counts[part]];
                        if (tiled)
                        {
                            _tiff.ReadRawTile(part, data, 0, data.Length);
                            frame.WriteRawTile(part, data, data.Length);
                        }
                        else
                        {
                            _tiff.ReadRawStrip(part, data, 0, data.Length);
                            frame.WriteRawStrip(part, data, data.Length);
                        }
                    }

                    frame.WriteDirectory();
                }

                output.Seek(0, SeekOrigin.Begin);
                return output;
            }
            catch
            {
                output.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            _tiff.Dispose();
        }

        /// <summary>
        /// Leaves the caller's streams open when a TIFF is closed.
        /// </summary>
        private sealed class KeepOpenTiffStream : TiffStream
        {
            public override void Close(object clientData)
            {
            }
        }
    }
}
