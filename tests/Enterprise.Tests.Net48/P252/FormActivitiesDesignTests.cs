using System;
using System.Collections.Generic;
using UiPath.Form.Activities.Design.Properties;
using UiPath.Form.Utilities;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using Xunit;

namespace Enterprise.Tests.P252
{
    // WPF and System.Activities don't run under Mono: the designers are followed through the code;
    // the studio window handling around the form designer and the designer texts are tested here.
    public class FormActivitiesDesignTests
    {
        private sealed class DesignApi : IWorkflowDesignApi, IWindowOperationsService
        {
            private readonly string _feature;
            public List<string> Calls { get; } = new List<string>();

            public DesignApi(string feature) => _feature = feature;

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Activities.Api.Base.IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IProjectPropertiesService ProjectPropertiesService => null;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => this;
            public bool HasFeature(string feature) => feature == _feature;

            public void DisableMainWindow() => Calls.Add("disable");
            public void EnableMainWindow() => Calls.Add("enable");
            public void MinimizeMainWindow() => Calls.Add("minimize");
            public void RestoreMainWindow() => Calls.Add("restore");
            public IntPtr GetMainWindowHandle() => IntPtr.Zero;
        }

        [Fact]
        public void Studio_window_is_disabled_and_brought_back_only_when_the_host_offers_window_operations()
        {
            var withoutFeature = new DesignApi("WindowOperationsV1");
            StudioApiHelper.HasWindowOperationsV2 = false;
            StudioApiHelper.Init(withoutFeature);
            StudioApiHelper.DisableStudioWindow();
            StudioApiHelper.EnableStudioWindow();
            Assert.Empty(withoutFeature.Calls);

            var host = new DesignApi("WindowOperationsV2");
            StudioApiHelper.Init(host);
            StudioApiHelper.Init("not an api");
            Assert.Same(host, StudioApiHelper.WorkflowDesignApi);
            StudioApiHelper.DisableStudioWindow();
            StudioApiHelper.EnableStudioWindow();
            Assert.Equal(new[] { "disable", "minimize", "enable", "restore" }, host.Calls);
            StudioApiHelper.HasWindowOperationsV2 = false;
        }

        [Fact]
        public void Designer_texts_come_from_the_design_resources()
        {
            Assert.Equal("Create Form", UiPath_Form_Activities_Design.FormActivityDisplayName);
            Assert.Equal("System.Forms", $"{Resource.CategorySystem}.{Resource.CategoryForms}");
        }
    }
}
