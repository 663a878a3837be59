/*
 * Endpoint object served over the Solman pipe, forwarding each call to ISolmanService. IsAlive
 * always answers true, which is what the host-existence probe relies on. OpenTestCase reorders its
 * arguments for the service call, and CreateTestCase forwards without any exception handling. The
 * catch blocks only see exceptions thrown synchronously before a task is returned. A fault inside
 * a returned task reaches the remote caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Shared;
using UiPath.Studio.Interfaces.SolutionManager;
using UiPath.Studio.Interfaces.SolutionManager.Entities;
using UiPath.Studio.Plugin.TMH.Services;
using ExceptionMethods = UiPath.Shared.ExceptionMethods;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    public class StudioService : IStudioService
    {
        private readonly ISolmanService _solmanService;

        public StudioService(ISolmanService solmanService)
        {
            _solmanService = solmanService;
        }

        /// <summary>
        /// Needs no state, so any running host answers the probe.
        /// </summary>
        public Task<bool> IsAlive()
        {
            return Task.FromResult(true);
        }

        public Task<Message<TestCaseData>> CreateTestCase(string testCaseName, ICollection<InputVariable> inputVariables) => _solmanService.CreateTestCase(testCaseName, inputVariables);

        public Task<Message<TestCaseData>> OpenTestCase(
            string projectPath,
            Guid testCaseId,
            ICollection<InputVariable> inputVariables,
            bool readOnly,
            Message systemMessage,
            CancellationToken cancellationToken = default)
        {
            try
            {
                // The cancellation token is not passed on to the service.
                return _solmanService.OpenTestCase(systemMessage, projectPath, testCaseId, inputVariables, readOnly);
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                // Returns a failure message carrying the exception instead of throwing across the
                // pipe.
                return Task.FromResult(new Message<TestCaseData>
                {
                    IsSuccessful = false,
                    Exception = ex
                });
            }
        }

        public Task<bool> ShowError(string errorMessage)
        {
            try
            {
                return _solmanService.ShowError(errorMessage);
            }
            catch (Exception ex)
            {
                ExceptionMethods.Trace(ex);
                // A synchronous failure is reported as false.
                return Task.FromResult(false);
            }
        }
    }
}
