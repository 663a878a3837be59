/*
 * Common entry point: runs an operation from string parameters and returns an ExecutionResponse.
 */
using System.Collections.Generic;

namespace UiPath.Integration.OfficeExtensions
{
    public interface IExecutor
    {
        ExecutionResponse Execute( Dictionary<string, string> executionParams );
    }
}
