/*
 * Catches unhandled exceptions from this domain's dispatcher, marks them handled and passes them
 * on through its own DispatcherUnhandledException event. The constructor subscribes to the
 * dispatcher service, and OnDisposing unsubscribes. For each exception the handler first pushes a
 * no-op through the dispatcher. It then drops a known issue with a trace line, raises the event,
 * or only traces the exception when nobody listens. A flag makes the handler ignore exceptions
 * that arrive while one is still being processed.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Diagnostics;
using System.Activities.Presentation;
using System.Windows.Threading;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class AppDomainDispatcherExceptionService : MarshalByRefServiceBase, IAppDomainExceptionService
    {
        /// <summary>
        /// Nulled on disposal; the null check in OnDisposing makes a second disposal skip the
        /// unsubscribe.
        /// </summary>
        private IDispatcherService _dispatcherService;
        /// <summary>
        /// True while one exception is processed; an exception arriving then is still marked
        /// handled but is otherwise dropped.
        /// </summary>
        private bool _isInErrorState;

        public event EventHandler<AppdomainDispatcherUnhandledExceptionEventArgs> DispatcherUnhandledException;

        public AppDomainDispatcherExceptionService(IDispatcherService dispatcherService)
        {
            _dispatcherService = dispatcherService ?? throw new ArgumentNullException(nameof(dispatcherService));
            _dispatcherService.DispatcherUnhandledException += OnDispatcherUnhandledException;
        }

        protected override void OnDisposing()
        {
            if (_dispatcherService != null)
            {
                _dispatcherService.DispatcherUnhandledException -= OnDispatcherUnhandledException;
                _dispatcherService = null;
                _dispatcherService = null;
            }
            base.OnDisposing();
        }

        [ExcludeFromCodeCoverage]
        private void EmptyFrame()
        {

        }

        /// <summary>
        /// Exceptions with a known issue id are only written to the trace with their stack and are
        /// never raised.
        /// </summary>
        private void NotifyDispatcherUnhandledException(Exception exception)
        {
            var knownIssueId = GetKnownIssueId(exception);
            if (knownIssueId != null)
            {
                Trace.WriteLine("Known issue: " + knownIssueId + ", " + exception.StackTrace);
                return;
            }

            // raise to handler in the same domain
            try
            {
                // Raised with a null sender.
                DispatcherUnhandledException?.Invoke(null, new AppdomainDispatcherUnhandledExceptionEventArgs() { Exception = exception });
            }
            catch (SerializationException)
            {
                // When raising fails with SerializationException, listeners get a second call
                // carrying an ExceptionPlaceholder built from the exception instead of the
                // exception itself.
                var exceptionPlaceholder = new ExceptionPlaceholder(exception);
                DispatcherUnhandledException?.Invoke(null, new AppdomainDispatcherUnhandledExceptionEventArgs() { Exception = exceptionPlaceholder });
            }
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // An exception that another handler has already handled is left untouched.
            if (e.Handled)
            {
                return;
            }
            // Marked handled before any other step, so the dispatcher keeps running even if
            // notification fails below.
            e.Handled = true;

            if (_isInErrorState)
            {
                return;
            }            
            _isInErrorState = true;

            try
            {
                // unfreeze the UI thread (by letting him handle something even though it's a nop)
                _dispatcherService.Invoke(EmptyFrame, DispatcherPriority.Background);

                if (DispatcherUnhandledException != null)
                {
                    NotifyDispatcherUnhandledException(e.Exception);
                }
                else
                {
                    e.Exception.Trace("AppDomainDispatcherExceptionService.OnDispatcherUnhandledException");
                }
            }
            catch (Exception exception)
            {
                // A failure while notifying is traced together with the exception that started it.
                var errorMessage = string.Format("Fail to notify about UnhandledException in {0}. Original exception {1} \n",
                                                                      nameof(AppDomainDispatcherExceptionService),
                                                                      e.Exception);
                exception.Trace(errorMessage);
            }
            finally
            {
                // Cleared in finally so the next exception is processed even after a failure.
                _isInErrorState = false;
            }
        }

        /// <summary>
        /// Designer issues are checked first; clipboard issue ids are only looked up when there is
        /// no designer match.
        /// </summary>
        private string GetKnownIssueId(Exception e)
        {
            var knownDesignerIssueId = GetKnownDesignerIssueId(e);
            return knownDesignerIssueId ?? KnownIssues.GetKnownClipboardIssueId(e);
        }

        private string GetKnownDesignerIssueId(Exception e)
        {
            // Matches only a NullReferenceException thrown in WorkflowViewElement by a method
            // whose name starts with "<.ctor>"; every other exception gives null.
            if (e is NullReferenceException && typeof(WorkflowViewElement) == e.TargetSite?.DeclaringType)
            {
                if (e.TargetSite?.Name.StartsWith("<.ctor>")??false)
                {
                    return "UI-17183"; // PNS designer has problems with initializing the property grid when the selected items are not serializable. 
                }
            }

            return null;
        }
    }
}
