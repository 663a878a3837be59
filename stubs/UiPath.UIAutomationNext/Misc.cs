// Stand-in for the UI-automation library's enumerations and helpers (see the csproj): retries, the script runner,
// selector text matching, key markers and element roles that part 275 calls.
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.UIAutomationNext.Enums
{
    /// <summary>The colour a node is highlighted with while it is brought into view.</summary>
    public enum HighlightColor { None, Red, Green, Blue, Yellow }

    /// <summary>The studio's activity filters.</summary>
    public enum ActivityFilterType { Other }

    /// <summary>How visible a node is.</summary>
    public enum NodeVisibility { Visible, NotVisible, Hidden, OutOfView, DoesNotExist }

    /// <summary>What a search waits for before it looks.</summary>
    public enum NWaitForReady { None = 0, NONE = None, Interactive, Complete }

    /// <summary>How visible a found element must be.</summary>
    public enum NElementVisibility { None = 0, NONE = None, Any, Visible, Interactive, FullyInView }

    /// <summary>Where in the page a script runs: the page's own world, or one isolated from its scripts.</summary>
    public enum UiInjectJsExecutionWorld { Page, Isolated }

    /// <summary>The script resources that a runner reads.</summary>
    public enum EmbeddedResource { SemaScripts }

    /// <summary>A mouse button.</summary>
    public enum NMouseButton { Left, Right, Middle }

    /// <summary>A kind of click.</summary>
    public enum NClickType { Single, Double, Down, Up, Hover }

    /// <summary>What a screenshot file does when its name is taken.</summary>
    public enum NFileNameMode { Overwrite, GenerateUnique }

    /// <summary>Keys that are typed by name.</summary>
    public enum SpecialKey { Enter, Tab, Esc, Del, Back, Home, End, UpArrow, DownArrow, LeftArrow, RightArrow, PageUp, PageDown }

    /// <summary>Events of the browser that can be watched.</summary>
    public enum NNativeEventType { TabDialogOpening, TabDialogClosed, WindowActivation, WindowForegroundGaining, WindowForegroundWaiting, WindowMinimize, WebTabActivationAlt }

    /// <summary>The kind of a control that the computer-vision server found.</summary>
    public enum CVControlType { Unknown, Button, CheckBox, RadioButton, InputBox, DropDown, Text, Icon }

    /// <summary>The category of an element that the computer-vision server found.</summary>
    public enum VisionCategoryType { Unknown, Button, Checkbox, Combobox, ComboboxArrow, Dropdown, Image, Input, Radiobutton, Table, Text }

    /// <summary>The state flags of an element that the computer-vision server found.</summary>
    [Flags]
    public enum CvFlagType { None = 0, Checked = 1, IsSelected = 2 }

    /// <summary>Key markers that the type-into action reads.</summary>
    public static class SpecialKeyExtensions
    {
        /// <summary>The key as a marker within the typed text, e.g. [k(del)].</summary>
        public static string GetAsText(this SpecialKey key) => $"[k({key.ToString().ToLowerInvariant()})]";

        /// <summary>A press of the key, as text that the type-into action reads.</summary>
        public static string ToKeyPress(this SpecialKey key) => key.GetAsText();
    }
}

namespace UiPath.UIAutomationNext.Models.CV
{
    /// <summary>How sure the computer-vision server is of an element.</summary>
    public enum VisionConfidenceType { Low, Medium, High, Excellent }
}

namespace UiPath.UIAutomationNext.Utils
{
    /// <summary>
    /// Runs an action again until it succeeds: a true result (or, for other types, a result that isn't the default),
    /// within a time limit and a number of tries (0: no limit), waiting between tries. A failed run throws or gives
    /// the last result, as asked.
    /// </summary>
    public static class Retry<T>
    {
        public static T Do(Func<T> action, int maxTimeoutMs, int tryCount = 0, int delay = 0, bool throwAfterMaxRetry = true) =>
            DoAsync(() => Task.FromResult(action()), maxTimeoutMs, tryCount, delay, throwAfterMaxRetry).GetAwaiter().GetResult();

        public static Task<T> DoAsync(Func<Task<T>> action, int timeout, int tryCount = 0, int delay = 0, bool throwAfterMaxRetry = true) =>
            RunAsync(action, timeout, tryCount, delay, throwAfterMaxRetry);

        /// <summary>Three tries, a second apart; after the last failure, the default result (its caller falls back).</summary>
        public static Task<T> DoAsync(Func<Task<T>> action) => RunAsync(action, 0, 3, 1000, false);

        /// <summary>
        /// Up to the tries (or the time), the given delay apart; a default result counts as a failure where
        /// <paramref name="retryOnDefaultResult"/> is set, else only a thrown exception does.
        /// </summary>
        public static Task<T> DoAsync(Func<Task<T>> action, int timeout, int tryCount, TimeSpan? delay, bool throwAfterMaxRetry, bool retryOnDefaultResult) =>
            retryOnDefaultResult
                ? RunAsync(action, timeout, tryCount, (int)(delay?.TotalMilliseconds ?? 0), throwAfterMaxRetry)
                : RunAsync(action, timeout, tryCount, (int)(delay?.TotalMilliseconds ?? 0), throwAfterMaxRetry, default, acceptAnyResult: true);

        public static Task<T> DoAsync(Func<Task<T>> action, int maxTimeoutMs, int maxRetryMs, bool throwException) =>
            RunAsync(action, maxTimeoutMs, 0, maxRetryMs, throwException);

        public static Task<T> DoAsync(Func<Task<T>> action, int timeout, int delay, bool throwOnTimeout, CancellationToken cancellationToken = default) =>
            RunAsync(action, timeout, 0, delay, throwOnTimeout, cancellationToken);

        private static async Task<T> RunAsync(Func<Task<T>> action, int timeoutMs, int tryCount, int delayMs, bool throwOnFailure, CancellationToken token = default, bool acceptAnyResult = false)
        {
            var start = DateTime.UtcNow;
            var tries = 0;
            var result = default(T);
            Exception lastError = null;
            while (true)
            {
                tries++;
                try
                {
                    result = await action().ConfigureAwait(false);
                    lastError = null;
                    if (acceptAnyResult || IsSuccess(result))
                    {
                        return result;
                    }
                }
                catch (Exception ex) when (!(ex is OperationCanceledException))
                {
                    lastError = ex;
                }

                var timedOut = timeoutMs > 0 && (DateTime.UtcNow - start).TotalMilliseconds >= timeoutMs;
                var triedOut = tryCount > 0 && tries >= tryCount;
                if (timedOut || triedOut || (timeoutMs <= 0 && tryCount <= 0 && lastError != null))
                {
                    if (throwOnFailure)
                    {
                        throw lastError ?? new TimeoutException($"The operation did not succeed after {tries} tries.");
                    }

                    return result;
                }

                token.ThrowIfCancellationRequested();
                if (delayMs > 0)
                {
                    await Task.Delay(delayMs, token).ConfigureAwait(false);
                }
            }
        }

        private static bool IsSuccess(T result) =>
            result is bool done ? done : !EqualityComparer<T>.Default.Equals(result, default);
    }

    /// <summary>The UI subsystems (the driver's technologies) that a node belongs to.</summary>
    public static class UiSubsystem
    {
        public const string WebControl = "webctrl";

        public const string WebFront = "webfront";

        public static bool IsWeb(string subsystem) =>
            string.Equals(subsystem, WebControl, StringComparison.OrdinalIgnoreCase) ||
            string.Equals(subsystem, WebFront, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The element type of a web element, told by its tag and its type attribute.</summary>
    public static class UiRole
    {
        public static UIElementType GetWebUIElementType(string tag, string type)
        {
            switch ((tag ?? string.Empty).ToLowerInvariant())
            {
                case "input":
                    switch ((type ?? string.Empty).ToLowerInvariant())
                    {
                        case "checkbox":
                            return UIElementType.CheckBox;
                        case "radio":
                            return UIElementType.Radio;
                        case "button":
                        case "submit":
                        case "reset":
                        case "image":
                            return UIElementType.Button;
                        case "hidden":
                            return UIElementType.Unknown;
                        default:
                            return UIElementType.Input;
                    }
                case "textarea":
                    return UIElementType.Input;
                case "select":
                    return UIElementType.Dropdown;
                case "button":
                    return UIElementType.Button;
                case "a":
                    return UIElementType.Link;
                case "img":
                    return UIElementType.Image;
                case "table":
                    return UIElementType.Table;
                case "label":
                    return UIElementType.Label;
                default:
                    return UIElementType.Unknown;
            }
        }
    }
}

namespace UiPath.UIAutomationNext.Utilities
{
    /// <summary>Matches texts with wildcard patterns: * stands for any text, ? for one character.</summary>
    public static class TextMatcher
    {
        public static bool IsWildcardMatch(string pattern, string text, bool caseSensitive = false, bool partialMatch = false)
        {
            if (pattern == null || text == null)
            {
                return pattern == text;
            }

            var regex = new StringBuilder(partialMatch ? string.Empty : "^");
            foreach (var c in pattern)
            {
                regex.Append(c == '*' ? ".*" : c == '?' ? "." : Regex.Escape(c.ToString()));
            }

            regex.Append(partialMatch ? string.Empty : "$");
            var options = RegexOptions.Singleline | (caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase);
            return Regex.IsMatch(text, regex.ToString(), options);
        }
    }
}

namespace UiPath.UIAutomationNext.Services.Js
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>
    /// Runs the script functions of an embedded script resource in the page of a browser node: the resource's text
    /// and a call of the function with its input (as JSON) are run by the driver, and the JSON that the function
    /// returns is read into the asked type.
    /// </summary>
    public class JsRunnerService
    {
        private readonly IEmbeddedResourceService _resourceService;
        private readonly EmbeddedResource _resource;

        public JsRunnerService(IDriverAsyncService driverAsyncService, IEmbeddedResourceService resourceService, EmbeddedResource resource)
        {
            DriverAsyncService = driverAsyncService;
            _resourceService = resourceService;
            _resource = resource;
        }

        protected IDriverAsyncService DriverAsyncService { get; }

        protected async Task<T> RunJs<T>(IUiNodeX node, string functionName, object input = null, UiInjectJsExecutionWorld executionWorld = UiInjectJsExecutionWorld.Page)
        {
            var script = _resourceService.GetResourceText(_resource) + Environment.NewLine + $"return {functionName}(input);";
            var json = await DriverAsyncService.InjectAndRunJsAsync(node, script, input == null ? null : JsonConvert.SerializeObject(input), executionWorld).ConfigureAwait(false);
            return string.IsNullOrEmpty(json) ? default : JsonConvert.DeserializeObject<T>(json);
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Services
{
    using UiPath.UIAutomationNext.Contracts;

    /// <summary>The one service container of the running activities.</summary>
    public static class RuntimeServiceResolver
    {
        private static readonly ServiceContainer Container = new ServiceContainer();

        public static IServiceResolver Instance => Container;

        public static IServiceRegister Register => Container;
    }
}
