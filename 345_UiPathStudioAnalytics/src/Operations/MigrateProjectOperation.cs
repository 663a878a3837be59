/*
 * Collects the outcome of a project migration as telemetry: package ids and versions, missing
 * package names and error messages are exposed as telemetry properties with a status string. Each
 * add method records its detail and passes a status to SetErrorStatus, which keeps only the first
 * non-success status.
 */
using System;
using System.Collections.Generic;
using TelemetryClient.Contracts.Attributes;
using UiPath.Studio.Contracts.Packaging;

namespace UiPath.Studio.Analytics.Operations
{
    public sealed class MigrateProjectOperation : StudioTelemetryOperation
    {
        /// <summary>
        /// Success must stay the first member, because as the default value it makes the unset
        /// field start as Success.
        /// </summary>
        private enum Result
        {
            Success,
            MissingPackages,
            MissingActivity,
            MissingType,
            Error
        }

        private const string TelemetryName = "Project.MigrateOperation";

        [TelemetryPropertyAttribute]
        public IReadOnlyDictionary<string, string> ProjectPackages => _projectPackages;
        private readonly Dictionary<string, string> _projectPackages = new Dictionary<string, string>();

        [TelemetryPropertyAttribute]
        public IReadOnlyCollection<string> MissingPackages => this._missingPackages;
        private readonly List<string> _missingPackages = new List<string>();

        [TelemetryPropertyAttribute]
        public IReadOnlyCollection<string> Errors => this._errors;
        private readonly List<string> _errors = new List<string>();

        [TelemetryPropertyAttribute]
        public string StatusStr { get; private set; }
        private Result _result;

        public MigrateProjectOperation(string e = null) : base(TelemetryName)
        {
            // _result already defaults to Success, so this call only sets StatusStr to "Success".
            SetErrorStatus(Result.Success);
        }

        public void SetProjectPackages(IEnumerable<ProjectPackage> projectPackages)
        {
            // Dictionary.Add throws on a repeated package id, so each id may appear only once
            // across all calls.
            foreach (ProjectPackage p in projectPackages)
                _projectPackages.Add(p.Id, p.Version);
        }

        public void AddMissingPackage(string package)
        {
            _missingPackages.Add(package);
            SetErrorStatus(Result.MissingPackages);
        }

        public void AddError(ProjectPackage package, Exception ex)
        {
            _errors.Add($"package {package.Id}, exception {ex.Message}");
            SetErrorStatus(Result.Error);
        }

        public void AddError(string validationErrorMessage)
        {
            _errors.Add(validationErrorMessage);
            // A validation message is classed as MissingActivity, not Error.
            SetErrorStatus(Result.MissingActivity);
        }

        private void SetErrorStatus(Result result)
        {
            // The first failure wins: after AddMissingPackage and then AddError(package, ex), the
            // status stays MissingPackages.
            if (_result == Result.Success)
            {
                _result = result;
                StatusStr = _result.ToString();
            }
        }
    }
}
