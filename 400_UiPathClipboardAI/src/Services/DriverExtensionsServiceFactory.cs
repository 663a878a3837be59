/*
 * Builds the driver-extensions service in three steps. It locates the folder of the loaded
 * DriverExtensions assembly, then picks the setup-extensions subfolder and installer name from
 * whether the app runs integrated or standalone, and passes both to the loader's factory. Each
 * lookup logs and returns null on failure, so Create returns null rather than throwing when a
 * folder is missing or the loader factory cannot be built. Messages the loader shows are routed
 * through the app's window service by a small adapter that maps the loader's string icons, buttons
 * and results onto WPF message box types.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Reflection;
using System.Windows;

using UiPath.ClipboardAI.Services.Contracts;
using UiPath.DriverExtensions.Loader;
using UiPath.Shared.Activities.Design.Models;
using UiPath.Shared.Activities.Design.Models.Interfaces;
using UiPath.UIAutomationNext.Activities.Design.Services.Contracts;
using UiPath.UIAutomationNext.Logger;

namespace UiPath.ClipboardAI.Services;

[ExcludeFromCodeCoverage]
internal static class DriverExtensionsServiceFactory
{
    /// <summary>
    /// This name is handed to the loader: Studio when integrated, ClipboardAI otherwise.
    /// </summary>
    private const string StandaloneInstallerName = "ClipboardAI";
    private const string IntegratedInstallerName = "Studio";

    public static IDriverExtensionsService Create(
        IOperationModeService operationModeService,
        IWindowService windowService,
        ITaggedLogger logger)
    {
        // Every step below logs and returns null instead of throwing, so callers must handle a
        // null service.
        var driverExtensionsAssemblyDirectory = GetDriverExtensionsAssemblyDirectory(logger);
        if (driverExtensionsAssemblyDirectory is null)
        {
            return null;
        }

        // The integrated flag selects both the subfolder, UiPath versus Extensions, and the
        // installer name.
        var isIntegrated = operationModeService.IsIntegrated;

        var setupExtensionsDirectory = GetSetupExtensionsDirectory(driverExtensionsAssemblyDirectory, isIntegrated, logger);
        if (setupExtensionsDirectory is null)
        {
            return null;
        }

        logger.Debug?.Write($"DriverExtensionsServiceFactory: the DriverExtensions.dll location is [{driverExtensionsAssemblyDirectory}], the SetupExtensions.exe location is [{setupExtensionsDirectory}], IsIntegrated={isIntegrated}");

        // Turns on the EnableUiPathCommonDeployment and EnableCompletionMessages options. It also
        // supplies the adapter below, so loader dialogs appear through the app's window service.
        var extensionsServiceFactory = UiPath.DriverExtensions.Loader.DriverExtensionsServiceFactory.WithConfig(
            new DriverExtensionsServiceConfig(
                driverExtensionsAssemblyDirectory,
                setupExtensionsDirectory,
                isIntegrated ? IntegratedInstallerName : StandaloneInstallerName)
            {
                UserInterface = new DriverExtensionsUserInterface(windowService),
                EnableUiPathCommonDeployment = true,
                EnableCompletionMessages = true
            });

        if (extensionsServiceFactory == null)
        {
            logger.Error?.Write("Failed to create a DriverExtensionsFactory");

            return null;
        }

        return extensionsServiceFactory.GetDriverExtensionsService();
    }

    private static string GetDriverExtensionsAssemblyDirectory(ITaggedLogger logger)
    {
        try
        {
            // Uses the assembly already loaded for the IDriverExtensionsService type, so the
            // directory is wherever that DLL was loaded from.
            var assembly = typeof(UiPath.DriverExtensions.IDriverExtensionsService).Assembly;
            if (assembly == null)
            {
                logger.Warning?.Write($"Could not find the DriverExtensions.dll assembly");

                return null;
            }

            var driverExtensionsAssemblyDirectory = Path.GetDirectoryName(assembly.Location);
            // Directory.Exists returns false for a null path, so a null directory name also ends
            // here.
            if (!Directory.Exists(driverExtensionsAssemblyDirectory))
            {
                logger.Warning?.Write($"The directory [{driverExtensionsAssemblyDirectory}] that should contain the DriverExtensions.dll assembly does not exist");

                return null;
            }

            return driverExtensionsAssemblyDirectory;
        }
        catch (Exception exception)
        {
            logger.Error?.Write(exception.Message);
        }

        return null;
    }

    private static string GetSetupExtensionsDirectory(
        string driverExtensionsAssemblyDirectory,
        bool isIntegrated,
        ITaggedLogger logger)
    {
        try
        {
            // Resolves to the assembly folder's UiPath subfolder when integrated and its
            // Extensions subfolder otherwise.
            var setupExtensionsExecutableDirectory =
                Path.Combine(driverExtensionsAssemblyDirectory, GetSetupExtensionsDirectoryName(isIntegrated));

            if (!Directory.Exists(setupExtensionsExecutableDirectory))
            {
                logger.Warning?.Write($"The directory [{setupExtensionsExecutableDirectory}] that should contain SetupExtensions.exe does not exist");

                return null;
            }

            return setupExtensionsExecutableDirectory;
        }
        catch (Exception exception)
        {
            logger.Error?.Write(exception.Message);
        }

        return null;
    }

    private static string GetSetupExtensionsDirectoryName(bool isIntegrated)
    {
        return isIntegrated ? "UiPath" : "Extensions";
    }

    private class DriverExtensionsUserInterface : IDriverExtensionsUserInterface
    {
        private readonly IWindowService _windowService;

        public DriverExtensionsUserInterface(IWindowService windowService)
        {
            _windowService = windowService;
        }

        /// <summary>
        /// Answers a loader message with the lower-case name of the clicked button; for example,
        /// MessageBoxResult.Yes is returned as yes.
        /// </summary>
        public string ShowMessage(IDriverExtensionsMessage message)
        {
            // The return value is ignored because a failed parse leaves the default, None, which
            // the check below turns into Information. This overload is case-sensitive, so icon
            // names must match the enum names exactly.
            Enum.TryParse(message.Icon, out MessageBoxImage icon);
            if (icon == MessageBoxImage.None)
            {
                icon = MessageBoxImage.Information; // map MessageBoxImage.None to MessageBoxImage.Information
            }

            if (!Enum.TryParse(message.Buttons, out MessageBoxButton button))
            {
                button = MessageBoxButton.OK; // map the invalid ones to the default
            }

            var settings = new MessageSettings { Icon = icon, Buttons = button, Message = message.Text };
            var result = _windowService.Show(settings);
            return result.ToString("F").ToLower();
        }
    }
}
