/*
 * Serves as the base for a source control implementation that owns a producer-consumer pair,
 * tracks the working folder and raises project-updated, working-folder-set and
 * working-folder-closed events. Setting or closing the working folder registers or unregisters the
 * derived class's services, except in command-line mode, where the services are left alone.
 * Project updates are either handed to the producer-consumer pair straight away or, when an
 * operation context is given, stored in that context for later combined handling.
 */
using System;
using System.Threading.Tasks;
using JetBrains.Annotations;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shared;
using UiPath.Studio.SourceControl.Contracts;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared
{
    public abstract class BaseSourceControl
    {
        protected readonly ProducerConsumerPair _producerConsumer = new ProducerConsumerPair();

        protected readonly IBusyService _busyService;
        protected readonly IExtendedFileSystem _extendedFileSystem;
        protected readonly IApplicationInfoService _applicationInfoService;

        public abstract void RegisterServices();
        public abstract void UnregisterServices();

        /// <summary>
        /// Starting with an empty delegate lets the event be raised without a null check;
        /// WorkingFolderSet does the same.
        /// </summary>
        public event EventHandler<ProjectOperationEventArgs> ProjectUpdated = delegate { };

        public event AsyncEventHandler<EventArgs> WorkingFolderClosed;
        public event EventHandler WorkingFolderSet = delegate { };

        protected BaseSourceControl(IBusyService busyService,
                                    IExtendedFileSystem extendedFileSystem,
                                    IApplicationInfoService applicationInfoService)
        {
            _busyService = busyService ?? throw new ArgumentNullException(nameof(busyService));
            _extendedFileSystem = extendedFileSystem ?? throw new ArgumentNullException(nameof(extendedFileSystem));
            _applicationInfoService = applicationInfoService;
        }

        public string WorkingFolder { get; protected set; }

        /// <summary>
        /// Cancellation goes to the same producer-consumer pair that delivers project update
        /// notifications.
        /// </summary>
        public virtual void Cancel() => _producerConsumer.Cancel();

        protected void OnProjectUpdated(ProjectOperationEventArgs eventArgs, [CanBeNull] SourceControlOperationContext context = null)
        {
            if (context == null)
            {
                // Without a context the handlers run inside a callback passed to the
                // producer-consumer pair rather than directly here.
                _producerConsumer.NotifyProducer(_ => ProjectUpdated(this, eventArgs));
            }
            else
            {
                // With a context nothing is raised now; the event waits in the pending list, where
                // AggregateUpdates can combine it.
                context.PendingUpdates.Add(eventArgs);
            }
        }

        protected async Task OnWorkingFolderClosed()
        {
            if (!_applicationInfoService.IsCommandLine)
            {
                UnregisterServices();
            }

            // With no subscribers a completed task is awaited, so the method still finishes
            // normally.
            await (WorkingFolderClosed?.InvokeAsync(this, EventArgs.Empty) ?? Task.CompletedTask);
        }

        protected void OnWorkingFolderSet()
        {
            if (!_applicationInfoService.IsCommandLine)
            {
                RegisterServices();
            }
            // Subscribers are notified only after the services have been registered.
            WorkingFolderSet(this, EventArgs.Empty);
        }
    }
}
