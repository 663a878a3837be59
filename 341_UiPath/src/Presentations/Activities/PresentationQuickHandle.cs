/*
 * Wraps one presentation that an injected factory creates lazily, and shares it with slide code,
 * shape code and activities. Every read goes through one locked getter. ClosePresentation drops
 * the instance, so the next read recreates it. Dispose keeps it but marks it closed, so later
 * reads throw.
 */
using System;
using System.Collections.Generic;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities.Business;

namespace UiPath.Presentations.Activities
{
    public sealed class PresentationQuickHandle : IPresentationQuickHandle, IDisposable, IPresentationQuickHandleInternal, IRuntimeUiAutomationProvider, IQuickHandleParent
    {
        #region Private Members
        /// <summary>
        /// Null until the first read and again after ClosePresentation. It is guarded by _lock
        /// together with _closed.
        /// </summary>
        private IPresentation _presentation;

        private IPresentationFactory _presentationFactory;

        private bool _disposed;

        /// <summary>
        /// Set by both ClosePresentation and Dispose. Only after Dispose does it stay paired with a
        /// non-null _presentation.
        /// </summary>
        private bool _closed;

        private readonly Lazy<ISlideIndexer> _lazySlideIndexer;
        #endregion

        #region Public

        /// <inheritdoc/>
        public ISlideIndexer Slide => _lazySlideIndexer.Value;

        /// <inheritdoc/>
        public string FilePath => _presentationFactory?.Arguments?.Path;
        #endregion

        #region Constructors

        internal PresentationQuickHandle()
        {
            // Creating the indexer does not open the presentation. It reads back through this
            // handle as its IQuickHandleParent.
            _lazySlideIndexer = new Lazy<ISlideIndexer>(() => new SlideIndexer(this));
        }

        internal PresentationQuickHandle(IPresentationFactory presentationFactory) : this()
        {
            _presentationFactory = presentationFactory ?? throw new ArgumentNullException(nameof(presentationFactory));
        }
        #endregion

        #region Public Functions

        internal void InitializePresentation(IPresentationFactory presentationFactory)
        {
            // Closes the current instance before the factory is replaced. If the handle is already
            // closed, this throws and the factory stays unchanged.
            ClosePresentation();

            _presentationFactory = presentationFactory ?? throw new ArgumentNullException(nameof(presentationFactory));
        }

        /// <inheritdoc/>
        public void OpenPresentation()
        {
            SafeGetPresentation();
        }

        /// <inheritdoc/>
        IPresentation IPresentationQuickHandleInternal.GetPresentation()
        {
            return SafeGetPresentation();
        }

        /// <summary>
        /// attachOnly goes to the factory as the first Create argument. Every caller here uses the
        /// default, false.
        /// </summary>
        private IPresentation SafeGetPresentation(bool attachOnly = false)
        {
            if (_presentationFactory == null)
            {
                // Fails when the parameterless constructor was used and InitializePresentation has
                // not run yet.
                throw new ArgumentException(Resources.PowerPoint_NotInitialized);
            }
            lock (_lock)
            {
                if (_presentation == null)
                {
                    _presentation = _presentationFactory.Create(attachOnly, false);
                    // A freshly created instance clears the flag, so a handle closed by
                    // ClosePresentation reopens on the next read.
                    _closed = false;
                }

                // Reached with a non-null instance only after Dispose, which leaves _presentation
                // set.
                if (_closed)
                {
                    throw new ArgumentException("The presentation was already closed.");
                }

                return _presentation;
            }
        }

        /// <inheritdoc/>
        public void ClosePresentation()
        {
            lock (_lock)
            {
                // A second close throws. A handle that was never opened returns without doing
                // anything.
                if (_closed)
                {
                    throw new ArgumentException("The presentation was already closed.");
                }
                if (_presentation == null)
                {
                    return;
                }
                _presentation.ClosePresentation();
                _presentation = null;
                _closed = true;
            }
        }

        /// <inheritdoc/>
        public void BringToFront()
        {
            // Reads the field without the lock or lazy creation, so it throws
            // NullReferenceException unless the presentation is already open.
            _presentation.BringToFront();
        }

        /// <summary>
        /// Shared by the getter, ClosePresentation and Dispose so that _presentation and _closed
        /// change together.
        /// </summary>
        private readonly object _lock = new object();
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the <see cref="PresentationQuickHandle"/> instance.
        /// </summary>
        public void Dispose()
        {
            // Repeated calls return early. The flag is set only after the lock section has
            // finished.
            if (_disposed)
            {
                return;
            }
            lock (_lock)
            {
                _presentation?.Dispose();
                _closed = true;
            }
            _disposed = true;
        }
        #endregion

        #region Explicit IQuickHandleParent Members

        /// <summary>
        /// Gets the parent object.
        /// </summary>
        IPresentation IQuickHandleParent.GetPresentation()
        {
            return SafeGetPresentation();
        }
        #endregion

        #region IRuntimeUiAutomationProvider Members

        /// <summary>
        /// Gets additional information about the automated application.
        /// </summary>
        public Dictionary<string, object> GetInfo()
        {
            var returnedDictionary = new Dictionary<string, object>();

            // Can trigger the factory's Create if nothing is open yet.
            IPresentation model = SafeGetPresentation();

            // Add as much information as possible to help identify the currently automated app.
            returnedDictionary.Add("hwnd", model.Hwnd);
            returnedDictionary.Add("pid", model.Pid);
            // FilePath may be null, and string.Format renders a null argument as empty text.
            returnedDictionary.Add("info", string.Format(Resources.PowerPointApplicationScope_UiAutomationProvider_DocumentInfo, FilePath));

            return returnedDictionary;
        }
        #endregion
    }
}
