/*
 * Shows an embedded browser at the server's sign-in page and checks the cookies after every
 * navigation, looking for a session cookie. Each navigation reads the cookies for the new address,
 * parses them into a dictionary and raises CookiesFetchedEvent with it, or with null when no
 * cookies were read. When the named session cookie appears, its value is wrapped in a
 * CookieAuthentication and the dialog closes with a successful result. Call StartAuthentication
 * after construction to load the sign-in page. The isFinishing flag keeps any later navigation
 * from finishing the login a second time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Navigation;
using RestSharp;
using UiPath.Studio.App.Desktop.Windows;
using UiPath.Studio.Plugin.TMH.Authentication.Utilities;
using UiPath.Studio.TMHApi.Authentication;

namespace UiPath.Studio.Plugin.TMH.Authentication
{
    /// <summary>
    /// implements the dialog which is being displayed to the user to log in
    /// </summary>
    internal partial class AuthenticationDialog
    {
        private const string _sessionCookieName = ".AspNetCore.TMH.AUTH.COOKIE";
        private const string _loginUrl = "/connect/signin";

        public delegate void CookiesFetched(Dictionary<string, string> cookies);

        public event CookiesFetched CookiesFetchedEvent;

        public AuthenticationDialog(Uri baseUri)
        {
            InitializeComponent();
            _baseUri = baseUri;
            this.webBrowser.Navigated += this.WebBrowser_OnNavigated;
        }

        public IAuthenticationMethod AuthenticationMethod { get; private set; }

        public void Cancel(bool isSuccessful)
        {
            // The handler is removed before the blank navigation so that this navigation does not
            // run the cookie check again.
            this.webBrowser.Navigated -= this.WebBrowser_OnNavigated;
            this.webBrowser.Navigate("about:blank");
            this.DialogResult = isSuccessful;
            this.Close();
        }

        public void StartAuthentication()
        {
            this.webBrowser.Navigate(GetLoginUrl());
        }

        private Uri GetLoginUrl()
        {
            return new Uri(this._baseUri, _loginUrl);
        }

        private void WebBrowser_OnNavigated(object sender, NavigationEventArgs e)
        {
            if (this.isFinishing)
            {
                return;
            }

            var cookieInfo = CookieFetcher.GetCookieInternal(e.Uri, false);
            // Each pair is split on its first '=' only, and trimmed pieces are used, so "a=1;
            // b=x=y" gives {a:1, b:x=y}. Pieces without '=' are dropped, and a repeated name makes
            // ToDictionary throw.
            var cookies = cookieInfo?.Split(';').Select(value => value.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2).ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
            // Subscribers are notified on every navigation, even when no session cookie is present
            // yet.
            this.CookiesFetchedEvent?.Invoke(cookies);

            if (cookies != null && cookies.ContainsKey(_sessionCookieName))
            {
                var sessionId = cookies[_sessionCookieName];
                // The flag is set before dispatching so that navigations raised while the dialog
                // closes return early.
                this.isFinishing = true;
                this.Dispatcher.Invoke(() =>
                {
                    AuthenticationMethod = new CookieAuthentication(new HttpCookie() { Name = _sessionCookieName, Value = sessionId });
                    this.Cancel(true);
                });
            }
        }

        private bool isFinishing = false;
        private readonly Uri _baseUri;
    }
}
