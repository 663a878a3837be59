using System;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Business.DataManager.Services;

public sealed class GlobalVariablesDesignerServiceFactory : IGlobalVariablesDesignerServiceFactory
{
	private readonly Lazy<IGlobalVariablesDesignerService> _globalVariablesDesignerService;

	public GlobalVariablesDesignerServiceFactory(Func<IGlobalVariablesDesignerService> globalVariablesDesignerService,
		IProjectWrapper projectWrapper)
	{
		// Runs once, on the first GetService call; the result, including null, is cached for good,
		// so global variables added to the project later never produce a service.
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
		return _globalVariablesDesignerService.Value;
	}
}
