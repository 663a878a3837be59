/*
 * Counts the running processes for each requested name, using the operating system's process list.
 */
using System.Diagnostics;

namespace UiPath.UpdateService.Core.Services.Impl
{
    internal class ProcessSpy : IProcessSpy
    {
        public IList<ProcessData> GetProcessDataByNames(string[] processNames)
        {
            // A name that matches no process produces no entry. A name repeated in the input
            // counts the same processes twice.
            return
                processNames
                    .SelectMany(name => Process.GetProcessesByName(name))
                    .GroupBy(p => p.ProcessName)
                    .Select(p => new ProcessData() { Name = p.Key, Count = p.Count() })
                    .ToList();
        }
    }
}
