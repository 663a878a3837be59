/*
 * Reads a named asset for the current robot from the configuration service over HTTP.
 * BaseAssetActivity sends the request in BeginExecute and completes a TaskCompletionSource from
 * the HttpClient continuation. EndExecute checks the status, deserializes a RobotAssetModel and
 * passes it to the abstract SetOutputArguments. The CancellationTokenSource created for each
 * execution is kept in context.UserState, so EndExecute and Cancel can tell a requested
 * cancellation from a failure. GetRobotAsset writes text, bool or integer assets to a Value
 * argument of whatever type it is bound to.
 */
using System;
using System.IO;
using System.Activities;
using System.Activities.Expressions;
using System.ComponentModel;
using System.Configuration;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;
using Newtonsoft.Json;
using System.Security;

namespace UiPath.Core.Activities
{
    public abstract class BaseAssetActivity : AsyncCodeActivity
    {
        /// <summary>
        /// {0} takes the robot id and {1} the escaped asset name. The name is sent as an OData
        /// parameter alias inside single quotes, which is why any quotes in it are doubled.
        /// </summary>
        protected const string GetAssetUrl = @"/odata/Assets/UiPath.Server.Configuration.OData.GetRobotAsset(robotId='{0}',assetName=@assetName)?@assetName='{1}'";
        protected const string ConfigurationSvcUrl = "ConfigurationSvcUrl";
        protected const string RobotId = "RobotId";
        protected CancellationTokenSource CancellationTokenSource;

        [RequiredArgument]
        [Category("Input")]
        public InArgument<string> AssetName { get; set; }

        [Category("Common")]
        public InArgument<int> TimeoutMS { get; set; }

        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            // Robot settings arrive as a Dictionary<string, object> workflow extension. Both
            // RobotId and a non-blank ConfigurationSvcUrl are required before any request is made.
            var robotConfigurationSettings = context.GetExtension<Dictionary<string, object>>();
            if (robotConfigurationSettings == null || !robotConfigurationSettings.ContainsKey(RobotId)
                || !robotConfigurationSettings.ContainsKey(ConfigurationSvcUrl)
                || String.IsNullOrWhiteSpace(robotConfigurationSettings[ConfigurationSvcUrl].ToString()))
            {
                throw new Exception(Properties.Resources.ServiceError);
            }

            var robotKey = robotConfigurationSettings[RobotId].ToString();
            var client = HttpClientFactory.Create(TimeoutMS.Get(context), robotKey);
            TaskCompletionSource<HttpResponseMessage> tcs = new TaskCompletionSource<HttpResponseMessage>(state);
            // Slashes are trimmed from both ends of the service URL before the path is appended,
            // so bases of "x/" and "x" give the same prefix. An asset name such as Bob's becomes
            // Bob''s before it is URI-escaped.
            var url = string.Format(robotConfigurationSettings[ConfigurationSvcUrl].ToString().Trim("/".ToCharArray()) + GetAssetUrl, robotConfigurationSettings[RobotId].ToString(), Uri.EscapeDataString(AssetName.Get(context).Replace("'", "''")));

            var cts = new CancellationTokenSource();
            // The source is stored in UserState for EndExecute and Cancel; the protected field
            // holds the same instance.
            context.UserState = cts;
            CancellationTokenSource = cts;

            client.GetAsync(url, cts.Token).ContinueWith(t =>
            {
                // HttpClient reports its own timeout as a cancelled task. A cancellation not
                // requested through cts therefore becomes a TimeoutException, while a requested
                // one cancels the result task.
                if (t.IsFaulted)
                {
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                else if (t.IsCanceled)
                {
                    if (cts.IsCancellationRequested)
                    {
                        tcs.TrySetCanceled();
                    }
                    else
                    {
                        tcs.TrySetException(new TimeoutException());
                    }
                }
                else
                {
                    tcs.TrySetResult(t.Result);
                }

                // The returned task doubles as the IAsyncResult, so it is what the callback hands
                // on to EndExecute.
                if (callback != null)
                    callback(tcs.Task);
            });

            return tcs.Task;
        }

        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            RobotAssetModel asset = null;
            var cts = (CancellationTokenSource)context.UserState;
            try
            {
                // Reading Result on a faulted or cancelled task throws an AggregateException,
                // which the general catch below handles.
                var message = ((Task<HttpResponseMessage>)result).Result;

                // if remote task has finished successfully
                message.OrchestratorEnsureStatusCode();

                asset = JsonConvert.DeserializeObject<RobotAssetModel>(message.Content.ReadAsStringAsync().Result);
                SetOutputArguments(context, asset);
            }
            catch (OrchestratorHttpException)
            {
                // Status errors are thrown again unchanged unless the activity was cancelled. In
                // that case they are ignored and no outputs are set.
                if (!cts.IsCancellationRequested)
                    throw;
            }
            catch (Exception e)
            {
                // Other failures are traced in full and then thrown again as a plain Exception
                // that carries only the innermost message.
                Trace.TraceWarning(e.ToString());
                if (!cts.IsCancellationRequested)
                    throw new Exception(e.GetBaseException().Message);
            }
        }

        protected override void Cancel(AsyncCodeActivityContext context)
        {
            ((CancellationTokenSource)context.UserState).Cancel();
            base.Cancel(context);
        }

        /// <summary>
        /// Receives the deserialized asset. Each implementation picks the value field that matches
        /// ValueType and throws on kinds it does not handle.
        /// </summary>
        protected abstract void SetOutputArguments(AsyncCodeActivityContext context, RobotAssetModel robotAsset);
    }

    public class GetRobotAsset : BaseAssetActivity
    {
        [Category("Output")]
        public OutArgument Value { get; set; }

        /// <summary>
        /// Value is an untyped OutArgument, so a runtime argument is declared by hand. It takes the
        /// type of the bound argument, or object when nothing is bound.
        /// </summary>
        protected override void CacheMetadata(System.Activities.CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            Type argType = typeof(object);

            if (Value != null)
            {
                argType = Value.ArgumentType;
            }

            RuntimeArgument outValue = new RuntimeArgument("Value", argType, ArgumentDirection.Out);
            metadata.Bind(Value, outValue);
            metadata.AddArgument(outValue);
        }

        protected override void SetOutputArguments(AsyncCodeActivityContext context, RobotAssetModel asset)
        {
            // Out Arguments of the .XAML are initialized BEFORE being sent to an activity
            // All input/output arguments are passed by reference, so you must check if the underlying reference is not null
            if (Value != null && Value.Expression != null)
            {
                switch (asset.ValueType)
                {
                    case AssetValueType.Text:
                        // The asset is converted from text through the type converter of the bound
                        // variable's type, so a mismatched type throws here; an object variable
                        // takes the value as it is.
                        Value.Set(context, Value.ArgumentType == typeof(object) ? asset.StringValue : TypeDescriptor.GetConverter(Value.ArgumentType).ConvertFrom(asset.StringValue));
                        break;
                    case AssetValueType.Bool:
                        // Bool and integer values pass through ToString before conversion. For
                        // example, IntValue 5 bound to a string variable yields "5", and bound to
                        // an int variable yields 5.
                        Value.Set(context, Value.ArgumentType == typeof(object) ? asset.BoolValue : TypeDescriptor.GetConverter(Value.ArgumentType).ConvertFrom(asset.BoolValue.ToString()));
                        break;
                    case AssetValueType.Integer:
                        Value.Set(context, Value.ArgumentType == typeof(object) ? asset.IntValue : TypeDescriptor.GetConverter(Value.ArgumentType).ConvertFrom(asset.IntValue.ToString()));
                        break;
                    case AssetValueType.DBConnectionString:
                    case AssetValueType.KeyValueList:
                    default:
                        // Every other kind, credentials included, makes the activity fail here.
                        throw new Exception("Invalid asset type. For credentials use Get Credential activity");
                }
            }
        }
    }
}
