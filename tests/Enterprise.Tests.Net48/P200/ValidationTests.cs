using System.IO;
using System.Linq;
using System.IO.Abstractions.TestingHelpers;
using UiPath.Studio.App.Desktop.ViewModels;
using UiPath.Studio.App.Validation;
using Xunit;

namespace Enterprise.Tests.P200
{
    public class ValidationTests
    {
        [Fact]
        public void A_new_folder_name_must_be_given_hold_no_invalid_character_and_be_free_in_its_location()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddDirectory("/project/Taken");
            var errors = 0;
            var dialog = new NewFolderDialogViewModel("/project", new NewFolderValidationRules(fileSystem));
            dialog.ErrorsChanged += (s, e) => errors++;

            dialog.FinalName = "Flows";
            Assert.True(dialog.OkEnabled);
            Assert.Equal(Path.Combine("/project", "Flows"), dialog.FinalPath);

            dialog.FinalName = "Taken";
            Assert.False(dialog.OkEnabled);
            Assert.Contains("already exists", string.Join(" ", dialog.GetErrors(nameof(dialog.FinalName)).Cast<string>()));

            dialog.FinalName = "a/b";
            Assert.False(dialog.OkEnabled);
            dialog.FinalName = "  ";
            Assert.False(dialog.OkEnabled);
            dialog.FinalName = " Spaced ";
            Assert.True(dialog.OkEnabled);
            Assert.Equal(4, errors);
        }

        [Fact]
        public void A_rename_edits_the_name_without_its_extension_and_puts_it_back()
        {
            var dialog = new RenameDialogViewModel(Path.Combine("/project", "Main.xaml"), removeExtension: true);
            Assert.Equal("Main", dialog.InitialName);
            Assert.Equal("/project", dialog.Location);

            dialog.FinalName = " Process ";
            Assert.Equal(Path.Combine("/project", "Process.xaml"), dialog.FinalPath);
            Assert.True(dialog.OkEnabled);
            dialog.FinalName = "";
            Assert.False(dialog.OkEnabled);

            Assert.Equal("Main.xaml", new RenameDialogViewModel(Path.Combine("/project", "Main.xaml"), removeExtension: false).FinalName);
        }

        [Theory]
        [InlineData("Company.Invoices", true)]
        [InlineData("Invoices_2-Net", true)]
        [InlineData("", false)]
        [InlineData("Two..Dots", false)]
        [InlineData("With Space", false)]
        public void Package_names_follow_the_package_id_rules(string name, bool isValid)
        {
            var result = NugetNameValidationRules.GetNameValidationErrors(name, "Name");
            Assert.Equal(isValid, result.IsValid);
            Assert.Equal(isValid, result.ToString() == string.Empty);
            if (!isValid)
            {
                Assert.StartsWith("Name", result.ToString());
            }
        }

        [Fact]
        public void The_publish_validator_checks_versions_feeds_timestamp_servers_and_certificate_files()
        {
            var fileSystem = new MockFileSystem();
            fileSystem.AddFile("/certs/broken.pfx", new MockFileData("not a certificate"));
            var validator = new PublishSettingsValidator(fileSystem);

            Assert.Null(validator.GetVersionValidationError("1.2.3-alpha"));
            Assert.NotNull(validator.GetVersionValidationError("1.x"));
            Assert.NotNull(validator.GetVersionValidationError(""));

            Assert.Null(validator.GetFeedUrlValidationError("https://feeds.example/v3/index.json"));
            Assert.Null(validator.GetFeedUrlValidationError("/srv/feed"));
            Assert.NotNull(validator.GetFeedUrlValidationError("relative/feed"));
            Assert.NotNull(validator.GetFeedUrlValidationError(" "));

            Assert.Null(validator.GetTimestamperUrlValidationError(null));
            Assert.NotNull(validator.GetTimestamperUrlValidationError("ftp://time.example"));

            Assert.Null(validator.GetCertificatePathValidationError(""));
            Assert.NotNull(validator.GetCertificatePathValidationError("/certs/missing.pfx"));
            Assert.Null(validator.GetCertificatePathValidationError(" /certs/broken.pfx "));
            var passwordRequired = false;
            Assert.NotNull(validator.ValidateCertificate("/certs/broken.pfx", null, ref passwordRequired));
            Assert.True(passwordRequired);
            Assert.NotNull(validator.GetCertificateValidationError("/certs/broken.pfx", null));
        }

        [Fact]
        public void The_custom_feed_rule_checks_the_address_only_while_the_custom_feed_is_chosen()
        {
            var rule = new FeedUrlValidationRule(new PublishSettingsValidator(new MockFileSystem())).WithArguments("FeedUrl", "IsCustom");

            Assert.False(rule.ApplyRule(new System.Collections.Generic.Dictionary<string, object> { ["FeedUrl"] = "", ["IsCustom"] = true }).IsValid);
            Assert.True(rule.ApplyRule(new System.Collections.Generic.Dictionary<string, object> { ["FeedUrl"] = "", ["IsCustom"] = false }).IsValid);
            Assert.True(rule.ApplyRule(new System.Collections.Generic.Dictionary<string, object> { ["FeedUrl"] = "https://feed.example", ["IsCustom"] = true }).IsValid);
        }

        [Fact]
        public void A_warning_rule_shows_its_message_but_leaves_the_model_valid_and_an_immediate_rule_runs_when_added()
        {
            var model = new NamedModel();
            model.AddRule(new ValidationRule(v => new ValidationResult(!string.IsNullOrEmpty((string)v["Name"]), "empty")), new[] { "Name" }, isWarning: true);

            model.Name = "";
            Assert.Equal(new[] { "empty" }, model.GetErrors("Name").Cast<string>());
            Assert.True(model.IsValid);

            model.AddRule(new ValidationRule(v => new ValidationResult(((string)v["Name"]).Length > 1, "short")), new[] { "Name" }, executeImmediately: true);
            Assert.Contains("short", model.GetErrors("Name").Cast<string>());
            Assert.False(model.IsValid);
        }

        private sealed class NamedModel : NotifyDataErrorInfoImpl
        {
            private string _name = "";

            public string Name
            {
                get => _name;
                set { _name = value; OnPropertyChanged(); }
            }

            protected override System.Collections.Generic.Dictionary<string, object> GetPropertiesValues()
                => new System.Collections.Generic.Dictionary<string, object> { ["Name"] = Name };
        }
    }
}
