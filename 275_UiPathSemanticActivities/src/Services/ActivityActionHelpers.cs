/*
 * Builds preset action-data objects for UI automation on a target node: select, screenshot, hover,
 * click, type and highlight. Each builder fixes the settings these activities use and exposes only
 * the few that callers vary. Click and type are extension methods, so they can be called as
 * node.GetClickData(...).
 */
using System.Drawing;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Contracts.ActivityActions;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models.ActivityActions;

namespace UiPath.Semantic.Activities.Services;

internal static class ActivityActionHelpers
{
    /// <summary>
    /// Screenshot, hover, click and type data use this as their Timeout. Select and highlight data
    /// leave their timeout unset here.
    /// </summary>
    public const int ActionTimeout = 10000;
    /// <summary>
    /// Alpha 255 makes the highlight colour fully opaque.
    /// </summary>
    private static readonly Color s_targetColor = Color.FromArgb(255, 50, 184, 18);

    public static ISelectItemData GetSelectItemData(IUiNodeX node, string item) => new SelectItemData
    {
        NodeX = node,
        AlterIfDisabled = true,
        Item = item
    };

    /// <summary>
    /// The element is neither scrolled into view nor brought to the front, so it is captured as it
    /// is currently displayed.
    /// </summary>
    public static ITakeScreenshotData GetScreenshotData(IUiNodeX targetNode) => new TakeScreenshotData
    {
        NodeX = targetNode,
        Timeout = ActionTimeout,
        ScreenshotMode = TakeScreenshotMode.Auto,
        Mode = NFileNameMode.GenerateUnique,
        ScrollElementInView = false,
        BringAppIntoView = false,
    };

    public static IHoverData GetHoverData(IUiNodeX targetNode, InputMethod inputMethod) => new HoverData
    {
        NodeX = targetNode,
        Timeout = ActionTimeout,
        InputMethod = inputMethod,
        CursorMotionType = CursorMotionType.Instant,
        Duration = 200,
    };

    /// <summary>
    /// The click is always a single left click, with AlterIfDisabled set. The offset arguments
    /// shift the click point from offsetPosition, which defaults to the centre.
    /// </summary>
    public static IClickData GetClickData(
        this IUiNodeX targetNode,
        InputMethod inputMethod = InputMethod.Default,
        NPosition offsetPosition = NPosition.Center,
        float offsetX = .0f,
        float offsetY = .0f,
        CursorMotionType cursorMotionType = CursorMotionType.Instant) =>
        new ClickData
        {
            NodeX = targetNode,
            InputMethod = inputMethod,
            Timeout = ActionTimeout,
            CursorMotionType = cursorMotionType,
            AlterIfDisabled = true,
            MouseButton = NMouseButton.Left,
            ClickType = NClickType.Single,
            OffsetPosition = offsetPosition,
            OffsetX = offsetX,
            OffsetY = offsetY,
            ScrollTimeoutMs = 50
        };

    /// <summary>
    /// The single offset is applied to both axes. For example, offset 5 moves the point 5 along X
    /// and 5 along Y from offsetPosition. ActivateBefore is false, so the target is not activated
    /// before typing.
    /// </summary>
    public static ITypeIntoData GetTypeIntoData(
        this IUiNodeX node,
        InputMethod inputMethod,
        string text,
        NEmptyFieldMode emptyFieldMode = NEmptyFieldMode.SingleLine,
        NClickMode clickMode = NClickMode.Empty,
        NPosition offsetPosition = NPosition.Center,
        float offset = .0f) =>
        new TypeIntoData
        {
            NodeX = node,
            InputMethod = inputMethod,
            Timeout = ActionTimeout,
            Text = text,
            ClickBeforeMode = clickMode,
            CursorMotionType = CursorMotionType.Instant,
            EmptyFieldMode = emptyFieldMode,
            ActivateBefore = false,
            AlterIfDisabled = true,
            DelayBetweenKeys = 20,
            OffsetPosition = offsetPosition,
            OffsetX = offset,
            OffsetY = offset
        };

    public static IHighlightData GetHighlightData(IUiNodeX node) => new HighlightData
    {
        NodeX = node,
        Duration = 500,
        Color = s_targetColor
    };
}
