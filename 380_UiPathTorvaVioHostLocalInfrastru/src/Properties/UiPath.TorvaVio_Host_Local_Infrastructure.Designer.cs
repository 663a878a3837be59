namespace UiPath.TorvaVio.Host.Local.Infrastructure.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Strongly typed access to UiPath.TorvaVio_Host_Local_Infrastructure.resx.
    /// </summary>
    internal class UiPath_TorvaVio_Host_Local_Infrastructure
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("UiPath.TorvaVio.Host.Local.Infrastructure.Properties.UiPath.TorvaVio_Host_Local_Infrastructure", typeof(UiPath_TorvaVio_Host_Local_Infrastructure).Assembly);

        internal static CultureInfo Culture { get; set; }

        public static string ErrorInitializingApplication => ResourceManager.GetString("ErrorInitializingApplication", Culture);

        public static string MissingUIResourcesException => ResourceManager.GetString("MissingUIResourcesException", Culture);

        public static string InvalidRequestErrorMessage => ResourceManager.GetString("InvalidRequestErrorMessage", Culture);

        public static string FileNotFoundErrorMessage => ResourceManager.GetString("FileNotFoundErrorMessage", Culture);
    }
}
