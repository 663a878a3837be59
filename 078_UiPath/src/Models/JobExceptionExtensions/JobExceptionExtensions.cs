/*
 * Attaches FaultedDetails to an exception through its Data dictionary under one fixed key, and
 * reads them back by casting.
 */
using System;
using UiPath.Service.Api;

namespace UiPath.Models.JobExceptionExtensions;

public static class JobExceptionExtensions
{
    public static FaultedDetails GetFaultedDetails(this Exception error) => (FaultedDetails)error.Data["FaultedDetails"];
    public static void SetFaultedDetails(this Exception error, FaultedDetails info) => error.Data["FaultedDetails"] = info;
}
