using System.Threading.Tasks;

namespace UiPath.Studio.Contracts.Desktop.WebProject
{
    /// <summary>What an SAP integration asks to save in the cloud: the package it publishes as.</summary>
    public sealed class SaveInCloudForSapArgs
    {
        public SaveInCloudForSapArgs(string packageId, string packageVersion)
        {
            Package = (packageId, packageVersion);
        }

        public (string Id, string Version) Package { get; }
    }

    /// <summary>Saves the open web project in the cloud for an SAP integration.</summary>
    public interface IWebProjectSapService
    {
        bool SaveInCloudForSapCanExecute(SaveInCloudForSapArgs args);

        Task SaveInCloudForSap(SaveInCloudForSapArgs args);
    }

    /// <summary>The state of the open web project (its link, access and cloud connection), as the status bar shows it.</summary>
    public interface IWebProjectInfoService
    {
    }

    /// <summary>The web project's events, raised by the status bar's web project view model.</summary>
    public interface IWebProjectEventsService
    {
    }
}
