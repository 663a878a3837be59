/*
 * Holds the settings a multi-node setup needs and validates them: the Redis connection, shared
 * storage, a resp type choice and a set of shared keys. Most fields are checked by attributes, and
 * the custom validation hook adds only GUID format checks for the two NuGet keys. GenerateNewKeys
 * fills all five keys at once. It uses GUID strings for the NuGet keys and EncryptionKeyHelper
 * output with the default algorithm constants for the rest. Changing StorageType resets
 * StorageLocation to a type-specific default and refreshes the example text, and changing RespType
 * refreshes IsUsingHAA.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.Bootstrapper.UI.Enums;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Interfaces;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Bootstrapper.UI.Validations;
using UiPath.Common.Helpers;
using UiPath.Common.Providers;

namespace WellaVan.UI.ViewModels.Orchestrator
{
    public class MultiNodeSettingsViewModel : BindableBaseValidation
    {
        internal const int DefaultRedisPort = 6379;
        internal const string DefaultFileSystemStorage = @"RootPath=.\Storage";
        internal const EncryptionKeyHelper.SymetricAlgoritmType DefaultDecryptionKeyAlgorithm = EncryptionKeyHelper.SymetricAlgoritmType.Aes;
        internal const EncryptionKeyHelper.HmacAlgorithmType DefaultValidationKeyAlgorithm = EncryptionKeyHelper.HmacAlgorithmType.HMACSHA256;

        /// <summary>
        /// Injected source of the documentation link returned by HAADocumentationLink.
        /// </summary>
        private LinksProvider _linksProvider;

        public MultiNodeSettingsViewModel(IInteractionService interactionService, LinksProvider linksProvider)
            : base(interactionService)
        {
            this._linksProvider = linksProvider;
            // Going through the setter also raises the IsUsingHAA change, so the default of HAA
            // and the derived flag start out consistent.
            RespType = RespType.HAA;
        }

        private string _redisHostName;
        [Display(Name = "RedisHostName", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [HostName(AllowIPv4 = true, AllowMultipleValues = true)]
        public string RedisHostName
        {
            get { return _redisHostName; }
            set { SetProperty(ref _redisHostName, value); }
        }

        private string _redisPassword;
        [Display(Name = "RedisPassword", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string RedisPassword
        {
            get { return _redisPassword; }
            set { SetProperty(ref _redisPassword, value); }
        }

        /// <summary>
        /// Unlike the other Redis fields, this one has no Required rule, so only the WebsitePort
        /// rule is applied to it.
        /// </summary>
        private string _redisPort;
        [Display(Name = "RedisPort", ResourceType = typeof(Resources))]
        [WebsitePort]
        public string RedisPort
        {
            get { return _redisPort; }
            set { SetProperty(ref _redisPort, value); }
        }

        private OrchestratorStorageType _storageType;
        [Display(Name = "StorageType", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public OrchestratorStorageType StorageType
        {
            get { return _storageType; }
            set
            {
                SetProperty(ref _storageType, value);

                // StorageLocation is overwritten on every set, even when the same type is set
                // again, so a location the user typed is replaced. FileSystem gets
                // "RootPath=.\Storage". Any other type gets an empty string, which the Required
                // rule on StorageLocation then reports until it is filled.
                StorageLocation = _storageType == OrchestratorStorageType.FileSystem ? DefaultFileSystemStorage : string.Empty;

                // StorageLocationExample is looked up by StorageType and has no setter, so its
                // change has to be raised explicitly.
                RaisePropertyChanged(nameof(StorageLocationExample));
            }
        }

        /// <summary>
        /// Returns one EnumMember per storage type, rebuilt on each read.
        /// </summary>
        public IEnumerable<EnumMember> AllOrchestratorStorageTypes
        {
            get
            {
                return Enum.GetValues(typeof(OrchestratorStorageType))
                    .Cast<OrchestratorStorageType>()
                    .Select(e => new EnumMember(e));
            }
        }

        private RespType _respType;
        public RespType RespType
        {
            get { return _respType; }
            set
            {
                SetProperty(ref _respType, value);

                // IsUsingHAA is derived from RespType and cannot raise its own change.
                RaisePropertyChanged(nameof(IsUsingHAA));
            }
        }

        public bool IsUsingHAA
        {
            get
            {
                return RespType == RespType.HAA;
            }
        }

        public string HAADocumentationLink
        {
            get
            {
                return _linksProvider.OrchestratorDocHaaLink;
            }
        }

        public IEnumerable<EnumMember> AllRespTypes
        {
            get
            {
                return Enum.GetValues(typeof(RespType))
                    .Cast<RespType>()
                    .Select(e => new EnumMember(e));
            }
        }

        private string _storageLocation;
        [Display(Name = "StorageLocation", ResourceType = typeof(Resources))]
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        [StorageLocationFormat]
        public string StorageLocation
        {
            get { return _storageLocation; }
            set { SetProperty(ref _storageLocation, value); }
        }

        public string StorageLocationExample
        {
            // Reads the example text for the current StorageType from the shared table on
            // StorageSettingsViewModel.
            get { return StorageSettingsViewModel.StorageLocationExamples[this.StorageType]; }
        }

        private string _encryptionKey;
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string EncryptionKey
        {
            get { return _encryptionKey; }
            set { SetProperty(ref _encryptionKey, value); }
        }

        private string _machineDecryptionKey;
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string MachineDecryptionKey
        {
            get { return _machineDecryptionKey; }
            set { SetProperty(ref _machineDecryptionKey, value); }
        }

        private string _machineValidation;
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string MachineValidationKey
        {
            get { return _machineValidation; }
            set { SetProperty(ref _machineValidation, value); }
        }

        private string _nugetPackagesKey;
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string NugetPackagesKey
        {
            get { return _nugetPackagesKey; }
            set { SetProperty(ref _nugetPackagesKey, value); }
        }

        private string _nugetActivitiesKey;
        [Required(ErrorMessageResourceName = "MandatoryFieldError", ErrorMessageResourceType = typeof(Resources))]
        public string NugetActivitiesKey
        {
            get { return _nugetActivitiesKey; }
            set { SetProperty(ref _nugetActivitiesKey, value); }
        }

        /// <summary>
        /// Replaces all five keys regardless of their current values. The two NuGet keys come from
        /// Guid.ToString(), 32 hex digits in hyphenated groups, which the Guid.TryParse checks in
        /// PerformCustomValidation accept.
        /// </summary>
        public void GenerateNewKeys()
        {
            NugetActivitiesKey = Guid.NewGuid().ToString();
            NugetPackagesKey = Guid.NewGuid().ToString();
            EncryptionKey = EncryptionKeyHelper.GetRandomEncryptionKey();
            MachineDecryptionKey = EncryptionKeyHelper.GenerateMachineDecryptionKey(DefaultDecryptionKeyAlgorithm);
            MachineValidationKey = EncryptionKeyHelper.GenerateMachineValidationKey(DefaultValidationKeyAlgorithm);
        }

        /// <summary>
        /// Each NuGet key is checked on its own, so both errors can appear together. Guid.TryParse
        /// fails on null, empty or malformed text such as "abc", while a value from GenerateNewKeys
        /// passes. The other three keys get only their Required rule.
        /// </summary>
        protected override void PerformCustomValidation()
        {
            if (!Guid.TryParse(NugetPackagesKey, out _))
            {
                ValidationErrors.Add(
                    string.Format(Resources.InvalidParameterFormat, "APP_NUGET_PACKAGES_KEY"));
            }

            if (!Guid.TryParse(NugetActivitiesKey, out _))
            {
                ValidationErrors.Add(
                    string.Format(Resources.InvalidParameterFormat, "APP_NUGET_ACTIVITIES_KEY"));
            }
        }
    }
}
