/*
 * Reports whether a Windows service with a fixed name is installed, by scanning all services for
 * an exact, case-sensitive name match. The service need not be running. If the service list cannot
 * be read, the error is logged and the result is false.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using UiPath.BrowserInvocation.Shared.Utilities.Interface;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    /// <summary>
    /// ServiceProcessUtility
    /// </summary>
    public class ServiceProcessUtility : IServiceProcessUtility
    {       
        /// <summary>
        /// IsRobotJsInstalledAsService
        /// </summary>
        /// <returns>true/false</returns>
        public bool IsRobotJsInstalledAsService()
        {
            try
            {
                return ServiceController.GetServices().Any(s => s.ServiceName == "UiPath RobotJS Service");
            }
            #pragma warning disable 168
            catch (Exception ex)
            {
                Log.Error<ServiceProcessUtility>(ex);
                return false;
            }
            #pragma warning restore 168
        }
    }
}
