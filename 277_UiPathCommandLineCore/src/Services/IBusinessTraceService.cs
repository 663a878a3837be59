/*
 * Disposable service that adds business trace tracking and printing.
 */
using UiPath.CommandLine.Core.Utils;

namespace UiPath.CommandLine.Core.Services;

public interface IBusinessTraceService : IDisposable
{
    void AddBussinessTraceTracking();
    void AddBussinessTracePrinter();
}
