using System;
using System.Collections.Generic;
using UiPath.ProjectPackager.IpcContracts;
using UiPath.ProjectPackager.IpcContracts.Common;
using UiPath.RemoteAgent.Analytics.Models;

namespace UiPath.RemoteAgent.Packager.Models;

/// <summary>
/// Result codes of a packaging job that have no number at their caller.
/// </summary>
public static class ErrorCode
{
    public const int Success = 0;
    public const int ProjectIdNotDefined = 101;
    public const int SupportedProtocolVersionsNotDefined = 102;
    public const int IncompatibleProtocolVersions = 103;
    public const int Exception = 110;
}

/// <summary>
/// The outcome of a packaging job: code 0 is success; the message carries the error text or, after
/// a publish, the published packages.
/// </summary>
public class PackJobResult
{
    public PackJobResult(int errorCode, Exception exception)
        : this(errorCode, exception?.Message, exception)
    {
    }

    public PackJobResult(int errorCode, string message, Exception exception = null)
    {
        ErrorCode = errorCode;
        Message = message;
        Exception = exception;
    }

    public int ErrorCode { get; set; }
    public string Message { get; set; }
    /// <summary>The job's failure; its message is the result's message, so the result's JSON leaves it out.</summary>
    [Newtonsoft.Json.JsonIgnore]
    public Exception Exception { get; set; }
    public bool Success => ErrorCode == Models.ErrorCode.Success;
    public AnalyzeIpcMessage[] AnalyzerResults { get; set; }
    public List<IpcNugetPackage> Packages { get; set; }

    /// <summary>Marks the operation successful as this result is, and hands the result on.</summary>
    public PackJobResult WithinTelemetryScope(TelemetryOperationScope scope)
    {
        scope.Success = Success;
        return this;
    }

    public static PackJobResult SuccessResult => new(Models.ErrorCode.Success, (string)null);

    public static PackJobResult ProjectIdNotDefined =>
        new(Models.ErrorCode.ProjectIdNotDefined, "The packaging job has no project id.");

    public static PackJobResult SupportedProtocolVersionsNotDefined =>
        new(Models.ErrorCode.SupportedProtocolVersionsNotDefined, "The packaging job lists no supported protocol versions.");

    public static PackJobResult IncompatibleProtocolVersions(IEnumerable<string> supportedVersions) =>
        new(Models.ErrorCode.IncompatibleProtocolVersions,
            $"None of the protocol versions {string.Join(", ", supportedVersions)} is supported by this agent.");
}
