/*
 * Describes the Remote Runtime product for the installer wizard and maps the user's options onto
 * the MSI features of its package. Option values come either from the installed features, language
 * and registered install folder, or from fixed defaults. DetermineRequestedFeatures turns the
 * options into a map from feature to state, GetMsiParametersFileData renders that map and the path
 * as ADDLOCAL, REMOVE and APPLICATIONFOLDER entries, and GetMsiPackageProperties hands the
 * parameters file location to the package. The map must be filled before the parameters data is
 * built, since that step only reads it.
 */
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using UiPath.Bootstrapper.UI;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using Microsoft.Win32;
using UiPath.Bootstrapper.UI.Enums;

namespace WellaVan.UI.ViewModels
{
	public class DriverProductViewModel : ProductViewModel
	{
		/// <summary>
		/// This name is passed to the base constructor and also assigned to MsiName.
		/// </summary>
		private const string MsiFileName = "UiPathRemoteRuntime.msi";
		private const string ImageName = "DriverIcon";
		private const string InstallConfigurationWizardPageName = "driverInstallConfigurationPage";
		private const string UpgradeConfigurationWizardPageName = "driverInstallConfigurationPage";
		
		private const string DefaultInstallationFolder = @"UiPath\RemoteRuntime";
		/// <summary>
		/// Read in PopulateFromInstalledFeatures to recover the folder of an existing install.
		/// </summary>
		private const string RegistryLocaltion = @"SOFTWARE\WOW6432Node\UiPath\UiPath Remote Runtime";
		private const string RegistryInstallDirValueName = "InstallDir";

		private const string AddLocalPropertyName = "ADDLOCAL";
		private const string RemovePropertyName = "REMOVE";
		private const string DriverParametersFileKey = "DRIVER_PARAMETERS_FILE";
		private const string InstallationPathPropertyName = "APPLICATIONFOLDER";

		private const string RemoteRuntimeFeatureName = "RemoteRuntime";
		private const string JavaBridgeFeatureName = "JavaBridge";
		private const string ChromeExtensionFeatureName = "ChromeExtension";
		private const string CitrixClientFeatureName = "CitrixClient";
		private const string CreateRemoteRuntimeTaskFeatureName = "RemoteRuntimeTask";

		public DriverProductViewModel(
			string itemName,
			string description,
			string headerText,
			InstalledPackageState installedPackageState,
			string version,
			string releaseNotesLink,
			BootstrapperApplication bootstrapper,
			InstallManager installManager,
			IInteractionService interactionService,
			MainWindowViewModel mainWindowViewModel,
			CultureInfo currentCulture) : base(
				itemName,
				ImageName,
				description,
				headerText,
				MsiFileName,
				installedPackageState,
				version,
				releaseNotesLink,
				bootstrapper,
				installManager,
				interactionService,
				mainWindowViewModel,
				currentCulture)
		{
			// Points both configuration steps at the driver configuration page and files the
			// product under the Tool category.
			InstallConfigurationPageName = InstallConfigurationWizardPageName;
			UpgradeConfigurationPageName = UpgradeConfigurationWizardPageName;
			ProductCategory = ProductCategory.Tool;
			MsiName = MsiFileName;
		}

		private string _installationPath;

		/// <summary>
		/// Required rejects an empty string, so the empty path set when the registry lookup fails
		/// has to be filled in before validation passes.
		/// </summary>
		[Display(Name = nameof(Resources.InstallationPath), ResourceType = typeof(Resources))]
		[Required(ErrorMessageResourceName = nameof(Resources.MandatoryFieldError), ErrorMessageResourceType = typeof(Resources))]
		[DirectoryPath(ErrorMessageResourceName = nameof(Resources.InvalidPathError), ErrorMessageResourceType = typeof(Resources))]
		public string InstallationPath
		{
			get
			{
				return _installationPath;
			}
			set
			{
				SetProperty(ref _installationPath, value, nameof(InstallationPath));
			}
		}

		private bool _installJavaBridge;
		public bool InstallJavaBridge
		{
			get
			{
				return _installJavaBridge;
			}
			set
			{
				SetProperty(ref _installJavaBridge, value, nameof(InstallJavaBridge));
			}
		}

		private bool _installChromeExtension;
		public bool InstallChromeExtension
		{
			get
			{
				return _installChromeExtension;
			}
			set
			{
				SetProperty(ref _installChromeExtension, value, nameof(InstallChromeExtension));
			}
		}

		private bool _installCitrixClient;
		public bool InstallCitrixClient
		{
			get
			{
				return _installCitrixClient;
			}
			set
			{
				SetProperty(ref _installCitrixClient, value, nameof(InstallCitrixClient));
			}
		}

		private bool _createRemoteRuntimeTask;
		public bool CreateRemoteRuntimeTask
		{
			get
			{
				return _createRemoteRuntimeTask;
			}
			set
			{
				SetProperty(ref _createRemoteRuntimeTask, value, nameof(CreateRemoteRuntimeTask));
			}
		}

		/// <summary>
		/// For this product, upgrades are always allowed and prerequisites always pass.
		/// </summary>
		public override bool UpgradeDisabled => false;

		public override string UpgradeDisabledReason => string.Empty;

		protected override bool ValidatePrerequisites() => true;

		protected override void PopulateFromInstalledFeatures(bool forUpgrade)
		{
			// Each option is checked exactly when a feature with that name is installed.
			InstallJavaBridge = InstalledFeatures.Contains(JavaBridgeFeatureName);
			InstallChromeExtension = InstalledFeatures.Contains(ChromeExtensionFeatureName);
			InstallCitrixClient = InstalledFeatures.Contains(CitrixClientFeatureName);
			CreateRemoteRuntimeTask = InstalledFeatures.Contains(CreateRemoteRuntimeTaskFeatureName);

			try
			{
				// InstalledLanguageCode is read as a numeric LCID, so 1033 gives en-US; a missing,
				// non-numeric or unknown code throws and leaves SelectedCulture unchanged.
				SelectedCulture = new CultureInfo(Convert.ToInt32(InstalledLanguageCode));
			}
			catch { }

			try
			{
				// The 32-bit registry path is read explicitly. A missing key or value gives null,
				// the following call throws, and the catch sets the path to empty.
				var regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegistryLocaltion);
				InstallationPath = regKey.GetValue(RegistryInstallDirValueName).ToString();
			}
			catch
			{
				InstallationPath = string.Empty;
			}
		}

		protected override void PopulateDefaults()
		{
			// This is the 32-bit Program Files folder, for example C:\Program Files (x86), which
			// gives C:\Program Files (x86)\UiPath\RemoteRuntime.
			var programDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86);
			InstallationPath = Path.Combine(programDataFolder, DefaultInstallationFolder);

			InstallJavaBridge = false;
			InstallChromeExtension = false;
			InstallCitrixClient = false;
			// Fresh installs create the task by default, while the three optional components start
			// unchecked.
			CreateRemoteRuntimeTask = true;
		}

		protected override void DetermineRequestedFeatures()
		{
			// Clearing first drops entries from any earlier call, so the map holds exactly these
			// five features.
			RequestedFeatures.Clear();
			// The core feature is always requested locally, and each other option maps to Local
			// when checked and to Absent otherwise.
			RequestedFeatures[RemoteRuntimeFeatureName] = FeatureState.Local;
			RequestedFeatures[JavaBridgeFeatureName] = InstallJavaBridge ? FeatureState.Local : FeatureState.Absent;
			RequestedFeatures[ChromeExtensionFeatureName] = InstallChromeExtension ? FeatureState.Local : FeatureState.Absent;
			RequestedFeatures[CitrixClientFeatureName] = InstallCitrixClient ? FeatureState.Local : FeatureState.Absent;
			RequestedFeatures[CreateRemoteRuntimeTaskFeatureName] = CreateRemoteRuntimeTask ? FeatureState.Local : FeatureState.Absent;
		}

		protected override Dictionary<string, string> GetMsiParametersFileData()
		{
			// Uninstall writes no parameters.
			if (CurrentAction == LaunchAction.Uninstall)
			{
				return new Dictionary<string, string>();
			}

			// For example, with only Java Bridge and the task checked, ADDLOCAL lists
			// RemoteRuntime, JavaBridge and RemoteRuntimeTask, and REMOVE lists ChromeExtension
			// and CitrixClient, each joined with commas in the map's enumeration order. REMOVE is
			// an empty string when every option is checked.
			var fileData = new Dictionary<string, string>
			{
				[AddLocalPropertyName] = string.Join(",", RequestedFeatures.Where(f => f.Value == FeatureState.Local).Select(f => f.Key)),
				[RemovePropertyName] = string.Join(",", RequestedFeatures.Where(f => f.Value == FeatureState.Absent).Select(f => f.Key)),
				[InstallationPathPropertyName] = InstallationPath
			};

			return fileData;
		}

		protected override Dictionary<string, string> GetMsiPackageProperties()
		{
			var properties = base.GetMsiPackageProperties();

			// This overwrites any base entry with the same key, so the package receives the path
			// of the parameters file.
			properties[DriverParametersFileKey] = MsiParametersFilePath;

			return properties;
		}
	}
}
