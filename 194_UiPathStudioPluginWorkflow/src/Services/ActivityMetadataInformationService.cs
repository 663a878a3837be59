/*
 * Looks up display names, category paths and descriptions for activity types from their metadata's
 * localized resources, falling back to the base service when none is found. Each public method
 * fetches the type's metadata through a fresh loader from the factory. It then reads that entry's
 * resource key, looks the key up in the resource manager supplied by the view model service, and
 * uses the base result when the text is null or empty.
 */
using System;
using System.Text;
using UiPath.Studio.Plugin.Workflow.Presentation;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Workflow.Shared.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.Services
{
	internal sealed class ActivityMetadataInformationService : ActivityMetadataInformationBaseService
	{
		private readonly Func<IActivityLoaderService> _activityLoaderServiceFactory;
		private readonly IActivityViewModelService _activityViewModelService;

		public ActivityMetadataInformationService(Func<IActivityLoaderService> activityLoaderServiceFactory, IActivityViewModelService activityViewModelService) : base(activityLoaderServiceFactory)
		{
			_activityLoaderServiceFactory = activityLoaderServiceFactory;
			_activityViewModelService = activityViewModelService;
		}

		public override string GetDisplayName(Type activityType)
		{
			// The factory is invoked on every call, so a loader is obtained per lookup.
			var activityInformation = _activityLoaderServiceFactory.Invoke().GetActivityMetadata(activityType);
			var displayName = GetMetadataInformation(activityInformation, activityInformation?.DisplayNameKey);
			// An empty resource string counts as missing, so the base display name is used.
			return !string.IsNullOrEmpty(displayName) ? displayName : base.GetDisplayName(activityType);
		}

		public override string GetCategoryPath(Type activityType)
		{
			var activityInformation = _activityLoaderServiceFactory.Invoke().GetActivityMetadata(activityType);
			var categoryPath = GetMetadataInformation(activityInformation, activityInformation?.CategoryKey);
			return !string.IsNullOrEmpty(categoryPath) ? categoryPath : base.GetCategoryPath(activityType);
		}

		public override string GetDescription(Type activityType)
		{
			var activityInformation = _activityLoaderServiceFactory.Invoke().GetActivityMetadata(activityType);
			var description = GetMetadataInformation(activityInformation, activityInformation?.DescriptionKey);
			return !string.IsNullOrEmpty(description) ? description : base.GetDescription(activityType);
		}

		string GetMetadataInformation(ActivityInformation activityInformation, string metadataName) 
		{
			// Missing metadata or a missing key yields null, which the callers turn into the base
			// result.
			if (activityInformation == null || metadataName == null)
				return null;

			// A null resource manager also yields null, not an exception.
			return _activityViewModelService.GetResourceManager(activityInformation)?.GetString(metadataName);
		}
	}
}
