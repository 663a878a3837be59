extern alias P341;
extern alias P379;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UiPath.Activities.Contracts.Services;
using P379::UiPath.Presentations.Activities.Design;
using P379::UiPath.Presentations.Activities.Design.ApiRegistration;
using P379::UiPath.Presentations.Activities.Design.Properties;
using P379::UiPath.Presentations.Activities.Design.Services;
using P379::UiPath.Presentations.Activities.Design.Services.AutoCompleteOptionCalculator;
using P379::UiPath.Presentations.Activities.Design.Services.Helpers;
using UiPath.Presentations.PresentationFile;
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Analyzer;
using UiPath.Studio.Activities.Api.Settings;
using Xunit;
using Language = P341::UiPath.Shared.Activities.Services.Language;
using PresentationFileBuilder = Enterprise.Tests.P300.PresentationFileBuilder;

namespace Enterprise.Tests.P379
{
    // WPF and System.Activities don't run under Mono: the designers, their views, the metadata registration, the
    // card renaming and the auto-complete context (it reads the scope activity and the model property) are followed
    // through the code. What they rest on is tested here: the package descriptor that the studio reads, the slide and
    // master options read from a presentation file, the expressions that the options write, the host's API
    // registrations and path expander, and the designer texts.
    public class PresentationsDesignTests
    {
        private sealed class DesignApi : IWorkflowDesignApi, IProjectPropertiesService, IProjectTargetFrameworkService, IDesignTimeExpressionExpanderService
        {
            private readonly string[] _features;

            public DesignApi(string targetFramework, params string[] features)
            {
                TargetFramework = targetFramework;
                _features = features;
            }

            public string TargetFramework { get; }
            public ExpressionLanguage Language { get; set; } = ExpressionLanguage.VisualBasic;

            public IAnalyzerConfigurationService WorkflowAnalyzerConfigService => null;
            public UiPath.Activities.Api.Base.IAccessProvider AccessProvider => null;
            public IDesignSettingsService Settings => null;
            public UiPath.Studio.Activities.Api.Mocking.IMockActivityService MockActivityService => null;
            public IProjectPropertiesService ProjectPropertiesService => this;
            public IActivityFactoryService ActivityFactory => null;
            public IWindowOperationsService WindowOperations => null;
            public bool HasFeature(string feature) => _features.Contains(feature);

            public ExpressionLanguage GetExpressionLanguage() => Language;
            public string GetTargetFramework() => TargetFramework;
            public string ExpandString(string originalExpression) => originalExpression.Replace("folder", "C:/decks");
        }

        [Fact]
        public void The_package_descriptor_offers_the_PowerPoint_category_and_autocomplete_of_presentations()
        {
            var descriptor = new BusinessPackageDescriptor();

            var category = descriptor.PackageInfoService.ActivityCategories.Single();
            Assert.Equal("#B35037", category.Color);
            Assert.Equal(typeof(BusinessPackageDescriptor).Assembly.FullName + "/PowerPoint", category.Id);
            Assert.Equal("PowerPoint", category.Label);

            var autoComplete = Assert.IsType<PowerPointAutoCompleteService>(descriptor.AutoCompleteServices.Single());
            Assert.True(autoComplete.HasStudioSupport());
            Assert.True(autoComplete.IsTypeSupported(typeof(P341::UiPath.Presentations.Activities.IPresentationQuickHandle)));
            Assert.True(autoComplete.IsTypeSupported(typeof(PresentationDummyType)));
            Assert.False(autoComplete.IsTypeSupported(typeof(string)));
            Assert.Throws<NotSupportedException>(() => autoComplete.GetOptions(typeof(string), new Dictionary<string, object>(), null, null));
            Assert.IsType<PowerPointInjectedActionService>(descriptor.InjectedActionsServices.Single());
        }

        [Fact]
        public void Slide_and_slide_master_options_come_from_the_presentation_file_with_expressions_in_the_project_language()
        {
            var path = PresentationFileBuilder.Create();
            try
            {
                using (var file = SimplePresentationFileFactory.Create(new SimplePresentationFileOptions { FilePath = path }, DesignTimeProcessManager.Instance))
                {
                    var slide = Assert.Single(new SlideOptionsCalculator(file).GetOptions());
                    Assert.Equal("1", slide.Expression);
                    Assert.Equal(typeof(int), slide.ExpressionType);
                    Assert.Equal("uipath://UiPath.Presentations.Activities.Design;Themes/Icons/PresentationSlideIcon", slide.IconBrushUri);
                    Assert.EndsWith("/PresentationFileIcon", PresentationsIconsMapper.GetIconFor(PresentationNamedItemType.PowerPointDocument));
                    Assert.EndsWith("/PresentationPreviewProviderIcon", PresentationsIconsMapper.GetIconFor(PresentationNamedItemType.Video));
                    Assert.Null(PresentationsIconsMapper.GetIconFor(PresentationNamedItemType.Video, returnDefault: false));

                    DesignTimeHelpers.Initialise("Development", new DesignApi(null) { Language = ExpressionLanguage.CSharp });
                    var master = Assert.Single(new SlideMasterOptionsCalculator(file).GetOptions());
                    Assert.Equal("\"Office Theme\"", master.Expression);
                    Assert.Equal(typeof(string), master.ExpressionType);
                    Assert.StartsWith("Office Theme [", master.Label);
                }
            }
            finally
            {
                DesignTimeHelpers.Initialise(null);
                File.Delete(path);
            }
        }

        [Fact]
        public void Item_names_become_string_expressions_escaped_for_each_language()
        {
            var vb = BaseExpressionBuilder.Create(Language.VisualBasic);
            Assert.Equal("\"Say \"\"hi\"\"\"", vb.ItemNameToValidSubExpression("Say \"hi\""));
            Assert.Equal("string.Format(\"A{0}B{1}\", vbLf, vbCr)", vb.ItemNameToValidSubExpression("A\nB\r"));

            var csharp = BaseExpressionBuilder.Create(Language.CSharp);
            Assert.Equal("\"Say \\\"hi\\\"\\nnow\"", csharp.ItemNameToValidSubExpression("Say \"hi\"\nnow"));
            Assert.Equal(PresentationExpressionBuilder.ItemNameToValidVbSubExpression("A\nB"), vb.ItemNameToValidSubExpression("A\nB"));
        }

        [Fact]
        public void Designers_for_portable_projects_are_asked_for_only_by_a_portable_project_of_a_host_that_says_so()
        {
            var features = new[] { "ProjectPropertiesV2", "StudioDesignSettingsV2" };
            var portable = new DesignersForPortableApiRegistration();
            portable.Initialize(new DesignApi("Portable", features));
            Assert.True(portable.ShowDesignersForPortable);

            var windows = new DesignersForPortableApiRegistration();
            windows.Initialize(new DesignApi("Windows", features));
            Assert.False(windows.ShowDesignersForPortable);

            var olderHost = new DesignersForPortableApiRegistration();
            olderHost.Initialize(new DesignApi("Portable", "ProjectPropertiesV2"));
            Assert.False(olderHost.ShowDesignersForPortable);
        }

        [Fact]
        public void Design_time_paths_are_expanded_by_the_host_only_when_it_offers_the_expander()
        {
            SmartPathsHelper.Initialize(new DesignApi(null, "DesignTimeExpressionExpanderServiceV1"));
            Assert.Equal("C:/decks/a.pptx", SmartPathsHelper.DesignTimeExpanderFunction("folder/a.pptx"));

            SmartPathsHelper.Initialize(new DesignApi(null));
            Assert.Equal("folder/a.pptx", SmartPathsHelper.DesignTimeExpanderFunction("folder/a.pptx"));
        }
    }
}
