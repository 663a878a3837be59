/*
 * Reads the options of a non-browser dropdown from the screen. It hovers the target, then takes
 * one screenshot before the dropdown opens and one after. Next it finds the region that changed,
 * crops it and runs OCR on it. On success it writes the word boxes, their non-blank texts, the
 * options area in screen coordinates and the vision-based execution type into context.DropdownData
 * and returns true. Failures inside the main try return false, and only OperationCanceledException
 * is rethrown. The three bitmaps belong to ExecuteAsync and are disposed in its finally block
 * whether it succeeds or fails.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Shared.Text;
using UiPath.UIAutomationNext;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Utils;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    [ExecutionStrategy("GetVisionSelectItemsStrategy.V1")]
    internal class GetVisionSelectItemsStrategy : IStrategy
    {
        private readonly ICVExtractorService _cvExtractorService;
        private readonly IDropDownDetectionService _dropDownDetectionService;
        private readonly IImageService _imageService;
        private readonly IExecutionActionService _executionUtilsService;
        private readonly IDriverService _driverService;
        private readonly IActivityActionService _activityActionService;
        private readonly IConfigService _configService;
        private readonly ITaggedLogger _logger;

        public GetVisionSelectItemsStrategy(
            ICVExtractorService cvExtractorService,
            IDropDownDetectionService dropDownDetectionService,
            IImageService imageService,
            IExecutionActionService executionUtilsService,
            IDriverService driverService,
            IActivityActionService activityActionService,
            IConfigService configService,
            ITaggedLoggerFactory factory)
        {
            _cvExtractorService = cvExtractorService;
            _dropDownDetectionService = dropDownDetectionService;
            _imageService = imageService;
            _executionUtilsService = executionUtilsService;
            _driverService = driverService;
            _activityActionService = activityActionService;
            _configService = configService;

            factory.TryCreate(nameof(GetVisionSelectItemsStrategy), out _logger);
        }

        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            // Browser targets are rejected here, while the web strategies in this document accept
            // only browser targets.
            if (context.IsBrowser)
            {
                return false;
            }

            // The bitmaps are declared outside the try so that the finally block can dispose
            // whichever ones were created before a return or an exception.
            Bitmap imgBefore = null;
            Bitmap imgAfter = null;
            Bitmap imgOptions = null;

            try
            {
                await _executionUtilsService.TryClearFocusAsync(context, token);
                // The same screenshotData, built from TargetApp, is used for both captures, so the
                // before and after images are taken the same way.
                var screenshotData = ActivityActionHelpers.GetScreenshotData(context.TargetApp);
                var hoverData = ActivityActionHelpers.GetHoverData(context.TargetNode, context.InputMethod);
                // The hover happens before the reference capture, so any hover styling is already
                // in the first image and is not only in the second.
                await _activityActionService.HoverAsync(hoverData, token);

                token.ThrowIfCancellationRequested();

                await _driverService.WaitForStablePositionAsync(context.TargetNode, token);

                token.ThrowIfCancellationRequested();

                // Take screen before the dropdown appears to compare the images later
                var screenshotResult = await _activityActionService.TakeScreenshotAsync(screenshotData, token);
                // imgBefore is not checked for null here. It is passed to the area detection as it
                // is.
                imgBefore = screenshotResult?.Image as Bitmap;

                token.ThrowIfCancellationRequested();

                var perfLogger = _logger.GetPerformanceLogger(nameof(ExecuteAsync));

                token.ThrowIfCancellationRequested();

                perfLogger.Info?.Write($"{nameof(ExecuteAsync)} ::: Open dropdown");
                // If the dropdown cannot be opened, the method gives up before the second capture.
                if (!await _executionUtilsService.TryOpenDropDownAsync(context, token))
                {
                    return false;
                }

                token.ThrowIfCancellationRequested();

                // wait to make sure the dropdown is fully loaded
                await _driverService.WaitForStablePositionAsync(context.TargetNode, token);
                token.ThrowIfCancellationRequested();

                perfLogger.Info?.Write($"{nameof(ExecuteAsync)} ::: TakeScreenshotAsync BEFORE");
                // screenshotResult is overwritten here, so the ScreenshotArea used below belongs
                // to imgAfter, the image that optionsArea is measured in.
                screenshotResult = await _activityActionService.TakeScreenshotAsync(screenshotData, token);
                imgAfter = screenshotResult?.Image as Bitmap;
                perfLogger.Info?.Write($"{nameof(ExecuteAsync)} ::: TakeScreenshotAsync AFTER");

                token.ThrowIfCancellationRequested();

                if (imgAfter == null)
                {
                    _logger.Info?.Write($"{nameof(ExecuteAsync)} ::: Failed to take dropdown screenshot after click");
                    return false;
                }

                perfLogger.Info?.Write("Detect options area");
                var optionsArea = await GetDropdownAreaAsync(imgBefore, imgAfter, context.Matching.TargetElement.Bounds, token);

                // Rectangle.Empty is what GetDropdownAreaAsync returns when no attempt found an
                // area.
                if (optionsArea == Rectangle.Empty)
                {
                    _logger.Info?.Write($"{nameof(ExecuteAsync)} ::: Failed to detect drop-down options area");
                    return false;
                }

                // Rectangle is a value type, so this copy can be moved without changing
                // optionsArea, which stays relative to the image for cropping. For example, an
                // area at (10,40) in a capture taken at (200,300) becomes (210,340) on screen.
                var optionsAreaOnScreen = optionsArea;
                optionsAreaOnScreen.Offset(screenshotResult.ScreenshotArea.Location);
                perfLogger.Info?.Write($"Detect options area - detected {optionsArea}");

                // The new node is used only for the debug highlight, where it is cloned and
                // clipped to the on-screen options area.
                var optionsAreaNode = _driverService.GetNewNode();

                if (_configService.IsDebugModeEnabled)
                {
                    var highlightData = ActivityActionHelpers.GetHighlightData(GetUiNodeX(optionsAreaNode, optionsAreaOnScreen));
                    await _activityActionService.ExecuteAsync(highlightData, token);

                    // Unlike the other checks, cancellation after the highlight returns false
                    // instead of throwing.
                    if (token.IsCancellationRequested)
                    {
                        return false;
                    }
                }

                IWordInfo[] words = null;

                perfLogger.Info?.Write("Crop options area for OCR");
                // The crop uses the image-relative optionsArea, not the screen-offset copy.
                imgOptions = _imageService.CropImage(imgAfter, optionsArea);

                if (imgOptions == null)
                {
                    _logger.Info?.Write($"{nameof(ExecuteAsync)} ::: Failed to crop options area from drop-down");
                    return false;
                }

                var request = new ComputerVisionOCRRequest
                {
                    Image = imgOptions,
                    ImageAreaOnScreen = optionsAreaOnScreen,
                    WindowHandles = context.WindowHandles,
                    IndicatedNode = context.TargetApp,
                };

                // A null result covers a cancelled run, an empty OCR result and any OCR exception,
                // because TryVisionDetectOptionsAsync catches all of these.
                words = await TryVisionDetectOptionsAsync(request, perfLogger, token);

                if (words is null)
                {
                    _logger.Info?.Write($"{nameof(ExecuteAsync)} ::: Failed OCR detection");
                    return false;
                }

                // Blank texts are dropped from Items, but WordsInfo keeps every word. The two
                // arrays can therefore differ in length, and an index into one may not match the
                // other.
                var texts = words.Select(f => f.Text).Where(t => !string.IsNullOrWhiteSpace(t)).ToArray();

                if (!texts.Any())
                {
                    _logger.Info?.Write($"{nameof(ExecuteAsync)} ::: Failed OCR detection");
                    return false;
                }

                // DropdownData is written only after every check has passed, so a failed run
                // leaves these fields unset by this strategy.
                context.DropdownData.ExecutionType = DropdownExecutionType.VisionBased;
                context.DropdownData.OptionsAreaOnScreen = optionsAreaOnScreen;
                context.DropdownData.WordsInfo = words;
                context.DropdownData.Items = texts;

                return true;
            }
            catch (Exception ex)
            {
                // Cancellation is rethrown so the caller sees it. Every other exception is logged
                // and turned into false.
                if (ex is OperationCanceledException)
                {
                    throw;
                }

                _logger.Exception(ex);
                return false;
            }
            finally
            {
                // The finally block runs on every exit from the try, including the early returns.
                imgBefore?.Dispose();
                imgAfter?.Dispose();
                imgOptions?.Dispose();
            }
        }

        /// <summary>
        /// Each attempt calls the detection service with a new TimeoutToken built from 1500 and the
        /// caller's token. An attempt succeeds when the rectangle is non-empty. res keeps the value
        /// from the last attempt that ran, so it is Empty when none found an area.
        /// </summary>
        private async Task<Rectangle> GetDropdownAreaAsync(Bitmap before, Bitmap after, Rectangle bounds, CancellationToken token)
        {
            var res = Rectangle.Empty;

            await Retry<bool>.DoAsync(async () =>
            {
                res = await _dropDownDetectionService.GetDropDownOptionsAreaAsync(before, after, bounds, new TimeoutToken(1500, token));
                return !res.IsEmpty;
            }, 1000, 5);

            return res;
        }

        /// <summary>
        /// Returns null on cancellation, on a null or empty word list, or on any exception, and
        /// otherwise returns words.ToArray(). The bare catch also swallows cancellation thrown by
        /// GetWordsAsync, which ExecuteAsync then reports as false.
        /// </summary>
        private async Task<IWordInfo[]> TryVisionDetectOptionsAsync(ComputerVisionOCRRequest request, IPerformanceLogger perfLogger, CancellationToken token)
        {
            try
            {
                perfLogger.Info?.Write($"{nameof(TryVisionDetectOptionsAsync)} ::: OCR start");
                var words = await _cvExtractorService.GetWordsAsync(request, token);

                if (token.IsCancellationRequested)
                {
                    return null;
                }

                if (words is null || words.Length == 0)
                {
                    _logger.Info?.Write($"{nameof(TryVisionDetectOptionsAsync)} ::: Could not detect words from dropdown options image");
                    return null;
                }

                perfLogger.Info?.Write($"{nameof(TryVisionDetectOptionsAsync)} ::: OCR end");
                return words.ToArray();
            }
            catch
            {
                _logger.Info?.Write($"{nameof(TryVisionDetectOptionsAsync)} ::: Error while detecting words from dropdown options image");
                return null;
            }
        }

        /// <summary>
        /// Clones the given node and sets the clipping region on the clone, not on the argument.
        /// Returns null when the clone cannot be made.
        /// </summary>
        private IUiNodeX GetUiNodeX(IUiNodeX targetApp, Rectangle clippingRegion)
        {
            var node = _driverService.Clone(targetApp);

            if (node == null)
            {
                return null;
            }

            _driverService.SetClippingRegion(node, clippingRegion);

            return node;
        }
    }
}
