/*
 * Holds the governance settings of the workflow category, each as a pair: a parameter object with
 * a Param suffix and a nullable value property that reads and writes that object's Value. The
 * constructor stamps the metadata with version 1.0 and creates every parameter object, so the
 * value properties work at once on a new instance. Value getters are internal while setters are
 * public, so code outside this assembly can assign a value but can read it only through the
 * parameter object.
 */
using UiPath.Project;
using UiPath.Studio.Governance.Models;
using UiPath.Studio.Governance.Services;

namespace UiPath.Studio.Plugin.Workflow.Settings.Models
{
    [GovernanceCategory("Workflow")]
    public class GovernanceWorkflowConfig : GovernanceCategoryConfig
    {
        /// <summary>
        /// Version written into Metadata by the constructor.
        /// </summary>
        public const string CurrentVersion = "1.0";

        /// <summary>
        /// Each Param must be non-null before its value property is used; replacing one through its
        /// public setter with null makes the matching value property throw a NullReferenceException
        /// on get or set.
        /// </summary>
        public GovernanceWorkflowConfig()
        {
            Metadata = new ConfigMetadata(CurrentVersion);

            DefaultProjectLanguageParam = new GovernedEnumParameter<ExpressionLanguage?>();
            DockedAnnotationsParam = new GovernedParameter<bool?>();
            IsCollapsedViewSlimParam = new GovernedParameter<bool?>();
            AnalyzeOnPublishParam = new GovernedParameter<bool?>();
            AnalyzeOnRunParam = new GovernedParameter<bool?>();
            AnalyzeRpaXamlsOnlyParam = new GovernedParameter<bool?>();
            AdditionalAnalyzerRulePathParam = new GovernedParameter<string>();
            DefaultProjectFolderParam = new GovernedParameter<string>();
            DefaultProcessPublishUrlParam = new GovernedParameter<string>();
            DefaultLibraryPublishUrlParam = new GovernedParameter<string>();
            DefaultTemplatePublishUrlParam = new GovernedParameter<string>();
            ModernBehaviorParam = new GovernedParameter<bool?>();
            ObjectRepositoryEnforcedParam = new GovernedParameter<bool?>();
            DisplayLegacyFrameworkDeprecationParam = new GovernedParameter<bool?>();
        }

        /// <summary>
        /// Declared as the enum-specific parameter type, but its value property reads and writes
        /// Value through a cast to GovernedParameter&lt;ExpressionLanguage?&gt;.
        /// </summary>
        public GovernedEnumParameter<ExpressionLanguage?> DefaultProjectLanguageParam { get; set; }
        public ExpressionLanguage? DefaultProjectLanguage
        {
            internal get => ((GovernedParameter<ExpressionLanguage?>)DefaultProjectLanguageParam).Value;
            set
            {
                ((GovernedParameter<ExpressionLanguage?>)DefaultProjectLanguageParam).Value = value;
            }
        }

        /// <summary>
        /// Like every value property here, it keeps no state of its own: assigning it sets
        /// DockedAnnotationsParam.Value, so replacing DockedAnnotationsParam swaps the value too.
        /// </summary>
        public bool? DockedAnnotations
        {
            internal get => DockedAnnotationsParam.Value;
            set
            {
                DockedAnnotationsParam.Value = value;
            }
        }
        public GovernedParameter<bool?> DockedAnnotationsParam { get; set; }

        public bool? IsCollapsedViewSlim
        {
            internal get => IsCollapsedViewSlimParam.Value;
            set
            {
                IsCollapsedViewSlimParam.Value = value;
            }
        }
        public GovernedParameter<bool?> IsCollapsedViewSlimParam { get; set; }

        /// <summary>
        /// AnalyzeOnPublish, AnalyzeOnRun and AnalyzeRpaXamlsOnly are independent nullable flags; a
        /// null passes through unchanged in both directions.
        /// </summary>
        public bool? AnalyzeOnPublish
        {
            internal get => AnalyzeOnPublishParam.Value;
            set
            {
                AnalyzeOnPublishParam.Value = value;
            }
        }
        public GovernedParameter<bool?> AnalyzeOnPublishParam { get; set; }

        public bool? AnalyzeOnRun
        {
            internal get => AnalyzeOnRunParam.Value;
            set
            {
                AnalyzeOnRunParam.Value = value;
            }
        }
        public GovernedParameter<bool?> AnalyzeOnRunParam { get; set; }

        public bool? AnalyzeRpaXamlsOnly
        {
            internal get => AnalyzeRpaXamlsOnlyParam.Value;
            set
            {
                AnalyzeRpaXamlsOnlyParam.Value = value;
            }
        }
        public GovernedParameter<bool?> AnalyzeRpaXamlsOnlyParam { get; set; }
        /// <summary>
        /// String settings follow the same delegation, but their parameter objects are declared
        /// together further down, after DefaultTemplatePublishUrl.
        /// </summary>
        public string AdditionalAnalyzerRulePath
        {
            internal get => AdditionalAnalyzerRulePathParam.Value;
            set
            {
                AdditionalAnalyzerRulePathParam.Value = value;
            }
        }

        /// <summary>
        /// The expression-bodied accessors from here on behave the same as the block-bodied ones
        /// above.
        /// </summary>
        public string DefaultProjectFolder
        {
            internal get => DefaultProjectFolderParam.Value;
            set => DefaultProjectFolderParam.Value = value;
        }

        public string DefaultProcessPublishUrl
        {
            internal get => DefaultProcessPublishUrlParam.Value;
            set => DefaultProcessPublishUrlParam.Value = value;
        }

        public string DefaultLibraryPublishUrl
        {
            internal get => DefaultLibraryPublishUrlParam.Value;
            set => DefaultLibraryPublishUrlParam.Value = value;
        }

        public string DefaultTemplatePublishUrl
        {
            internal get => DefaultTemplatePublishUrlParam.Value;
            set => DefaultTemplatePublishUrlParam.Value = value;
        }
        /// <summary>
        /// These five back the string value properties above; the constructor creates each of them.
        /// </summary>
        public GovernedParameter<string> AdditionalAnalyzerRulePathParam { get; set; }
        public GovernedParameter<string> DefaultProjectFolderParam { get; set; }
        public GovernedParameter<string> DefaultProcessPublishUrlParam { get; set; }
        public GovernedParameter<string> DefaultLibraryPublishUrlParam { get; set; }
        public GovernedParameter<string> DefaultTemplatePublishUrlParam { get; set; }

        /// <summary>
        /// ModernBehavior, DisplayLegacyFrameworkDeprecation and ObjectRepositoryEnforced are
        /// created in the constructor in a different order from these declarations; the order has
        /// no effect, since each parameter is assigned independently.
        /// </summary>
        public bool? ModernBehavior
        {
            internal get => ModernBehaviorParam.Value;
            set
            {
                ModernBehaviorParam.Value = value;
            }
        }
        public GovernedParameter<bool?> ModernBehaviorParam { get; set; }

        public bool? DisplayLegacyFrameworkDeprecation
        {
            internal get => DisplayLegacyFrameworkDeprecationParam.Value;
            set
            {
                DisplayLegacyFrameworkDeprecationParam.Value = value;
            }
        }
        public GovernedParameter<bool?> DisplayLegacyFrameworkDeprecationParam { get; set; }

        public bool? ObjectRepositoryEnforced
        {
            internal get => ObjectRepositoryEnforcedParam.Value;
            set
            {
                ObjectRepositoryEnforcedParam.Value = value;
            }
        }
        public GovernedParameter<bool?> ObjectRepositoryEnforcedParam { get; set; }
    }
}
