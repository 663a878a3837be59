/*
 * Wraps one native UI node, created by UiFactory, in a managed element that automation code can
 * bind, search under, act on, inspect and release. Most members forward to the node and turn
 * COMException HRESULTs into typed managed exceptions. The element caches selector and attribute
 * values in fields: the Selector setter and FromDesktop clear both caches, and Set drops a single
 * attribute entry. FindFirst, WaitImage and WaitText poll in loops bounded by a timeout in
 * milliseconds, and FindFirst can also be ended by the Cancel event. Dispose hands the node back
 * to UiFactory and sets it to null, so the element must not be used after that.
 */
namespace UiPath.Core {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Threading;
    using UiPath.Vision.OCR;
    using UiPath.Vision.OCR.Engine;
    using UiPath.Core.Activities;

    /// <summary>
    /// Holds one native node at a time, and several paths replace it: the uiNode setter, Select,
    /// SelectWithSnapshot and the various From* binders. Only the Selector setter and FromDesktop
    /// reset the selector and attribute caches; the other paths leave them as they are.
    /// </summary>
    [Serializable]
    public class UiElement : IDisposable {

        /// <summary>
        /// A handler sets cancel to true to end a polling wait early; FindFirst asks through
        /// uiNode_Cancel once after each failed attempt.
        /// </summary>
        public delegate void CancelEventHandler(out bool cancel);

        public event CancelEventHandler Cancel;

        /// <summary>
        /// HRESULT codes that the native node reports through COMException.ErrorCode. The unchecked
        /// casts let values with the high bit set be stored in an int, so they compare equal to
        /// ErrorCode.
        /// </summary>
        const int E_UINODE_SELECTION_CANCELED = unchecked((int)0x80040229);
        const int E_UINODE_CANCELED_ERR = unchecked((int)0x80040225);
        const int E_TIMEOUT_ELAPSED = unchecked((int)0x80040226);
        const int E_UINODE_INVALID_ELEMENT = unchecked((int)0x80040215);
        const int E_UINODE_UNINITIALIZED_ELEMENT = unchecked((int)0x80040214);
        public const int E_UINODE_NO_ELEMENT_FOUND = unchecked((int)0x80040212);
        const int E_UINODE_KEYS_OTHER_ERR = unchecked((int)0x80040222);

        public const int MAX_ATTR_LENGTH = 0x40;
        /// <summary>
        /// TruncateName shortens friendly names that are longer than this many characters.
        /// </summary>
        const int MAX_FRIENDLY_NAME = 24;
        /// <summary>
        /// Pause, in milliseconds, between activating the element and capturing it in ScrapeOcr.
        /// </summary>
        const int DelayAfterActivate = 400; // ms

        /// <summary>
        /// Last interactive selection made by Select or SelectWithSnapshot. GetSelectionPoint and
        /// GetPopupPoint read its point, type and region, and return fallbacks while it is null.
        /// </summary>
        UiSelection _uiSelection;

        /// <summary>
        /// Assigning this swaps the bound native node without releasing the previous one and
        /// without clearing the selector or attribute caches.
        /// </summary>
        internal UiNode uiNode {
            get {
                return this._node;
            }

            set {
                this._node = value;
            }
        }

        public Selector Selector {
            get {
                // Built lazily on first read from the node's XML selector text, then reused until
                // the setter or FromDesktop resets it.
                if(this._cachedSelector == null) {
                    this._cachedSelector = new Selector().FromString(SelectorSerializationFlags.Xml, this.uiNode.GetSelector(true));
                }
                return this._cachedSelector;
            }

            set {
                // The node is bound to the selector; the element is looked for when it is used.
                this.uiNode.FromSelector(value.ToString());
                // The passed object itself is cached, so later reads return this instance instead
                // of a reparse. If FromSelector throws, the old cached selector and attributes
                // stay in place.
                this._cachedSelector = value;
                this._cachedAttributes.Clear();
            }
        }

        /// <summary>
        /// Each read wraps the node's region in a new Region object. Null means no clipping, and
        /// assigning null clears the clipping. GetAbsolutePosition and ComputeOffsets both use the
        /// clip in place of the element's own box.
        /// </summary>
        public Region ClippingRegion {
            get {
                UiRegion ret = this.uiNode.clippingRegion;
                if (ret == null) return null;
                return new Region() { uiRegion = ret };
            }

            set {
                if(value == null) {
                    this.uiNode.clippingRegion = null;
                }
                else {
                    this.uiNode.clippingRegion = value.uiRegion;
                }
            }
        }

        public string ImageBase64 {
            get {
                // Captures the element and returns the Base64 text of the image. Any failure
                // yields null, including a null result from Screenshot, whose Base64 read then
                // throws inside the try.
                try
                {
                    using(Image img = this.Screenshot())
                    {
                        return img.Base64;
                    }
                }
                catch
                {
                    return null;
                }
            }
        }

        UiNode _node;
        Selector _cachedSelector;
        /// <summary>
        /// Attribute values already read by Get, keyed by the exact attribute name.
        /// </summary>
        Dictionary<string, object> _cachedAttributes;



        /// <summary>
        /// Stored on the native node, in milliseconds. FindFirst and WaitImage bound their polling
        /// with it; at zero, FindFirst makes exactly one attempt before throwing.
        /// </summary>
        public int Timeout {
            get {
                return this.uiNode.timeout;
            }

            set {
                this.uiNode.timeout = value;
            }
        }

        /// <summary>
        /// Stored on the node. ScrapeAutomatic waits at this level, and Screenshot switches it off
        /// for the duration of a capture.
        /// </summary>
        public WaitForReady WaitForReadyLevel {
            get {
                return this.uiNode.waitForReadyLevel;
            }

            set {
                this.uiNode.waitForReadyLevel = value;
            }
        }

        public string[] Attributes {
            get {
                return this.uiNode.attributes;
            }
        }


        public bool Activate {
            get {
                return this.uiNode.autoActivate;
            }

            set {
                this.uiNode.autoActivate = value;
            }
        }


        /// <summary>
        /// Every constructor path runs this one first, so each element starts with a fresh native
        /// node from UiFactory and an empty attribute cache before any binding happens.
        /// </summary>
        public UiElement(SelectorStrategy strategy = SelectorStrategy.DEFAULT) {
            this._cachedAttributes = new Dictionary<string, object>();
            this.uiNode = UiFactory.Instance.NewUiNode();
            this.uiNode.strategy = strategy;
        }

        public UiElement(Window window) : this() {
            try
            {
                // A COM failure while binding to the window becomes FindElementException and keeps
                // the native message.
                this.uiNode.FromWindow(window.uiWindow);
            }
            catch(COMException ex)
            {
                throw new FindElementException(ex.Message, ex);
            }
        }

        public UiElement(Selector selector) : this(SelectorStrategy.DEFAULT) {
            Selector = selector;
        }

        public UiElement(Selector selector, int timeout) : this(SelectorStrategy.DEFAULT) {
            // Like the selector constructor, except that Timeout is stored on the node before the
            // selector is bound.
            Timeout = timeout;
            Selector = selector;
        }

        public static implicit operator UiElement(Browser browser) {
            return browser.Element;
        }

        /// <summary>
        /// Each conversion from a Window builds a new element with its own native node, and throws
        /// FindElementException if binding fails.
        /// </summary>
        public static implicit operator UiElement(Window window) {
            return new UiElement(window);
        }

        /// <summary>
        /// With no subscribers the answer is not to cancel. With several handlers, each one writes
        /// the same out parameter, so the last handler invoked decides.
        /// </summary>
        void uiNode_Cancel(out bool pbCancel) {
            if(Cancel != null) {
                Cancel(out pbCancel);
            }
            else {
                pbCancel = false;
            }
        }

        
        /// <summary>
        /// Rebinds this element's own node to the window and reports success as a bool; any
        /// exception becomes false. The caches are not reset here.
        /// </summary>
        public bool FromWindow(Window wnd) {
            try {
                this.uiNode.FromWindow(wnd.uiWindow);
                return true;
            }
            catch {
                return false;
            }
        }

        /// <summary>
        /// Binds this element to the desktop, the root of every top-level window.
        /// </summary>
        public void FromDesktop() {
            this.uiNode.FromDesktop();
            // Clearing both caches makes the next Selector or Get read come from the desktop
            // binding, not from the previous node.
            this._cachedSelector = null;
            this._cachedAttributes.Clear();
        }

        /// <summary>
        /// The first element under this one that the selector matches, looked for again every
        /// 100 ms until Timeout (ms) has elapsed or Cancel says stop; then SelectorNotFoundException.
        /// </summary>
        public UiElement FindFirst(FindScope scope, Selector selector) {
            Stopwatch stopWatch = Stopwatch.StartNew();
            while(true) {
                try {
                    // A null result and E_UINODE_NO_ELEMENT_FOUND both mean the element is not
                    // found yet, and both fall through to the retry checks. Invalid, uninitialized
                    // and any other COM errors end the wait at once with a typed exception.
                    UiNode found = this.uiNode.FindFirst(scope, selector.ToString());
                    if(found != null) {
                        // The child is a new wrapper that inherits this element's strategy and
                        // Timeout.
                        return new UiElement(this.uiNode.strategy) { uiNode = found, Timeout = this.Timeout };
                    }
                }
                catch(COMException e) {
                    if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                        throw new InvalidUiElementException(e);
                    }
                    else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                        throw new UninitializedNodeException(e);
                    }
                    else if(e.ErrorCode != E_UINODE_NO_ELEMENT_FOUND) {
                        throw new SelectorOperationException(e.Message, e);
                    }
                }
                bool cancel;
                uiNode_Cancel(out cancel);
                // Cancel is consulted only after a failed attempt, so a match on the first try
                // returns even if a handler would cancel. For example, Timeout 1000 gives roughly
                // ten attempts spaced 100 ms apart, plus the time each native search takes.
                if(cancel || stopWatch.ElapsedMilliseconds >= this.Timeout) {
                    throw new SelectorNotFoundException("Cannot find the UI element corresponding to this selector: " + selector);
                }
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Every element under this one that the selector matches, at once; none gives an empty
        /// array.
        /// </summary>
        public UiElement[] FindAll(FindScope scope, Selector selector) {
            try {
                // Matches inherit strategy and Timeout, as FindFirst's result does, but there is
                // no retry. Any COM error other than the invalid and uninitialized codes,
                // including E_UINODE_NO_ELEMENT_FOUND, becomes SelectorOperationException.
                return this.uiNode.FindAll(scope, selector.ToString())
                    .Select(found => new UiElement(this.uiNode.strategy) { uiNode = found, Timeout = this.Timeout })
                    .ToArray();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new SelectorOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Where the image appears in this element's capture, in screen coordinates when asked, or
        /// null when it does not appear.
        /// </summary>
        public Region FindImage(Image image, double accuracy, bool screenCoordinates) {
            // tryDesktop lets a desktop-bound element capture the whole virtual screen. The search
            // runs on that capture, so a match is in capture coordinates unless screenCoordinates
            // shifts it by the capture's top-left. For example, an element at (100, 50) and a
            // match at (10, 5) give (110, 55).
            Rectangle position = GetAbsolutePosition(true);
            using(Image nodeImage = new Image(position)) {
                Region found = nodeImage.Find(image, accuracy);
                if(found.IsEmpty()) {
                    return null;
                }
                return screenCoordinates ? found.Offset(position.Location) : found;
            }
        }

        /// <summary>
        /// The element at an offset from a corner or the center of this one, as the Position
        /// names it.
        /// </summary>
        public UiElement FromRelativePoint(int offsetX, int offsetY, Position position) {
            Rectangle rect = GetAbsolutePosition(true);
            // Anchor x is the right edge for the two right-hand positions, the midpoint for Center
            // and the left edge otherwise; y follows the same pattern with bottom and top. For
            // example, rect (100, 200, 80, 40) with Center and offset (5, -5) gives the screen
            // point (145, 215).
            int x = position == Position.TopRight || position == Position.BottomRight ? rect.Right
                : position == Position.Center ? rect.Left + rect.Width / 2 : rect.Left;
            int y = position == Position.BottomLeft || position == Position.BottomRight ? rect.Bottom
                : position == Position.Center ? rect.Top + rect.Height / 2 : rect.Top;
            try {
                // The new element is bound by the node's FromScreenPoint on the computed point. It
                // copies only the strategy from this element, not the Timeout.
                return new UiElement(this.uiNode.strategy) {
                    uiNode = UiFactory.Instance.NewUiNode().FromScreenPoint(x + offsetX, y + offsetY)
                };
            }
            catch(COMException e) {
                throw new ElementOperationException(e.Message, e);
            }
        }

        /// <summary>
        /// Rebinds the node to the focused element; any exception becomes false, and the caches are
        /// left as they were.
        /// </summary>
        public bool FromFocus() {
            try
            {
                this.uiNode.FromFocus();
                return true;
            }
            catch {
                return false;
            }

        }


        /// <summary>
        /// Polls captures of this element until the image is present (appear true) or absent
        /// (appear false), then returns a new element bound to a screen region built from the last
        /// search result. Each capture and search runs on the element's current absolute position.
        /// </summary>
        public UiElement WaitImage(Image image, double accuracy, bool appear) {
            // A wait for absence rechecks only every 3000 ms instead of every 500 ms, so it reacts
            // more slowly than a wait for presence. The initial 300 ms sleep always happens before
            // the first capture.
            const int delayAfterAppear = 300, delayBetween = 500, delayBetweenConsiderForDisappearing = 3000;
            Thread.Sleep(delayAfterAppear);

            Region imageAbsLocation;

            Stopwatch stopWatch = Stopwatch.StartNew();

            while(true) {
                try {
                    Rectangle nodeAbsPosition = GetAbsolutePosition(true);
                    
                        Image nodeImage = new Image(nodeAbsPosition);
                        imageAbsLocation = nodeImage.Find(image, accuracy);

                        // When appear is true, the match is shifted into screen coordinates by the
                        // element's top-left. For example, an element at (300, 200) and a match at
                        // (12, 8) give a region at (312, 208).
                        if(!imageAbsLocation.IsEmpty() & appear) {
                            imageAbsLocation = imageAbsLocation.Offset(nodeAbsPosition.Location);
                            break;
                        }

                        // When appear is false, the returned element is built from the empty
                        // search result, shifted by the element's top-left.
                        if(imageAbsLocation.IsEmpty() && !appear) {
                            imageAbsLocation = imageAbsLocation.Offset(nodeAbsPosition.Location);
                            break;
                        }


                    // A search that runs without errors is also bounded by uiNode.timeout, in ms.
                    if(stopWatch.Elapsed.TotalMilliseconds > this.uiNode.timeout) {
                        stopWatch.Stop();
                        throw new ImageOperationException("Wait image timeout reached", null);
                    }
                    Thread.Sleep(appear ? delayBetween : delayBetweenConsiderForDisappearing);
                }
                catch(COMException e) {
                    if(stopWatch.Elapsed.TotalMilliseconds > this.uiNode.timeout) {
                        stopWatch.Stop();
                        throw new ImageOperationException(e.Message, e);
                    }
                }
                catch(ImageOperationException) {
                    if(stopWatch.Elapsed.TotalMilliseconds > this.uiNode.timeout) {
                        stopWatch.Stop();
                        throw;
                    }
                }
            }

            // The result uses the default strategy, and its node is bound to the found screen
            // region, not to this element.
            UiElement uiNodeImageLocation = new UiElement(SelectorStrategy.DEFAULT) { 
                uiNode = UiFactory.Instance.NewUiNode().FromScreenRegion(imageAbsLocation.uiRegion) };
            return uiNodeImageLocation;
        }


        public Image Screenshot() {
            // Wait-for-ready is switched off only for the capture, and finally restores the
            // previous level whether the capture succeeds or fails.
            UiWaitForReadyLevels initialWaitLevel = this.uiNode.waitForReadyLevel;
            this.uiNode.waitForReadyLevel = UiWaitForReadyLevels.UI_WAITFORREADY_NONE;
            try
            {
                return new Image(this.GetAbsolutePosition(true));
            }
            catch
            {
                return null;
            }
            finally
            {
                this.uiNode.waitForReadyLevel = initialWaitLevel;
            }
        }

        /// <summary>
        /// ComputeOffsets first turns offsets measured from the chosen corner or centre into
        /// offsets from the element's top-left, and then the node clicks. For example, a 200x100
        /// element with Center and offsets (0, 0) is clicked at (100, 50) within the element.
        /// </summary>
        public void Click(int offsetX, int offsetY, ClickType clickType, MouseButton mouseButton, InputMethod inputMethod, Position mousePlacement) {
            try {
                ComputeOffsets(ref offsetX, ref offsetY, mousePlacement);
                this.uiNode.Click(offsetX, offsetY, clickType, mouseButton, inputMethod);
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
            
        }

        /// <summary>
        /// With the defaults, this performs a single left click with synthesized input at the
        /// element's centre.
        /// </summary>
        public void Click(ClickType clickType = ClickType.CLICK_SINGLE, MouseButton mouseButton = MouseButton.BTN_LEFT, InputMethod inputMethod = InputMethod.SYNTHESIZE_INPUT) {
            Click(0, 0, clickType, mouseButton, inputMethod, Position.Center);
        }

        /// <summary>
        /// Performs a hover action 
        /// </summary>
        /// <param name="offsetX">horizontal coordinate within the node's screen bounding rectangle</param>
        /// <param name="offsetY">vertical coordinate within the node's screen bounding rectangle</param>
        /// <param name="method">input method that will be simulated to hover</param>
        public void Hover(int offsetX, int offsetY, InputMethod method, int timeout, Position mousePlacement) {
            try
            {
                // The offsets are adjusted the same way as for Click; timeout is passed to the
                // native hover unchanged.
                ComputeOffsets(ref offsetX, ref offsetY, mousePlacement);
                this.uiNode.Hover(offsetX, offsetY, method, timeout);
            }
            catch(COMException e)
            {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void Hover( InputMethod method, int timeout) {
            Hover(0, 0, method, timeout, Position.Center);
        }

        /// <summary>
        /// Adds to the caller's offsets so that they measure from the box's top-left. The box is
        /// the clipping rectangle when one is set, otherwise the element's cached position. A
        /// missing position, or a failed read of it, leaves the box empty.
        /// </summary>
        void ComputeOffsets(ref int offsetX, ref int offsetY, Position mousePlacement) {
            Rectangle rect = new Rectangle();
            if(this.ClippingRegion == null || !this.ClippingRegion.Rectangle.HasValue) {
                try {
                    Region position = this.GetPosition();
                    if(position != null && position.Rectangle.HasValue) {
                        rect = position.Rectangle.Value;
                    }
                }
                catch {
                }
            }
            else {
                rect = this.ClippingRegion.Rectangle.Value;
            }

            // An empty box leaves the offsets exactly as given. Position.TopLeft and any other
            // unnamed value go to default and also add nothing.
            if(rect.IsEmpty) return;

            switch(mousePlacement) {
                case Position.Center:
                    offsetX += rect.Width / 2;
                    offsetY += rect.Height / 2;
                    break;

                // For example, a 200x100 box with TopRight and offsets (5, 5) gives (205, 5).
                case Position.TopRight:
                    offsetX += rect.Width;
                    break;

                case Position.BottomLeft:
                    offsetY += rect.Height;
                    break;

                case Position.BottomRight:
                    offsetX += rect.Width;
                    offsetY += rect.Height;
                    break;

                default:
                    break;
            }
        }

       
        /// <summary>
        /// Null or empty text sends nothing. E_UINODE_KEYS_OTHER_ERR gets a fixed message.
        /// Uninitialized nodes are not singled out here and surface as ElementOperationException.
        /// </summary>
        public void WriteText(string text, InputMethod method = InputMethod.SYNTHESIZE_INPUT) {
            try {
                if(!string.IsNullOrEmpty(text)) {
                    this.uiNode.WriteText(text, method);
                }
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_KEYS_OTHER_ERR) {
                    throw new ElementOperationException("Write text failed.", e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Applies a per-call key delay and restores the node's previous delay in finally, so a
        /// failed write leaves the delay unchanged. Empty text returns before the delay is touched.
        /// </summary>
        public void WriteText(string text, InputMethod method, int delayBetweenKeys) {
            if(string.IsNullOrEmpty(text)) return;
            int initialDelay = this.uiNode.delayBetweenKeys;
            try {
                this.uiNode.delayBetweenKeys = delayBetweenKeys;
                this.WriteText(text, method);
            }
            finally {
                this.uiNode.delayBetweenKeys = initialDelay;
            }
        }

        /// <summary>
        /// Scrapes text from UI element
        /// </summary>
        /// <returns>An ScrapeResult object</returns>
        public ScrapeResult Scrape(ScrapeOptions scrapeOptions) {
            // OCR and AUTOMATIC are handled in managed code. Every other method goes straight to
            // the node's scraper with the options as given.
            var method = scrapeOptions.ScrapingMethod;
            if(ScrapingMethod.OCR.Equals(method)) {
                return ScrapeOcr(scrapeOptions);
            }
            else if(ScrapingMethod.AUTOMATIC.Equals(method)) {
                return ScrapeAutomatic(scrapeOptions);
            }
            else {
                return new ScrapeResult() {
                    uiScrapeResult = this.uiNode.Scrape(scrapeOptions.uiScrapeOptions)
                };
            }
        }

        /// <summary>
        /// Tries the NATIVE and then the FULLTEXT scraper, where a failure of either leaves its
        /// result null, and picks between the two results. If neither finds text, it falls back to
        /// OCR with the first available engine. The options object is changed in place, so
        /// afterwards the caller can read which method and engine produced the result.
        /// </summary>
        ScrapeResult ScrapeAutomatic(ScrapeOptions scrapeOptions) {
            this.uiNode.WaitForReady(WaitForReadyLevel);
            //Do not use Active Accessibility for computing the options in automatic mode since it is slow.
            scrapeOptions.ScrapingMethod = ScrapingMethod.NATIVE;
            UiScrapeResult uiScrapeRes1 = null, uiScrapeRes2 = null;
            try
            {
                uiScrapeRes1 = this.uiNode.Scrape(scrapeOptions.uiScrapeOptions);
            }
            catch
            {}

            scrapeOptions.ScrapingMethod = ScrapingMethod.FULLTEXT;
            try
            {
                uiScrapeRes2 = this.uiNode.Scrape(scrapeOptions.uiScrapeOptions);
            }
            catch
            {}

            if(!string.IsNullOrEmpty(uiScrapeRes1?.text) ||
                !string.IsNullOrEmpty(uiScrapeRes2?.text)) {
                // Spaces, CR and LF are stripped before the comparison. FULLTEXT wins when the
                // native text is empty or is contained in the full text; otherwise NATIVE wins.
                // For example, native 'Save' and full text 'File Save Exit' compare as 'Save' and
                // 'FileSaveExit', so the FULLTEXT result is returned.
                char[] ignoredChars = " \n\r".ToCharArray();
                string txtNative = new string((uiScrapeRes1?.text ?? string.Empty).Where(c => !ignoredChars.Contains(c)).ToArray());
                
                string txtFullText = new string((uiScrapeRes2 ?.text ?? string.Empty).Where(c => !ignoredChars.Contains(c)).ToArray());
                bool useFullText = string.IsNullOrEmpty(txtNative) || txtFullText.Contains(txtNative);
                scrapeOptions.ScrapingMethod = useFullText ? ScrapingMethod.FULLTEXT : ScrapingMethod.NATIVE;
                return new ScrapeResult() {
                    uiScrapeResult = useFullText ? uiScrapeRes2 : uiScrapeRes1
                };
            }

            // when no text is found, fall back to OCR
            if (EngineProvider.IsAvailable(Engines.OP))
            {
                // OP is preferred over GOOGLE, and each engine is given its own spelling of the
                // language name. With neither engine available, an empty ScrapeResult is returned
                // and the options stay at FULLTEXT.
                scrapeOptions.ScrapingMethod = ScrapingMethod.OCR;
                scrapeOptions.OcrEngine = Engines.OP;
                scrapeOptions.OcrLanguage = "English";
            }
            else if (EngineProvider.IsAvailable(Engines.GOOGLE))
            {
                scrapeOptions.ScrapingMethod = ScrapingMethod.OCR;
                scrapeOptions.OcrEngine = Engines.GOOGLE;
                scrapeOptions.OcrLanguage = "eng";
            }
            else
            {
                return new ScrapeResult();
            }
            return ScrapeOcr(scrapeOptions);            
        }

        ScrapeResult ScrapeOcr(ScrapeOptions scrapeOptions) {
            // Activates the element and waits DelayAfterActivate ms so that the capture shows it
            // in front. The engine options are then filled from the scrape options before the
            // image is taken.
            BringToForeground(this, DelayAfterActivate);
            OCROptions ocrOpts = OCROptions.Create(scrapeOptions.OcrEngine);
            ocrOpts.Language = scrapeOptions.OcrLanguage;
            ocrOpts.Scale = scrapeOptions.OcrScaleLevel;
            ocrOpts.ExtractWords = scrapeOptions.ExtractInfo;
            ocrOpts.Profile = scrapeOptions.OcrProfile;
            
            UiPath.Vision.UiImage img = null;
            OCROutput ocrOutput;
            if(scrapeOptions.OcrEngine.Equals(Engines.OP)) {
                Rectangle clearedRegion = default(Rectangle);
                // The OP engine captures its own image through CreateFromScreen. The region
                // reported back through clearedRegion becomes the OCR filter region.
                img = UiPath.Vision.UiImage.CreateFromScreen(GetAbsolutePosition(true), new Size(40, 40), Color.White, ref clearedRegion);
                ocrOpts.FilterRegion = clearedRegion;
            }
            else if(scrapeOptions.OcrEngine.Equals(Engines.GOOGLE)) {
                // Google's allowed and denied characters and its invert flag are carried
                // serialized inside EngineOptions.
                var gOpts = ocrOpts.GetEngineOptions<GoogleOptions>();
                gOpts.AllowedCharacters = scrapeOptions.AllowedCharacters;
                gOpts.DeniedCharacters = scrapeOptions.DeniedCharacters;
                gOpts.Invert = scrapeOptions.Invert;
                ocrOpts.EngineOptions = gOpts.Serialize();
            }

            //If a UiNode screenshot wasn't a necessary step, take the screenshot now.
            if(img == null) {
                img = this.Screenshot().UiImage;
            }
            // OP has already captured its image; any other engine captures through Screenshot just
            // above, after the element was activated.
            ocrOutput = img.ScrapeOCR(ocrOpts);

            // The result holds the full text plus one TextInfo, with text and rectangle, for each
            // entry the engine reports.
            return new ScrapeResult(ocrOutput.Text, ocrOutput.TextInfo.Select(textInfo => new TextInfo(textInfo.Text, textInfo.Rectangle)).ToArray());
        }

        /// <summary>
        /// Repeatedly attempts to scrape the screen until the right string is found or it timeouts
        /// </summary>
        /// <param name="timeoutMS">Timeout in ms</param>
        /// <returns>The region where the string was found or null otherwise</returns>
        public Region WaitText(string text, int occurence, ScrapeOptions scrapeOptions, int timeoutMS, CancellationToken cancellationToken)
        {
            Stopwatch sw = new Stopwatch();
            UiRegion reg = null;
            sw.Start();
            // FindString is polled every 500 ms. NotImplementedException is rethrown at once, and
            // any other error counts as not found. The body runs at least once, even when
            // timeoutMS is zero or negative. For example, timeoutMS 2000 gives about four
            // attempts.
            do
            {
                try
                {
                    reg = this.uiNode.FindString(text, occurence, scrapeOptions.uiScrapeOptions);
                    if (reg != null)
                    {
                        break;
                    }
                }
                catch (NotImplementedException)
                {
                    throw;
                }
                catch
                { }
                

                // Cancellation ends the wait, and the method returns null because no match was
                // found before it.
                if (cancellationToken.IsCancellationRequested)
                {
                    break;
                }

                Thread.Sleep(500);
            } while (sw.ElapsedMilliseconds < timeoutMS);
            sw.Stop();
            return reg != null ? new Region { uiRegion = reg } : null;
        }

        public bool IsCoveredByAnotherWindow() {
            // Any nonzero visibility value counts as covered.
            return this.uiNode.visibility != 0;
        }

        /// <summary>
        /// Prefers the nearest MDI child window that contains this element. If that search throws
        /// or finds none, it falls back to the node's top-level window; only the fallback's COM
        /// errors are translated.
        /// </summary>
        public Window GetTopLevelWindow() {
            Window wnd = null;
            try {
                try {
                    wnd = GetMDIChildWindow();
                }
                catch { }
                if(wnd == null) {
                    wnd = new Window();
                    wnd.uiWindow = this.uiNode.GetTopLevelWindow();
                }
            }
            catch (COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT){
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
            return wnd;
        }

        /// <summary>
        /// Walks from this node up through Parent, reading each node's hwnd as a decimal int and
        /// testing the window's extended style for the bit named below. The loop stops when
        /// notFound is set, giving a Window for that handle, or when Parent returns null, giving
        /// null.
        /// </summary>
        Window GetMDIChildWindow() {
            bool notFound = false;
            UiNode node = this.uiNode;
            IntPtr hWnd = IntPtr.Zero;
            while (!notFound && node != null) {
                hWnd = (IntPtr)int.Parse(node.Get("hwnd").ToString());
                if ((GetWindowLong(hWnd, -20) & 0x40) != 0) { //WS_EX_MDICHILD
                    notFound = true;
                }
                else {
                    node = node.Parent();
                }
            }
            return node == null ? null : new Window(hWnd);
        }

        /// <summary>
        /// Win32 GetWindowLong from user32; in this class only GetMDIChildWindow calls it.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);


        /// <summary>
        /// Runs an interactive region pick. On success, this element is rebound to the picked node
        /// and the selection's bitmap handle is wrapped as an Image. A cancel or any failure
        /// returns false with nodeImg null; a failure while wrapping the bitmap still leaves the
        /// node rebound.
        /// </summary>
        bool SelectWithSnapshot(out Image nodeImg) {
            nodeImg = null;
            try {
                this._uiSelection = UiFactory.Instance.NewUiSelection();
                this._uiSelection.type = SelectionType.Region;
                this._uiSelection.DoInteractive();
                if(this._uiSelection.canceled) {
                    return false;
                }
                this.uiNode = this._uiSelection.element;
                nodeImg = new Image((IntPtr)this._uiSelection.image.hBitmap);
                return true;
            }
            catch {
                return false;
            }
        }


        /// <summary>
        /// Runs the interactive picker with this element's current strategy and, on success,
        /// rebinds to the picked node. A cancel or any exception returns false and keeps the old
        /// node; the caches are not reset.
        /// </summary>
        public bool Select(SelectionType selectionType = SelectionType.Node, bool hidePreview = false) {
            try {
                if (selectionType == SelectionType.Region)
                {
                    Thread.Sleep(200);   // screen needs a refresh, because of user region selection
                }
                this._uiSelection = UiFactory.Instance.NewUiSelection();
                this._uiSelection.type = selectionType;
                this._uiSelection.hidePreview = hidePreview;
                this._uiSelection.strategy = this._node.strategy;
                this._uiSelection.DoInteractive();
                if(this._uiSelection.canceled) {
                    return false;
                }
                this.uiNode = this._uiSelection.element;
                return true;
            }
            catch {
                return false;
            }
        }



        /// <summary>
        /// Opens the interface for picking an UI element on the screen
        /// </summary>
        /// <param name="selectionType">The type of UI element to locate on screen.
        /// Entire nodes, regions or anchors can be identified.</param>
        /// <param name="showErrors">Should error messages be displayed. Error messages are displayed by default.</param>
        public static UiElement SelectNode(SelectionType selectionType = SelectionType.Node, bool showErrors = true) {
            return SelectNode(selectionType, showErrors, UiPath.Core.Activities.Settings.UIStrategy);
        }

        public static UiElement SelectNode(SelectorStrategy strategy, SelectionType selectionType = SelectionType.Node, bool showErrors = true) {
            return SelectNode(selectionType, showErrors, strategy);
        }

        /// <summary>
        /// Creates an element, runs the picker and sets Timeout to 0. It stores the picked
        /// element's strategy back into the global Settings.UIStrategy and then checks extensions
        /// for the element.
        /// </summary>
        static UiElement SelectNode(SelectionType selectionType, bool showErrors, SelectorStrategy strategy) {
            try {
                UiElement node = new UiElement(strategy);
                if(!node.Select(selectionType)) {
                    return null;
                }
                if(node != null) {
                    node.Timeout = 0;  //Node must be found instantly
                    UiPath.Core.Activities.Settings.UIStrategy = node.SelectorStrategy;
                }
                Setup.CheckAndInstallExtensions(node, true);
                return node;
            }
            catch(Exception e) {
                // A cancelled pick has already returned null without a message. Exceptions return
                // null too, showing a message box only when showErrors is set, with a fixed text
                // when the exception message is empty.
                if(showErrors) {
                    if(string.IsNullOrEmpty(e.Message)) {
                        NativeMessageBox.ShowError("Cannot identify the element indicated " +
                            "on screen using selector generated at selection time.", "Error", null);
                    }
                    else {
                        NativeMessageBox.ShowError(e.Message, "Error", null);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Same flow through the snapshot region picker, but with the default strategy, no
        /// extension check and no change to the global strategy. image is null whenever null is
        /// returned.
        /// </summary>
        public static UiElement SelectNodeWithSnapshot(out Image image, bool showErrors = true) {
            image = null;
            try {
                UiElement node = new UiElement(SelectorStrategy.DEFAULT);
                Thread.Sleep(200);  // the screen needs to be refreshed
                if(!node.SelectWithSnapshot( out image)) {
                    return null;
                }
                if(node != null) {
                    node.Timeout = 0;  //Node must be found instantly
                }
                return node;
            }
            catch {
                if(showErrors) {
                    NativeMessageBox.ShowError("Cannot identify the element indicated " +
                            "on screen using selector generated at selection time.", "Error", null);
                }
                return null;
            }
        }

        /// <summary>
        /// Strategy and Timeout live on the node, so the copy takes both from the cloned node; its
        /// caches start empty.
        /// </summary>
        public UiElement Clone() {
            try {
                UiElement node = new UiElement(SelectorStrategy.DEFAULT);
                node.uiNode = this.uiNode.Clone();
                return node;
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException("Clone failed", e);
                }
            }
        }

        /// <summary>
        /// Wraps the node's browser in a new Browser and translates COM errors like the other
        /// forwarding members.
        /// </summary>
        public Browser GetBrowser() {
            try {
                return new Browser() {
                    uiBrowser = this.uiNode.GetBrowser()
                };
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }

        }

        public UiElement Parent() {
            try {
                UiNode node = this.uiNode.Parent();
                // Returns null at the top of the tree instead of throwing. The parent wrapper has
                // empty caches and carries whatever strategy and timeout its node has.
                return node == null ? null : new UiElement() { uiNode = node };
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Only with keepClippingRegion and an existing clip does the top parent get a clipping
        /// rectangle: this element's clipped area, expressed relative to the parent's position. For
        /// example, a clipped area at (500, 300) and a parent at (100, 50) give a clip at (400,
        /// 250) with the area's width and height.
        /// </summary>
        public UiElement TopParent(bool keepClippingRegion = false) {

            try {
                UiElement parent = new UiElement(SelectorStrategy.DEFAULT) {
                    uiNode = this.uiNode.TopParent()
                };
                if(!keepClippingRegion || this.ClippingRegion == null) {
                    return parent;
                }
                else {
                    // adjust clipping rectangle
                    Rectangle originalRect = GetAbsolutePosition();
                    Rectangle parentRect = parent.GetAbsolutePosition();
                    parent.ClippingRegion = new Region(new Rectangle(
                        originalRect.Left - parentRect.Left,
                        originalRect.Top - parentRect.Top,
                        originalRect.Width,
                        originalRect.Height));
                    return parent;
                }
            }
            catch (COMException e) {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException("Could not get TopParent", e);
                }
            }
        }

      
        /// <summary>
        /// With shortName, the selector's short friendly name is tried first. A null there, or
        /// shortName false, uses the native element's friendly name instead. Either name is then
        /// truncated and quoted.
        /// </summary>
        public string GetFriendlyName(bool shortName = false ) {
            string name = null;
            if(shortName && this.Selector != null) {
                name = this.Selector.GetShortFriendlyName();
            }
            if(name == null ) {
                name = UiFactory.Instance.Cast<UiLibInterop.IUiElement>(this.uiNode).GetFriendlyName();
            }
            return TruncateName(name);
        }

        /// <summary>
        /// Null, empty or whitespace-only names come back unchanged and without quotes. All other
        /// names lose '|' characters and line breaks and are wrapped in single quotes.
        /// </summary>
        string TruncateName(string name) {

            if(string.IsNullOrWhiteSpace(name)) {
                return name;
            }
            name = name.Replace("|", "");
            // A name longer than MAX_FRIENDLY_NAME that has three or more words keeps only its
            // first two words. If it is still too long, it is cut to 23 characters plus '...'. For
            // example, 'Submit the completed order form now' becomes 'Submit the', and a
            // 30-character single word becomes 26 characters.
            if(name.Length > MAX_FRIENDLY_NAME) {
                string[] words = name.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if(words.Length > 2) {
                    name = words[0] + " " + words[1];
                }

                if(name.Length > MAX_FRIENDLY_NAME) {
                    name = name.Remove(23) + "...";
                }
            }
            // Line breaks are removed only after the length checks, so they count toward the
            // limit.
            name = name.Replace("\r\n", "");
            name = name.Replace("\n", "");
            return "'"+name+"'";
        }


        /// <summary>
        /// Determine if two nodes are equal
        /// </summary>
        public bool Equals(UiElement node) {
            // A null argument gives false; otherwise the native nodes are compared. This overload
            // takes a UiElement and does not override object.Equals.
            try {
                if(node == null) {
                    return false;
                }
                return this.uiNode.IsEqual(node.uiNode);
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

       
        /// <summary>
        /// Reset
        /// </summary>
        public void Reset() {
            // Forwards to the node's Reset; the selector and attribute caches here are left
            // untouched.
            try {
                this.uiNode.Reset();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public bool IsValid() {
            try
            {
                // An invalid element still surfaces as InvalidUiElementException instead of a
                // false return.
                return this.uiNode.IsValid();
            }
            catch (COMException e)
            {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Check if a UiNode is visble
        /// </summary>
        public bool IsVisible() {
            try {
                return this.uiNode.visibility == UiVisibilityLevel.VISIBLE;
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Set a property for this node
        /// </summary>
        /// <param name="attribute">Attribute name</param>
        /// <param name="value">Attribute value</param>
        public void Set(string attribute, object value)
        {
            try
            {
                //Position is a Region
                if (attribute == "position")
                {
                    Region p = value as Region;
                    this.uiNode.Set(attribute, p.uiRegion);
                }
                else
                {
                    this.uiNode.Set(attribute, value);
                }
                this._cachedAttributes.Remove(attribute);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        /// <summary>
        /// Get a property for this node
        /// </summary>
        /// <param name="attribute">Attribute to get</param>
        /// <returns>returns the value of the attribute</returns>
        public object Get(string attribute, bool refresh = false)
        {
            try
            {
                // Serves the value from _cachedAttributes unless the name is new or refresh is
                // set. Names are compared case-sensitively, so 'Position' is neither converted nor
                // shares the 'position' entry.
                if (!this._cachedAttributes.ContainsKey(attribute) || refresh)
                {
                    object obj = this.uiNode.Get(attribute);
                    //Position is a Region
                    if (attribute == "position")
                    {
                        // 'position' is wrapped in a Region, 'items' and 'selecteditems' become
                        // string arrays, and every other value is cached raw.
                        this._cachedAttributes[attribute] = new Region() { uiRegion = UiFactory.Instance.Cast<UiRegion>(obj) };
                    }
                    else if (attribute == "items")
                    {
                        this._cachedAttributes[attribute] = Array.ConvertAll<object, string>(obj as object[], x => x.ToString());
                    }
                    else if (attribute == "selecteditems")
                    {
                        this._cachedAttributes[attribute] = Array.ConvertAll<object, string>(obj as object[], x => x.ToString());
                    }
                    else
                    {
                        this._cachedAttributes[attribute] = obj;
                    }
                }
                return this._cachedAttributes[attribute];
            }
            catch (COMException e)
            {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void BringToForeground() {
            try {
                // The static BringToForeground below calls this and then adds a pause.
                this.uiNode.BringIntoView();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void SetFocus() {
            try {
                this.uiNode.SetFocus();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void StartHighlight() {
            try {
                // A fixed built-in colour value, handed to the node unchanged.
                const uint DEFAULT_RED_COLOR = 0xd7ff;
                this.uiNode.StartHighlight(DEFAULT_RED_COLOR);
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void StartHighlight(Color color) {
            try {
                // Packs red into the low byte, green into the next byte and blue into the third;
                // alpha is dropped. For example, Color.Red (255, 0, 0) gives 0xFF, and (0, 128,
                // 255) gives 0xFF8000.
                this.uiNode.StartHighlight((uint)(color.R + (color.G << 8) + (color.B << 16)));
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }

        }

        public void StopHighlight() {
            try {
                this.uiNode.StopHighlight();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }



        /// <summary>
        /// Blocks the calling thread for the whole duration and swallows every error, including a
        /// failure to stop the highlight.
        /// </summary>
        public void Highlight(TimeSpan time, Color color) {
            try {
                StartHighlight(color);
                Thread.Sleep(time);
                this.uiNode.StopHighlight();
            }
            catch { }

        }

       

        public void Highlight() {
            Highlight(TimeSpan.FromSeconds(1), Color.Red);
        }

       

        public void Highlight(Color c) {
            Highlight(TimeSpan.FromSeconds(1), c);
        }

        public void ExpandClippingRegion(Direction direction) {
            try {
                // Direction.RECTANGLE returns without calling the node; other directions expand
                // the node's clipping region.
                if (direction == Direction.RECTANGLE) {
                    return;
                }
                this.uiNode.ExpandClippingRegion(direction);
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }


        public string InjectAndRunJS(string code, string input) {
            try
            {
                // Passes code and input to the node and returns its string result unchanged.
                return this.uiNode.InjectAndRunJS(code, input);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public string ExtractData(string xmlMetaData)
        {
            try
            {
                return this.uiNode.ExtractData(xmlMetaData);
            }
            catch (COMException e)
            {
                if (e.ErrorCode == E_UINODE_INVALID_ELEMENT)
                {
                    throw new InvalidUiElementException(e);
                }
                else if (e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT)
                {
                    throw new UninitializedNodeException(e);
                }
                else
                {
                    throw new ElementOperationException(e.Message, e);
                }
            }
        }

        public void WaitDisappear() {
            try {
                // Blocks in the node's own wait. E_TIMEOUT_ELAPSED becomes
                // ElementOperationException with a fixed timeout message.
                this.uiNode.WaitDisappear();
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    throw new UninitializedNodeException(e);
                }
                else if(e.ErrorCode == E_TIMEOUT_ELAPSED) {
                    throw new ElementOperationException("Wait Disappear timeout reached", e);
                }
                else {
                    throw new ElementOperationException(e.Message,e);
                }
            }
        }

        /// <summary>
        /// Return the intersection between the current element and the parent node
        /// </summary>
        /// <param name="parent"> The parent UiElement</param>
        /// <returns>Returns the intersection if there is any, null otherwise.</returns>
        public Region IntersectNode(UiElement parent) {
            try {
                Region parentPos = parent.GetPosition();
                // Both boxes have their left and top raised to at least 0 while keeping their
                // width and height, which moves an off-screen box instead of trimming it.
                parentPos.Rectangle = new Rectangle(
                    Math.Max(0, parentPos.Rectangle.Value.Left), 
                    Math.Max(0, parentPos.Rectangle.Value.Top), 
                    parentPos.Rectangle.Value.Width, 
                    parentPos.Rectangle.Value.Height);

                Region nodePos = GetPosition();
                nodePos.Rectangle = new Rectangle(
                    Math.Max(0, nodePos.Rectangle.Value.Left),
                    Math.Max(0, nodePos.Rectangle.Value.Top),
                    nodePos.Rectangle.Value.Width, 
                    nodePos.Rectangle.Value.Height);

                // The intersection is returned relative to the clamped parent's top-left. For
                // example, a parent at (100, 100, 400, 300) and a node at (150, 120, 50, 20) give
                // (50, 20, 50, 20). Any failure, including a missing position, returns null.
                Region intersection = parentPos.Intersect(nodePos);
                int width = intersection.Rectangle.Value.Width;
                int height = intersection.Rectangle.Value.Height;
                intersection.Rectangle = new Rectangle(intersection.Rectangle.Value.Left - parentPos.Rectangle.Value.Left,
                                                        intersection.Rectangle.Value.Top - parentPos.Rectangle.Value.Top,
                                                        width,
                                                        height);
                return intersection;
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Checks to see  if a node is a browser.
        /// </summary>
        public bool IsBrowser() {
            try {
                // The 'html' and 'webctrl' subsystems count as browsers, and 'java' never does.
                // Any failure while reading attributes reads as false.
                string subsystem = Get("subsystem", false).ToString();

                if(subsystem == "html" || subsystem == "webctrl") {
                    return true;
                }
                else if(subsystem == "java") {
                    return false;
                }
                else {
                    // For other subsystems, the element counts as a browser only when its top
                    // parent runs firefox.exe or chrome.exe and has one of the three listed window
                    // classes.
                    UiElement topParent = TopParent();

                    string topParentApp = topParent.Get("app", false).ToString();
                    if(topParentApp == "firefox.exe" || topParentApp == "chrome.exe") {
                        string topParentCls = topParent.Get("cls", false).ToString();
                        if(topParentCls == "MozillaWindowClass" || topParentCls == "Chrome_WidgetWin_1" || topParentCls == "Chrome_RenderWidgetHostHWND") {
                            return true;
                        }
                    }
                }
            }
            catch {
            }
            return false;
        }

        public bool IsHtml() {
            // Decided by the subsystem of the selector's tag at index 0 alone.
            return Selector.GetTag(0).GetSubsystem().Equals("html");
        }

        public bool IsWindow() {
            return Selector.GetTag(0).GetSubsystem().Equals("wnd");
        }

        internal bool IsFlashOrSilverlight() {
            try {
                // Three independent checks on lower-cased attributes, any one of which returns
                // true. A failed read skips to the next check.
                string tag = Get("tag", false).ToString().ToLower();
                if(tag == "object" || tag == "embed") {
                    return true;
                }
            }
            catch {
            }

            try {
                string cls = Get("cls", false).ToString().ToLower();
                if(cls == "geckofpsandboxchildwindow" || cls == "geckopluginwindow") {
                    return true;
                }
            }
            catch {
            }

            try {
                string aaname = Get("aaname", false).ToString().ToLower();
                if(aaname == "silverlight control") {
                    return true;
                }
            }
            catch {
            }
            return false;
        }

        public SelectorStrategy SelectorStrategy {
            // Stored on the node, so replacing the node changes the value read here.
            get { return this.uiNode.strategy; }
            set { this.uiNode.strategy = value; }
        }

        public SelectorOptions options {
            get {
                return this.uiNode.options;
            }

            set {
                this.uiNode.options = value;
            }
        }

        public Region GetPosition() {
            // Cached read; as-cast yields null when the cached value is not a Region.
            return this.Get("position", false) as Region;
        }

        public Rectangle GetAbsolutePosition(bool tryDesktop = false) {
            // With tryDesktop on a desktop-bound element, returns the virtual screen that spans
            // all monitors.
            if(tryDesktop && IsDesktop()) {
                return new Rectangle(System.Windows.Forms.SystemInformation.VirtualScreen.Left, 
                    System.Windows.Forms.SystemInformation.VirtualScreen.Top, 
                    System.Windows.Forms.SystemInformation.VirtualScreen.Width, 
                    System.Windows.Forms.SystemInformation.VirtualScreen.Height);
            }

            // Always re-reads position, bypassing the cache. With a clipping region, the box is
            // shifted by the clip's offset and takes the clip's size. For example, an element at
            // (200, 100) with clip (10, 20, 50, 30) gives (210, 120, 50, 30).
            var wndRectangle = (this.Get("position", true) as Region).Rectangle.Value;
            if(this.ClippingRegion != null) {
                wndRectangle.X += this.ClippingRegion.Rectangle.Value.X;
                wndRectangle.Y += this.ClippingRegion.Rectangle.Value.Y;
                wndRectangle.Width = this.ClippingRegion.Rectangle.Value.Width;
                wndRectangle.Height = this.ClippingRegion.Rectangle.Value.Height;
            }
            return wndRectangle;
        }

        /// <summary>
        /// Gets the last point where a user did a gesture over an ui element
        /// </summary>
        /// <param name="screenCoordinates">
        ///     If true, the screen coordinates of the point are returned.
        ///     Otherwise, if no clipping region is set, returns relative to the element position;
        ///     if a clipping region is set, returns (0, 0).
        /// </param>
        public Point GetSelectionPoint(bool screenCoordinates = false) {
            if(this._uiSelection == null) return new Point(0, 0);
            var x = this._uiSelection.point.left;
            var y = this._uiSelection.point.top;
            // A selection point of (-1, -1) is treated as no point and becomes (0, 0).
            if(x == -1 && y== -1) {
                x = 0;
                y = 0;
            }
            if (screenCoordinates) {
                return new Point(x,y);
            }

            if (this.ClippingRegion != null) {
                return new Point(0, 0);
            }

            // The relative case subtracts the element's cached top-left. For example, a selection
            // at (450, 320) and an element at (400, 300) give (50, 20).
            var elPos = this.GetPosition();
            return new Point {
                X = x - elPos.Rectangle.Value.Left,
                Y = y - elPos.Rectangle.Value.Top
            };
        }

        public Point GetPopupPoint() {
            // For a region selection, returns the centre of the picked region; otherwise returns
            // the selection point in screen coordinates. For example, a region at (100, 200) sized
            // 60x40 gives (130, 220).
            if(this._uiSelection == null || this._uiSelection.type != SelectionType.Region) {
                return GetSelectionPoint(screenCoordinates: true);
            }

            var region = new Point(this._uiSelection.region.left, this._uiSelection.region.top);
            region.Offset(this._uiSelection.region.width / 2, this._uiSelection.region.height / 2);
            return region;
        }

        bool IsDesktop() {
            try {
                // The element is taken as the desktop only when reading hwnd fails with
                // E_UINODE_UNINITIALIZED_ELEMENT. A successful read, or any other COM error, means
                // it is not the desktop.
                this.uiNode.Get("hwnd");
                return false;
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_UNINITIALIZED_ELEMENT) {
                    return true;
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// Tries to bring the element to the foreground
        /// </summary>
        /// <param name="element">the element to be brought to the foreground</param>
        /// <param name="delayAfter">a delay after the activation was made (virtual key must wait a certain amount of time)</param>
        public static void BringToForeground(UiElement element, int delayAfter = 400 /*ms*/) {
            try {
                element.BringToForeground();
                // The pause runs only when activation did not throw.
                Thread.Sleep(delayAfter);
            }
            catch(COMException e) {
                if(e.ErrorCode == E_UINODE_INVALID_ELEMENT) {
                    throw new InvalidUiElementException(e);
                }
                else {
                    throw new ElementOperationException(e.Message,e);
                }
            }
        }


        public Dictionary<string, string> GetNodeAttributes(bool skipEmpty = true) {
            var result = new Dictionary<string, string>();
            string[] attributeKeys;
            object[] attributeVals;
            // Reads every attribute in one native call, and each value is converted to a string.
            UiFactory.Instance.Cast<UiLibInterop.IUiElement>(this.uiNode).GetAllAttributes(out attributeKeys, out attributeVals);
            for(int i = 0; i < attributeKeys.Length; ++i) {
                string key = attributeKeys[i];
                object value = attributeVals[i];
                var strVal = value.ToString();
                // hwnd, wndstyles and wndextstyles become uppercase hex when they parse as int;
                // for example, 1234 becomes '0x4D2'. position becomes '(left, top) - (right,
                // bottom)'.
                if( string.Equals(key, "hwnd", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(key, "wndstyles", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(key, "wndextstyles", StringComparison.OrdinalIgnoreCase)) {
                    int intVal = 0;
                    if(int.TryParse(strVal, out intVal)) {
                        strVal = "0x" + intVal.ToString("X");
                    }
                }
                else if(string.Equals(key, "position", StringComparison.OrdinalIgnoreCase)) {
                    var uiregion = (UiLibInterop.IUiRegion)value;
                    strVal = $"({uiregion.left}, {uiregion.top}) - ({uiregion.right}, {uiregion.bottom})";
                }

                // Empty strings are dropped by default, and a later duplicate key overwrites an
                // earlier one.
                if (skipEmpty && string.IsNullOrEmpty(strVal)) {
                    continue;
                }
                result[key] = strVal;
            }
            return result;
        }

        public Dictionary<string, string> GetNodeAttributes(List<string> attrList, bool skipEmpty = false) {
            var result = new Dictionary<string, string>();
            foreach(var attr in attrList) {
                try {
                    // Reads only the named attributes, one at a time, with the same formatting as
                    // above. An attribute whose read or conversion throws is left out, and so is a
                    // repeated name, because Add throws and the catch skips it. Empty values are
                    // kept unless skipEmpty is set.
                    var objVal = this.uiNode.Get(attr);
                    var strVal = objVal.ToString();
                    if (string.Equals(attr, "hwnd", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(attr, "wndstyles", StringComparison.OrdinalIgnoreCase)
                        || string.Equals(attr, "wndextstyles", StringComparison.OrdinalIgnoreCase)) {
                        int intVal = 0;
                        if (int.TryParse(strVal, out intVal)) {
                            strVal = "0x" + intVal.ToString("X");
                        }
                    }
                    else if (string.Equals(attr, "position", StringComparison.OrdinalIgnoreCase)) {
                        var uiregion = (UiLibInterop.IUiRegion)objVal;
                        strVal = $"({uiregion.left}, {uiregion.top}) - ({uiregion.right}, {uiregion.bottom})";
                    }

                    if (skipEmpty && string.IsNullOrEmpty(strVal)) {
                        continue;
                    }
                    result.Add(attr, strVal);
                }
                catch { }
            }
            return result;
        }

        /// <summary>
        /// Computes a partial selector relative to the parent node
        /// </summary>
        /// <param name="parentSelector">Parent Selector String</param>
        /// <returns>returns the partial pSelector</returns>
        public Selector ComputePartialSelector(string parentSelector) {
            Selector parent = new Selector().FromString(0, parentSelector);
            // The selector library is asked first, and the slower element-by-element search below
            // runs only when it returns null.
            Selector partial = this.Selector.GetPartialSelector(parent, true);

            if(partial != null)
                return partial;

            // Moves the last '<' tag from the full selector text to the front of the partial text,
            // one tag at a time, and resolves what remains with Timeout 0 until it equals the
            // parent. For example, '<a/><b/><c/>' with parent '<a/>' tries '<a/><b/>', then
            // matches '<a/>', giving '<b/><c/>'. Running out of tags ends in an exception and
            // therefore null.
            try {
                string currentSelectorCopy = string.Empty;
                string originalSelectorCopy = this.Selector.ToString();
                UiElement parentNode = new UiElement() { Timeout = 0 };
                parentNode.Selector = new Selector().FromString(0, parentSelector);
                UiElement current = this.Clone();
                while(current != null) {
                    if(current.Equals(parentNode)) {
                        partial = new Selector().FromString(0, currentSelectorCopy);
                        partial.ParentSelector = parentNode.Selector;
                        return partial;
                    }

                    int index = originalSelectorCopy.LastIndexOf("<");
                    int length = originalSelectorCopy.Length - index;
                    currentSelectorCopy = originalSelectorCopy.Substring(index, length) + currentSelectorCopy;
                    originalSelectorCopy = originalSelectorCopy.Remove(index, length);
                    current = new UiElement();
                    current.Timeout = 0;
                    current.Selector = new Selector().FromString(0, originalSelectorCopy);
                }
                return null;
            }
            catch {
                //Something went wrong, we can't compute the partial selector
                return null;
            }
        }

        public void Dispose() {
            // Releases the node through UiFactory once. A second call finds uiNode null and does
            // nothing.
            if(this.uiNode != null) {
                UiFactory.Instance.Release(this.uiNode);
                this.uiNode = null;
            }
        }

    }
}
