using System.Activities;
using H.Pipes;
using System;
using System.Threading;
using UiPath.Form.ActivityLibrary.Contracts;
using ResourcesRoot = UiPath.Form.Activities.Properties.UiPath_Form_Activities;
using UiPath.OutOfProcessUi.Common;

namespace UiPath.Form.Activities
{
    /// <summary>
    /// Represents an activity that can be used to trigger a button in the form.
    /// </summary>
    public class TriggerFormButton : NativeActivity
    {
        private const int TimeoutForNamedPipeConnectionSec = 5;
        private const string NamedPipeFormProcessName = "UiPath_Form_Process_NamedPipes_{0}";

        /// <summary>
        /// Input ProcessId of the OutOfProcess host application that is created by CreateForm, Required.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(ResourcesRoot.Input))]
        [LocalizedDisplayName(nameof(ResourcesRoot.ProcessIdDisplayName))]
        [LocalizedDescription(nameof(ResourcesRoot.ProcessIdDescription))]
        public InArgument<int> FormProcessId { get; set; }

        /// <summary>
        /// Input DataKey for the button key specified in the form schema, Required.
        /// </summary>
        [RequiredArgument]
        [LocalizedCategory(nameof(ResourcesRoot.Input))]
        [LocalizedDisplayName(nameof(ResourcesRoot.ButtonKeyDisplayName))]
        [LocalizedDescription(nameof(ResourcesRoot.ButtonKeyDescription))]
        public InArgument<string> ButtonKey { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TriggerFormButton"/> class.
        /// </summary>
        public TriggerFormButton()
        { }

        protected override void Execute(NativeActivityContext context)
        {
            var processId = FormProcessId.Get(context);
            var buttonKey = ButtonKey.Get(context);

        #region namedpipe
            var pipeName = string.Format(NamedPipeFormProcessName, processId);

            using var pipeClient = new PipeClient<FormUpdateDataModel>(pipeName, timeout: null, formatter: new PipeMessageFormatter<FormUpdateDataModel>());
            using var token = new CancellationTokenSource(TimeSpan.FromSeconds(TimeoutForNamedPipeConnectionSec));
            pipeClient.ConnectAsync(token.Token).GetAwaiter().GetResult();
            if (!pipeClient.IsConnected)
            {
                throw new Exception(string.Format("Cannot connect to the form process id '{0}'", processId));
            }

            if (pipeClient == null) return;

            pipeClient.WriteAsync(new FormUpdateDataModel { TriggerButtonKey = buttonKey}).GetAwaiter().GetResult();
            
            #endregion
        }

    }
}
