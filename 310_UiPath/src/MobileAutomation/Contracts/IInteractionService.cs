using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.MobileAutomation.Contracts.Find;
using UiPath.MobileAutomation.Contracts.Target;
using UiPath.MobileAutomation.Enums;
using UiPath.MobileAutomation.Models;
using UiPath.MobileAutomation.Models.Actions;
using UiPath.MobileAutomation.Models.Descriptor;
using UiPath.MobileAutomation.Models.RecordedActions;
using UiPath.Shared.Anchor2.ElementMatches;

namespace UiPath.MobileAutomation.Contracts
{
    /// <summary>
    /// The design-time interaction with a connected device's screen: element and window descriptors at a
    /// position, target building, finding and validation, screenshots, coordinate projections between the
    /// desktop, the device and its screenshot, indication and recorded actions. The device host serves it;
    /// the designer wraps it in DisposableInteractionServiceClient.
    /// </summary>
    internal interface IInteractionService
    {
        Task<MobileReferenceDescriptorElement> GetElementDescriptorAtPosition(Point[] points,
            MobileSelectionContext mobileSelectionContext, CancellationToken token);

        Task<ISearchResult> FindTarget(ITargetFindRequest targetFindRequest, CancellationToken cancellationToken);

        Task<IValidationResult> Validate(IValidationContext context, ITargetFindRequest targetFindRequest, CancellationToken token);

        Task<bool> GetIsGeneratingInnerElementSelectors(CancellationToken token);

        Task<RecordedActionModel[]> GetRecordedActions(CancellationToken token);

        Task<string> GetScreenshotFromRectangle(Rect rectangleOnScreen, CancellationToken token);

        Task<TargetDescriptorElement> GetTargetFromElementDescriptor(MobileReferenceDescriptorElement descriptorElement,
            TargetBuilderRequest request, CancellationToken token);

        Task<Point?> ProjectDeviceIndependentOnDesktopScreen(Point designTimePoint, CancellationToken token);

        Task<Point?> ProjectDeviceIndependentToScreenshot(Point deviceIndependentPoint, CancellationToken token);

        Task<MobileReferenceDescriptorElement> GetWindowDescriptorAtPosition(int x, int y,
            MobileSelectionContext mobileSelectionContext, CancellationToken token);

        Task<int> GetWindowHandle(CancellationToken token);

        Task SetIsGeneratingInnerElementSelectors(bool generateInnerSelectors, CancellationToken token);

        Task ToggleWebViewNativeSelectors(CancellationToken token);

        Task StartIndicate(CancellationToken token);

        Task StopIndicate(CancellationToken token);

        Task<bool> ValidateTarget(ITarget target, CancellationToken token);

        Task<IEnumerable<IElementMatch>> GetMatchesByMultiSearchStep(IBaseTarget targetElement, TargetSearchSteps step, int timeout, CancellationToken token);

        Task<Point?> ProjectDesktopScreenOnDeviceIndependent(Point screenPoint, CancellationToken token);

        Task<Point?> ProjectDesktopScreenOnDevice(Point screenPoint, CancellationToken token);

        Task<float> GetAppZoomFactor(CancellationToken token);

        Task CancelOperations();

        Task EnsureCanIndicateTarget();
    }
}
