/*
 * Connects to a named pipe served by a separate form process, found by its process id, and trades
 * FormRealTimeDataModel messages with it. The constructor hooks the process exit and starts
 * connecting in the background. The public calls wait for the connection, send one message, and
 * the render, design and init calls then block until the form closes and return the output JSON
 * that the receive handler stored. Two manual-reset events are the shared state, and no shown code
 * resets either one. So once the form has closed, any later wait returns at once with the last
 * stored output.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using H.Formatters;
using H.Pipes;
using H.Pipes.Args;
using UiPath.Form.ActivityLibrary.Contracts;
using UiPath.OutOfProcessUi.Common.Interface;

namespace UiPath.OutOfProcessUi.Common.Client
{
    public class MemoryMappedFormClient : IOutOfProcessFormClient
    {
        /// <summary>
        /// Set by a closed message, by process exit, or by a failed connect; it releases every wait
        /// on the form.
        /// </summary>
        private ManualResetEvent _formClosedEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set once the pipe client raises Connected.
        /// </summary>
        private ManualResetEvent _clientConnected = new ManualResetEvent(false);

        private bool disposed = false;
        public int ProcessId { get; set; }
        public Process OutOfProcess { get; set; }

        private PipeClient<FormRealTimeDataModel> _namedPipeClient;
        public event EventHandler<string> OnFormSubmited;
        public event EventHandler<string> OnFormClosed;

        /// <summary>
        /// Holds the data of the closed message, and stays null if the form ends without sending
        /// one.
        /// </summary>
        private string _formOutputJson;

        /// <summary>
        /// When processId is null the process's own Id is used, and that number is formatted into
        /// the pipe name.
        /// </summary>
        public MemoryMappedFormClient(Process outOfProcess, int? processId = null)
        {
            ConLog.Write("Out Of Proc - MemoryMappedFormClient - Ctr");
            OutOfProcess = outOfProcess;
            ProcessId = processId ?? outOfProcess.Id;
            // The form counts as closed once its process exits, so no wait outlasts the process.
            OutOfProcess.Exited += (sender, e) =>
            {
                _formClosedEvent.Set();
            };
            // Exited is raised only when EnableRaisingEvents is true, so without this line the
            // exit would not release the waits.
            OutOfProcess.EnableRaisingEvents = true;

            StartNamedPipeClient();
        }

        public string InitFormAndWaitToShow(string parameterJson)
        {
            try
            {
                // If the form closes before the pipe connects, this returns the stored output,
                // which is null unless a closed message already arrived.
                if (!WaitForClientConnected())
                    return _formOutputJson;

                SendMessage(new FormRealTimeDataModel { InitialRenderData = parameterJson });

                ConLog.Write(@"InitialRenderData sent");

                // Waits with no timeout, until a closed message arrives or the process exits.
                _formClosedEvent.WaitOne();
                return _formOutputJson;


            }
            catch (Exception e)
            {
                Trace.TraceError(@"RenderForm Exception: " + e.Message);
                throw;
            }
        }

        public string RenderForm(string parameterJson)
        {
            ConLog.Write(@"Out Of Proc - RenderForm - Start");

            ConLog.Write(@"Out Of Proc - RenderForm - Wait for Client Connect");

            if (!WaitForClientConnected())
                return _formOutputJson;
            ConLog.Write(@"Out Of Proc - RenderForm - Wait for Client Connect - Connected");

            ConLog.Write(@"Out Of Proc - RenderForm - Before Pushing New Data To Form");
            SendMessage(new FormRealTimeDataModel
            {
                InitialRenderData = parameterJson
            });

            ConLog.Write("Out Of Proc - RenderForm - Waiting for new data from Form");

            _formClosedEvent.WaitOne();

            ConLog.Write("Out Of Proc - RenderForm - Final Data Received");

            ConLog.Write(@"Out Of Proc - RenderForm - End");

            return _formOutputJson;
        }

        public string DesignForm(string parameterJson)
        {
            ConLog.Write(@"Out Of Proc - DesignForm - Start");

            ConLog.Write(@"Out Of Proc - DesignForm - Wait for Client Connect");

            if (!WaitForClientConnected())
                return _formOutputJson;
            ConLog.Write(@"Out Of Proc - DesignForm - Wait for Client Connect - Connected");

            ConLog.Write(@"Out Of Proc - DesignForm - Before Pushing New Data To Form");
            SendMessage(new FormRealTimeDataModel
            {
                InitialRenderData = parameterJson
            });

            ConLog.Write("Out Of Proc - DesignForm - Waiting for new data from Form");

            _formClosedEvent.WaitOne();
            ConLog.Write("Out Of Proc - DesignForm - Final Data Received");

            ConLog.Write(@"Out Of Proc - DesignForm - End");

            return _formOutputJson;
        }
        /// <summary>
        /// Waits until the pipe client connects or the form closes (its process exiting included);
        /// true means connected.
        /// </summary>
        private bool WaitForClientConnected() =>
            WaitHandle.WaitAny(new WaitHandle[] { _clientConnected, _formClosedEvent }) == 0;

        private void SendMessage(FormRealTimeDataModel message)
        {
            // Blocks on the async write, so write exceptions reach the caller directly.
            _namedPipeClient.WriteAsync(message).GetAwaiter().GetResult();
        }

        public void SetFormData(string parameterJson, bool runDoBlockFirst)
        {
            ConLog.Write(@"Named Pipe - UpdateFormData 3 - Before Pushing");
            // Waits on the connection event alone, so unlike the render calls it does not return
            // early when the form closes before connecting.
            _clientConnected.WaitOne();
            SendMessage(new FormRealTimeDataModel { Data = parameterJson, RunDoBlockFirst = runDoBlockFirst });

            ConLog.Write(@"Named Pipe - UpdateFormData 3 - Pushed");

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        public void ShowWindow()
        {
            ConLog.Write("MemoryMappedFormClient.ShowWindow");
            _clientConnected.WaitOne();
            SendMessage(new FormRealTimeDataModel { ShowWindow = true });
            ConLog.Write("MemoryMappedFormClient.ShowWindow Sent");
        }

        private void StartNamedPipeClient()
        {
            ConLog.Write(@"Out Of Proc - Before Starting NP Server  - Start");

                var name = String.Format(ServiceConfig.NamedPipeFormName, ProcessId);
            // The server name "." means the local machine.
            _namedPipeClient = new PipeClient<FormRealTimeDataModel>(name, ".", null, new PipeMessageFormatter<FormRealTimeDataModel>());

            var currentDomain = AppDomain.CurrentDomain;
            // Answers a load request for any version of the contracts assembly with the copy
            // already loaded. The trailing comma in the prefix matches only that exact assembly
            // name.
            ResolveEventHandler handler =
                (sender, args) =>
                {
                    if (args.Name.StartsWith("UiPath.Form.ActivityLibrary.Contracts,"))
                    {
                        return typeof(FormRealTimeDataModel).Assembly;
                    }

                    return null;
                };
            currentDomain.AssemblyResolve += handler;

            _namedPipeClient.MessageReceived += (sender, e) =>
            {
                ConLog.Write(@"Out Of Proc - SaveRenderData 4 - Data Received in NP Client");

                var message = e.Message;
                // Messages not flagged as closed are forwarded as submissions and leave the stored
                // output and the events unchanged.
                if(!message.IsFormClosed)
                {
                    ConLog.Write(@"Out Of Proc - SaveRenderData 5 - Invoke OnFormSubmited");
                    OnFormSubmited?.Invoke(this, message.Data);
                }
                else
                {
                    OnFormClosed?.Invoke(this, message.Data);
                    // The output is stored before the event is set, so a released waiter reads
                    // this message's data.
                    _formOutputJson = message.Data;
                    _formClosedEvent.Set();
                }
            };

            _namedPipeClient.Connected += (sender, e) =>
            {
                _clientConnected.Set();
                ConLog.Write(@"Client Connected");
            };

            // Connecting runs on the thread pool so the constructor returns at once. A failure
            // sets the closed event so that blocked callers return instead of waiting forever.
            Task.Run(async () =>
            {
                try
                {
                    await _namedPipeClient.ConnectAsync();
                }
                catch (Exception ex)
                {
                    Trace.TraceError(@"ConnectAsync Exception: " + ex.Message);
                    _formClosedEvent.Set();
                }
            });

            _namedPipeClient.Disconnected += (sender, e) =>
            {
                // The resolve handler stays registered only while the pipe is in use.
                currentDomain.AssemblyResolve -= handler;
            };

            ConLog.Write(@"Out Of Proc - Before Starting NP Server - end ");
        }

        /// <summary>
        /// Only records that disposal happened, and repeated calls return at the check.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            disposed = true;
        }
    }
}
