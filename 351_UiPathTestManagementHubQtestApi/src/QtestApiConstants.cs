/*
 * Holds the string and numeric constants used against the qTest API: the bearer token type, the
 * API base path, the login path, URL segments naming field object types, defect field names, the
 * test-suite parent type, three run status ids and the text-area field data type.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using System.Web;

using Newtonsoft.Json;

using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Api
{
    public static class QtestApiEndpoints
    {
        public const string TokenType = "Bearer";

        public const string BaseUrl = "api/v3";

        /// <summary>
        /// QtestAuthHandler.GetAuth appends this to ServerUrl, so its leading slash is the only
        /// separator between the two.
        /// </summary>
        public const string LoginApi = "/oauth/token";
    }

    public static class QtestApiConstants
    {
        public const string FieldObjectTypeRequirements = "requirements";

        public const string FieldObjectTypeTestCases = "test-cases";

        public const string FieldObjectTypeTestSuites = "test-suites";

        public const string FieldObjectTypeDefects = "defects";

        public const string FieldObjectTypeTestLogs = "test-logs";

        public const string FieldObjectTypeTestRuns = "test-runs";

        public const string DefectDescriptionFieldName = "Description";

        public const string DefectSummaryFieldName = "Summary";

        public const string DefectTypeFieldName = "Type";

        public const string ParentTypeTestSuite = "test-suite";

        public const int StatusUnexecuted = 605;

        public const int StatusFailed = 602;

        public const int StatusPassed = 601;

        /// <summary>
        /// Exposes DataType.TextArea as a plain int constant, which evaluates to 2.
        /// </summary>
        public const int FieldDataTypeTextArea = (int)DataType.TextArea;
    }
}
