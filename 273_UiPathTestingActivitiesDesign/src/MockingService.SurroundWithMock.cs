using System.Activities;
using System.Activities.Presentation.ViewState;
using System.Activities.Presentation.Model;
using UiPath.Testing.Activities.Mocks;

namespace UiPath.Testing.Activities.Design
{
	public static partial class MockingService
	{
		/// <summary>
		/// Puts a mock activity in the item's place: it names the item's activity by its IdRef and runs the
		/// given mock, or the activity itself when none is given, so the mock starts as a copy to edit.
		/// </summary>
		public static void SurroundWithMock(ModelItem modelItem, Activity mock)
		{
			var activity = (Activity)modelItem.GetCurrentValue();
			var mockActivity = new MockActivity
			{
				DisplayName = activity.DisplayName,
				MockedActivityIdRef = WorkflowViewState.GetIdRef(activity),
				Mock = mock ?? activity
			};

			if (modelItem.Parent is ModelItemCollection collection)
			{
				var index = collection.IndexOf(modelItem);
				collection.RemoveAt(index);
				collection.Insert(index, mockActivity);
			}
			else
			{
				modelItem.Source?.SetValue(mockActivity);
			}
		}
	}
}
