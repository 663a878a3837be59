/*
 * Scope activity that uses the currently active window as its scope. The background task stores
 * that window in _runtimeWindow and returns a UiElement wrapping it as the scope object. SetResult
 * later writes the stored window to ApplicationWindow.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Core;

namespace UiPath.Core.Activities
{
    public class GetActiveWindow : ScopeActivity, IWindowContainer
    {

        #region Properties

        private Window _runtimeWindow;

        [Category("Output")]
        public OutArgument<Window> ApplicationWindow { get; set; }

        #endregion


        #region Protected Methods

        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            return Task.Factory.StartNew<object>(() => {

                _runtimeWindow = Window.FromActiveWindow();

                return new UiElement(_runtimeWindow);
            });
            
        }

        protected override void SetResult(NativeActivityContext context, object result)
        {
            ApplicationWindow.Set(context, _runtimeWindow);
        }
        #endregion

    }
}
