using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Navigate to a specified URL.
    /// </summary>
    public class NavigateTo : BrowserActivity
    {
        /// <summary>
        ///     The address of the page where Studio will redirect.
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Url { get; set; }

        /// <summary>
        /// Carries the formatted URL from ExecuteAsync to ExecuteBrowserAction, which runs later on
        /// the task.
        /// </summary>
        private string _runtimeURL = null;

        private string FormatURL(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return url;
            }

            if (url.Contains("://") && url.ToLower().StartsWith("http"))
            {
                return url;
            }

            return $"http://{url}";
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // This must be set before base.ExecuteAsync, because the task it starts reads
            // _runtimeURL.
            _runtimeURL = FormatURL(Url.Get(context));
            return base.ExecuteAsync(context, cancellationToken);
        }

        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.Navigate(_runtimeURL);
        }
    }
}
