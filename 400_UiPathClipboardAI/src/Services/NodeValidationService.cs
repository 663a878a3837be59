/*
 * Validates a UI node picked during selection and reports a ValidateResultType. When selection
 * already found the target, it only makes sure the driver extension is up to date (skipped for
 * text boxes) and returns TargetFound. Otherwise it builds a descriptor element from the node's
 * screen position and runs descriptor validation with this service as the message callback. It
 * then passes the provider's validations to the selection service on the dispatcher. Cancellation
 * yields Error silently; other exceptions are sent to telemetry and also yield Error.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Shared.Activities.Design.Contracts;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.Shared.Recorder.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Enums;
using UiPath.UIAutomationNext.Activities.Design.Extensions;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Enums;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Models;
using UiPath.ClipboardAI.Services.Contracts;

namespace UiPath.ClipboardAI.Services
{
    internal class NodeValidationService : INodeValidationService, IShowMessageCallback
    {
        private readonly IDriverService _driverService;
        private readonly IDriverExtensionInstallerService _driverExtensionInstallerService;
        private readonly IValidationDescriptorProviderFactory _descriptorProviderFactory;
        private readonly IUISelectionService _uiSelectionService;
        private readonly IWindowService _windowService;
        private readonly ITelemetryService _telemetryService;
        private readonly IDispatcherService _dispatcherService;
        private readonly ITaggedLogger _logger;

        public NodeValidationService(
            IUISelectionService uiSelectionService,
            IDriverService driverService,
            IDriverExtensionInstallerService driverExtensionInstallerService,
            IValidationDescriptorProviderFactory descriptorProviderFactory,
            IWindowService windowService,
            ITelemetryService telemetryService,
            IDispatcherService dispatcherService,
            ITaggedLoggerFactory factory)
        {
            _uiSelectionService = uiSelectionService;
            _descriptorProviderFactory = descriptorProviderFactory;
            _driverService = driverService;
            _driverExtensionInstallerService = driverExtensionInstallerService;
            _windowService = windowService;
            _telemetryService = telemetryService;
            _dispatcherService = dispatcherService;
            factory.TryCreate(nameof(NodeValidationService), out _logger);
        }

        /// <summary>
        /// Shows the message through the dispatcher, so validation code can request a window from
        /// any thread and await the user's MessageBoxResult.
        /// </summary>
        Task<MessageBoxResult> IShowMessageCallback.ShowMessageAsync(IMessageSettings messageSettings)
        {
            return _dispatcherService.InvokeAsync(() =>
            {
                return _windowService.Show(messageSettings);
            });
        }

        public async Task<ValidateResultType> ValidateNodeAsync(IUiNodeX node, SelectionResultCode resultCode, bool isTextBox)
        {
            if (resultCode == SelectionResultCode.TargetFound)
            {
                // Text box targets skip the extension check; for other targets the update is
                // awaited before TargetFound is returned.
                if (!isTextBox)
                {
                    var type = _driverService.GetExtensionType(node);
                    await _driverExtensionInstallerService.UpdateExtensionIfRequiredAsync(type);
                }

                return ValidateResultType.TargetFound;
            }

            try
            {
                // The provider is disposed when the try block exits, which is after the selection
                // service has processed its validations, on every path including the early Error
                // return.
                using var ddp = _descriptorProviderFactory.CreateProvider();

                // Each step is timed by a StepStart/StepEnd pair named after the member it calls.
                var perfLogger = _logger.GetPerformanceLogger(nameof(ValidateNodeAsync));

                perfLogger.StepStart(nameof(_driverService.GetPosition));
                var rect = _driverService.GetPosition(node);
                perfLogger.StepEnd(nameof(_driverService.GetPosition));

                // Without a position no descriptor element can be built, so the node is reported
                // as an error.
                if (!rect.HasValue)
                    return ValidateResultType.Error;

                // The element carries the original selection result code, so validation knows how
                // the target lookup ended.
                var element = new DriverDescriptorElement(node, rect.Value.ToRectangleF())
                {
                    SelectionResult = resultCode
                };

                perfLogger.StepStart(nameof(DescriptorProviderCoreExtensions.ValidateElementAsync));
                // Passing this as the callback lets validation prompt the user through
                // ShowMessageAsync.
                var result = await DescriptorProviderCoreExtensions.ValidateElementAsync(ddp, element, this);
                perfLogger.StepEnd(nameof(DescriptorProviderCoreExtensions.ValidateElementAsync));

                perfLogger.StepStart(nameof(_uiSelectionService.ProcessValidationsAsync));
                // The lambda runs on the dispatcher and the task it returns is awaited, so
                // processing finishes before the provider is disposed.
                await _dispatcherService.Invoke(() =>
                    _uiSelectionService.ProcessValidationsAsync(ddp));
                perfLogger.StepEnd(nameof(_uiSelectionService.ProcessValidationsAsync));

                // The returned value comes from descriptor validation alone; the processing step
                // contributes no result.
                return result;
            }
            catch (OperationCanceledException)
            {
                // ignore canceled exception
            }
            catch (Exception ex)
            {
                _telemetryService.SendException(ex);
            }

            // Reached after a cancellation or any other caught exception.
            return ValidateResultType.Error;
        }
    }
}
