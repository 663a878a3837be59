using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Configuration for an application, looked up either from indicated data or by application
    /// name.
    /// </summary>
    internal interface IApplicationConfigProvider
    {
        /// <summary>
        /// Gets the configuration of an application
        /// </summary>
        Task<Config> GetConfiguration(IndicateElementData requestIndicateData);

        /// <summary>
        /// Gets the configuration of an application
        /// </summary>
        Task<Config> GetConfiguration(string application);
    }

    /// <summary>
    /// The icon of the application or page, as Base64.
    /// </summary>
    internal interface IApplicationIconProvider
    {
        Task<string> GetIconBase64Async(IUiNodeX node, NBrowserType browserType, string url);
    }

    /// <summary>
    /// Builds one identifier from the application, the URL and the browser type, so a single
    /// identifier can stand for all three.
    /// </summary>
    internal interface IApplicationIdentifierProvider
    {
        /// <summary>
        /// Gets the identifier of an application
        /// </summary>
        string GetApplicationIdentifier(
            string application,
            string url,
            NBrowserType browserType);
    }

    /// <summary>
    /// The Try prefix marks that no screenshot node may be found for the application.
    /// </summary>
    internal interface IApplicationScreenshotNodeProvider
    {
        /// <summary>
        /// Returns the image node from the application node provided (what is displayed to the user)
        /// </summary>
        /// <returns>The image node</returns>
        Task<IUiNodeX> TryGetScreenshotNode(IUiNodeX appNode);

        /// <summary>Whether the application shows an image (it is one of the screenshot definitions' viewers).</summary>
        Task<bool> IsImageViewer(IUiNodeX appNode);
    }
}
