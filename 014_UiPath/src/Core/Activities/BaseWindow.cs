/*
 * Base for activities that apply one action to a window. The Window argument and the context item
 * are read first. A background task then resolves the window and passes it to the subclass's
 * ExecuteWindowAction.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
namespace UiPath.Core.Activities
{
    public abstract class BaseWindow : TaskAsyncCodeActivity
    {

        [Category("Input")]
        [OverloadGroup("Use Window")]
        public InArgument<Window> Window { get; set; }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            Window element = Window.Get(context);
            object contexItem = context.GetContextItem();

            return Task.Factory.StartNew(() => {
                // When no window is supplied, the top-level window of the enclosing scope's
                // element is used. A Browser context item is reached through its Element.
                if (element == null)
                {
                    if (contexItem is Browser)
                        element = (contexItem as Browser).Element.GetTopLevelWindow();
                    else
                        element = (contexItem as UiElement).GetTopLevelWindow();
                }

                if (element == null)
                    throw new WindowNotSetException();

                ExecuteWindowAction(element);
            });
           
        }

        protected abstract void ExecuteWindowAction(Window window);
    }
    
}
