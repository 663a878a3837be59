/*
 * Contract for a client that drives a form in another process: render, design, push data, show,
 * plus submit and close events.
 */
using System;
using System.Diagnostics;

namespace UiPath.OutOfProcessUi.Common.Interface
{
    public interface IOutOfProcessFormClient : IDisposable
    {
        int ProcessId { get; set; }
        Process OutOfProcess { get; set; }

        string RenderForm(string parameterJson);
        string DesignForm(string parameterJson);

        void SetFormData(string parameterJson, bool runDoBlockFirst = false);
        string InitFormAndWaitToShow(string parameterJson);
        event EventHandler<string> OnFormSubmited;
        event EventHandler<string> OnFormClosed;

        void ShowWindow();
    }
}
