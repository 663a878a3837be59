/*
 * Decides which UI element an action works on and runs the search for it. GetElementAsync reads
 * Selector, gets a base element from GetBaseElement (the Element argument, else the context item,
 * else a default root element), builds a find delegate with GetFindMethod and runs it on a task
 * through GetElement, which may wait, applies the clipping region and may highlight.
 * GetBaseElement also calls SetSettings, which sets the TryRepair and HighlightElement flags;
 * GetElement and the find delegate read these flags later, so the base element must be fetched
 * before the search runs. The three CacheMetadata overloads register the Selector, Element and
 * TimeoutMS arguments for different activity kinds.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// The Target of an Action (Click, TypeInto, etc).
    /// Specify which UiElement should be used and how to find it.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Target : IDesignInfo
    {
        /// <summary>
        /// The Selector to search within the current container. Leave empty to use the root element as search base.
        /// </summary>
        public InArgument<string> Selector { get; set; }
        
        /// <summary>
        /// Timeout in milliseconds to wait until the element appears.
        /// </summary>
        public InArgument<int> TimeoutMS { get; set; }

        /// <summary>
        /// Defines if and how to wait until target becomes ready. The default value is <see cref="WaitForReady.INTERACTIVE"/>.
        /// </summary>
        public WaitForReady WaitForReady { get; set; }

        /// <summary>
        /// A container Element to search the target within. Leave empty to use the root element as search base.
        /// </summary>
        public InArgument<UiElement> Element { get; set; }

        /// <summary>
        /// Restricts actions to a subsection of the screen bounded by <see cref="UiElement"/>. Leave empty to use the whole screen.
        /// </summary>
        public Region ClippingRegion { get; set; }

        /// <summary>
        /// (Internal) Base64-encoded image with the annotated screenshot of the element.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public string InformativeScreenshot { get; set; }

        /// <summary>
        /// Set from the "HighlightElements" entry in SetSettings and passed to the static
        /// GetElement.
        /// </summary>
        internal bool HighlightElement { get; set; }

        /// <summary>
        /// Set from the "DebugMode" entry in SetSettings; when true, FindByElement may retry after
        /// a SelectorNotFoundException.
        /// </summary>
        internal bool TryRepair { get; set; }

        public Target()
        {            
            // INTERACTIVE is the default wait level until the caller sets another.
            WaitForReady = WaitForReady.INTERACTIVE;
        }

        /// <summary>
        /// Gets the target element this activity is supposed to work on.
        /// </summary>
        /// <param name="context">The Activity execution context.</param>
        /// <returns>Activity target element.</returns>
        public UiElement GetBaseElement(ActivityContext context, CancellationToken token)
        {
            // TimeoutMS falls back to 30000 ms and is applied to the base element below.
            var timeout = context.GetValueOrDefault(TimeoutMS, 30000);

            UiElement node = null;

            // An explicit Element argument comes before the context item.
            if (Element != null)
            {
                node = Element.Get(context);
            }

            // The context item is read before the task starts, and the task body uses only values
            // captured here. Wait blocks until the task ends, so node is set up before the handler
            // below is attached.
            var contextItem = context.GetContextItem();
            Task.Factory.StartNew(() =>
                {
                    if (node == null)
                    {
                        if (contextItem == null)
                        {
                            node = new UiElement(SelectorStrategy.Default);
                        }
                        else
                        {
                            // A Browser item gives its Element; any other item is used when it is
                            // a UiElement.
                            if (contextItem is Browser)
                                node = (contextItem as Browser).Element;
                            else
                                node = contextItem as UiElement;
                        }
                    }
                    // Timeout and wait level are also written onto an explicitly supplied element.
                    node.Timeout = timeout;
                    node.WaitForReadyLevel = WaitForReady;
                }
                ).Wait();

            // The handler reports cancel whenever the token has been cancelled. Each call
            // subscribes one more handler on the node.
            node.Cancel += (out bool cancel) =>
            {
                cancel = token.IsCancellationRequested;
            };

            // Flags are read here, so TryRepair and HighlightElement hold their values before
            // GetElement or the find delegate uses them.
            SetSettings(context);

            return node;
        }

        /// <summary>
        /// Asynchronous version of <see cref="GetElement"/>.
        /// </summary>
        /// <param name="context">The activity context.</param>
        /// <param name="delayBefore">See <see cref="GetElement"/>.</param>
        /// <returns>The UI element, or null if it's not found.</returns>
        internal Task<UiElement> GetElementAsync(ActivityContext context, CancellationToken cancellationToken, int? delayBefore = default(int?))
        {
            // A null Selector argument becomes an empty string, which both find paths treat as a
            // request for the base element itself.
            string tempSel = string.Empty;
            if (Selector != null)
            {
                tempSel = Selector.Get(context);
            }
            // All reads from the context happen here, before the task starts; the task only runs
            // the delegate over captured values.
            var baseEl = GetBaseElement(context, cancellationToken);
            var findMethod = GetFindMethod(context, cancellationToken, baseEl, tempSel);
            // Passing the token to StartNew means a token cancelled before the task starts leaves
            // the task canceled without running the search.
            return Task.Factory.StartNew<UiElement>(() => GetElement(findMethod, delayBefore), cancellationToken);
        }

        internal Func<UiElement> GetFindMethod(ActivityContext context, CancellationToken cancellationToken, UiElement baseElement, string selector, int defaultTimeout = 30000)
        {
            // With an anchor element present, the search polls through the anchor's FindElement;
            // without one it goes through FindByElement.
            var anchorElement = context.GetContextAnchor();
            var timeout = context.GetValueOrDefault(TimeoutMS, defaultTimeout);
            if (anchorElement != null && anchorElement.Element != null)
            {
                return () =>
                {
                    if (string.IsNullOrEmpty(selector))
                    {
                        // With an empty selector the delegate returns baseElement.Clone() with the
                        // timeout applied to the clone.
                        var me = baseElement.Clone();
                        me.Timeout = timeout;
                        return me;
                    }
                    else
                    {
                        var startTime = DateTime.Now;
                        Selector sel = string.IsNullOrEmpty(selector) ? null : new Selector(selector);                        
                        // Polling backs off: tries 1–7 sleep 50 ms, tries 8–20 sleep 200 ms (at
                        // try 20 neither condition holds, so 200 stays), and from try 21 on it
                        // sleeps 1000 ms. For example, the first seven failed tries sleep about
                        // 350 ms in all.
                        var noTries = 0;
                        var ms = 50;
                        while (true)
                        {
                            noTries++;
                            var el = anchorElement.FindElement(baseElement, sel);
                            if (el != null)
                            {
                                return el;
                            }
                            // The timeout is checked only after a failed try, so the search stops
                            // at the first failed try after the timeout has passed and then throws
                            // ActivityTimeoutException.
                            if ((int)(DateTime.Now - startTime).TotalMilliseconds > timeout)
                                break;

                            // Cancellation is checked after the timeout, so when both hold the
                            // timeout exception wins.
                            if (cancellationToken.IsCancellationRequested)
                               throw new OperationCanceledException();
                            if (noTries > 6 && noTries < 20) ms = 200;
                            if (noTries > 20) ms = 1000;

                            Thread.Sleep(ms);
                        }
                    }

                    throw new ActivityTimeoutException();
                };
            }
            else
            {
                // TryRepair is read when the delegate runs, not when it is built.
                return () => FindByElement(baseElement, selector, TryRepair);
            }
        }

        /// <summary>
        /// Gets the target <see cref="UiElement"/>.
        /// </summary>
        /// <param name="findMethod">The method that finds the element.</param>
        /// <param name="delayBefore">Milliseconds waited before the element is searched.</param>
        /// <returns>The <see cref="UiElement"/> instance, or null if it is not found.</returns>
        internal UiElement GetElement(Func<UiElement> findMethod, int? delayBefore = default(int?))
        {            
            return GetElement(findMethod, delayBefore, ClippingRegion, HighlightElement);
        }
        
        internal static UiElement GetElement(Func<UiElement> findMethod, int? delayBefore, Region clippingRegion, bool highlight = false)
        {
            // A null delay means no wait; GetElementAsync from GetElementActivity always passes a
            // value.
            if (delayBefore != null)
                Thread.Sleep(delayBefore.Value);

            var element = findMethod();
            // A null result is returned as it is, with no clipping or highlight.
            if (element == null)
                return null;
            
            // Set clipping region, if any has been supplied.
            if (clippingRegion != null && clippingRegion.Rectangle != null)
            {
                element.ClippingRegion = clippingRegion;                
            }

            if (highlight)
            {
                element.Highlight();
            }
            
            return element;
        }

        internal static UiElement FindByElement(UiElement targetElement, string fromSelector, bool tryRepair = false)
        {
            // A null, empty or whitespace selector returns the target element itself, not a copy,
            // without searching.
            if (string.IsNullOrWhiteSpace(fromSelector))
            {
                return targetElement;
            }

            Selector selector = new Selector(fromSelector);

            // A selector can parse to an empty one, and that case also returns the target element.
            if (selector.IsEmpty())
            {
                return targetElement;
            }

            // A top-level selector is matched with Direct scope; any other selector searches the
            // children.
            var scope = selector.IsTopLevel()
                    ? FindScope.Direct
                    : FindScope.Children;

            try
            {
                return targetElement.FindFirst(scope, selector);
            }
            catch (SelectorNotFoundException)
            {
                // Without TryRepair the not-found error propagates. With it, AskImproveSelector
                // decides whether to retry with a selector built from the same text through
                // FromString and the ID flag, and a second failure propagates too.
                if (!tryRepair)
                    throw;
                else
                {
                    if (!SelectorImprover.AskImproveSelector(fromSelector))
                        throw;

                    return targetElement.FindFirst(scope, new Selector().FromString(SelectorSerializationFlags.ID, fromSelector));                    
                }
            }
        }

        /// <summary>
        /// Only arguments that are set get registered. Each one becomes a non-required In
        /// RuntimeArgument named after its property and bound to it; Selector and Element are put
        /// in an overload group of their own name, while TimeoutMS is put in none.
        /// </summary>
        internal void CacheMetadata(CodeActivityMetadata metadata)
        {
            if (Selector != null)
            {
                var selectorArgument = new RuntimeArgument("Selector", typeof(string), ArgumentDirection.In, false, new List<string> { "Selector" });
                metadata.Bind(Selector, selectorArgument);
                metadata.AddArgument(selectorArgument);
            }
            if (Element != null)
            {
                var uiElementArgument = new RuntimeArgument("Element", typeof(UiElement), ArgumentDirection.In, false, new List<string> { "Element" });
                metadata.Bind(Element, uiElementArgument);
                metadata.AddArgument(uiElementArgument);
            }
            if (TimeoutMS != null)
            {
                var timeoutArgument = new RuntimeArgument("TimeoutMS", typeof(int), ArgumentDirection.In);
                metadata.Bind(TimeoutMS, timeoutArgument);
                metadata.AddArgument(timeoutArgument);
            }
        }
        
        /// <summary>
        /// For activities with ActivityMetadata, only the arguments' expressions are imported as
        /// children; an argument without an expression adds nothing.
        /// </summary>
        internal void CacheMetadata(ActivityMetadata metadata)
        {
            if (Selector != null && Selector.Expression != null)
            {
                metadata.AddImportedChild(Selector.Expression);
            }
            if (Element != null && Element.Expression != null)
            {
                metadata.AddImportedChild(Element.Expression);
            }
            if (TimeoutMS != null && TimeoutMS.Expression != null)
            {
                metadata.AddImportedChild(TimeoutMS.Expression);
            }
        }

        /// <summary>
        /// Same registration as the CodeActivityMetadata overload, used by native activities such
        /// as GetElementActivity.
        /// </summary>
        internal void CacheMetadata(NativeActivityMetadata metadata)
        {
            if (Selector != null)
            {
                var selectorArgument = new RuntimeArgument("Selector", typeof(string), ArgumentDirection.In, false, new List<string> { "Selector" });
                metadata.Bind(Selector, selectorArgument);
                metadata.AddArgument(selectorArgument);
            }
            if (Element != null)
            {
                var uiElementArgument = new RuntimeArgument("Element", typeof(UiElement), ArgumentDirection.In, false, new List<string> { "Element" });
                metadata.Bind(Element, uiElementArgument);
                metadata.AddArgument(uiElementArgument);
            }
            if (TimeoutMS != null)
            {
                var timeoutArgument = new RuntimeArgument("TimeoutMS", typeof(int), ArgumentDirection.In);
                metadata.Bind(TimeoutMS, timeoutArgument);
                metadata.AddArgument(timeoutArgument);
            }
        }

        private void SetSettings(ActivityContext context)
        {
            try
            {
                // A missing extension, a missing key or a non-bool value throws, and the exception
                // is swallowed; a flag assigned before the failing step keeps its new value, and
                // the rest keep their old values.
                var dictionary = context.GetExtension<Dictionary<string, object>>();
                TryRepair = dictionary.ContainsKey("DebugMode") && (bool)dictionary["DebugMode"];
                HighlightElement = dictionary.ContainsKey("HighlightElements") && (bool)dictionary["HighlightElements"];
            }
            catch
            {
            }
        }
    }
}
