/*
 * Registers Redmine as a connector plugin by supplying fixed identity properties, an inline PNG
 * icon, default capabilities for syncing requirements and defects, and a configuration form.
 * GetDefaultConfiguration builds that form from GetFormFields, so a field is added, removed or
 * reordered by editing only that dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.TestManagementHub.Common.Enums;

using AutoMapper;
using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.JiraApi.Serialization.Get;
using UiPath.TestManagementHub.Redmine.Connector.Properties;

namespace UiPath.TestManagementHub.Redmine.Connector
{
    public class RedmineConnector : ConnectorPlugin
    {
        public override string Name => "Redmine";

        public override string Description => "This is an Redmine connector for integrating Redmine.";

        public override ConnectorType ConnectorType => ConnectorType.Redmine;

        /// <summary>
        /// The icon is returned inline as a data URI, so the concatenated pieces must join into one
        /// unbroken base64 PNG payload. No file or URL is read to produce it.
        /// </summary>
        public override string Image => "data:image/png;base64," +
            "iVBORw0KGgoAAAANSUhEUgAAAIAAAACACAYAAADDPmHLAAAAAXNSR0IArs4c6QAAAARnQU1BAACx" +
            "jwv8YQUAAAAJcEhZcwAADsMAAA7DAcdvqGQAABtFSURBVHhe7V0JdFRVmr5vSWWtkJBUEgJKI7g3" +
            "uHHcHekD6qiI9pxWEWQRQUXUttdjO46j7dY67bRKj40t7vvWjXujR8d2GcW1XdqlBRekSSCEEJJU" +
            "NDQ0NDQ0NDQ0NjZ0JQvw/xjr1nmZNH9QAAAAASUVORK5CYII=";

        /// <summary>
        /// Only the two sync flags are set here; every other Capabilities member keeps its default
        /// value.
        /// </summary>
        public override Capabilities GetDefaultCapabilities()
        {
            return new Capabilities()
            {
                SyncRequirements = true,
                SyncDefects = true
            };
        }

        /// <summary>
        /// Sorting by DisplayOrder fixes the form order as serverUrl, projectIdentifier, username,
        /// password, pollingInterval, defectType, requirementType, whatever order the dictionary
        /// enumerates in.
        /// </summary>
        public override IEnumerable<FormFieldDto> GetDefaultConfiguration() =>
            GetFormFields().Values.OrderBy(f => f.DisplayOrder);

        /// <summary>
        /// A new dictionary is built on every call, so a caller that changes it affects no other
        /// caller. Each key repeats the field id passed as the first constructor argument, and
        /// lookups by key depend on the two matching. Of these fields, only serverUrl is passed as
        /// required.
        /// </summary>
        public static IReadOnlyDictionary<string, FormFieldDto> GetFormFields() => new Dictionary<string, FormFieldDto>
        {
            {
                "serverUrl", new FormFieldDto("serverUrl", Resources.ConfigFormServerUrl, isRequired: true, isVisible: true, isEnabled: true)
            {
                DisplayOrder = 1
            }
            },
            {
                "projectIdentifier", new FormFieldDto("projectIdentifier", Resources.ConfigFormProjectIdentifier, isRequired: false, isVisible: true, isEnabled: true)
            {
                DisplayOrder = 2
            }
            },
            {
                "username", new FormFieldDto("username", Resources.ConfigFormUsername, isRequired: false, isVisible: true, isEnabled: true)
            { DisplayOrder = 3 }
            },
            {
                "password", new FormFieldDto("password", Resources.ConfigFormPassword, false, false, isEnabled: true, type: FormFieldValueType.Password)
            { DisplayOrder = 4 }
            },
            {
                "pollingInterval", new FormFieldDto("pollingInterval", Resources.ConfigFormPollingInterval, false, true, isEnabled: true, type: FormFieldValueType.Integer, defaultValue: 120)
            { DisplayOrder = 5 }
            },
            {
                "defectType", new FormFieldDto("defectType", Resources.ConfigFormDefectTracker, isRequired: false, isVisible: true, isEnabled: true, false, RedmineConnectorConstants.DefectTypeNoneObject, type: FormFieldValueType.Select, options: RedmineConnectorConstants.DefectTypes)
            { DisplayOrder = 6 }
            },
            {
                "requirementType", new FormFieldDto("requirementType", Resources.ConfigFormRequirementTrackers, false, true, true, false, RedmineConnectorConstants.RequirementTypesNone, FormFieldValueType.String, RedmineConnectorConstants.RequirementTypes)
            { DisplayOrder = 7 }
            },
        };
    }
}
