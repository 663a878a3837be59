/*
 * Supplies a string expander used at design time and keeps it in the static
 * DesignTimeExpanderFunction. If Studio reports DesignTimeExpressionExpanderServiceV1, the
 * function comes from GetExpanderFuncFromApi. Otherwise Studio's VB tokenizer and expander service
 * are loaded by assembly-qualified name and called through dynamic, and any failure leaves an
 * identity function that returns its input. The file also declares
 * IDesignTimePropertySettingsGetter for typed reads of settings and start options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Studio.Activities.Api;

namespace UiPath.Excel.Activities.Design.ApiRegistration
{
    internal interface IDesignTimePropertySettingsGetter
    {
        T GetValue<T>(string keyName);

        ExcelStartOptions GetExcelStartOptionsAtDesignTime();

        ExcelAutoCompleteOptions GetPreviewTypeOption();
    }

    internal partial class SmartPathsHelperApiRegistration : ApiRegistrationBase
    {
        #region Service types
        /// <summary>
        /// Candidate names are tried in order, and the first one Type.GetType resolves wins. For
        /// the expander, the Business assembly is therefore preferred over the plain one.
        /// </summary>
        private static readonly IEnumerable<string> VbTokenizerTypeNames = ["UiPath.Studio.Plugin.Workflow.CodeAnalysis.VisualBasicExpressionTokenizer, UiPath.Studio.Plugin.Workflow.CodeAnalysis"];
        private static readonly IEnumerable<string> ExpanderServiceTypeNames = ["UiPath.Studio.Plugin.Workflow.Services.DesignTimeExpressionExpanderService, UiPath.Studio.Plugin.Workflow.Business",
                                                                   "UiPath.Studio.Plugin.Workflow.Services.DesignTimeExpressionExpanderService, UiPath.Studio.Plugin.Workflow"];

        #endregion

        /// <summary>
        /// Null until PerformRegistration runs.
        /// </summary>
        public static Func<string, string> DesignTimeExpanderFunction { get; private set; }

        public override bool CanPerformRegistration(IWorkflowDesignApi api)
        {
            return api != null;
        }

        protected override void PerformRegistration(IWorkflowDesignApi api)
        {
            DesignTimeExpanderFunction = GetMainStudioExpanderFunction(api);
        }

        private static Func<string, string> GetMainStudioExpanderFunction(IWorkflowDesignApi api)
        {
            if (api?.HasFeature("DesignTimeExpressionExpanderServiceV1") == true)
            {
                return GetExpanderFuncFromApi(api);
            }

            // This identity function is what gets returned if loading or constructing either type
            // throws.
            Func<string, string> expanderFunction = input => input;
            try
            {
                var tokenizer = Activator.CreateInstance(ResolveFirstTypeFromList(VbTokenizerTypeNames)
                    ?? throw new Exception("Unable to get VB Tokenizer type"));
                // The tokenizer instance is passed as the single constructor argument of the
                // expander service.
                var expanderService = Activator.CreateInstance(ResolveFirstTypeFromList(ExpanderServiceTypeNames)
                    ?? throw new Exception("Unable to get expander service type"), tokenizer);

                // dynamic binds ExpandString at each call. A failure during a call is traced and
                // the input is returned unchanged instead of being thrown.
                dynamic expanderAsDynamic = expanderService;
                expanderFunction = input =>
                {
                    try
                    {
                        return expanderAsDynamic.ExpandString(input);
                    }
                    catch (Exception e)
                    {
                        // error - cannot expand
                        Trace.TraceError(e.ToString());
                        // therefore return default value
                        return input;
                    }
                };
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }

            return expanderFunction;
        }

        /// <summary>
        /// Type.GetType returns null for a name it cannot load, so this yields null when no
        /// candidate resolves. The caller turns that null into an exception.
        /// </summary>
        private static Type ResolveFirstTypeFromList(IEnumerable<string> typeNames)
        {
            return typeNames
                .Select(name => Type.GetType(name))
                .FirstOrDefault(resolvedType => resolvedType != null);
        }
    }
}
