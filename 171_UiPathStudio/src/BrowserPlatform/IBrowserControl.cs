using System.Windows;

namespace UiPath.Studio.BrowserPlatform
{
    /// <summary>
    /// The portable embedded-browser control: the element a host panel holds, its visibility and
    /// background, and the core browser that exists once <see cref="EnsureCoreBrowserAsync"/> has run.
    /// </summary>
    public interface IBrowserControl : IDisposable
    {
        FrameworkElement HostElement { get; }

        Visibility Visibility { get; set; }

        System.Drawing.Color DefaultBackgroundColor { get; set; }

        /// <summary>Null until the core browser has finished initializing.</summary>
        ICoreBrowser? CoreBrowser { get; }

        Task EnsureCoreBrowserAsync(IBrowserEnvironment environment);
    }
}
