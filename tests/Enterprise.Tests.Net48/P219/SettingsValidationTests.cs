using System.Collections.Generic;
using UiPath.Bootstrapper.UI.Extensions;
using UiPath.Bootstrapper.UI.Localization;
using UiPath.Common.Resources;
using UiPath.Common.Versioning;
using WellaVan.UI.ViewModels.Orchestrator;
using Xunit;

namespace Enterprise.Tests.P219
{
    public class SettingsValidationTests
    {
        /// <summary>
        /// Reads each property's error when it is raised during a validation pass, as a bound
        /// field of the page does.
        /// </summary>
        private static List<string> BindErrors(BindableBaseValidation viewModel)
        {
            var errors = new List<string>();
            viewModel.PropertyChanged += (s, e) =>
            {
                var error = viewModel[e.PropertyName];
                if (!string.IsNullOrEmpty(error))
                {
                    errors.Add(error);
                }
            };
            return errors;
        }

        [Fact]
        public void LogSettings_AskForTheUrlAndCredentialsOnlyWhenAuthenticationIsRequired()
        {
            var settings = new ElasticSearchSettingsViewModel(null);
            BindErrors(settings);
            Assert.True(settings.IsValid(true, false, false));
            Assert.False(settings.LoggingEnabled);

            settings.RequiresAuthentication = true;
            settings.Url = "not an address";
            Assert.False(settings.IsValid(true, false, false));
            Assert.Contains(Resources.InvalidUrlError, settings.ValidationErrorsDisplayMessage);
            Assert.Contains(Resources.MandatoryFieldError, settings.ValidationErrorsDisplayMessage);

            settings.Url = "https://logs.example.com:9200";
            settings.Username = "user";
            settings.Password = "secret";
            Assert.True(settings.IsValid(true, false, false));
            Assert.True(settings.LoggingEnabled);
        }

        [Fact]
        public void AuthenticationSettings_RejectWeakPasswordsWithTheFirstRuleThatFails()
        {
            var settings = new AuthenticationSettingsViewModel(null) { DefaultTenantPassword = "tenant123", DefaultTenantPasswordMatch = "tenant123" };
            BindErrors(settings);
            void SetHostPassword(string password) => settings.HostPassword = settings.HostPasswordMatch = password;

            SetHostPassword("abc1");
            Assert.False(settings.IsValid(true, false, false));
            Assert.Equal(Strings.ThePasswordIsTooShort.LocalizedValue, settings.ValidationErrorsDisplayMessage);

            SetHostPassword("ABCDEFGH1");
            Assert.False(settings.IsValid(true, false, false));
            Assert.Equal(Strings.ThePasswordDoesNotContainAnyLowercase.LocalizedValue, settings.ValidationErrorsDisplayMessage);

            SetHostPassword("abcdefghi");
            Assert.False(settings.IsValid(true, false, false));
            Assert.Equal(Strings.ThePasswordDoesNotContainAnyDigit.LocalizedValue, settings.ValidationErrorsDisplayMessage);

            SetHostPassword("abcdefgh1");
            Assert.True(settings.IsValid(true, false, false));

            settings.HostPasswordMatch = "abcdefgh2";
            Assert.False(settings.IsValid(true, false, false));
            Assert.Equal(Resources.PasswordMatchError, settings.ValidationErrorsDisplayMessage);
        }

        [Fact]
        public void MultiNodeSettings_CheckHostsPortStorageAndTheGeneratedKeys()
        {
            var settings = new MultiNodeSettingsViewModel(null, null)
            {
                RedisHostName = "cache1.example.com, 10.0.0.12",
                RedisPassword = "secret",
                RedisPort = "6379",
                StorageType = UiPath.Bootstrapper.UI.Enums.OrchestratorStorageType.FileSystem,
            };
            Assert.Equal(MultiNodeSettingsViewModel.DefaultFileSystemStorage, settings.StorageLocation);
            settings.GenerateNewKeys();
            BindErrors(settings);
            Assert.True(settings.IsValid(true, false, false), settings.ValidationErrorsDisplayMessage);

            settings.RedisHostName = "cache 1";
            settings.RedisPort = "70000";
            settings.StorageLocation = "RootPath";
            settings.NugetPackagesKey = "not-a-guid";
            Assert.False(settings.IsValid(true, false, false));
            var message = settings.ValidationErrorsDisplayMessage;
            Assert.Contains(Strings.GetInvalidHostName("cache 1").LocalizedValue, message);
            Assert.Contains(Strings.PortRangeNotValid.LocalizedValue, message);
            Assert.Contains(string.Format(Resources.InvalidParameterFormat, "APP_NUGET_PACKAGES_KEY"), message);
            Assert.Contains(string.Format(Resources.InvalidParameterFormat, Resources.StorageLocation), message);
        }

        [Fact]
        public void StoragePage_IsCheckedOnlyWhileItIsShown()
        {
            var settings = new StorageSettingsViewModel(null);
            BindErrors(settings);
            Assert.True(settings.IsValid(true, false, false));

            settings.IsPageVisible = true;
            Assert.False(settings.IsValid(true, false, false));
            Assert.Contains(Resources.MandatoryFieldError, settings.ValidationErrorsDisplayMessage);

            settings.StorageLocation = @"RootPath=\\Share\Storage";
            Assert.True(settings.IsValid(true, false, false));
            Assert.Equal(@"RootPath=\\Share\Storage", StorageSettingsViewModel.StorageLocationExamples[settings.StorageType]);
        }

        [Fact]
        public void SiteSettings_RefuseThePlainHttpPortAndAMalformedHostName()
        {
            var settings = new IIsSettingsViewModel(null) { InstallationPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Server"), HostName = "orchestrator.example.com", WebsitePort = "443" };
            var errors = BindErrors(settings);
            settings.ValidateProperties();
            Assert.Empty(errors);

            settings.HostName = "bad host";
            settings.WebsitePort = "80";
            settings.ValidateProperties();
            Assert.Contains(Strings.GetInvalidHostName("bad host").LocalizedValue, errors);
            Assert.Contains(Strings.InvalidPortForHttps.LocalizedValue, errors);
        }
    }
}
