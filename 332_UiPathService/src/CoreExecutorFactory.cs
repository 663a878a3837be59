/*
 * Builds the executor for a job: Studio master jobs get a StudioWebAgentProxy, every other job a
 * WorkflowExecutorProxy with its target framework and "<project name>.prf" file name. Both receive
 * the process start helper from an overridable method, and remaining constructor arguments are
 * resolved from the service provider.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using UiPath.Models;
using UiPath.Service.Core;
using UiPath.Service.Impl;

namespace UiPath.Service;

public class CoreExecutorFactory : IExecutorFactory
{
    private readonly IServiceProvider _services;

    public CoreExecutorFactory(IServiceProvider services)
    {
        _services = services;
    }

    public IExecutor Create(CreateExecutorArgs args)
    {
        var jobModel = args.JobModel;
        var jobId = jobModel.Id;
        var projectFileName = $"{jobModel.ProjectName}.prf";
        var processStartHelper = GetProcessStartHelper(args);
        if (jobModel.IsStudioMasterJob)
        {
            return Create<StudioWebAgentProxy>(processStartHelper, jobId);
        }
        else
        {
            return Create<WorkflowExecutorProxy>(processStartHelper, jobId, jobModel.TargetFramework, projectFileName);
        }
    }

    /// <summary>
    /// Subclasses can override this to supply a different start helper; the default is the
    /// unattended user-mode helper.
    /// </summary>
    public virtual IProcessStartHelper GetProcessStartHelper(CreateExecutorArgs args)
    {
        return new UnattendedUserModeStartHelper();
    }

    /// <summary>
    /// ActivatorUtilities matches the given objects to constructor parameters by type and resolves
    /// the rest from the service provider.
    /// </summary>
    protected T Create<T>(params object[] parameters)
    {
        return ActivatorUtilities.CreateInstance<T>(_services, parameters);
    }
}
