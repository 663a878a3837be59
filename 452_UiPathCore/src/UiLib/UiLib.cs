// Plain stand-in for the native UI automation library (a device/driver-level library that is not
// here): the node, window, region, selection, scrape and system objects that the robot core calls,
// typed with the core's own enumerations. It keeps what it is given (window handles, screen
// regions, selectors, attributes, options, a process-wide clipboard text), does the region
// arithmetic, and has no desktop to act on: a node bound by selector finds no element, an
// interactive pick is cancelled, a scrape reads no text and input actions have no effect.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace UiLibInterop
{
    /// <summary>The element interface of a native node.</summary>
    public interface IUiElement
    {
        string GetFriendlyName();
        void GetAllAttributes(out string[] keys, out object[] values);
    }

    /// <summary>A screen rectangle of the native library (left, top, right, bottom).</summary>
    public interface IUiRegion
    {
        int left { get; }
        int top { get; }
        int right { get; }
        int bottom { get; }
    }
}

namespace UiPath.Core
{
    /// <summary>A native region that can be set from its coordinates.</summary>
    public interface IUiRegion : UiLibInterop.IUiRegion
    {
        int width { get; }
        int height { get; }
        UiRegion FromCoordinates(int left, int right, int top, int bottom);
    }

    public enum UiVisibilityLevel
    {
        NOT_VISIBLE = 0,
        PARTIALLY_VISIBLE = 1,
        VISIBLE = 2
    }

    public enum OptionKey
    {
        PreferedScreenWidth,
        PreferedScreenHeight,
        PreferedScreenDepth
    }

    /// <summary>The native wait-for-ready level; it converts to and from <see cref="WaitForReady"/>.</summary>
    [Serializable]
    public struct UiWaitForReadyLevels
    {
        public static readonly UiWaitForReadyLevels UI_WAITFORREADY_NONE = new UiWaitForReadyLevels(WaitForReady.NONE);
        public static readonly UiWaitForReadyLevels UI_WAITFORREADY_INTERACTIVE = new UiWaitForReadyLevels(WaitForReady.INTERACTIVE);
        public static readonly UiWaitForReadyLevels UI_WAITFORREADY_COMPLETE = new UiWaitForReadyLevels(WaitForReady.COMPLETE);

        readonly WaitForReady _level;

        UiWaitForReadyLevels(WaitForReady level) { _level = level; }

        public static implicit operator WaitForReady(UiWaitForReadyLevels level) { return level._level; }
        public static implicit operator UiWaitForReadyLevels(WaitForReady level) { return new UiWaitForReadyLevels(level); }
    }

    /// <summary>Error codes of the native library, carried by the COMExceptions it throws.</summary>
    static class UiLibErrors
    {
        public const int E_UINODE_NO_ELEMENT_FOUND = unchecked((int)0x80040212);
        public const int E_UINODE_UNINITIALIZED_ELEMENT = unchecked((int)0x80040214);
        public const int E_UINODE_INVALID_ELEMENT = unchecked((int)0x80040215);

        public static COMException NoElementFound(string selector)
        {
            return new COMException("Cannot find the UI element corresponding to this selector: " + selector, E_UINODE_NO_ELEMENT_FOUND);
        }

        public static COMException Uninitialized()
        {
            return new COMException("The UI element is not initialized.", E_UINODE_UNINITIALIZED_ELEMENT);
        }

        public static COMException Invalid(string what)
        {
            return new COMException(what, E_UINODE_INVALID_ELEMENT);
        }
    }

    /// <summary>Creates and releases the native objects.</summary>
    public class UiFactory
    {
        public static UiFactory Instance { get; } = new UiFactory();

        /// <summary>Folder of the native libraries: the folder of this assembly.</summary>
        public string NativeLibrariesFolder
        {
            get { return System.IO.Path.GetDirectoryName(typeof(UiFactory).Assembly.Location); }
        }

        public UiNode NewUiNode() { return new UiNode(); }
        public UiRegion NewUiRegion() { return new UiRegion(); }
        public UiWindow NewUiWindow() { return new UiWindow(); }
        public UiSystem NewUiSystem() { return new UiSystem(); }
        public UiSelection NewUiSelection() { return new UiSelection(); }
        public UiScrapeOptions NewUiScrapeOptions() { return new UiScrapeOptions(); }
        public UiGenericOptions NewUiGenericOptions() { return new UiGenericOptions(); }

        public T Cast<T>(object native) { return (T)native; }

        public T[] CastArray<T>(object natives)
        {
            return ((System.Collections.IEnumerable)natives).Cast<T>().ToArray();
        }

        /// <summary>Releases a native object; these hold no native resources.</summary>
        public void Release(object native)
        {
            (native as IDisposable)?.Dispose();
        }
    }

    [Serializable]
    public class UiRegion : IUiRegion
    {
        public int left { get; set; }
        public int top { get; set; }
        public int right { get; set; }
        public int bottom { get; set; }
        public int width { get { return right - left; } }
        public int height { get { return bottom - top; } }

        public UiRegion FromCoordinates(int left, int right, int top, int bottom)
        {
            this.left = left;
            this.right = right;
            this.top = top;
            this.bottom = bottom;
            return this;
        }
    }

    [Serializable]
    public class UiSelectionImage
    {
        public long hBitmap { get; set; }
    }

    [Serializable]
    public class UiTextInfo
    {
        public string text { get; set; }
        public uint color { get; set; }
        public UiRegion rectangle { get; set; }
    }

    [Serializable]
    public class UiScrapeResult
    {
        public string text { get; set; }
        /// <summary>The words, as an array of <see cref="UiTextInfo"/>.</summary>
        public object textInfo { get; set; }
    }

    /// <summary>Named scrape options, kept as given.</summary>
    [Serializable]
    public class UiScrapeOptions
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            { "scrapingmethod", ScrapingMethod.AUTOMATIC }
        };

        public void Set(string attribute, object value) { _values[attribute] = value; }

        public object Get(string attribute)
        {
            object value;
            if (!_values.TryGetValue(attribute, out value))
            {
                throw new COMException("Unknown scrape option " + attribute);
            }
            return value;
        }
    }

    [Serializable]
    public class UiGenericOptions
    {
        readonly Dictionary<OptionKey, object> _values = new Dictionary<OptionKey, object>();

        public void Set(OptionKey key, object value) { _values[key] = value; }

        public object Get(OptionKey key)
        {
            object value;
            return _values.TryGetValue(key, out value) ? value : null;
        }
    }

    /// <summary>A top-level window, known by its handle.</summary>
    [Serializable]
    public class UiWindow
    {
        public int hWnd { get; set; }

        void CheckHandle()
        {
            if (hWnd == 0)
            {
                throw UiLibErrors.Invalid("The window handle is not set.");
            }
        }

        /// <summary>There is no desktop here, so no window is active.</summary>
        public void FromActiveWindow() { throw UiLibErrors.Invalid("No window is active."); }
        public void BringToForeground() { CheckHandle(); }
        public void Close() { CheckHandle(); }
        public void Hide() { CheckHandle(); }
        public void Show() { CheckHandle(); }
        public void Maximize() { CheckHandle(); }
        public void Minimize() { CheckHandle(); }
        public void Restore() { CheckHandle(); }
        public void Move(int x, int y, int width, int height) { CheckHandle(); }
    }

    /// <summary>A browser instance bound to a node.</summary>
    [Serializable]
    public class UiBrowser
    {
        public UiNode node { get; set; }
        public BrowserName type { get; set; }
        public string url { get; set; }
        readonly List<string> _history = new List<string>();
        int _position = -1;
        string _home;

        /// <summary>Opens the browser at the address; there is no browser program here.</summary>
        public void Open(BrowserName browserType, string address, bool isPrivate, bool hidden, bool newSession)
        {
            throw UiLibErrors.Invalid("The browser " + browserType + " is not available on this machine.");
        }

        public void Navigate(string address)
        {
            CheckOpen();
            if (_home == null) _home = address;
            _history.RemoveRange(_position + 1, _history.Count - _position - 1);
            _history.Add(address);
            _position = _history.Count - 1;
            url = address;
        }

        public void GoBack() { CheckOpen(); if (_position > 0) url = _history[--_position]; }
        public void GoForward() { CheckOpen(); if (_position < _history.Count - 1) url = _history[++_position]; }
        public void GoHome() { CheckOpen(); if (_home != null) Navigate(_home); }
        /// <summary>Loads the current page again: the address stays.</summary>
        public void Refresh() { CheckOpen(); }
        public void Close() { CheckOpen(); node = null; }

        void CheckOpen()
        {
            if (node == null)
            {
                throw UiLibErrors.Uninitialized();
            }
        }
    }

    /// <summary>An interactive pick on the screen; with no screen here every pick is cancelled.</summary>
    public class UiSelection
    {
        public SelectionType type { get; set; }
        public bool hidePreview { get; set; }
        public SelectorStrategy strategy { get; set; }
        public bool canceled { get; private set; }
        public UiNode element { get; private set; }
        public UiSelectionImage image { get; private set; }
        public UiRegion region { get; private set; } = new UiRegion();
        public UiRegion point { get; private set; } = new UiRegion();

        public void DoInteractive()
        {
            canceled = true;
        }
    }

    /// <summary>The system object: input ownership, sessions, clipboard, bridges.</summary>
    public class UiSystem
    {
        static string s_clipboard;
        static readonly object s_lock = new object();

        public void AquireInput() { }
        public void ReleaseInput() { }
        public void Cleanup() { }

        public void SetScreenResolution(UiGenericOptions options)
        {
            throw new COMException("No display adapter to set a resolution on.");
        }

        public int OpenInteractiveWindowsSession(string username, string password, OpenSessionFlags flags, string application, string arguments, int timeoutSeconds, int userToken, UiGenericOptions options)
        {
            throw new COMException("Interactive Windows sessions can't be opened on this machine.");
        }

        public int ExecuteProcessAsUser(string username, string password, string application, string arguments)
        {
            throw new COMException("Processes can't be started as another user on this machine.");
        }

        public string GetClipboardText() { lock (s_lock) return s_clipboard; }
        public void SetClipboardText(string text) { lock (s_lock) s_clipboard = text; }

        public void CloseApp(UiNode node)
        {
            node.CheckBound();
        }

        public void InstallUiPathJavaBridge(UiNode node)
        {
            node.CheckBound();
            throw new COMException("No Java runtime to install the bridge in.");
        }

        public void InstallJreBridge(string jrePath)
        {
            if (!System.IO.Directory.Exists(jrePath))
            {
                throw new COMException("The Java runtime folder does not exist: " + jrePath);
            }
            throw new COMException("No Java runtime to install the bridge in.");
        }
    }

    public interface IUiNode
    {
        bool IsEqual(IUiNode other);
    }

    /// <summary>
    /// A node of the UI tree: unbound, the desktop, a window, a screen region or an element that a
    /// selector names. Only window and region nodes are present here; selectors find nothing.
    /// </summary>
    [Serializable]
    public class UiNode : IUiNode, UiLibInterop.IUiElement, IDisposable
    {
        enum Kind { None, Desktop, Window, ScreenRegion, Selector }

        Kind _kind;
        int _hwnd;
        UiRegion _region;
        string _selector;
        readonly Dictionary<string, object> _attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public int timeout { get; set; } = 30000;
        public SelectorStrategy strategy { get; set; }
        public SelectorOptions options { get; set; }
        public UiWaitForReadyLevels waitForReadyLevel { get; set; } = UiPath.Core.WaitForReady.INTERACTIVE;
        public bool autoActivate { get; set; }
        public int delayBetweenKeys { get; set; }
        public UiRegion clippingRegion { get; set; }

        public UiVisibilityLevel visibility
        {
            get { return _kind == Kind.Window || _kind == Kind.ScreenRegion ? UiVisibilityLevel.VISIBLE : UiVisibilityLevel.NOT_VISIBLE; }
        }

        public string[] attributes
        {
            get { return new[] { "hwnd", "position", "selector" }.Concat(_attributes.Keys).ToArray(); }
        }

        internal void CheckBound()
        {
            switch (_kind)
            {
                case Kind.None: throw UiLibErrors.Uninitialized();
                case Kind.Selector: throw UiLibErrors.NoElementFound(_selector);
            }
        }

        public UiNode FromWindow(UiWindow window)
        {
            if (window == null || window.hWnd == 0)
            {
                throw UiLibErrors.Invalid("The window handle is not set.");
            }
            _kind = Kind.Window;
            _hwnd = window.hWnd;
            return this;
        }

        public UiNode FromScreenRegion(UiRegion region)
        {
            _kind = Kind.ScreenRegion;
            _region = region;
            return this;
        }

        public UiNode FromDesktop()
        {
            _kind = Kind.Desktop;
            return this;
        }

        /// <summary>The element at a screen point: here, the point itself.</summary>
        public UiNode FromScreenPoint(int x, int y)
        {
            return FromScreenRegion(new UiRegion().FromCoordinates(x, x + 1, y, y + 1));
        }

        /// <summary>
        /// The first element under this node that the selector matches: none, as no element is
        /// present here.
        /// </summary>
        public UiNode FindFirst(FindScope scope, string selector)
        {
            if (_kind != Kind.Desktop) CheckBound();
            return null;
        }

        public UiNode[] FindAll(FindScope scope, string selector)
        {
            if (_kind != Kind.Desktop) CheckBound();
            return new UiNode[0];
        }

        public UiNode FromSelector(string selector)
        {
            _kind = Kind.Selector;
            _selector = selector;
            return this;
        }

        /// <summary>There is no focused element without a desktop.</summary>
        public UiNode FromFocus()
        {
            throw UiLibErrors.Invalid("No element has the focus.");
        }

        public string GetSelector(bool full)
        {
            switch (_kind)
            {
                case Kind.Selector: return _selector;
                case Kind.Window: return "<wnd hwnd='" + _hwnd + "' />";
                case Kind.ScreenRegion: return string.Empty;
                case Kind.Desktop: return string.Empty;
                default: throw UiLibErrors.Uninitialized();
            }
        }

        public object Get(string attribute, bool refresh = true)
        {
            CheckBound();
            object value;
            if (_attributes.TryGetValue(attribute, out value))
            {
                return value;
            }
            switch (attribute.ToLowerInvariant())
            {
                case "hwnd":
                    if (_kind == Kind.Window) return _hwnd;
                    if (_kind == Kind.Desktop) throw UiLibErrors.Uninitialized();
                    break;
                case "position":
                    if (_kind == Kind.ScreenRegion) return _region;
                    break;
                case "selector":
                    return GetSelector(true);
            }
            throw UiLibErrors.Invalid("The attribute " + attribute + " is not available for this element.");
        }

        public void Set(string attribute, object value)
        {
            CheckBound();
            _attributes[attribute] = value;
        }

        public string GetFriendlyName()
        {
            CheckBound();
            return _kind == Kind.Window ? "window " + _hwnd : _kind.ToString();
        }

        public void GetAllAttributes(out string[] keys, out object[] values)
        {
            CheckBound();
            var pairs = new List<KeyValuePair<string, object>>();
            if (_kind == Kind.Window) pairs.Add(new KeyValuePair<string, object>("hwnd", _hwnd));
            if (_kind == Kind.ScreenRegion) pairs.Add(new KeyValuePair<string, object>("position", _region));
            pairs.AddRange(_attributes);
            keys = pairs.Select(p => p.Key).ToArray();
            values = pairs.Select(p => p.Value).ToArray();
        }

        public UiNode Clone()
        {
            var clone = (UiNode)MemberwiseClone();
            foreach (var pair in _attributes)
            {
                clone._attributes[pair.Key] = pair.Value;
            }
            return clone;
        }

        public bool IsEqual(IUiNode other)
        {
            var node = other as UiNode;
            return node != null && node._kind == _kind && node._hwnd == _hwnd && node._selector == _selector
                && (node._region == _region || (node._region != null && _region != null
                    && node._region.left == _region.left && node._region.top == _region.top
                    && node._region.right == _region.right && node._region.bottom == _region.bottom));
        }

        public bool IsValid()
        {
            return _kind == Kind.Window || _kind == Kind.ScreenRegion || _kind == Kind.Desktop;
        }

        /// <summary>The parent of a window or region is the desktop; the desktop has none.</summary>
        public UiNode Parent()
        {
            CheckBound();
            return _kind == Kind.Desktop ? null : new UiNode().FromDesktop();
        }

        public UiNode TopParent()
        {
            CheckBound();
            return _kind == Kind.Window ? Clone() : new UiNode().FromDesktop();
        }

        public UiWindow GetTopLevelWindow()
        {
            CheckBound();
            if (_kind != Kind.Window)
            {
                throw UiLibErrors.Invalid("The element has no top-level window.");
            }
            return new UiWindow { hWnd = _hwnd };
        }

        public UiBrowser GetBrowser()
        {
            CheckBound();
            throw UiLibErrors.Invalid("The element is not in a browser.");
        }

        public void Reset()
        {
            _kind = Kind.None;
            _hwnd = 0;
            _region = null;
            _selector = null;
            _attributes.Clear();
        }

        // Input and display actions: accepted for a present element, with no device to act on.
        public void Click(int offsetX, int offsetY, ClickType clickType, MouseButton button, InputMethod method) { CheckBound(); }
        public void Hover(int offsetX, int offsetY, InputMethod method, int hoverTime) { CheckBound(); }
        public void WriteText(string text, InputMethod method) { CheckBound(); }
        public void SetFocus() { CheckBound(); }
        public void BringIntoView() { CheckBound(); }
        public void StartHighlight(uint color) { CheckBound(); }
        public void StopHighlight() { }
        public void WaitForReady(UiPath.Core.WaitForReady level) { CheckBound(); }

        /// <summary>Waits for the element to go away: an element that a selector names is never present.</summary>
        public void WaitDisappear()
        {
            if (_kind == Kind.None) throw UiLibErrors.Uninitialized();
            if (_kind != Kind.Selector)
            {
                throw new COMException("The element did not disappear.", unchecked((int)0x80040226));
            }
        }

        public void ExpandClippingRegion(Direction direction)
        {
            CheckBound();
        }

        /// <summary>The screen here holds no text to read.</summary>
        public UiScrapeResult Scrape(UiScrapeOptions options)
        {
            CheckBound();
            return new UiScrapeResult { text = string.Empty, textInfo = new UiTextInfo[0] };
        }

        public UiRegion FindString(string text, int occurrence, UiScrapeOptions options)
        {
            CheckBound();
            return null;
        }

        public string InjectAndRunJS(string code, string input)
        {
            CheckBound();
            throw UiLibErrors.Invalid("The element is not in a browser.");
        }

        public string ExtractData(string xmlMetaData)
        {
            CheckBound();
            throw UiLibErrors.Invalid("No structured data can be read from this element.");
        }

        public void Dispose()
        {
        }
    }
}
