/*
 * Reads the project's expression language from Studio and passes it to ArgumentFactoryHelper. It
 * does so only when the API exists and reports the "ProjectPropertiesV1" feature. On any failure
 * the error is traced and ProjectLanguage stays unchanged.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using UiPath.Api;
using UiPath.Shared.Activities.Services;
using UiPath.Studio.Activities.Api;

namespace UiPath.Shared.Activities.Design.Utils
{
	/// <summary>
	/// When the activity resides in the designer, load the project language. ExtensionsApi needs to be called with [MethodImpl(MethodImplOptions.NoInlining)].
	/// </summary>
	internal static class ProjectLanguageUtil
	{
		/// <summary>
		/// Keeps its default until a call to Initialize succeeds.
		/// </summary>
		public static Language ProjectLanguage { get; private set; }

		public static void Initialize(IWorkflowDesignApi api)
		{
			// Skips the lookup for hosts without the feature, where the project properties service
			// cannot be used.
			if (api is null || !api.HasFeature("ProjectPropertiesV1"))
				return;

			TrySetProjectLanguage(api);
		}

		/// <summary>
		/// Keeping this call in its own non-inlined method means the project properties types are
		/// touched only after the feature check has passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void TrySetProjectLanguage(IWorkflowDesignApi api)
		{
			try
			{
				ArgumentFactoryHelper.SetProjectLanguage((int)api.ProjectPropertiesService.GetExpressionLanguage());
				ProjectLanguage = ArgumentFactoryHelper.ProjectLanguage;
			}
			catch (Exception ex)
			{
				Trace.TraceError("Failed to load project language from Studio - default to VisualBasic.\n" + ex.Message);
			}
		}
	}
}
