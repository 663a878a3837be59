/*
 * Decides whether an endpoint URL belongs to a known ML skill. It fetches a page of skills through
 * the AI Fabric client and compares each skill's access URI with the endpoint. Any failure while
 * fetching is traced as a warning and treated as "not a skill". Two URLs match when they share
 * scheme, host and port, or when the skill's non-root path appears inside the endpoint's path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Rest;
using UiPath.DU.AiFabricClient.Model;
using UiPath.DU.Integration.AiFabric;
using UiPath.DU.Integration.MlSkills;
using UiPath.DU.Integration.Orchestrator;
using UiPath.IntelligentOCR.Activities.Properties;

namespace UiPath.IntelligentOCR.Activities.Utils
{
    internal static class MlSkillUrlChecker
    {
        /// <summary>
        /// Only this many skills are requested, so a skill beyond the first 100 returned is never
        /// compared.
        /// </summary>
        private const int DefaultMlSkillReturnedRecords = 100;

        public static async Task<bool> IsEndpointAnMlSkill(string endpoint, IAccessProvider accessProvider, CancellationToken cancellationToken)
        {
            IList<MLSkillDto> mlSkills = null;
            try
            {
                MLSkillsService mlSkillsService = new MLSkillsService(await AiFabricClientFactory.GetClient(OrchestratorClientFactory.Instance, accessProvider));
                var query = new AiFabricQueryOptions(top: DefaultMlSkillReturnedRecords);
                // Item1 of the returned tuple holds the skill list.
                mlSkills = (await mlSkillsService.GetDUMLSkillsAsync(query, cancellationToken)).Item1;
            }
            catch (HttpOperationException e)
            {
                // For HTTP failures, the response body is logged as well, when one exists.
                Trace.TraceWarning($"Could not connect to Orchestrator or AIF to get ML Skills: {e}. Response content: {e.Response?.Content}");
                return false;
            }
            catch (Exception e)
            {
                Trace.TraceWarning($"Could not connect to Orchestrator or AIF to get ML Skills: {e}");
                return false;
            }

            if (mlSkills != null)
            {
                foreach (MLSkillDto mlSkill in mlSkills)
                {
                    // IsSameEndpoint runs outside the try block, so a skill URI or endpoint that
                    // cannot be parsed as an absolute Uri throws to the caller.
                    if (IsSameEndpoint(mlSkill.AccessUri, endpoint))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal static bool IsSameEndpoint(string mlSkillAccessEndpoint, string parameterEndpoint)
        {
            var mlSkillUri = new Uri(mlSkillAccessEndpoint);
            var parameterUri = new Uri(parameterEndpoint);

            return
                Uri.Compare(mlSkillUri, parameterUri, UriComponents.SchemeAndServer, UriFormat.Unescaped,
                    StringComparison.OrdinalIgnoreCase) == 0 ||
                (!IsLocalPathEmpty(mlSkillUri) && !IsLocalPathEmpty(parameterUri) &&
                 parameterUri.LocalPath.IndexOf(mlSkillUri.LocalPath, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        private static bool IsLocalPathEmpty(Uri uri)
        {
            // A root path of "/" counts as empty; otherwise it would be found inside every
            // endpoint path.
            return string.IsNullOrEmpty(uri.LocalPath) || uri.LocalPath == "/";
        }
    }
}
