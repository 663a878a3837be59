/*
 * Scope activity that runs its children against a window, either the given Window or one found by
 * Selector. On a background task the selector is searched among top-level windows, or among direct
 * children of SearchScope when one is given. The search uses the timeout and a cancel hook on the
 * scope's token. The found element's top-level window is stored in _runtimeWindow for SetResult to
 * write into ApplicationWindow, and the element's top parent is returned as the scope object.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class WindowScope : ScopeActivity, IWindowContainer
    {

        
        private Window _runtimeWindow;

        [Category("Input")]
        [RequiredArgument]
        [OverloadGroup("Find Window")]
        public InArgument<string> Selector { get; set; }

        [Category("Options")]
        [OverloadGroup("Find Window")]
        public InArgument<Window> SearchScope { get; set; }

        [Category("Input")]
        [RequiredArgument]
        [OverloadGroup("Use Window")]
        public InArgument<Window> Window { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Output")]
        public OutArgument<Window> ApplicationWindow { get; set; }


        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            var existingWindow = Window.Get(context);
            var selectorString = Selector.Get(context);
            var searchScope = SearchScope.Get(context);
            var timeout = context.GetValueOrDefault(TimeoutMS, 30000);
            var token = CancellationToken.Get(context).Token;
            // Repair stays off unless the workflow's property dictionary has DebugMode set to
            // true; a missing dictionary or key leaves it off because errors are swallowed.
            bool tryRepair = false;
            try
            {
                var properties = context.GetExtension<Dictionary<string, object>>();
                tryRepair = properties.ContainsKey("DebugMode") && (bool)properties["DebugMode"];
            }
            catch { }
            return Task.Factory.StartNew<object>(() => {
                UiElement el = null;
                if (existingWindow != null)
                {
                    el = new UiElement(existingWindow);

                }
                else
                {
                    var findType = FindScope.TOP_LEVEL;
                    UiElement s = null;
                    if (searchScope == null)
                    {
                        s = new UiElement();
                    }
                    else
                    {
                        s = new UiElement(searchScope);
                        findType = FindScope.DIRECT_CHILD;
                    }

                    s.Cancel += (out bool cancel) =>
                    {
                        cancel = token.IsCancellationRequested;
                    };
                    s.Timeout = timeout;
                    try
                    {
                        el = s.FindFirst(findType, new Selector(selectorString));

                    }
                    catch (SelectorNotFoundException)
                    {
                        // A missing selector is rethrown unless repair is on and
                        // SelectorImprover.AskImproveSelector returns true. In that case one more
                        // search is made with the selector string parsed through FromString with
                        // the ID flag, and a failure there propagates.
                        if (!tryRepair)
                            throw;
                        else if (!SelectorImprover.AskImproveSelector(selectorString))
                            throw;

                        //If we reach here, it means the selector was improved and we should try again
                        el = s.FindFirst(findType, new Selector().FromString(SelectorSerializationFlags.ID, selectorString));
                    }
                }

                // Taken from the found element before el is reassigned to its top parent.
                _runtimeWindow = el.GetTopLevelWindow();

                el = el.TopParent(false);
                // The returned scope element keeps the same timeout that was used for the search.
                el.Timeout = timeout;
                return el;
            });
        }
        protected override void SetResult(NativeActivityContext context, object result)
        {
            ApplicationWindow.Set(context, _runtimeWindow);
        }
    }
}
