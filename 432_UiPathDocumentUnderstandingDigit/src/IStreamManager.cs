using System;
using System.IO;

namespace UiPath.DocumentUnderstanding.Digitizer
{
    /// <summary>
    /// Hands out the streams that the digitizer writes pages, frames and rendered images into.
    /// </summary>
    internal interface IStreamManager : IDisposable
    {
        /// <summary>
        /// A new, empty stream with the given initial capacity (0 when unknown); the caller owns it.
        /// </summary>
        Stream GetStream(long capacity);
    }
}
