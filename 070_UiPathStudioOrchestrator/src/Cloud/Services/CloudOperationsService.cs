/*
 * Reports whether the robot is online by requesting robot info with a new client process message.
 * It answers true only when the returned info is not marked offline. Any exception is traced and
 * reported as false instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using UiPath.Service.Api;
using UiPath.Shared;

namespace UiPath.Studio.Orchestrator.Cloud.Services
{
    public class CloudOperationsService : ICloudOperationsService
    {
        private readonly IStudioOperations _studioOperations;

        public CloudOperationsService(IStudioOperations studioOperations)
        {
            _studioOperations = studioOperations;
        }

        /// <summary>
        /// Checks whether the robot is connected to Orchestrator (not offline).
        /// </summary>
        public async Task<bool> IsCloudConnected()
        {
            try
            {
                var robotInfo = await _studioOperations.GetRobotInfoCore(new ClientProcessMessage());

                return !robotInfo.Offline;
            }
            catch (Exception e)
            {
                e.Trace();

                return false;
            }
        }
    }
}
