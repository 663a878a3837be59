using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Semantic.Activities.Models.Contracts
{
    /// <summary>
    /// A schema detection that runs in the background: started, retried, awaited or cancelled, with the detected
    /// schema context as its result.
    /// </summary>
    internal interface ISchemaDetectionOperation
    {
        event EventHandler<EventArgs> Completed;

        bool IsRunning { get; }

        bool IsDone { get; }

        ISchemaContext Result { get; }

        DetectionTypeData DetectionTypeData { get; }

        void Run(IDetectSchemaRequest request);

        void Retry();

        Task WaitAsync(CancellationToken token);

        void Cancel();
    }
}
