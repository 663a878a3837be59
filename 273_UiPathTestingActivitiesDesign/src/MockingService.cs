/*
 * Registers mocking callbacks on the workflow designer's mock service and builds a lookup from
 * mocked activity ids to their mock bodies. Initialize wires SurroundWithMock and
 * GetMockActivityInfo as callbacks, and GetMockActivityInfo walks a workflow tree for MockActivity
 * instances.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UiPath.Activities.Contracts;
using UiPath.Api;
using UiPath.Testing.Activities.Extensions;
using UiPath.Testing.Activities.Mocks;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Mocking;

namespace UiPath.Testing.Activities.Design
{
	public static partial class MockingService
	{
		public static void Initialize(IWorkflowDesignApi api)
		{
			// A null api leaves every callback unregistered without raising an error.
			if (api == null)
				return;

			try
			{
				var mockService = api.MockActivityService;
				if (mockService != null)
				{
					mockService.OnSurroundWithMock = SurroundWithMock;
					mockService.OnGetMockActivityInfo = GetMockActivityInfo;
					// The mock activity type is set only when the feature flag is present.
					if (api.HasFeature("MockingCapabilitiesV2"))
						SetMockActivityType(mockService);
				}
			}
			catch (Exception e)
			{
				// Errors are logged and swallowed, so callbacks assigned before the failure stay
				// registered.
				Trace.TraceError(e.Message);
			}
		}

		static void SetMockActivityType(IMockActivityService mockActivityService)
		{
			mockActivityService.MockActivityType = typeof(MockActivity);
		}

		public static Dictionary<string, Activity> GetMockActivityInfo(Activity root)
		{
			var mapping = new Dictionary<string, Activity>();
			foreach (var mock in root.GetFlatList().OfType<MockActivity>())
			{
				var mockedActivityId = mock.MockedActivityIdRef;
				var mockedActivity = mock.Mock;
				// Add throws if two mocks share the same id or the id is null, which aborts the
				// whole mapping.
				mapping.Add(mockedActivityId, mockedActivity);
			}
			return mapping;
		}
	}
}
