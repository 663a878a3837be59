/*
 * Every IInteractionService member passes its arguments to the wrapped instance and returns that
 * instance's task, adding no state, checks or error handling, so results, faults and cancellation
 * come straight from the wrapped service. Dispose follows the standard pattern: the public Dispose
 * calls Dispose(true) and suppresses finalization. The class declares no finalizer, so the false
 * branch is reached only through a derived class. Errors raised while disposing the wrapped
 * service are traced, not rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.MobileAutomation.Contracts;
using UiPath.MobileAutomation.Contracts.Find;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Actions;
using UiPath.MobileAutomation.Models.Descriptor;
using UiPath.MobileAutomation.Models.RecordedActions;
using UiPath.Shared.Anchor2.ElementMatches;

namespace UiPath.MobileAutomation.Activities.Design.Services
{
    /// <summary>
    /// This class encapsulates calls to IInteractionService to
    /// dispose the IInteractionService when it is no longer needed (useful when the activity is deleted).
    /// </summary>
    internal class DisposableInteractionServiceClient : IDisposable, IInteractionService
    {
        /// <summary>
        /// Set once in the constructor; every forwarded member dereferences it, including after
        /// Dispose, since no disposed flag is kept.
        /// </summary>
        private readonly IInteractionService _interactionService;

        public DisposableInteractionServiceClient(IInteractionService interactionService)
        {
            _interactionService = interactionService;
        }

        /// <summary>
        /// Each call disposes the wrapped service again, because nothing records an earlier
        /// disposal.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Tells the GC that a finalizer declared by a derived class need not run.
            GC.SuppressFinalize(this);
        }

        public Task<MobileReferenceDescriptorElement> GetElementDescriptorAtPosition(Point[] points,
            MobileSelectionContext mobileSelectionContext, CancellationToken token)
            => _interactionService.GetElementDescriptorAtPosition(points, mobileSelectionContext, token);

        public Task<ISearchResult> FindTarget(ITargetFindRequest targetFindRequest, CancellationToken cancellationToken)
            => _interactionService.FindTarget(targetFindRequest, cancellationToken);

        public Task<IValidationResult> Validate(IValidationContext context, ITargetFindRequest targetFindRequest,
            CancellationToken token) =>
            _interactionService.Validate(context, targetFindRequest, token);

        public Task<bool> GetIsGeneratingInnerElementSelectors(CancellationToken token)
        {
            return _interactionService.GetIsGeneratingInnerElementSelectors(token);
        }

        public Task<RecordedActionModel[]> GetRecordedActions(CancellationToken token)
        {
            return _interactionService.GetRecordedActions(token);
        }

        public Task<string> GetScreenshotFromRectangle(Rect rectangleOnScreen, CancellationToken token)
        {
            return _interactionService.GetScreenshotFromRectangle(rectangleOnScreen, token);
        }

        public Task<TargetDescriptorElement> GetTargetFromElementDescriptor(
            MobileReferenceDescriptorElement descriptorElement, TargetBuilderRequest request, CancellationToken token)
        {
            return _interactionService.GetTargetFromElementDescriptor(descriptorElement, request, token);
        }

        public Task<Point?> ProjectDeviceIndependentOnDesktopScreen(Point designTimePoint, CancellationToken token)
        {
            return _interactionService.ProjectDeviceIndependentOnDesktopScreen(designTimePoint, token);
        }

        public Task<Point?> ProjectDeviceIndependentToScreenshot(Point deviceIndependentPoint, CancellationToken token)
        {
            return _interactionService.ProjectDeviceIndependentToScreenshot(deviceIndependentPoint, token);
        }

        public Task<MobileReferenceDescriptorElement> GetWindowDescriptorAtPosition(int x, int y,
            MobileSelectionContext mobileSelectionContext, CancellationToken token)
        {
            return _interactionService.GetWindowDescriptorAtPosition(x, y, mobileSelectionContext, token);
        }

        public Task<int> GetWindowHandle(CancellationToken token)
        {
            return _interactionService.GetWindowHandle(token);
        }

        public Task SetIsGeneratingInnerElementSelectors(bool generateInnerSelectors, CancellationToken token)
        {
            return _interactionService.SetIsGeneratingInnerElementSelectors(generateInnerSelectors, token);
        }

        public Task ToggleWebViewNativeSelectors(CancellationToken token)
        {
            return _interactionService.ToggleWebViewNativeSelectors(token);
        }

        /// <summary>
        /// Indication start and stop are forwarded separately; the wrapper does not track whether
        /// indication is active.
        /// </summary>
        public Task StartIndicate(CancellationToken token)
        {
            return _interactionService.StartIndicate(token);
        }

        public Task StopIndicate(CancellationToken token)
        {
            return _interactionService.StopIndicate(token);
        }

        public Task<bool> ValidateTarget(ITarget target, CancellationToken token)
        {
            return _interactionService.ValidateTarget(target, token);
        }

        protected virtual void Dispose(bool disposing)
        {
            // On the finalizer path the wrapped managed object is left alone, per the dispose
            // pattern.
            if (!disposing)
                return;

            // Services that are not IDisposable are accepted, and disposing then does nothing.
            if (_interactionService is IDisposable disposable)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception ex)
                {
                    // The exception is logged at error level and swallowed, so Dispose still
                    // returns normally.
                    ex.Trace(TraceEventType.Error);
                }
            }
        }

        public Task<IEnumerable<IElementMatch>> GetMatchesByMultiSearchStep(IBaseTarget targetElement, TargetSearchSteps step, int timeout, CancellationToken token)
            => _interactionService.GetMatchesByMultiSearchStep(targetElement, step, timeout, token);

        public Task<Point?> ProjectDesktopScreenOnDeviceIndependent(Point screenPoint, CancellationToken token)
            => _interactionService.ProjectDesktopScreenOnDeviceIndependent(screenPoint, token);

        public Task<Point?> ProjectDesktopScreenOnDevice(Point screenPoint, CancellationToken token)
            => _interactionService.ProjectDesktopScreenOnDevice(screenPoint, token);

        public Task<float> GetAppZoomFactor(CancellationToken token)
            => _interactionService.GetAppZoomFactor(token);

        /// <summary>
        /// These two take no cancellation token and forward as they are.
        /// </summary>
        public Task CancelOperations()
            => _interactionService.CancelOperations();

        public Task EnsureCanIndicateTarget()
            => _interactionService.EnsureCanIndicateTarget();
    }
}
