using System.Activities.Presentation.Metadata;
using UiPath.Activities.Api.Workflow;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using Xunit;

namespace Enterprise.Tests.P431
{
    public class WorkflowDesignApiRegistrationTests
    {
        [Fact]
        public void PackageMetadataImplementingTheRegistrationIsGivenTheApi()
        {
            var api = new DesignApi();
            var metadata = new ApiMetadata();

            new WorkflowDesignApiRegistration(api).Register((IRegisterMetadata)metadata);

            Assert.Same(api, metadata.Api);
        }

        [Fact]
        public void OtherMetadataGetsTheApiThroughAPublicInitializeUnlessItIsOverloaded()
        {
            var api = new DesignApi();
            var registration = new WorkflowDesignApiRegistration(api);
            var plain = new PlainMetadata();
            var overloaded = new OverloadedMetadata();

            registration.Register(plain);
            registration.Register(overloaded);
            registration.Register((IRegisterMetadata)null);

            Assert.Same(api, plain.Api);
            Assert.Null(overloaded.Api);
        }

        [Fact]
        public void AnalyzerConfigurationIsInitializedOnlyWhenTheApiHasTheService()
        {
            var withService = new AnalyzerRegistration();
            var withoutService = new AnalyzerRegistration();
            var service = new AnalyzerService();

            new WorkflowDesignApiRegistration(new DesignApi { WorkflowAnalyzerConfigService = service }).Register(withService);
            new WorkflowDesignApiRegistration(new DesignApi()).Register(withoutService);

            Assert.Same(service, withService.Service);
            Assert.False(withoutService.Initialized);
        }

        private sealed class DesignApi : IWorkflowDesignApi
        {
            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService { get; set; }
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public UiPath.Studio.Activities.Api.IProjectPropertiesService ProjectPropertiesService => null;

            public UiPath.Activities.Api.Base.IAccessProvider AccessProvider => null;

            public UiPath.Studio.Activities.Api.Settings.IDesignSettingsService Settings => null;
        }

        private sealed class AnalyzerService : IAnalyzerConfigurationService
        {
            public void AddRule<T>(UiPath.Studio.Activities.Api.Analyzer.Rules.Rule<T> rule) where T : UiPath.Studio.Analyzer.Models.IInspectionObject { }
        }

        private sealed class ApiMetadata : IRegisterMetadata, IRegisterWorkflowDesignApi
        {
            public IWorkflowDesignApi Api { get; private set; }
            public void Register() { }
            public void Initialize(IWorkflowDesignApi api) => Api = api;
        }

        public sealed class PlainMetadata : IRegisterMetadata
        {
            public IWorkflowDesignApi Api { get; private set; }
            public void Register() { }
            public void Initialize(IWorkflowDesignApi api) => Api = api;
        }

        public sealed class OverloadedMetadata : IRegisterMetadata
        {
            public IWorkflowDesignApi Api { get; private set; }
            public void Register() { }
            public void Initialize(IWorkflowDesignApi api) => Api = api;
            public void Initialize(string profile) { }
        }

        private sealed class AnalyzerRegistration : IRegisterAnalyzerConfiguration
        {
            public IAnalyzerConfigurationService Service { get; private set; }
            public bool Initialized { get; private set; }

            public void Initialize(IAnalyzerConfigurationService workflowAnalyzerConfigService)
            {
                Initialized = true;
                Service = workflowAnalyzerConfigService;
            }
        }
    }
}
