// Stand-in for the studio's SAP Solution Manager contract library: the service that the studio hosts on its
// pipe for the SAP side, the SAP side's callback, and the test case data they exchange. Written from the
// callers in part 386.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Interfaces.SolutionManager.Entities;

namespace UiPath.Studio.Interfaces.SolutionManager
{
    /// <summary>What the SAP side asks of the studio.</summary>
    public interface IStudioService
    {
        /// <summary>Answers true while a studio hosts the service.</summary>
        Task<bool> IsAlive();

        Task<UiPath.Studio.Message<TestCaseData>> CreateTestCase(string testCaseName, ICollection<InputVariable> inputVariables);

        /// <summary>The message carries the SAP side's callback.</summary>
        Task<UiPath.Studio.Message<TestCaseData>> OpenTestCase(string projectPath, Guid testCaseId, ICollection<InputVariable> inputVariables, bool readOnly, UiPath.Message systemMessage, CancellationToken cancellationToken = default);

        Task<bool> ShowError(string errorMessage);
    }

    /// <summary>What the studio tells the SAP side about the test case it opened.</summary>
    public interface IStudioServiceCallback
    {
        Task OnTestCaseUpdated(TestCaseData testCaseData, UpdateTestCaseResult result);
    }
}

namespace UiPath.Studio.Interfaces.SolutionManager.Entities
{
    /// <summary>A test case of a studio project, as the SAP side keeps it.</summary>
    public class TestCaseData
    {
        public string ProjectPath { get; set; }

        public string ProjectName { get; set; }

        public string TestCaseName { get; set; }

        public Guid TestCaseId { get; set; }

        public string TestManagerInstanceUrl { get; set; }

        public ICollection<Argument> TestCaseArguments { get; set; }
    }

    /// <summary>A value that the SAP side gives a test case: it becomes a string variable of the workflow.</summary>
    public class InputVariable
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>An argument of a test case's workflow.</summary>
    public class Argument
    {
        public string Name { get; set; }

        public string Value { get; set; }

        public string Description { get; set; }

        public ArgumentDirection Direction { get; set; }
    }

    public enum ArgumentDirection
    {
        In,
        Out
    }

    /// <summary>How the studio left the test case: saved, saved and closed, or closed without saving.</summary>
    public enum UpdateTestCaseResult
    {
        Save,
        SaveAndClose,
        DontSave
    }
}

namespace UiPath.Studio
{
    /// <summary>
    /// The answer to a call of the SAP side: the data, or why the call failed. It stands in the outer namespace,
    /// where its callers (which import the IPC library too) find it before that library's payload message.
    /// </summary>
    public class Message<T>
    {
        public T Data { get; set; }

        public bool IsSuccessful { get; set; }

        public Exception Exception { get; set; }
    }
}
