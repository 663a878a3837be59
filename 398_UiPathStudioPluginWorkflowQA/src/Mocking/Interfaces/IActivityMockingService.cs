/*
 * Mocking contract that lists mocked activities keyed by string, taken from a workflow file or an
 * activity builder. It can also wrap a designer item in a mock.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    public interface IActivityMockingService : IMockingService
    {
        IDictionary<string, Activity> GetMockedActivities(string filePath);

        IDictionary<string, Activity> GetMockedActivities(ActivityBuilder activityBuilder);

        void SurroundWithMock(ModelItem modelItem, Activity mock = null);
    }
}
