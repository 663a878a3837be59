/*
 * Plain mutable holder for a checkout directory and two boolean options, with no behavior of its
 * own.
 */
namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public class ShowUriCheckoutOptions
    {
        public string CheckoutDirectory { get; set; }

        public bool IsCheckoutDirReadOnly { get; set; }

        public bool ShowCreateRemoteSubdirectory { get; set; }
    }
}
