/*
 * Job-running service; RunJobs takes run options and returns long values.
 */
using UiPath.CommandLine.Core.Arguments.Job;

namespace UiPath.CommandLine.Core.Services;

public interface IJobService: IService<RunJobOptions>
{
    Task<IEnumerable<long>> RunJobs(RunJobOptions options);
}
