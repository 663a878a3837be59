/*
 * Contract that StudioService forwards pipe calls to: opening or creating test cases with their
 * input variables and showing errors. It also reports whether Solman is connected, with change
 * notification, and can return control to Solman.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Studio.Interfaces.SolutionManager.Entities;
using UiPath.CoreIpc;

namespace UiPath.Studio.Plugin.TMH.Services
{
    public interface ISolmanService : INotifyPropertyChanged
    {
        Task<Message<TestCaseData>> OpenTestCase(
            Message message,
            string projectPath,
            Guid testCaseId,
            ICollection<InputVariable> inputVariables,
            bool readOnly);
        Task<Message<TestCaseData>> CreateTestCase(string testCaseName, ICollection<InputVariable> inputVariables);
        bool SolmanIsConnected { get; }

        Task ReturnToSolman(bool waitForDisconnection);

        Task<bool> ShowError(string errorMessage);
    }
}
