using BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer
{
    using System;
    using System.IO;

    using UiPath.DocumentUnderstanding.Digitizer.Utils;

    /// <summary>
    ///     Class used to wrap a stream provider for Docotic.Pdf.
    /// </summary>
    internal class DocoticStreamProvider : IPdfStreamProvider, IDisposable
    {
        /// <summary>
        /// The wrapped manager is owned here: disposing this provider also disposes it, so a shared
        /// manager must not be handed to more than one provider that gets disposed.
        /// </summary>
        private readonly IStreamManager _manager;

        internal DocoticStreamProvider(IStreamManager manager)
        {
            _manager = manager;
        }

        /// <inheritdoc />
        /// <summary>
        ///     Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            _manager.Dispose();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Get a stream.
        /// </summary>
        /// <param name="capacity">Stream's initial capacity</param>
        /// <returns>Stream</returns>
        public Stream GetStream(long capacity)
        {
            // Docotic asks for streams through this call, so every buffer the library allocates
            // comes from the same manager as the rest of the pipeline.
            return _manager.GetStream(capacity);
        }
    }
}
