using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.IO.Abstractions.TestingHelpers;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Moq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Contracts.Utils;
using UiPath.Studio.Governance.LocalizationResources;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;
using UiPath.Studio.Governance.Services.FileSignatureVerifier;
using UiPath.Studio.Governance.Services.Interfaces;
using UiPath.Studio.Governance.Utils;
using UiPath.Studio.Governance.ViewModels;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;
using UiPath.Studio.Orchestrator.RoboticsOps.Services;
using Xunit;

namespace Enterprise.Tests.P042
{
    public class GovernanceTests : IDisposable
    {
        private const string Policy = "{\"availability\":1,\"policy-name\":\"Team policy\",\"data\":{\"core-allow-edit\":true}}";

        public void Dispose()
        {
            using (var rsa = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = "robotics_rsa_key_container" }) { PersistKeyInCsp = false })
            {
                rsa.Clear();
            }
        }

        [GovernanceCategory("Workflow")]
        private sealed class WorkflowConfig : GovernanceCategoryConfig
        {
        }

        private sealed class OtherConfig : GovernanceCategoryConfig
        {
        }

        [Fact]
        public void A_saved_policy_is_signed_and_a_loaded_copy_is_a_valid_cache_until_it_is_altered()
        {
            var serializer = new RoboticsOpsGovernanceJsonSerializer(new FileSignatureChecker());
            serializer.Load(Policy);
            var saved = serializer.Save();

            var loaded = new RoboticsOpsGovernanceJsonSerializer(new FileSignatureChecker());
            loaded.Load(saved);
            Assert.True(loaded.IsCacheValid);
            Assert.Equal("Team policy", loaded.ConfigInfo.Name);
            Assert.True(loaded.ArePoliciesTheSame(serializer));
            Assert.False(loaded.ArePoliciesTheSame(null));

            var altered = new RoboticsOpsGovernanceJsonSerializer(new FileSignatureChecker());
            altered.Load(saved.Replace("Team policy", "Other policy"));
            Assert.False(altered.IsCacheValid);
            Assert.False(altered.ArePoliciesTheSame(serializer));
        }

        [Fact]
        public void A_cache_older_than_its_availability_or_without_time_or_signature_is_not_valid()
        {
            var checker = new Mock<IFileSignatureChecker>();
            checker.Setup(c => c.HashAndSignBytes(It.IsAny<byte[]>(), It.IsAny<string>())).Returns("sig");
            checker.Setup(c => c.VerifySignedHash(It.IsAny<byte[]>(), "sig", It.IsAny<string>())).Returns(true);
            RoboticsOpsGovernanceJsonSerializer Loaded(DateTime? updated, string signature)
            {
                var serializer = new RoboticsOpsGovernanceJsonSerializer(checker.Object);
                var response = JsonConvert.DeserializeObject<RoboticsOpsResponse>(Policy);
                response.LastUpdatedUtc = updated;
                response.Signature = signature;
                serializer.Load(JsonConvert.SerializeObject(response));
                return serializer;
            }

            Assert.True(Loaded(DateTime.UtcNow.AddHours(-23), "sig").IsCacheValid);
            Assert.False(Loaded(DateTime.UtcNow.AddHours(-25), "sig").IsCacheValid);
            Assert.False(Loaded(null, "sig").IsCacheValid);
            Assert.False(Loaded(DateTime.UtcNow, null).IsCacheValid);
            Assert.Equal("sig", Loaded(DateTime.UtcNow, "sig").PolicyContent.Signature);
            Assert.Null(new RoboticsOpsGovernanceJsonSerializer(checker.Object).ConfigInfo.Name);
        }

        [Fact]
        public void A_signature_that_is_not_base64_reaches_the_caller()
        {
            Assert.Throws<FormatException>(() => new FileSignatureChecker().VerifySignedHash(new byte[] { 1 }, "not base64!", "robotics_rsa_key_container"));
        }

        [Fact]
        public void Rule_processors_are_kept_per_category_once_each()
        {
            var roboticsOps = new Mock<IRoboticsOpsService>();
            roboticsOps.Setup(r => r.PolicyContent).Returns(Policy);
            var service = new RoboticsOpsGovernanceService(roboticsOps.Object);
            var processor = Mock.Of<IRuleProcessor>();

            service.RegisterRuleProcessor<WorkflowConfig>(processor);

            Assert.Same(processor, service.GetRuleProcessor<WorkflowConfig>());
            Assert.Null(service.GetRuleProcessor<OtherConfig>());
            Assert.Equal("Workflow", GovernanceCategoryConfig.GetCategoryName<WorkflowConfig>());
            Assert.Equal(nameof(OtherConfig), GovernanceCategoryConfig.GetCategoryName<OtherConfig>());
            Assert.Throws<ArgumentException>(() => service.RegisterRuleProcessor<WorkflowConfig>(processor));
            Assert.Equal(Policy, service.PolicyContent);
        }

        [Fact]
        public void The_source_is_the_servers_only_while_the_profiles_cache_file_holds_a_valid_policy()
        {
            var fileSystem = new MockFileSystem();
            var roboticsOps = new Mock<IRoboticsOpsService>();
            roboticsOps.Setup(r => r.Source).Returns("Server");
            roboticsOps.Setup(r => r.PolicyContent).Returns(Policy);
            var valid = true;
            var loadedJson = new List<string>();
            var serializer = new Mock<IRoboticsOpsGovernanceSerializer>();
            serializer.Setup(s => s.Load(It.IsAny<string>())).Callback<string>(loadedJson.Add);
            serializer.Setup(s => s.IsCacheValid).Returns(() => valid);
            var profile = Mock.Of<IProfile>(p => p.ProfileKey == "Business");
            var resolver = new RoboticsOpsGovernanceSourceResolver(roboticsOps.Object, () => serializer.Object, fileSystem, profile);

            Assert.False(resolver.HasSource);
            Assert.EndsWith(".Business.cache", resolver.GetRoboticsOpsCacheLocalFileName());

            // The cache's folder is the product's own; a write there before it exists is traced, not thrown.
            resolver.Cache(resolver.GetConfigJson());
            Assert.Null(resolver.GetConfigJsonFromCache());
            fileSystem.Directory.CreateDirectory(Path.GetDirectoryName(resolver.GetRoboticsOpsCacheLocalFileName()));
            resolver.Cache(resolver.GetConfigJson());
            Assert.Equal(Policy, fileSystem.File.ReadAllText(resolver.GetRoboticsOpsCacheLocalFileName()));
            Assert.False(resolver.HasSource);
            resolver.ResetSource();
            Assert.Equal("Server", resolver.Source);
            Assert.Equal(new[] { Policy }, loadedJson);

            valid = false;
            resolver.ResetSource();
            Assert.False(resolver.HasSource);

            resolver.Cache(null);
            Assert.False(fileSystem.File.Exists(resolver.GetRoboticsOpsCacheLocalFileName()));
            Assert.Null(resolver.GetConfigJsonFromCache());
        }

        [Fact]
        public void Rules_read_as_bools_and_merge_into_a_policy()
        {
            Assert.False(RulesProcessorUtils.EvalutateBoolRule(null));
            Assert.False(RulesProcessorUtils.EvalutateBoolRule(new JValue("")));
            Assert.True(RulesProcessorUtils.EvalutateBoolRule(new JValue("true")));
            Assert.Null(RulesProcessorUtils.EvalutateNullableBoolRule(new JValue("")));
            Assert.False(RulesProcessorUtils.EvalutateNullableBoolRule(new JValue(false)));
            Assert.Throws<FormatException>(() => RulesProcessorUtils.EvalutateBoolRule(new JValue("maybe")));

            var root = JObject.Parse("{\"allow\":false,\"list\":[1]}");
            root.MergeValueIn("allow", true);
            root.MergeValueIn("name", "team");
            root.MergeValueIn("unset", (bool?)null);
            Assert.True(root.Value<bool>("allow"));
            Assert.Equal("team", root.Value<string>("name"));
            Assert.Equal(JTokenType.Null, root["unset"].Type);
        }

        private sealed class Dispatcher : IDispatcherService
        {
            public event System.Windows.Threading.DispatcherUnhandledExceptionEventHandler DispatcherUnhandledException { add { } remove { } }
            public void Invoke(Action action, bool traceExceptions = false) => action();
            public void BeginInvoke(Action action, bool onlyBeginInvokeWhenNoAccess = true) => action();
            public Task InvokeAsync(Action action) { action(); return Task.CompletedTask; }
            public Task<T> InvokeAsync<T>(Func<Task<T>> func) => func();
            public Task<T> InvokeAsync<T>(Func<T> func) => Task.FromResult(func());
        }

        private static GovernanceViewModel CreateViewModel(Mock<IGovernanceService> governance, Mock<IGovernanceGenerator> generator, Mock<IDialogService> dialog, Mock<IUrlService> url = null)
            => new GovernanceViewModel(governance.Object, generator.Object, new CommandFactory(null), (url ?? new Mock<IUrlService>()).Object, dialog.Object, new Dispatcher());

        [Fact]
        public void The_status_follows_the_state_and_the_name_of_the_policy_in_force()
        {
            var governance = new Mock<IGovernanceService>();
            governance.Setup(g => g.State).Returns(GovernanceState.Unavailable);
            governance.Setup(g => g.Source).Returns("Server");
            var url = new Mock<IUrlService>();
            var viewModel = CreateViewModel(governance, new Mock<IGovernanceGenerator>(), new Mock<IDialogService>(), url);
            Assert.Equal(strings.Governance_None, viewModel.GovernanceName);
            Assert.Contains(strings.Governance_NotAvailable, viewModel.GovernanceTooltip);

            governance.Setup(g => g.State).Returns(GovernanceState.CacheFallbackActivated);
            governance.Setup(g => g.Info).Returns(new ConfigInfo { Name = " " });
            governance.Raise(g => g.StateChanged += null, EventArgs.Empty);
            Assert.Equal(string.Format(strings.Governance_CachedSource, strings.Governance_DefaultName), viewModel.GovernanceName);
            Assert.EndsWith(string.Format(strings.Governance_FailedToLoad, "Server"), viewModel.GovernanceTooltip);

            governance.Setup(g => g.State).Returns(GovernanceState.NewLoaded);
            governance.Setup(g => g.Info).Returns(new ConfigInfo { Name = "Team policy" });
            governance.Raise(g => g.StateChanged += null, EventArgs.Empty);
            Assert.Equal("Team policy", viewModel.GovernanceName);
            Assert.Equal($"<b>{strings.Governance_PolicyName}</b> Team policy{Environment.NewLine}<b>{strings.Governance_ConfigSource}</b> Server", viewModel.GovernanceTooltip);

            governance.Raise(g => g.ModernPolicyGenerateChanged += null, governance.Object, true);
            Assert.True(viewModel.IsRoboticsOpsEnabled);

            viewModel.OpenGovernanceHelpCommand.Execute(null);
            url.Verify(u => u.OpenDocumentation(UiPath.Studio.App.URL.UrlDefinitions.GovernanceHelpUrlFormat));
        }

        [Fact]
        public async Task Each_export_asks_for_its_file_and_generates_it_there_and_a_failure_is_recoverable()
        {
            var governance = new Mock<IGovernanceService>();
            var generator = new Mock<IGovernanceGenerator>();
            generator.Setup(g => g.GenerateAsync(It.IsAny<string>())).Returns(Task.CompletedTask);
            generator.Setup(g => g.GenerateRoboticOpsAsync(It.IsAny<string>())).Returns(Task.CompletedTask);
            var dialog = new Mock<IDialogService>();
            PersistenceOptions chosen;
            var path = "/tmp/policy.config";
            dialog.Setup(d => d.ShowSaveDialog(It.IsAny<string>(), It.IsAny<IEnumerable<PersistenceOptions>>(), out chosen, out path, It.IsAny<string>()))
                .Returns(true);
            var viewModel = CreateViewModel(governance, generator, dialog);

            await viewModel.GenerateGovernanceCommand.ExecuteAsync();
            await viewModel.GenerateRoboticOpsPolicyCommand.ExecuteAsync();

            generator.Verify(g => g.GenerateAsync("/tmp/policy.config"));
            generator.Verify(g => g.GenerateRoboticOpsAsync("/tmp/policy.config"));
            foreach (var extension in new[] { ".config", ".zip" })
            {
                dialog.Verify(d => d.ShowSaveDialog("Save the governance file", It.Is<IEnumerable<PersistenceOptions>>(o => o.Single().Filters[0] == extension), out chosen, out path, It.IsAny<string>()));
            }

            generator.Setup(g => g.GenerateAsync(It.IsAny<string>())).ThrowsAsync(new InvalidOperationException("disk full"));
            var error = await Assert.ThrowsAsync<RecoverableException>(() => viewModel.GenerateGovernanceCommand.ExecuteAsync());
            Assert.Equal(strings.GenerateGovernanceCommand_Error, error.Message);
            Assert.Equal("disk full", error.InnerException.Message);
        }
    }
}
