/*
 * Auth0 client created with the "wpf" platform tag that puts the supplied browser on its options.
 */
using Auth0.OidcClient;

namespace UiPath.ClipboardAI.Services.Auth;

internal class SemaAuth0Client : Auth0ClientBase
{
  public SemaAuth0Client(Auth0ClientOptions options, OidcBrowser browser)
      : base(options, "wpf")
  {
    options.Browser = browser;
  }
}
