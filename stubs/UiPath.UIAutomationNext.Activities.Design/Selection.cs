// Stand-in for the UI-automation designer library's screen selection (see the csproj): the descriptor provider that
// part 400 derives from, the selection that a builder makes and the selection service runs, and the elements, changes
// and notices they hand over. No screen is picked here: a selection runs only when the host hands in a selection
// service; the provider's own answers (no element at a point, no live changes) are the plain ones of a provider
// that no driver backs. The shared recorder's own types (element type, selection mode) are part 310's.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.Shared.Recorder;
using UiPath.Shared.Recorder.Contracts;
using UiPath.Shared.Recorder.Design.ViewModels.Contracts;
using UiPath.Shared.Recorder.Enums;
using UiPath.Shared.Recorder.Main.Contracts;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Enums;
using UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Models;
using UiPath.UIAutomationNext.Recorder.Contracts;
using UiPath.UIAutomationNext.Recorder.Models;

namespace UiPath.Shared.Recorder.Contracts
{
    /// <summary>How a notice looks.</summary>
    public enum NotificationType
    {
        Info,
        Warning,
        Error
    }

    /// <summary>A notice shown during a selection, for a time in milliseconds.</summary>
    public interface INotificationInfo
    {
        string Message { get; }

        int Timeout { get; }

        NotificationType Type { get; }
    }

    /// <summary>A notice shown during a selection.</summary>
    public class NotificationInfo : INotificationInfo
    {
        public string Message { get; private set; }

        public int Timeout { get; private set; }

        public NotificationType Type { get; private set; }

        public static NotificationInfo CreateNotification(string message, int timeout, NotificationType type)
            => new NotificationInfo { Message = message, Timeout = timeout, Type = type };
    }

    /// <summary>Shows the toasts and notices of a selection.</summary>
    public interface ISelectionCallback
    {
        bool IsTopMostEnabled { get; }

        void ShowSimpleToast(string message);

        Task ShowNotificationAsync(string message, CancellationToken token);

        Task ShowNotificationAsync(INotificationInfo info, CancellationToken token);

        Task CloseToastAsync();

        void CloseNotification(bool persistentOnly = false);
    }
}

namespace UiPath.Shared.Recorder.Main
{
    /// <summary>The overlay that a selection draws.</summary>
    public class SelectionRenderOptions
    {
        public bool EnableOverlay { get; set; } = true;

        public bool EnableRegionSelectionOverlay { get; set; }
    }

    /// <summary>How a selection runs: what it picks, which helpers it shows, and the elements it starts with.</summary>
    public class SelectionOptions
    {
        public SelectionMode SelectionMode { get; set; } = SelectionMode.ElementSelection;

        public bool AllowEmptySelection { get; set; } = true;

        public bool AutoClose { get; set; }

        public bool EnableHelper { get; set; } = true;

        public bool IsSelectionSnapshotRequired { get; set; } = true;

        public bool EnableAddAnchor { get; set; } = true;

        public bool EnableChangeAnchor { get; set; } = true;

        public bool EnableHighlightOptions { get; set; } = true;

        public bool IsTopMostEnabled { get; set; } = true;

        public SelectionElementTypes ElementTypes { get; set; } = SelectionElementTypes.UIElements;

        public SelectionMouseWheelMode MouseWheelMode { get; set; } = SelectionMouseWheelMode.ChangeParent;

        public SelectionRenderOptions RenderOptions { get; } = new SelectionRenderOptions();

        /// <summary>The elements shown when the selection starts.</summary>
        public IdleElementInfo[] Elements { get; set; } = Array.Empty<IdleElementInfo>();
    }

    /// <summary>Which elements a selection offers.</summary>
    public enum SelectionElementTypes
    {
        None,
        UIElements
    }

    /// <summary>What the mouse wheel does during a selection.</summary>
    public enum SelectionMouseWheelMode
    {
        None,
        ChangeParent
    }

    /// <summary>How a window registered with a selection takes part in it.</summary>
    [Flags]
    public enum WindowBehaviours
    {
        None = 0,
        MouseEventsListener = 1
    }

    /// <summary>How long a paused selection waits: until resumed, or for a time.</summary>
    public class PauseOptions
    {
        public TimeSpan? Timer { get; private set; }

        public static PauseOptions WithTimer(TimeSpan timer) => new PauseOptions { Timer = timer };
    }
}

namespace UiPath.UIAutomationNext.Recorder.Contracts
{
    /// <summary>Why the selection asks for the live positions of its elements.</summary>
    public enum SelectionRefreshReason
    {
        PeriodicSmartRun,
        UserRequest
    }

    /// <summary>Whether a selection element still stands for a live element.</summary>
    public enum ElementStatus
    {
        Valid,
        Invalid,
        Custom
    }

    /// <summary>How a selection element is drawn.</summary>
    public enum ElementRenderingType
    {
        Default,
        Idle,
        IdleWithContainer,
        Invalid,
        Warning
    }

    /// <summary>How a selection element is drawn, with an optional description.</summary>
    public class ElementRendering
    {
        public ElementRenderingType Type { get; private set; }

        public string Description { get; private set; }

        public static ElementRendering Create(ElementRenderingType type, string description = null)
            => new ElementRendering { Type = type, Description = description };
    }

    /// <summary>An element as the selection knows it.</summary>
    public interface IBaseElementInfo
    {
        IDescriptorElement Element { get; }
    }

    /// <summary>An element of a selection: the element, its application, its role, status and drawing.</summary>
    public interface IElementInfo : IBaseElementInfo
    {
        IDescriptorElement Application { get; }

        ElementType Type { get; }

        ElementStatus Status { get; }

        ElementRendering Rendering { get; }
    }

    /// <summary>An element of a selection.</summary>
    public class ElementInfo : IElementInfo
    {
        public ElementInfo(IDescriptorElement application, IDescriptorElement element, ElementType type, ElementStatus status, ElementRendering rendering = null)
        {
            Application = application;
            Element = element;
            Type = type;
            Status = status;
            Rendering = rendering ?? ElementRendering.Create(ElementRenderingType.Default);
        }

        public IDescriptorElement Application { get; }

        public IDescriptorElement Element { get; }

        public ElementType Type { get; }

        public ElementStatus Status { get; set; }

        public ElementRendering Rendering { get; set; }
    }

    /// <summary>A region that the user drew.</summary>
    public interface IRegionInfo
    {
        Rectangle Region { get; }
    }

    /// <summary>An element and the region it has now.</summary>
    public class ElementRegionInfo
    {
        public ElementRegionInfo(IElementInfo element, Rectangle region)
        {
            Element = element;
            Region = region;
        }

        public IElementInfo Element { get; }

        public Rectangle Region { get; }
    }

    /// <summary>The live positions of a selection's elements, or none where they can't be followed.</summary>
    public class SelectionElementsPositionData
    {
        private SelectionElementsPositionData(bool isUpdateable, ElementRegionInfo[] positions)
        {
            IsUpdateable = isUpdateable;
            Positions = positions;
        }

        public static SelectionElementsPositionData NonUpdateable { get; } = new SelectionElementsPositionData(false, Array.Empty<ElementRegionInfo>());

        public bool IsUpdateable { get; }

        public ElementRegionInfo[] Positions { get; }

        public static SelectionElementsPositionData Updateable(ElementRegionInfo[] positions) => new SelectionElementsPositionData(true, positions);
    }

    /// <summary>The elements that a selection has now: the picked ones and the ones shown idle.</summary>
    public interface ISelectionContext
    {
        IReadOnlyList<IElementInfo> Elements { get; }

        IReadOnlyList<IElementInfo> IdleElements { get; }
    }

    /// <summary>Elements whose place or look changed.</summary>
    public interface ISelectionChanges
    {
        IReadOnlyList<IElementInfo> Updated { get; }

        void Update(IElementInfo element);

        void Merge(ISelectionChanges other);
    }

    /// <summary>Elements whose place or look changed; an element is listed once.</summary>
    public class SelectionChanges : ISelectionChanges
    {
        private readonly List<IElementInfo> _updated = new List<IElementInfo>();

        public IReadOnlyList<IElementInfo> Updated => _updated;

        public void Update(IElementInfo element)
        {
            if (!_updated.Contains(element))
            {
                _updated.Add(element);
            }
        }

        public void Merge(ISelectionChanges other)
        {
            foreach (var element in other?.Updated ?? Array.Empty<IElementInfo>())
            {
                Update(element);
            }
        }
    }

    /// <summary>What the selection asks of the window that started it.</summary>
    public class SelectionCommandParameters
    {
        public int[] IgnoredWindowsHandles { get; set; } = Array.Empty<int>();
    }

    /// <summary>What a descriptor provider reports to the running selection.</summary>
    public interface IProgressCallback : ISelectionCallback
    {
        SelectionCommandParameters GetCommandParameters();

        void ShowToast(string message);
    }

    /// <summary>The running selection as its helper sees it.</summary>
    public interface ISelectionInteraction
    {
        event EventHandler SelectionModeChanged;

        SelectionMode SelectionMode { get; set; }

        bool IsInteractive { get; }

        bool IsUIHidden { get; }

        Task HideSelectionUI();

        Task RestoreSelectionUI();

        void SuspendHoverHighlight();

        void ResumeHoverHighlight();

        IProgressCallback GetCurrentProgressCallback();
    }

    /// <summary>What can be done to a running selection.</summary>
    public interface ISelectionActions
    {
        Task Pause(UiPath.Shared.Recorder.Main.PauseOptions options);

        Task Cancel();

        Task Close();

        ISelectionContext GetSelectionContext();
    }

    /// <summary>The pointer moved over the screen.</summary>
    public class MouseMoveEventArgs : EventArgs
    {
        public MouseMoveEventArgs(Point mousePosition)
        {
            MousePosition = mousePosition;
        }

        public Point MousePosition { get; }
    }

    /// <summary>The element at a point of the screen, with how it was found.</summary>
    public interface INodeAtPositionResponse
    {
        SelectionResultCode ResultCode { get; }

        IUiNodeX Node { get; }
    }

    /// <summary>Asks for the element at a point of the screen.</summary>
    public class NodeAtPositionRequest
    {
        public Point Point { get; set; }

        public UiPath.UIAutomationNext.Enums.SelectionType SelectionType { get; set; }

        public SelectorStrategy Strategy { get; set; }

        public SelectionElementPurpose ElementPurpose { get; set; }

        public int[] IgnoredWindowsHandles { get; set; } = Array.Empty<int>();
    }

    /// <summary>The screen events and element look-ups of a descriptor provider.</summary>
    public class SelectionProvider
    {
        public bool EnableParentSelectionByKeys { get; set; }

        /// <summary>When set, the pointer's moves are reported while the selection's UI is hidden.</summary>
        public bool EnableListenMode { get; set; }

        public event EventHandler<MouseMoveEventArgs> MouseMove;

        public event EventHandler<EventArgs> MouseDown;

        /// <summary>No driver backs this provider, so no element is found at a point.</summary>
        public Task<INodeAtPositionResponse> GetNodeAtPositionAsync(NodeAtPositionRequest request, CancellationToken token)
            => Task.FromResult<INodeAtPositionResponse>(null);
    }

    /// <summary>What a finished selection picked.</summary>
    public interface ISelectionData
    {
        IReadOnlyList<IElementInfo> Elements { get; }
    }
}

namespace UiPath.UIAutomationNext.Recorder.Models
{
    /// <summary>An element shown idle when a selection starts, with the number of the group it belongs to.</summary>
    public class IdleElementInfo
    {
        public IdleElementInfo(ElementInfo element, int selectionId)
        {
            Element = element;
            SelectionId = selectionId;
        }

        public ElementInfo Element { get; }

        public int SelectionId { get; }
    }

    /// <summary>The area that an application covers on the screen.</summary>
    public class CombinedArea
    {
        public CombinedArea(RectangleF area)
        {
            Area = area;
        }

        public RectangleF Area { get; }
    }

    /// <summary>An application as a selection element.</summary>
    public class ApplicationDescriptorElement : IDriverDescriptorElement
    {
        public ApplicationDescriptorElement(TargetAppModel application)
        {
            Application = application;
        }

        public TargetAppModel Application { get; }

        public IUiNodeX NodeX { get; set; }

        public CombinedArea CombinedArea { get; set; }

        public RectangleF Region => CombinedArea?.Area ?? RectangleF.Empty;
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Services.Contracts
{
    /// <summary>A selection made by a builder; windows registered with it stay usable while it runs.</summary>
    public interface ISelection
    {
        event EventHandler Started;

        void RegisterWindow(object window, UiPath.Shared.Recorder.Main.WindowBehaviours behaviours = UiPath.Shared.Recorder.Main.WindowBehaviours.None);

        UiPath.UIAutomationNext.Recorder.Contracts.ISelectionInteraction GetSelectionInteraction();

        UiPath.UIAutomationNext.Recorder.Contracts.ISelectionActions GetSelectionActions();

        Task<UiPath.UIAutomationNext.Recorder.Contracts.ISelectionData> SelectAsync(UiPath.Shared.Recorder.Main.SelectionOptions options);
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Recorder.Contracts
{
    /// <summary>Gives the elements of a selection; disposing it ends what it follows on the screen.</summary>
    public interface IDescriptorProviderCore : IDisposable
    {
        bool IsValidationEnabled { get; }

        /// <summary>Whether the element stands for a live one.</summary>
        Task<ValidateResultType> ValidateAsync(IDescriptorElement element);
    }
}

namespace UiPath.UIAutomationNext.Activities.Design.Extensions
{
    /// <summary>Checks an element through a descriptor provider.</summary>
    internal static class DescriptorProviderCoreExtensions
    {
        /// <summary>
        /// The provider's answer for the element; where validation is off, the element counts as found. A message that
        /// the validation raises is shown through the callback.
        /// </summary>
        public static Task<ValidateResultType> ValidateElementAsync(IDescriptorProviderCore provider, IDescriptorElement element, UiPath.UIAutomationNext.Activities.Design.Services.Contracts.IShowMessageCallback callback)
        {
            if (provider is null)
            {
                throw new ArgumentNullException(nameof(provider));
            }

            return provider.IsValidationEnabled ? provider.ValidateAsync(element) : Task.FromResult(ValidateResultType.TargetFound);
        }
    }
}

namespace UiPath.UIAutomationNext.Contracts
{
    /// <summary>A selection element that a driver node backs.</summary>
    public interface IDriverDescriptorElement : IDescriptorElement
    {
        IUiNodeX NodeX { get; }
    }
}

namespace UiPath.UIAutomationNext.Models
{
    /// <summary>A selection element that a driver node backs, at a region of the screen.</summary>
    public class DriverDescriptorElement : IDriverDescriptorElement
    {
        public DriverDescriptorElement(IUiNodeX node, RectangleF region)
        {
            NodeX = node;
            Region = region;
        }

        public IUiNodeX NodeX { get; }

        public RectangleF Region { get; set; }

        public SelectionResultCode SelectionResult { get; set; } = SelectionResultCode.Success;
    }
}

namespace UiPath.Core.Activities.Design.Services.Selection
{
    /// <summary>A selection element that a UI element of the core library backs.</summary>
    public class UIADescriptorElement : IDescriptorElement
    {
        public UIADescriptorElement(UiElement uiElement, RectangleF region)
        {
            UiElement = uiElement;
            Region = region;
        }

        public UiElement UiElement { get; }

        public RectangleF Region { get; }
    }

    /// <summary>
    /// The descriptor provider of the UI-automation selection: what a selection of the given type and purpose offers.
    /// No driver backs it here, so it finds no element at a point, and reports no live changes or positions.
    /// </summary>
    public class UIADescriptorProvider : IDescriptorProviderCore
    {
        public SelectionType SelectionType { get; set; }

        public ElementPurpose ElementPurpose { get; set; }

        public bool IsValidationEnabled { get; set; }

        public SelectionProvider SelectionProvider { get; } = new SelectionProvider();

        public bool IsDisposed { get; private set; }

        public virtual Task<IElementInfo> GetElementAtPositionAsync(ElementType elementType, Point point, ISelectionContext context, IProgressCallback callback, CancellationToken token)
            => Task.FromResult<IElementInfo>(null);

        public virtual IHelperControlViewModel GetHelperControl(ISelectionInteraction selectionInteraction, ISelectionActions selectionActions)
            => null;

        /// <summary>A drawn region becomes one element at that region.</summary>
        public virtual Task<ISelectionChanges> RegionSelectedAsync(IRegionInfo regionInfo, ISelectionContext context, IProgressCallback callback, CancellationToken token)
        {
            var changes = new SelectionChanges();
            var element = new DriverDescriptorElement(null, regionInfo.Region);
            changes.Update(new ElementInfo(null, element, ElementType.Target, ElementStatus.Valid));
            return Task.FromResult<ISelectionChanges>(changes);
        }

        public virtual Task<ISelectionChanges> GetLiveElements(SelectionRefreshReason reason, ISelectionContext context, IProgressCallback callback, CancellationToken token)
            => Task.FromResult<ISelectionChanges>(null);

        public virtual Task<SelectionElementsPositionData> GetPositionsAsync(ISelectionContext context, CancellationToken token)
            => Task.FromResult(SelectionElementsPositionData.NonUpdateable);

        /// <summary>An element backed by a node that still has a region is found; others are not.</summary>
        public virtual Task<ValidateResultType> ValidateAsync(IDescriptorElement element)
            => Task.FromResult(element is IDriverDescriptorElement { NodeX: not null } || element is UIADescriptorElement { UiElement: not null }
                ? ValidateResultType.TargetFound
                : ValidateResultType.Error);

        public void Dispose()
        {
            IsDisposed = true;
        }
    }
}
