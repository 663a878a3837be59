using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

using UiPath.Core.Activities.Properties;
using UiPath.Core.Interfaces;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Execute a series of activities within the scope of the browser.
    /// </summary>
    public class BrowserScope : ScopeActivity, IBrowserContainer
    {
        /// <summary>
        ///     Represents the selector used by Studio to programmatically find the required applications at runtime.
        /// </summary>
        [Category("Input")]
        [OverloadGroup("Find Browser")]
        [RequiredArgument]
        public InArgument<string> Selector { get; set; }


        /// <summary>
        ///     Represents an object containing the reference of the browser.
        /// </summary>
        [Category("Input")]
        public BrowserName BrowserType { get; set; }


        /// <summary>
        ///     Optionally specifies a starting UiElement of the UI Explorer interrogation.
        /// </summary>
        [Category("Options")]
        [OverloadGroup("Find Browser")]
        public InArgument<Browser> SearchScope { get; set; }


        /// <summary>
        ///     Represents the browser being automated.
        /// </summary>
        [Category("Input")]
        [OverloadGroup("Use Browser")]
        [RequiredArgument]
        public InArgument<Browser> Browser { get; set; }


        /// <summary>
        ///     Amount of time in ms that the activity waits for the browser to identified.
        /// </summary>
        [Category("Input")]
        public InArgument<int> TimeoutMS { get; set; }


        /// <summary>
        ///     Represents the container for the image of the screenshot taken during the automation process.
        /// </summary>
        [Category("Output")]
        public OutArgument<Browser> UiBrowser { get; set; }


        /// <summary>
        /// Precedence is the Browser argument, then SearchScope, then a new Browser of BrowserType.
        /// </summary>
        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            var browser = Browser.Get(context);
            var searchScope = SearchScope.Get(context);
            var timeout = TimeoutMS.GetValueOrDefault(context, 30000);
            // An unbound selector becomes an empty string, which skips the search below.
            var selectorString = Selector.Expression == null ? string.Empty : Selector.Get(context);
            var token = CancellationToken.Get(context).Token;

            var tryRepair = false;

            // find out in which mode was used workflow invoker
            try
            {
                // Selector repair is allowed only when the host supplies a dictionary extension
                // with "DebugMode" set to true; if it is missing or unreadable, repair stays off.
                var designMode = context.GetExtension<Dictionary<string, object>>();
                tryRepair = designMode.ContainsKey("DebugMode") && (bool)designMode["DebugMode"]; // debug in design mode
            }
            catch
            {
                // ignored
            }

            return Task.Factory.StartNew(() =>
            {
                var node = browser ?? searchScope?? new Browser{ BrowserName = BrowserType };
                // Lets long browser operations stop once cancellation is requested.
                node.Cancel += (out bool cancel) => { cancel = token.IsCancellationRequested; };
                // The timeout, 30000 ms when unset, is applied before Find, so it bounds the
                // search.
                node.Timeout = timeout;

                // With a blank selector the starting browser itself is the result.
                if (!string.IsNullOrWhiteSpace(selectorString))
                {
                    try
                    {
                        // if fails it will throw SelectorNotFoundException
                        node = node.Find(new Selector(selectorString));
                    }
                    catch (SelectorNotFoundException)
                    {
                        // Outside debug mode, or when the user declines to improve the selector,
                        // the original SelectorNotFoundException is rethrown.
                        if (!tryRepair)
                        {
                            throw;
                        }
                        if (!SelectorImprover.AskImproveSelector(selectorString))
                        {
                            throw;
                        }
                        // update current element
                        node = node.Find(new Selector().FromString(SelectorSerializationFlags.ID, selectorString));
                    }
                }

                return (object)node;
            });
        }

        protected override void SetResult(NativeActivityContext context, object result)
        {
            UiBrowser.Set(context, result);
        }
    }
}
