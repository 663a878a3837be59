/*
 * Higher-level Sisense operations: issuing JWTs and building the single sign-on reply URI, adding
 * tables and incremental-build columns to elasticubes, and waiting on builds.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public interface ISiSenseManager
    {
        #region SSO
        Task<string> GetJwtTokenAsync(long? userId);
        Task<Uri> JwtAuthenticationReplyUri(string token, string returnTo);
        #endregion


        #region Elasticube Build and Cube operations

        Task AddTableToElasticubeAsync(string elasticubeOid, string tableName, DatasetConnection connection, DatasetTableConfigOptions configOptions);

        Task SetIncrementalBuildOnColumnAsync(string elasticubeOid, string tableName, string columnName);

        /// <summary>
        /// Both waits report their outcome as a bool. The table creation job treats false as "try
        /// later" and calls WaitForBuildFreeSpace only after this method returns true.
        /// </summary>
        Task<bool> WaitForBuildToComplete(string server, string elasticubeTitle, int retries, TimeSpan retryPeriodSeconds);

        Task<bool> WaitForBuildFreeSpace(string server, int allowedBuilds, int retries, TimeSpan retryPeriodSeconds);
        #endregion
    }
}
