using System.Diagnostics;
using Newtonsoft.Json;
using UiPath.RemoteAgent.Packager.Models;
using UiPath.Service.Api;

namespace UiPath.RemoteAgent.Services;

/// <summary>Reports a job's result to the robot that started the agent.</summary>
public interface IRobotLogger<TResult>
{
    Task LogResultAsync(TResult result);
}

/// <summary>
/// Writes a job's result as one JSON line on the agent's output, which the robot reads from the
/// process it started.
/// </summary>
public abstract class RobotLogger<TResult> : IRobotLogger<TResult>
{
    public Task LogResultAsync(TResult result)
    {
        var json = JsonConvert.SerializeObject(result, new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        Trace.TraceInformation("Job result: " + json);
        Console.Out.WriteLine(json);
        return Task.CompletedTask;
    }
}

public class RobotPackagerLogger : RobotLogger<PackJobResult>
{
}

public class RobotDebugLogger : RobotLogger<RunJobResult>
{
}
