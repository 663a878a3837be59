/*
 * Contract for counting running processes that match a list of names.
 */
using UiPath.UpdateService.Core.Services.Impl;

namespace UiPath.UpdateService.Core.Services
{
    internal interface IProcessSpy
    {
        IList<ProcessData> GetProcessDataByNames(string[] processNames);
    }
}
