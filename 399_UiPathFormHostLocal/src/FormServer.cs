/*
 * Runs a named-pipe server, named after the current process id, that receives form messages from a
 * client and hands them to blocking callers. A lock-guarded, lazily created singleton builds the
 * server and starts listening before anyone gets the instance. Each incoming message is split by
 * field: data strings are queued, initial render data is parsed and signals one event, and a show
 * flag signals another. Readers block on those events and the queue. Any exception in message
 * handling or in the pipe logs and then kills the process.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UiPath.OutOfProcessUi.Common;
using H.Pipes;
using H.Pipes.Args;
using Newtonsoft.Json.Linq;
using UiPath.Form.ActivityLibrary.Contracts;

namespace UiPath.Form.Host.Local
{
    public class FormServer
    {
        /// <summary>
        /// Fills the pipe name placeholder, so a process id of 4120 gives
        /// "UiPath_Forms_NamedPipes_4120".
        /// </summary>
        private static int _processId = Process.GetCurrentProcess().Id;
        private static readonly object _lock = new object();


        private PipeServer<FormRealTimeDataModel> _namedPipeServer;
        private BlockingCollection<string> _dataMessages;
        private ManualResetEvent _initialRenderDataReceived;
        private JObject _initialRenderData;
        private ManualResetEvent _formShowReceived;
        private static FormServer instance = null;
        private const string NamedPipeFormName = "UiPath_Forms_NamedPipes_{0}";

        public bool RunDoBlockFirst { get; set; }

        public static FormServer Instance
        {
            get
            {
                lock(_lock)
                {
                    if (instance == null)
                    {
                        instance = new FormServer();
                        // Initialize runs inside the lock, so concurrent first callers wait until
                        // the server is already listening.
                        instance.Initialize();
                    }
                    return instance;
                }
            }
        }
        private FormServer()
        {
        }


        public void Initialize()
        {
            _dataMessages = new BlockingCollection<string>();
            // Manual-reset events stay signalled once set, so every later wait returns
            // immediately.
            _initialRenderDataReceived = new ManualResetEvent(false);
            _formShowReceived = new ManualResetEvent(false);
            var namedPipeName = string.Format(NamedPipeFormName, _processId);
            _namedPipeServer = new PipeServer<FormRealTimeDataModel>(namedPipeName, new PipeMessageFormatter<FormRealTimeDataModel>());

            _namedPipeServer.ClientConnected += (s, e) =>
            {
                ConLog.Write("FormServer - Client Connected");
            };

            _namedPipeServer.MessageReceived += (object sender, ConnectionMessageEventArgs<FormRealTimeDataModel> e) =>
            {
                try
                {
                    var messageData = e.Message;
                    // Fields are checked independently, so one message can queue data, deliver
                    // render data and signal show together.
                    if (!string.IsNullOrEmpty(messageData.Data))
                    {
                        ConLog.Write("FormServer - UpdateFormData 4 - Data Received");
                        _dataMessages.Add(messageData.Data);
                    }

                    if (!string.IsNullOrEmpty(messageData.InitialRenderData))
                    {
                        ConLog.Write("FormServer - InitialRenderData Received");
                        ConLog.ExportLogs();
                        // Parsing happens before Set, so waiters never see an unparsed value;
                        // invalid JSON throws into the catch and ends the process.
                        _initialRenderData = JObject.Parse(messageData.InitialRenderData);
                        ConLog.Write("FormServer - InitialRenderData Parsed");
                        ConLog.ExportLogs();
                        _initialRenderDataReceived.Set();                        
                    }

                    if (messageData.ShowWindow)
                    {
                        ConLog.Write("FormServer - ShowWindow Received");
                        _formShowReceived.Set();
                    }

                    // The handler only ever turns this flag on.
                    if (messageData.RunDoBlockFirst)
                    {
                        RunDoBlockFirst = true;
                    }
                }
                catch (Exception ex)
                {
                    HandleServerException(ex);
                }
            };

            _namedPipeServer.ExceptionOccurred += (o, args) =>
            {
                HandleServerException(args.Exception);
            };
            ConLog.Write("FormServer - Starting to listen to clients");
            _namedPipeServer.StartAsync().GetAwaiter().GetResult();
        }

        private static void HandleServerException(Exception ex)
        {
            
            ConLog.Write("An error occurred with the form " + Environment.NewLine + Environment.NewLine + ex.ToString());
            ConLog.Write("Failed processing message from activities");
            ConLog.Write(ex.ToString());
            ConLog.ExportLogs(); 
            Process.GetCurrentProcess().Kill();
        }

        public JObject GetInitialRenderData()
        {
            // Blocks with no timeout until render data arrives over the pipe or through
            // SetInitialRenderData.
            _initialRenderDataReceived.WaitOne();
            return _initialRenderData;
        }

        public string TakeDataMessage()
        {
            // Data is withheld until render data exists, then Take blocks while the queue is
            // empty.
            _initialRenderDataReceived.WaitOne();
            var data = _dataMessages.Take();
            return data;
        }

        public void WaitForFormShow()
        {
            _formShowReceived.WaitOne();
        }

        public void PushMessage(FormRealTimeDataModel message)
        {
            // Blocks the caller until the asynchronous write finishes.
            _namedPipeServer.WriteAsync(message).GetAwaiter().GetResult();
        }

        public void SetInitialRenderData(JObject initialRenderData)
        {
            // Assigned before Set so a released waiter reads this value.
            _initialRenderData = initialRenderData;
            _initialRenderDataReceived.Set();
        }
    }
}
