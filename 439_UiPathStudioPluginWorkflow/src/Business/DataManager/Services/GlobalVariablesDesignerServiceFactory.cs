using System;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Services;

public sealed class GlobalVariablesDesignerServiceFactory : IGlobalVariablesDesignerServiceFactory
{
	private readonly Lazy<IGlobalVariablesDesignerService> _globalVariablesDesignerService;
	private readonly IProjectWrapper _projectWrapper;

	public GlobalVariablesDesignerServiceFactory(Func<IGlobalVariablesDesignerService> globalVariablesDesignerService,
		IProjectWrapper projectWrapper)
	{
		_projectWrapper = projectWrapper;
		// Runs once, on the first GetService call made while the project has global variables;
		// GetService re-checks the project on every call, so variables added later still produce a service.
		_globalVariablesDesignerService = new Lazy<IGlobalVariablesDesignerService>(() =>
		{
			// No project-wide variables means no service: callers get null rather than a helper.
			if (!projectWrapper.HasGlobalVariables())
			{
				return null;
			}

			return globalVariablesDesignerService?.Invoke();
		});
	}
	
	public IGlobalVariablesDesignerService GetService()
	{
		if (!_projectWrapper.HasGlobalVariables())
		{
			return null;
		}

		return _globalVariablesDesignerService.Value;
	}
}
