/*
 * Exception for defect KPI failures that keeps the message and the inner exception that caused it.
 */
using System;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract.Exceptions
{
    public class ConnectorDefectKPIException
      : Exception
    {
        public ConnectorDefectKPIException(string message, Exception inner)
          : base(message, inner)
        {
        }
    }
}
