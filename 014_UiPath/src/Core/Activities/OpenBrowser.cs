using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Core.Activities.Properties;

namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Open a browser to the specified URL. Additional browsing options can be set in the activity properties.
    /// </summary>
    public class OpenBrowser : ScopeActivity, IBrowserContainer
    {
        /// <summary>
        ///     The address of the page where Studio will redirect when the browser opens.
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Url { get; set; }


        /// <summary>
        ///     Select to enable private browsing: sensitive data is not stored in history.
        /// </summary>
        [Category("Options")]
        public bool Private { get; set; }


        /// <summary>
        ///     Provides an option to open a new browser session. These sessions will remain separate from an already open browser.
        ///     (A/B: This option is relevant when there is an already open browser in session mode. This choice prevents the sharing of
        ///     the session.For example this might be the case when logging into a website as a different account.)
        /// </summary>
        [Category("Options")]
        public bool NewSession { get; set; }


        /// <summary>
        ///     The browser is opened in hidden mode. (A/B: It can further be opened and set to visble by setting the
        ///     "IsVisible property to True.)
        /// </summary>
        [Category("Options")]
        public bool Hidden { get; set; }


        /// <summary>
        ///     Dropdown menu where you can select the browser type.
        /// </summary>
        [Category("Input")]
        public BrowserName BrowserType { get; set; }


        /// <summary>
        ///     Represents the new browser opened by this activity.
        /// </summary>
        [Category("Output")]
        public OutArgument<Browser> UiBrowser { get; set; }

        /// <summary>
        /// A new session is the default; Open receives its negation.
        /// </summary>
        public OpenBrowser()
        {
            NewSession = true;
        }

        protected override Task<object> ExecuteAsync(NativeActivityContext context)
        {
            // The URL is read before the task starts, since the context is used only here.
            var url = Url.Get(context);
            return Task.Factory.StartNew(() =>
            {
                // Each run creates a new Browser of BrowserType rather than reusing an open one.
                var browser = new Browser { BrowserName = BrowserType };
                // The argument order is Private, Hidden, then !NewSession.
                browser.Open(url, Private, Hidden, !NewSession);
                return (object)browser;
            });
        }

        /// <summary>
        /// The result arrives as object, so UiBrowser is set through the untyped Argument.
        /// </summary>
        protected override void SetResult(NativeActivityContext context, object result)
        {
            UiBrowser.Set(context, result);
        }
    }
}
