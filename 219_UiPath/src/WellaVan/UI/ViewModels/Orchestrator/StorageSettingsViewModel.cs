using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.Design;
using System;
using System.Linq;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    /// <summary>
    /// Contains all the logic for the Storage Settings.
    /// </summary>
    public class StorageSettingsViewModel : BindableBaseValidation
    {
        private OrchestratorStorageType _storageType;
        private string _storageLocation;

        /// <summary>
        /// Constructor of the class
        /// </summary>
        /// <param name="interactionService">The object that provides implementation for certain methods in running installers.</param>
        public StorageSettingsViewModel(IInteractionService interactionService) : base(interactionService)
        {
            // The page starts hidden, so IsValid passes until a caller sets IsPageVisible to true.
            IsPageVisible = false;
        }

        /// <summary>
        /// Storage Type
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "StorageType", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public OrchestratorStorageType StorageType
        {
            get
            {
                return this._storageType;
            }

            set
            {
                this.SetProperty(ref this._storageType, value, "StorageType");
                // The example text depends on the storage type, so bindings to
                // StorageLocationExample must refresh whenever the type changes.
                this.RaisePropertyChanged(nameof(StorageLocationExample));
            }
        }

        /// <summary>
        /// Storage Location
        /// </summary>
        /// <remarks>propfull</remarks>
        [Display(Name = "StorageLocation", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StorageLocationFormat]
        public string StorageLocation
        {
            get
            {
                return this._storageLocation;
            }

            set
            {
                this.SetProperty(ref this._storageLocation, value, "StorageLocation");
            }
        }

        /// <summary>
        /// Every OrchestratorStorageType value needs an entry here; the indexer in
        /// StorageLocationExample throws KeyNotFoundException for a missing type.
        /// </summary>
        internal static readonly IReadOnlyDictionary<OrchestratorStorageType, string> StorageLocationExamples = new Dictionary<OrchestratorStorageType, string>
        {
            { OrchestratorStorageType.Amazon, "EndpointRegion=eu-west-3;accessKey=MyAccessKey;secretKey=MySecretKey; useHttp=false" },
            { OrchestratorStorageType.Azure, "DefaultEndpointsProtocol=https;AccountName=MyUser;AccountKey=MyAccountKey; EndpointSuffix=core.windows.net" },
            { OrchestratorStorageType.FileSystem, @"RootPath=\\Share\Storage" },
            { OrchestratorStorageType.Minio, "host=miniohost:9001;accessKey=MyAccessKey;secretKey=MySecretKey" }
        };

        /// <summary>
        /// A sample of how the storage location should look, depending on the <see cref="StorageType"/>
        /// </summary>
        public string StorageLocationExample => StorageLocationExamples[this.StorageType];

        /// <summary>
        /// Gets a list of all the <see cref="OrchestratorStorageType"/>
        /// </summary>
        public IEnumerable<EnumMember> AllOrchestratorStorageTypes => Enum.GetValues(typeof(OrchestratorStorageType)).Cast<OrchestratorStorageType>().Select(e => new EnumMember(e));

        /// <summary>
        /// Gets or sets a value indicating if the page is currently being shown.
        /// </summary>
        public bool IsPageVisible { get; set; }

        /// <summary>
        /// Indicates that data validation should be done
        /// </summary>
        /// <param name="forInstall">see <see cref="BindableBaseValidation.IsValid(bool, bool, bool)"/> </param>
        /// <param name="showErrorMessageBox">see <see cref="BindableBaseValidation.IsValid(bool, bool, bool)"/> </param>
        /// <param name="showWarningsMessageBox">see <see cref="BindableBaseValidation.IsValid(bool, bool, bool)"/> </param>
        /// <returns>A boolean value indicating the validity of the input fields or no input filed is needed to be validated.</returns>
        public override bool IsValid(bool forInstall = true, bool showErrorMessageBox = true, bool showWarningsMessageBox = true)
        {
            // A hidden page is always valid, and none of the base checks run, so a hidden page
            // with empty fields does not block the installer.
            return !IsPageVisible || base.IsValid(forInstall, showErrorMessageBox, showWarningsMessageBox);
        }
    }
}
