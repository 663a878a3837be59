/*
 * Closes a top-level window. When UseWindow is set, that window is closed directly. Otherwise a
 * background task searches with the selector, starting from the enclosing scope's element: a
 * Browser's Element, or a new UiElement when there is no scope. The search uses the timeout, a
 * cancel hook tied to the token, and the repair and highlight flags read from the workflow's
 * property dictionary.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Core.Activities;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class CloseWindow : TaskAsyncCodeActivity, IDesignInfo
    {        
        [Category("Input")]
        [OverloadGroup("Use Window")]
        public InArgument<Window> UseWindow { get; set; }

        [Category("Input")]
        public InArgument<int> TimeoutMS { get; set; }

        [Category("Input")]
        [RequiredArgument]
        [OverloadGroup("Find Window")]
        public InArgument<string> Selector { get; set; }

        [Category("Input")]
        public WaitForReady WaitForReady { get; set; }

        [DefaultValue(null)]
        [Browsable(false)]
        public string InformativeScreenshot { get; set; }

        public CloseWindow()
        {
            WaitForReady = WaitForReady.Interactive;
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var existingWindow = UseWindow.Get(context);
            if (existingWindow != null)
            {
                return Task.Factory.StartNew(() => existingWindow.Close());
            }

            var contextItem = context.GetContextItem();
            // An unset Selector expression becomes an empty string instead of being evaluated.
            var fromSelector = Selector.Expression != null ? Selector.Get(context) : string.Empty;
            var timeout = context.GetValueOrDefault(TimeoutMS, 30000);

            bool tryRepair = false;
            bool highlight = false;
            // Both flags stay false when the property dictionary is missing, lacks the keys or
            // holds values that are not bool, because any exception here is swallowed.
            try
            {
                var properties = context.GetExtension<Dictionary<string, object>>();
                tryRepair = properties.ContainsKey("DebugMode") && (bool)properties["DebugMode"];
                highlight = properties.ContainsKey("HighlightElements") && (bool)properties["HighlightElements"];
            }
            catch { }

            return Task.Factory.StartNew(() =>
            {

                UiElement target;
                if (contextItem == null)
                {
                    target = new UiElement();
                }
                else if(contextItem is Browser)
                {
                    target = (contextItem as Browser).Element;
                }
                else
                {
                    target = contextItem as UiElement;
                }
                target.Timeout = timeout;
                // Ties the activity's cancellation token to the element's Cancel event, so cancel
                // is reported as true once cancellation has been requested.
                target.Cancel += (out bool cancel) =>
                {
                    cancel = cancellationToken.IsCancellationRequested;
                };

                // The element found may be a child, so the close goes through its top-level window
                // rather than the element itself.
                var el = Target.GetElement(() => Target.FindByElement(target, fromSelector, tryRepair), null, null, highlight);
                el.GetTopLevelWindow().Close();
                
            });
        }
    }
}
