/*
 * Holds the shared names and default values for the qTest connector: form field keys, the token
 * policy name, webhook endpoint segments, the icon and the "no selection" defaults for defect and
 * requirement types.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector
{
#pragma warning disable CS1591
    public static class QtestConnectorConstants
    {
        /// <summary>
        /// Policy name under which the plugin initializer registers token authorization backed by
        /// IQtestConnectionService.
        /// </summary>
        public const string ValidTokenPolicy = "QtestTokenValid";
        public const string ConnectorType = "qTest";
        public const string ProjectId = "projectId";
        public const string ServerUrl = "serverUrl";
        public const string Username = "username";
        public const string Password = "password";
        /// <summary>
        /// Inline base64 data URI returned as the connector's Image.
        /// </summary>
        public const string PngIcon = "data:image/gif;base64,R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7";
        public const string DefectType = "defectType";
        public const string RequirementType = "requirementType";
        public const string ManageTestCasesInQtest = "manageTestCasesInQtest";
        public const string WebhookRequirementEndpoint = "requirements";
        public const string WebhookTestCasesEndpoint = "testcases";
        public const string NONE = "None";

        /// <summary>
        /// Empty immutable list used as the requirement type form default, meaning no requirement
        /// types are selected.
        /// </summary>
        public static readonly IEnumerable<QtestFieldTypeDto> RequirementTypesNone = ImmutableList<QtestFieldTypeDto>.Empty;
        /// <summary>
        /// Stands for "no defect type" with Id -1 and Name "None"; the validator treats a defect
        /// type named "None" as unset.
        /// </summary>
        public static readonly QtestFieldTypeDto DefectTypeNoneObject = new QtestFieldTypeDto
        {
            Id = -1,
            Name = NONE
        };

        /// <summary>
        /// Starts as an empty array, so the requirement and defect type choice lists on the form
        /// begin with no options.
        /// </summary>
        public static string[] RequirementTypes { get; } = Array.Empty<string>();
        public static string[] DefectTypes { get; } = Array.Empty<string>();
    }
#pragma warning restore CS1591
}
