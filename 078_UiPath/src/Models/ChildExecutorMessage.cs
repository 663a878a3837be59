/*
 * A message that carries an executor job model and the parameters for invoking a process, both set
 * once in the constructor and read-only afterward.
 */
using UiPath.CoreIpc;

namespace UiPath.Models
{
    public sealed class ChildExecutorMessage : Message
    {
        public ChildExecutorMessage(
            ExecutorJobModel jobModel,
            InvokeProcessParameters invokeProcessParameters) : base()
        {
            JobModel = jobModel;
            InvokeProcessParameters = invokeProcessParameters;
        }

        public ExecutorJobModel JobModel { get; }
        public InvokeProcessParameters InvokeProcessParameters { get; }
    }
}
