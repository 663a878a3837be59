/*
 * Declares a Moq mock type for the dispatcher service, plus an enum naming four dispatcher call
 * styles (begin-invoke, invoke, and their async forms) for tests.
 */
using System.Windows;
using System.Windows.Threading;
using Moq;
using UiPath.Studio.Contracts.Desktop.MVVM;

namespace UiPath.Studio.Tests.Common
{
    public class DispatcherServiceMock : Mock<IDispatcherService>
    {
    }

    public enum TestDispatcherOperation
    {
        BeginInvoke,
        BeginInvokeAsync,
        Invoke,
        InvokeAsync
    }
}
