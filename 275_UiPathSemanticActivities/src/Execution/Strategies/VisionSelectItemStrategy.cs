using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Execution.Engine.Contracts;
using UiPath.Semantic.Activities.Execution.Engine.Models;
using UiPath.Semantic.Activities.Execution.Services.Contracts;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.Semantic.Activities.Execution.Strategies
{
    /// <summary>
    /// Selects a drop-down option of a non-browser target by sight: the options are read with
    /// <see cref="GetVisionSelectItemsStrategy"/> (screenshots before and after opening, text
    /// recognition on the area that changed), the option that best matches the source value is
    /// chosen, and the screen area of its words is clicked.
    /// </summary>
    [ExecutionStrategy("VisionSelectItemStrategy.V1")]
    internal class VisionSelectItemStrategy : IStrategy
    {
        private readonly GetVisionSelectItemsStrategy _getItemsStrategy;
        private readonly IExecutionActionService _executionActionService;
        private readonly IDriverService _driverService;
        private readonly ITextItemMatchingService _textMatchingService;
        private readonly ITaggedLogger _logger;

        public VisionSelectItemStrategy(
            ICVExtractorService cvExtractorService,
            IDropDownDetectionService dropDownDetectionService,
            IImageService imageService,
            IExecutionActionService executionActionService,
            IDriverService driverService,
            IActivityActionService activityActionService,
            ITextItemMatchingService textMatchingService,
            IConfigService configService,
            ITaggedLoggerFactory factory)
        {
            _getItemsStrategy = new GetVisionSelectItemsStrategy(
                cvExtractorService,
                dropDownDetectionService,
                imageService,
                executionActionService,
                driverService,
                activityActionService,
                configService,
                factory);
            _executionActionService = executionActionService;
            _driverService = driverService;
            _textMatchingService = textMatchingService;
            factory.TryCreate(nameof(VisionSelectItemStrategy), out _logger);
        }

        /// <summary>
        /// Returns false when the options can't be read, none matches the source value or the
        /// click fails; the drop-down data of the context keeps what was read.
        /// </summary>
        public async Task<bool> ExecuteAsync(IExecutionContext context, CancellationToken token)
        {
            if (!await _getItemsStrategy.ExecuteAsync(context, token))
            {
                return false;
            }

            token.ThrowIfCancellationRequested();

            var items = context.DropdownData.Items;
            if (items is null || items.Length == 0)
            {
                return false;
            }

            var itemToSelect = await _textMatchingService.TryGetItemToSelectAsync(items.Distinct().ToArray(), context.Matching.SourceElement.Value, token);
            if (string.IsNullOrWhiteSpace(itemToSelect))
            {
                _logger?.Info?.Write("No drop-down option matches the value.");
                return false;
            }

            // Items and WordsInfo are read together, so the chosen item's index gives its words'
            // area, relative to the options area on the screen.
            var index = Array.IndexOf(items, itemToSelect);
            var area = context.DropdownData.WordsInfo[index].Area;
            area.Offset(context.DropdownData.OptionsAreaOnScreen.Location);

            var itemNode = GetClippedNode(area);
            if (itemNode is null)
            {
                return false;
            }

            context.DropdownData.ItemNode = itemNode;
            return await _executionActionService.ClickAsync(itemNode, context.InputMethod, token);
        }

        /// <summary>
        /// A new screen node clipped to the option's area, so that clicking it clicks the option.
        /// </summary>
        private IUiNodeX GetClippedNode(Rectangle area)
        {
            var node = _driverService.Clone(_driverService.GetNewNode());
            if (node is null)
            {
                return null;
            }

            _driverService.SetClippingRegion(node, area);
            return node;
        }
    }
}
