using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using ArgumentInformationFile = UiPath.StudioCommon.ActivitiesMetadata.WorkflowInformation;
using WorkflowArgumentInfo = UiPath.Project.WorkflowArgumentInfo;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    /// <summary>
    /// Reads the workflow information that is kept beside a workflow (its .json file) or inside an
    /// activity's description: the help texts of the workflow and of its arguments.
    /// </summary>
    public static class WorkflowInformationHelper
    {
        private static readonly JsonSerializerSettings s_settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };

        /// <summary>
        /// Gives the arguments the display names and argument types that the workflow's information
        /// file holds for them; the arguments as they are when there is no (readable) file.
        /// </summary>
        public static IEnumerable<WorkflowArgumentInfo> GetAdditionalInfoFromJson(IEnumerable<WorkflowArgumentInfo> arguments, string jsonPath)
        {
            var information = TryRead(jsonPath)?.Arguments?
                .Where(argument => argument?.Name != null)
                .GroupBy(argument => argument.Name)
                .ToDictionary(group => group.Key, group => group.First());

            foreach (var argument in arguments)
            {
                if (information != null && argument.Name != null && information.TryGetValue(argument.Name, out var info))
                {
                    argument.DisplayName = info.DisplayName;
                    argument.ArgumentType = info.ArgumentType.ToString();
                }

                yield return argument;
            }
        }

        /// <summary>
        /// The workflow information that a workflow compiled into an activity keeps in the
        /// activity's description (as JSON); null when the description holds none.
        /// </summary>
        public static IActivityTypeInformation DeserializeTypeInformation(string description)
        {
            if (string.IsNullOrWhiteSpace(description) || !description.TrimStart().StartsWith("{", StringComparison.Ordinal))
            {
                return null;
            }

            try
            {
                var information = JsonConvert.DeserializeObject<WorkflowInformation>(description);
                return information?.Tooltip == null && information?.HelpLink == null ? null : information;
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static ArgumentInformationFile TryRead(string jsonPath)
        {
            try
            {
                return jsonPath != null && File.Exists(jsonPath)
                    ? JsonConvert.DeserializeObject<ArgumentInformationFile>(File.ReadAllText(jsonPath), s_settings)
                    : null;
            }
            catch (Exception ex) when (ex is IOException || ex is JsonException || ex is UnauthorizedAccessException)
            {
                System.Diagnostics.Trace.TraceWarning($"{nameof(WorkflowInformationHelper)}: {jsonPath}: {ex.Message}");
                return null;
            }
        }
    }
}
